/*
 * Handles the end of a gameplay level: setStars stores the result and opens the win popup, and
 * Lose opens the lose popup. Each popup is instantiated from Resources, and its ResultPopupManager
 * is cached in resultPopup. A coroutine then polls every frame until that manager's
 * OnResultPopupEvent exists, and only then attaches the win or lose handler. The handlers turn the
 * popup's event type into a scene load, a revive call or LevelWonContinue. LevelWonContinue picks
 * the next scene from persisted progress, the shop tutorial flag and world unlock thresholds.
 * setStars must run before any Continue so that starsGained and prevStarsGained hold this run's
 * values.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

public class GameplayScreenManager : UIScreenManager
{
	/// <summary>
	/// World and level are captured once in Start and are used only to build the per-level stars
	/// key in setStars.
	/// </summary>
	private int currentLevel;
	private int currentWorld;
	
	/// <summary>
	/// This run's result and the stored best before it; HasUnlockedNewWorld and the StoryEnd branch
	/// of LevelWonContinue compare them.
	/// </summary>
	private int starsGained;
	private int prevStarsGained;

    private ResultPopupManager resultPopup;

    public override void Start ()
    {
		base.Start ();

		LevelsDataUtils.GetCurrentWorldAndLevel(out currentWorld, out currentLevel);
    }

	public void setStars(int value){
		string key = "Level_" + currentWorld+ "_" + currentLevel + "_Stars";
		// The stored best is read before anything is written, so the comparison below sees the old
		// value.
		prevStarsGained = Persistence.Instance.GetIntInSlot(key, -1, 0); // 0 default value

		starsGained = value;

		// Values above 3 neither save nor open a popup. For 0 to 3, lastStars is always
		// overwritten, but the per-level best only rises: a best of 1 and a new 3 stores 3, while
		// a best of 3 and a new 2 leaves 3.
		if(starsGained <= 3){ // 4 means zero stars
			Persistence.Instance.SetIntInSlot("lastStars", starsGained, -1);
			if(starsGained > prevStarsGained){
				Persistence.Instance.SetIntInSlot(key, starsGained, -1);
			}
			
			Debug.Log("Level complete! Stars earned: " + starsGained);
			Win();
		}
	}

    public void Lose()
    {
        // The popup is spawned at z -999, and the ResultPopupManager found in its children
        // replaces any popup cached earlier in resultPopup.
        GameObject resultScreenGObj = Instantiate(Resources.Load("ResultsPopups/LevelLostPopup", typeof(GameObject)),
                                                  new Vector3(0, 0, -999),
                                                  Quaternion.identity) as GameObject;
        resultPopup = resultScreenGObj.GetComponentInChildren<ResultPopupManager>();

        StartCoroutine(AddLoseListeners());
    }

    private void Win()
    {
        GameObject resultScreenGObj = Instantiate(Resources.Load("ResultsPopups/LevelWonPopup", typeof(GameObject)),
                                                  new Vector3(0, 0, -999),
                                                  Quaternion.identity) as GameObject;
        resultPopup = resultScreenGObj.GetComponentInChildren<ResultPopupManager>();

        StartCoroutine(AddWinListeners());
    }

    private IEnumerator AddLoseListeners ()
    {
        Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
        
        // AddListener on a null event would throw, so this yields one frame at a time until the
        // popup has created its event; if it never does, the coroutine keeps waiting.
        while (resultPopup.OnResultPopupEvent == null)
        {
            Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
            yield return null;
        }
        
        Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
        resultPopup.OnResultPopupEvent.AddListener(OnLosePopupButtonClicked);
    }

    private IEnumerator AddWinListeners ()
    {
        Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
        
        while (resultPopup.OnResultPopupEvent == null)
        {
            Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
            yield return null;
        }
        
        Debug.Log("resultPopup.OnResultPopupEvent: " + resultPopup.OnResultPopupEvent);
        resultPopup.OnResultPopupEvent.AddListener(OnWinPopupButtonClicked);
    }

    /// <summary>
    /// The Continue case reuses the win's next-level logic, and Revive passes control back to
    /// LevelController after the popup's rewarded ad.
    /// </summary>
    private void OnLosePopupButtonClicked(ResultPopupManager.ResultPopupEventType resultPopupEventType)
    {
        Debug.Log("OnLosePopupButtonClicked(" + resultPopupEventType + ")");
        
        switch (resultPopupEventType)
        {
            case ResultPopupManager.ResultPopupEventType.Back:
                LoadLevelAsync("LevelSelection");
                break;
            
            case ResultPopupManager.ResultPopupEventType.Replay:
                LoadLevelAsync(SceneUtils.GetActiveSceneName());
                break;
            
            case ResultPopupManager.ResultPopupEventType.Continue:
                LevelWonContinue();
                break;

            case ResultPopupManager.ResultPopupEventType.Revive:
                LevelController.Instance.ReviveAfterAd();
                break;
        }
    }

    private void OnWinPopupButtonClicked(ResultPopupManager.ResultPopupEventType resultPopupEventType)
    {
        Debug.Log("OnWinPopupButtonClicked(" + resultPopupEventType + ")");

        switch (resultPopupEventType)
        {
            case ResultPopupManager.ResultPopupEventType.Back:
                // While the shop tutorial flag is still 0, Back goes to Map instead of
                // LevelSelection.
                if (Persistence.Instance.GetInt("tutorial_shop", 0) == 0)
                {
                    Debug.Log("Shop tutorial not seen");
                    LoadLevelAsync("Map");
                }
                else
                {
                    LoadLevelAsync("LevelSelection");
                }
                break;
            
            case ResultPopupManager.ResultPopupEventType.Replay:
                LoadLevelAsync(SceneUtils.GetActiveSceneName());
                break;

            case ResultPopupManager.ResultPopupEventType.Continue:
                LevelWonContinue();
                break;
        }
    }

	/// <summary>
	/// Reads world and level from Persistence rather than from the fields set in Start. Branch
	/// order matters: the tutorial check comes first. Next, finishing the last level of the last
	/// world with no earlier stars goes to StoryEnd. After that, the last level of any world or a
	/// newly crossed world threshold goes to Map. Then a next level that has an unplayed dialog
	/// goes to LevelSelection. Otherwise the next level loads directly.
	/// </summary>
	private void LevelWonContinue(){
		int level = Persistence.Instance.GetCurrentLevel();
		int world = Persistence.Instance.GetCurrentWorld();
		// int.Parse throws if either config value is not an integer.
		int cantLevels = int.Parse(Config.Instance.GetItem("cantLevels").ToString());
		int cantWorlds = int.Parse(Config.Instance.GetItem("cantWorlds").ToString());

		Debug.Log("OnContinueBtnClicked");
		
		Debug.Log("currentWorld: " + world + " - currentLevel: " + level);
		Debug.Log("LevelsDataUtils.HasDialog(currentWorld, currentLevel + 1): " + LevelsDataUtils.HasDialog(world, level + 1));
		Debug.Log("HasUnlockedNewWorld(): " + HasUnlockedNewWorld());

        if (Persistence.Instance.GetInt("tutorial_shop", 0) == 0)
        {
            Debug.Log("Shop tutorial not seen");
            LoadLevelAsync("Map");
        }
		else if(world == cantWorlds && level == cantLevels && prevStarsGained < 1){
			LoadLevelAsync("StoryEnd");
		}
		else if(level == cantLevels || HasUnlockedNewWorld()){
			LoadLevelAsync("Map");
		}
		else if(LevelsDataUtils.HasDialog(world, level+1) && !LevelsDataUtils.AlreadyPlayedLevel(world, level+1)){
			LoadLevelAsync("LevelSelection");
		}
		else{
			DoLoadLevel(world, level+1);
		}
	}

	private bool HasUnlockedNewWorld(){
		// Only a result better than the stored best can raise the total, so otherwise no world can
		// have been unlocked.
		if(starsGained > prevStarsGained)
		{
			int currentTotalStars = LevelsDataUtils.GetTotalStars();
			// Example: total 20, old best 1 and new 3 give a previous total of 18. A world needing
			// 19 lies between them and returns true; a world needing 18 does not, since 18 is not
			// below 18.
			int prevTotalStars = currentTotalStars - (starsGained-prevStarsGained);

			// Worlds are checked from 1 through cantWorlds inclusive, and the first threshold
			// crossed ends the loop.
			for (int i = 1, len = int.Parse(Config.Instance.GetItem("cantWorlds").ToString()); i <= len; i++)
			{
				int starsToUnlockWorld = LevelsDataUtils.GetStarsToUnlockWorld(i);
				
				Debug.Log("prevTotalStars:" + prevTotalStars + " - currentTotalStars: " + currentTotalStars + " - starsToUnlockWorld[" + i + "]: " + starsToUnlockWorld);
				
				if (prevTotalStars < starsToUnlockWorld && currentTotalStars >= starsToUnlockWorld)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Stores the target world and level so they are the persisted current values when the Gameplay
	/// scene loads.
	/// </summary>
	private void DoLoadLevel(int world, int nroLevel){
		Persistence.Instance.SetCurrentWorld(world);
		Persistence.Instance.SetCurrentLevel(nroLevel);
		LoadLevelAsync("Gameplay");
	}
}
