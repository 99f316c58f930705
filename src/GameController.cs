/*
 * Drives a level's lifecycle on top of UIScreenManager. Awake swaps any scene canvases for one
 * loaded from Resources, and Start starts the LevelController and hooks up the pause menu. Once
 * the level finishes, Update runs win, restart or lose. A win saves stars and coins and opens a
 * result popup; popups and the pause menu are wired by coroutines that wait until their events
 * exist. Button handlers then load another scene, revive the player, or pick the next level from
 * persisted progress and Config data. The endLevelProcessed flag gates end handling and is cleared
 * again on revive.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class GameController : UIScreenManager
{	
	private ResultPopupManager resultPopup;
	public bool autoStart = false;

	public bool exitToLevelSelectorAfterComplete = false;
	public bool restartLevelOnLose = false;

	/// <summary>
	/// Becomes true only in Start, and Update's end check requires it.
	/// </summary>
	private bool started;
	//to run win or lose methods just once
	private bool endLevelProcessed;

	private LevelController levelController;
	/// <summary>
	/// starsGained and prevStarsGained are set by EarnStars on a win. LevelWonContinue and
	/// HasUnlockedNewWorld read them later, so both give meaningful results only after WinLevel has
	/// run.
	/// </summary>
	private int starsGained;
	private int prevStarsGained;

	// NOTE: its Awake instead of Start so it creates the canvas prefab before the rest of things are
	void Awake(){
		started = false;
		endLevelProcessed = false;

		// Every RunnerCanvas already in the scene is deactivated, so only the prefab canvas
		// instantiated below stays active.
		RunnerCanvas[] runnerCanvasList = FindObjectsOfType<RunnerCanvas>();
		foreach (RunnerCanvas runnerCanvas in runnerCanvasList) {
			Debug.Log ("WARNING! Disabling Canvas on stage. Using prefab from Assets/Resources/Canvas.prefab");
			runnerCanvas.gameObject.SetActive(false);
		}
		GameObject canvasGObj = GameObject.Instantiate(Resources.Load<GameObject>("Canvas"));
		canvasGObj.SetActive(true);
		Debug.Log("canvasGObj: " + canvasGObj);
	}
		
	//-- Initialization
	public override void Start () {
		base.Start ();
		levelController = GetComponent<LevelController> ();
		// Player and broken-obstacle layers stop colliding for the whole physics scene, not just
		// this level object.
		Physics.IgnoreLayerCollision (LayerMask.NameToLayer ("player"), LayerMask.NameToLayer ("brokenobstacle"));

		started = true;
		levelController.ManualStart ();
		levelController.StartLevel ();
		
		// Keeps the screen awake during play. WinLevel and LoseLevel restore the system setting,
		// and Revive sets it back to never sleep.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		StartCoroutine(AddEventListeners());
	}

	/// <summary>
	/// Hud.PauseButtons is polled once per frame until it is non-null, and the pause handler is
	/// then subscribed exactly once.
	/// </summary>
	private IEnumerator AddEventListeners(){
		while (levelController.Hud.PauseButtons == null) {
			yield return null;
		}
		levelController.Hud.PauseButtons.OnPauseMenuEvent.AddListener( OnPauseMenuButtonClicked );
	}

	public override void Update () {		
		base.Update ();

		// When exitToLevelSelectorAfterComplete is false, a finished level is not handled here at
		// all.
		if(exitToLevelSelectorAfterComplete && started && levelController.LevelFinished && !endLevelProcessed)
		{
			Debug.Log("levelController.LevelWon: " + levelController.LevelWon);
			// A win always goes to WinLevel. A loss restarts at once when restartLevelOnLose is
			// set, and otherwise opens the lose popup.
			if(levelController.LevelWon)
				WinLevel();
			else if(restartLevelOnLose)
				RestartLevel();
			else
				LoseLevel();

			// Pause is blocked after every outcome, including a restart; only the Revive branch
			// unblocks it.
			levelController.Hud.PauseButtons.BlockPauseButton();

			endLevelProcessed = true;
		}
	}

	private void OnPauseMenuButtonClicked(IngamePauseButtons.PauseMenuEventType pauseMenuEventType){
		 Debug.Log ("OnPauseMenuButtonClicked(" + pauseMenuEventType + ")");
		// Pause event types other than Home and PlayAgain do nothing.
		switch (pauseMenuEventType) {
		case IngamePauseButtons.PauseMenuEventType.Home:
			ExitLevel ();
			break;
		case IngamePauseButtons.PauseMenuEventType.PlayAgain:
			RestartLevel ();
			break;
		}
	}
	
	private void WinLevel()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		Debug.Log ("WinLevel");

		// EarnStars must run before the popup, because it sets starsGained and prevStarsGained,
		// which the Continue path depends on.
		EarnStars ();
		EarnCoins ();

		// show popup
		GameObject popupObj = Instantiate(Resources.Load("ResultsPopups/LevelWonPopup", typeof(GameObject)), new Vector3(0, 0, -999), Quaternion.identity) as GameObject; 
		// The popup is spawned at z -999 and its ResultPopupManager is found among the children.
		// AddWinListeners then waits for that popup's event.
		resultPopup = popupObj.GetComponentInChildren<ResultPopupManager> ();
		StartCoroutine (AddWinListeners ());

	}

	private void ExitLevel ()
	{
		Debug.Log ("ExitLevel");

		// Time scale is reset to 1 so that the scene being loaded does not inherit a changed
		// scale.
		Time.timeScale = 1;
		LoadLevelAsync ("LevelSelection");
	}

	private void RestartLevel ()
	{
		Debug.Log ("RestartLevel");
		
		Time.timeScale = 1;
		LoadLevelAsync (SceneUtils.GetActiveSceneName());
	}

	private void LoseLevel()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		Debug.Log ("LoseLevel");
		
		// show popup
		GameObject popupObj = Instantiate(Resources.Load("ResultsPopups/LevelLostPopup", typeof(GameObject)), new Vector3(0, 0, -999), Quaternion.identity) as GameObject; 
		resultPopup = popupObj.GetComponentInChildren<ResultPopupManager> ();
		StartCoroutine (AddLoseListeners ());

	}

	private void EarnStars() {
		starsGained = LevelController.Instance.RhythmGController.StarsWon;

		int currentLevel = Persistence.Instance.GetCurrentLevel ();
		int currentWorld = Persistence.Instance.GetCurrentWorld ();

		// lastStars is written on every win, even when this result is below the level's best.
		Persistence.Instance.SetIntInSlot ("lastStars", starsGained);

		//persistir a este nivel las estrellas ganadas
		string starsId = "Level_" + currentWorld.ToString () + "_" + currentLevel.ToString () + "_Stars";
		prevStarsGained = Persistence.Instance.GetIntInSlot (starsId, -1, 0);
		if (starsGained > prevStarsGained) {
			Persistence.Instance.SetIntInSlot (starsId, starsGained);
		}
		
		Debug.Log ("Level complete! Stars earned: " + starsGained);

		// The previous total is rebuilt by subtracting the gain from the total read after the new
		// best was saved. For example, a total of 16 after a level went from 1 to 3 stars gives a
		// previous total of 14, which crosses 15.
		if (starsGained > prevStarsGained) {
			int totalStars = LevelsDataUtils.GetTotalStars ();
			int prevTotalStars = totalStars - (starsGained - prevStarsGained);
			// The checks are chained with else-if, so a win crossing both 15 and 30 reports only
			// the 15-star achievement.
			if(prevTotalStars < 15 && totalStars >= 15) {
				AchievementsManager.ReportAchievementProgress (AchievementsManager.ID_WIN_STARS_15, 100, null);
			} else if(prevTotalStars < 30 && totalStars >= 30) {
				AchievementsManager.ReportAchievementProgress (AchievementsManager.ID_WIN_STARS_30, 100, null);
			}
		}
	}

	private void EarnCoins()
	{
		int coinsGained = LevelController.Instance.RhythmGController.Coins;

		int currentLevel = Persistence.Instance.GetCurrentLevel ();
		int currentWorld = Persistence.Instance.GetCurrentWorld ();

		Persistence.Instance.SetIntInSlot ("lastCoins", coinsGained);

		Debug.Log ("Level complete! Coins earned: " + coinsGained);

		// money is read with Config's moneyStart, parsed as a float, as the default argument. The
		// coins are added and stored back, so 100 plus 12 coins stores 112. float.Parse throws if
		// moneyStart is not numeric text.
		float totalCoins = Persistence.Instance.GetFloatInSlot ("money", -1, float.Parse(Config.Instance.GetItem ("moneyStart", -1).ToString ()));
		totalCoins += coinsGained;
		Persistence.Instance.SetFloatInSlot ("money", totalCoins);
	}
	
	/// <summary>
	/// resultPopup must already be assigned. The coroutine waits frame by frame until its event
	/// exists, then subscribes the lose handler.
	/// </summary>
	IEnumerator AddLoseListeners(){
		Debug.Log("resultPopup: " + resultPopup);
		Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
		while(resultPopup.OnResultPopupEvent == null){
			Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
			yield return null;
		}
		Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
		resultPopup.OnResultPopupEvent.AddListener( OnLosePopupButtonClicked );
	}
	
	/// <summary>
	/// Same wait as for the lose popup, but it subscribes the win handler.
	/// </summary>
	IEnumerator AddWinListeners(){
		Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
		while(resultPopup.OnResultPopupEvent == null){
			Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
			yield return null;
		}
		Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
		resultPopup.OnResultPopupEvent.AddListener( OnWinPopupButtonClicked );
	}


	private void OnLosePopupButtonClicked(ResultPopupManager.ResultPopupEventType resultPopupEventType){
		Debug.Log ("OnLosePopupButtonClicked(" + resultPopupEventType + ")");
		switch (resultPopupEventType) {
		// On the lose popup, Back and Continue both return to level selection.
		case ResultPopupManager.ResultPopupEventType.Back:
			LoadLevelAsync ("LevelSelection");
			break;
		case ResultPopupManager.ResultPopupEventType.Replay:
			RestartLevel ();
			break;
		case ResultPopupManager.ResultPopupEventType.Continue:
			LoadLevelAsync ("LevelSelection");
			break;
		case ResultPopupManager.ResultPopupEventType.Revive:
			// Resumes the same run: the screen stays awake, pause is unblocked, and
			// endLevelProcessed is cleared so that the next finish is handled again.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			LevelController.Instance.ReviveAfterAd ();
			levelController.Hud.PauseButtons.UnblockPauseButton ();
			endLevelProcessed = false;
			break;
		}
	}

	private void OnWinPopupButtonClicked(ResultPopupManager.ResultPopupEventType resultPopupEventType){
		Debug.Log ("OnWinPopupButtonClicked(" + resultPopupEventType + ")");
		switch (resultPopupEventType) {
		case ResultPopupManager.ResultPopupEventType.Back:
			// While tutorial_shop is 0, Back goes to the Map instead of level selection.
			if(Persistence.Instance.GetInt("tutorial_shop", 0) == 0) {
				Debug.Log("Shop tutorial not seen");
				LoadLevelAsync ("Map");
			} else {
				LoadLevelAsync ("LevelSelection");
			}
			break;
		case ResultPopupManager.ResultPopupEventType.Replay:
			RestartLevel ();
			break;
		case ResultPopupManager.ResultPopupEventType.Continue:
			LevelWonContinue();
			break;
		case ResultPopupManager.ResultPopupEventType.Shop:
			LoadLevelAsync ("Shop");
			break;
		}
	}

	/// <summary>
	/// Chooses the next scene in this order. While tutorial_shop is 0, it goes to the Map. On the
	/// last level of the last world, it goes to StoryEnd when the level had under one star recorded
	/// before this win, and otherwise to the Map. At a world's last level, or when this win
	/// unlocked a world, it goes to the Map. When the next level has a dialog and was never played,
	/// it goes to level selection. Otherwise it loads the next level directly.
	/// </summary>
	private void LevelWonContinue() {
		int currentLevel = Persistence.Instance.GetCurrentLevel ();
		int currentWorld = Persistence.Instance.GetCurrentWorld ();
		// int.Parse throws if these Config values are not integer text.
		int cantLevels = int.Parse(Config.Instance.GetItem ("cantLevels", -1).ToString ());
		int cantWorlds = int.Parse(Config.Instance.GetItem ("cantWorlds", -1).ToString ());

		Debug.Log("OnContinueBtnClicked");
		Debug.Log("currentWorld: " + currentWorld + " - currentLevel: " + currentLevel);
		Debug.Log("LevelsDataUtils.HasDialog(currentWorld, currentLevel + 1): " + LevelsDataUtils.HasDialog(currentWorld, currentLevel + 1));
		Debug.Log("HasUnlockedNewWorld(): " + HasUnlockedNewWorld());

		if(Persistence.Instance.GetInt("tutorial_shop", 0) == 0) {
			Debug.Log("Shop tutorial not seen");
			LoadLevelAsync ("Map");
		} else if (currentWorld == cantWorlds && currentLevel == cantLevels) {
			if(prevStarsGained < 1) {
				LoadLevelAsync ("StoryEnd");
			} else {
				LoadLevelAsync ("Map");
			}
		} else if(currentLevel == cantLevels || HasUnlockedNewWorld()) {
			LoadLevelAsync ("Map");
		} else if(LevelsDataUtils.HasDialog(currentWorld, currentLevel + 1) && !LevelsDataUtils.AlreadyPlayedLevel(currentWorld, currentLevel + 1)) {
			LoadLevelAsync ("LevelSelection");
		} else {
			// The level is always in the same world here, because world ends were caught by the
			// earlier branches.
			DoLoadLevel(currentWorld, currentLevel + 1);
		}
	}

	private void DoLoadLevel(int world, int nroLevel) {
		Persistence.Instance.SetCurrentLevel (nroLevel); //sirve para cuando termine el juego, vuelva al "last level played"
		string levelSceneName = GetLevelSceneName(world, nroLevel);
		Debug.Log ("levelSceneName: " + levelSceneName);

		// For world 1, level 3 the key is "Level_1_3_played". It is set to 1 before the scene
		// starts loading.
		string levelPlayedId = "Level_" + world.ToString () + "_" + nroLevel.ToString () + "_played";
		Persistence.Instance.SetIntInSlot (levelPlayedId, 1);
		
		LoadLevelAsync (levelSceneName);
	}
	
	private string GetLevelSceneName(int world, int level) {
		// Inside the Gameplay scene every level reuses that scene, so the Config lookup is
		// skipped.
		if(SceneUtils.GetActiveSceneName()=="Gameplay"){
			return "Gameplay";
		}
		int cantLevels = int.Parse(Config.Instance.GetItem ("cantLevels", -1).ToString ());
		// Flattens world and level into a zero-based index into levelsData. With 10 levels per
		// world, world 2 level 3 gives (2-1)*10+3-1 = 12.
		int realLevelId = (world - 1) * cantLevels + level - 1;
		return Config.Instance.GetItem("levelsData", -1)[realLevelId]["runnerSceneName"].ToString();
	}

	private bool HasUnlockedNewWorld() {
		// Only a new best can unlock a world. The loop checks worlds from 1 up and returns true as
		// soon as the gain moved the total across a threshold; for example, a threshold of 20 and
		// a total going from 18 to 21 returns true.
		if (starsGained > prevStarsGained) {
			int currentTotalStars = LevelsDataUtils.GetTotalStars();
			int prevTotalStars = currentTotalStars - (starsGained - prevStarsGained);
			int cantWorlds = int.Parse(Config.Instance.GetItem("cantWorlds", -1).ToString());
			for(int world = 1; world <= cantWorlds; world++) {
				int starsToUnlockWorld = LevelsDataUtils.GetStarsToUnlockWorld(world);
				Debug.Log("prevTotalStars:" + prevTotalStars + " - currentTotalStars: " + currentTotalStars + " - starsToUnlockWorld[" + world + "]: " + starsToUnlockWorld);
				if(prevTotalStars < starsToUnlockWorld && currentTotalStars >= starsToUnlockWorld) {
					return true;
				}
			}
		}
		return false;
	}
}
