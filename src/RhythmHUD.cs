/*
 * Mirrors RhythmGameController state on the HUD by polling it each frame rather than through
 * events. Start needs LevelController to have already built the controller. It wires up the meter
 * clip, its right/wrong feedback clips, three star clips per meter, the coin and combo counters,
 * powerup buttons and pause buttons. Update then compares the controller's meter, coins and combo
 * with cached copies and plays a sequence only when a value changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class RhythmHUD : MonoBehaviour {

	public IngamePauseButtons PauseButtons {
		get {
			return pauseButtons;
		}
	}

	/// <summary>
	/// Each meter clip has one sequence per whole percent, named by the number itself, such as
	/// "37".
	/// </summary>
	private MovieClip[] rhythmMeterMCs;

	/// <summary>
	/// Laid out as meter * 3 + star, so star j of meter n is at n*3 + j and is judged against
	/// StarsPct[j].
	/// </summary>
	private MovieClip[] starsMc;
		
	/// <summary>
	/// Every per-meter array is sized by this count.
	/// </summary>
	private int numRhythmMeters;
	
	// Contains the animations that represent the rhythm action meter right feedback 
	private MovieClip[] rhythmMeterActionRightFeedbackMCs;
	// Contains the animations that represent the rhythm action meter wrong feedback 
	private MovieClip[] rhythmMeterActionWrongFeedbackMCs;

	private MovieClip coinsContainerMc;
	private BitmapText currentCoinsBmpTxt;
	// Current HUD value
	// It is changed only after the animation is not playing anymore
	private int numCoins;

	private MovieClip comboContainerMc;
	// Current HUD value
	// It is changed only after the animation is not playing anymore
	private int numCombo;
	private BitmapText currentComboBmpTxt;

	
	private RhythmGameConfig rhythmGameConfig;
	private RhythmGameController rhythmGameController;
	
	// Previous rhythm meter pct
	private uint prevPct;
	// Version of prevPct that uses a float instead of an uint,
	// used to check for meter increase/decrease
	private float prevPctFloat;
	
	private Animated canvasAnimation;
	
	private RunnerCanvas canvas;

	private IngamePauseButtons pauseButtons;

	/// <summary>
	/// Callers pass a rounded whole number, so pct.ToString() gives names like "50" rather than
	/// "49.6". A star flips only when prevPct and pct fall on opposite sides of its threshold. With
	/// thresholds 1/50/99, going from 49 to 50 plays "won" on star 1 only.
	/// </summary>
	private void SetRhythmMetersPct(float pct) {
		string seq = pct.ToString();
		for (int i=0; i<numRhythmMeters; ++i) {
			rhythmMeterMCs[i].setSequence(seq, false, true);

			// Check for star states
			for (int j=0; j<3; j++) {
				int idx = i*3 + j;
				if (prevPct < rhythmGameController.StarsPct[j] && pct >= rhythmGameController.StarsPct[j]) {
					Debug.Log("Star[" + j + "] won");	
					starsMc[idx].setSequence("won", false, true);
				}
				else if (prevPct >= rhythmGameController.StarsPct[j] && pct < rhythmGameController.StarsPct[j]) {
					Debug.Log("Star[" + j + "] lost");
					starsMc[idx].setSequence("lost", false, true);
				}
			}
		}
	}

	/// <summary>
	/// Plays the one-shot "show" on every meter's feedback clip. Update calls this on each frame
	/// the meter rose.
	/// </summary>
	private void PlayMeterFeedbackRightAnimation() {
		for (int i=0; i<numRhythmMeters; ++i) {
			rhythmMeterActionRightFeedbackMCs[i].setSequence("show", false, true);
		}
	}
	
	private void PlayMeterFeedbackWrongAnimation() {
		for (int i=0; i<numRhythmMeters; ++i) {
			rhythmMeterActionWrongFeedbackMCs[i].setSequence("show", false, true);
		}
	}

	// Use this for initialization
	void Start () {
		Debug.Log("RhythmHUD-START");
		GameObject[] rhythmMeters = GameObject.FindGameObjectsWithTag("RhythmMeter");
		foreach (GameObject gObj in rhythmMeters) {
			Debug.Log("One rhythmMeter: " + gObj.name);
		}

		// Fails if LevelController has not yet created the controller, since every later read goes
		// through it.
		rhythmGameController = LevelController.Instance.RhythmGController;
		rhythmGameConfig = GetComponent<RhythmGameConfig>();
		canvas = UnityEngine.Object.FindObjectOfType<RunnerCanvas>();

		Debug.Log("rhythmGameController: " + rhythmGameController);
		Debug.Log("rhythmGameConfig: " + rhythmGameConfig);
		Debug.Log("canvas: " + canvas);

		// Prev rhythm meter pct is based on the controller's value
		prevPct = (uint)Mathf.Round(rhythmGameController.RhythmMeterPct);
		prevPctFloat = rhythmGameController.RhythmMeterPct;

		// Rhythm
		numRhythmMeters = 1;
		rhythmMeterMCs = new MovieClip[numRhythmMeters];
		rhythmMeterActionRightFeedbackMCs = new MovieClip[numRhythmMeters];
		rhythmMeterActionWrongFeedbackMCs = new MovieClip[numRhythmMeters];

		for (int i=0; i<numRhythmMeters; ++i) {
			// Every meter slot refers to the single meter clip on the canvas.
			rhythmMeterMCs[i] = canvas.rhythmMeterMC;

			// Rhythm meter action <- right feedback
			GameObject rhythmMeterActionRightFeedback = GameObjectUtils.FindChild(rhythmMeterMCs[i].gameObject, "action_right");
			Debug.Log("rhythmMeterActionRightFeedback[" + i + "]: " + rhythmMeterActionRightFeedback);
			MovieClip rightFeedbackMC = rhythmMeterActionRightFeedback.GetComponent<MovieClip>();
			// A MovieClip is added when missing, so the "hide" and later "show" calls always have
			// a target.
			if (rightFeedbackMC == null) {
				Debug.Log("Adding MovieClip");
				rightFeedbackMC = rhythmMeterActionRightFeedback.AddComponent<MovieClip>();
			}
			Debug.Log("rhythmMeterActionRightFeedbackMCs[" + i + "]: " + rightFeedbackMC);
			rhythmMeterActionRightFeedbackMCs[i] = rightFeedbackMC;
			rightFeedbackMC.setSequence("hide", false, true);

			// Rhythm meter action <- wrong feedback
			GameObject rhythmMeterActionWrongFeedback = GameObjectUtils.FindChild(rhythmMeterMCs[i].gameObject, "action_wrong");
			MovieClip wrongFeedbackMC = rhythmMeterActionWrongFeedback.GetComponent<MovieClip>();
			if (wrongFeedbackMC == null) {
				wrongFeedbackMC = rhythmMeterActionWrongFeedback.AddComponent<MovieClip>();
			}
			rhythmMeterActionWrongFeedbackMCs[i] = wrongFeedbackMC;
			wrongFeedbackMC.setSequence("hide", false, true);
		}

		// starsMc is still null at this point. Because prevPct equals pct, neither star branch in
		// SetRhythmMetersPct runs and the array is not touched.
		SetRhythmMetersPct(prevPct);

		starsMc = new MovieClip[3*numRhythmMeters];

		for (int n=0; n<numRhythmMeters; n++) {
			
			GameObject rhythmMeter = rhythmMeterMCs[n].gameObject;
			
			for (int i=0; i<3; i++) {
				// Each star is looked up by the relative path "RhythmMeter/star_1" to "star_3"
				// under the meter object.
				GameObject star = rhythmMeter.transform.Find("RhythmMeter/star_" + (i+1)).gameObject;
				Debug.Log("Star " + i + " object: " + star.name);
				if (star.GetComponent<MovieClip>() == null) {
					star.AddComponent<MovieClip>();
				}
				int idx = n*3 + i;
				starsMc[idx] = star.GetComponent<MovieClip>();
				// Start sets each star's state directly to "won" or "empty", so no transition
				// animation plays at level start.
				uint pct = (uint)Mathf.Round(rhythmGameController.RhythmMeterPct);
				if (pct >= rhythmGameController.StarsPct[i]) {
					starsMc[idx].setSequence("won", false, true);
				}
				else {
					starsMc[idx].setSequence("empty", false, true);
				}
			}
		}

		// Coins
		GameObject coinsContainer = GameObject.FindWithTag("CoinsContainer");
		coinsContainerMc = coinsContainer.GetComponent<MovieClip>();
		coinsContainerMc.setSequence("idle", false, true);

		currentCoinsBmpTxt = BitmapText.Create(GameObjectUtils.FindChild(coinsContainer, "current_coins_bitmaptxt"));
		// numCoins starts equal to the controller's count, so Update plays "grabbed" only for
		// coins earned later.
		numCoins = rhythmGameController.Coins;
		Debug.Log("numCoins: " + numCoins);
		SetCurrentCoinsText(numCoins);

		// Combo
		GameObject comboContainer = GameObject.FindWithTag("ComboContainer");
		currentComboBmpTxt = BitmapText.Create(GameObjectUtils.FindChild(comboContainer, "combo_value_bitmaptxt"));
		Debug.Log("comboContainer: " + comboContainer);
		comboContainerMc = comboContainer.GetComponent<MovieClip>();
		comboContainerMc.setSequence("nocombo", false, true);
		numCombo = rhythmGameController.Combo;
		SetCurrentComboText(numCombo);

		// Retrieve the Powerup cards (power up slots) and create the powerup objects that will handle each of them
		GameObject[] powerupSlotGObjs = GameObject.FindGameObjectsWithTag("PowerupSlot");
		foreach (GameObject powerupBtnGObj in powerupSlotGObjs) {
			Debug.Log("powerupBtnGObj: " + powerupBtnGObj.name);
			// Only slots whose names start with "Powerup" are wired. Other objects with this tag
			// are skipped.
			if (powerupBtnGObj.name.StartsWith("Powerup")) {
				PowerupButton powerupBtn = powerupBtnGObj.GetComponent<PowerupButton>();
				powerupBtn.AddOnClickCallback(OnPowerupButtonClicked);

				Debug.Log("powerupBtn " + powerupBtn.name + " - powerupBtn.SlotNumber: " + powerupBtn.SlotNumber + " - powerupBtn.PowerupNumber: " + powerupBtn.PowerupNumber);
				// The manager builds the powerup for this slot and number. The button keeps it so
				// that OnPowerupButtonClicked can call Activate on it.
				powerupBtn.SetPowerup(LevelController.Instance.SimplePowerupsMgr.AddPowerup(powerupBtn.SlotNumber, powerupBtn.PowerupNumber));
				powerupBtn.Initialize();
			}
		}
		LevelController.Instance.SimplePowerupsMgr.InitializeHUD(rhythmMeterMCs[0]);

		// Animated
		canvasAnimation = canvas.GetComponent<Animated>();
		// The canvas starts with everything hidden. Show later plays "AllEnter".
		canvasAnimation.PlayAnimation("AllHidden");

		// Buttons
		pauseButtons = canvas.GetComponent<IngamePauseButtons>();
		pauseButtons.OnPauseMenuEvent.AddListener(OnPauseMenuButtonClicked);

		Debug.Log("pauseButtons.OnPauseMenuEvent: " + pauseButtons.OnPauseMenuEvent);
	}
	
	public void ShowReadyGo() {
		canvas.ShowReadyGo();
	}
	
	/// <summary>
	/// Only Pause and Unpause are forwarded to LevelController. Any other event type is ignored.
	/// </summary>
	private void OnPauseMenuButtonClicked(IngamePauseButtons.PauseMenuEventType pauseMenuEventType) {
		Debug.Log("OnPauseMenuButtonClicked(" + pauseMenuEventType + ")");

		switch(pauseMenuEventType) {
			case IngamePauseButtons.PauseMenuEventType.Pause:
				LevelController.Instance.TogglePause(true);
				break;
			case IngamePauseButtons.PauseMenuEventType.Unpause:
				LevelController.Instance.TogglePause(false);
				break;
		}
	}
	
	/// <summary>
	/// Only logs. Nothing is animated out.
	/// </summary>
	public void Hide() {
		Debug.Log("HIDING HUD!");
	}
	
	public void Show() {
		Debug.Log("SHOWING HUD! - CurrentAnimation: " + canvasAnimation.CurrentAnimation);
		canvasAnimation.PlayAnimation("AllEnter");
	}
	
	private void OnPowerupButtonClicked(PowerupButton clickedPowerup) {
		clickedPowerup.Powerup.Activate();
	}

	/// <summary>
	/// Sets the starting value with the "idle" sequence. SetNewCoinsText plays "grabbed" instead,
	/// for coins gained during play.
	/// </summary>
	private void SetCurrentCoinsText(int numCoins) {
		Debug.Log("SetCurrentCoinsText: " + numCoins);
		
		if (currentCoinsBmpTxt != null) {
			currentCoinsBmpTxt.SetText(numCoins.ToString());
		}
		
		coinsContainerMc.setSequence("idle", false, true);
	}
	
	private void SetNewCoinsText(int numCoins) {
		if (currentCoinsBmpTxt != null) {
			currentCoinsBmpTxt.SetText(numCoins.ToString());
		}
		
		coinsContainerMc.setSequence("grabbed", false, true);
	}

	/// <summary>
	/// Below 2 the text is left as it was and only the "nocombo" sequence shows, so a single hit
	/// shows no combo.
	/// </summary>
	private void SetCurrentComboText(int numCombo) {
		if (numCombo >= 2) {
			if (currentComboBmpTxt != null) {
				currentComboBmpTxt.SetText(numCombo.ToString());
			}
			comboContainerMc.setSequence("idle", false, true);
		}
		else {
			comboContainerMc.setSequence("nocombo", false, true);
		}
	}
	
	/// <summary>
	/// Any value under 2 here means the combo dropped, since the controller only resets it to 0 or
	/// raises it by one. That plays "canceled", with its last flag false, unlike the other calls.
	/// </summary>
	private void SetNewComboText(int numCombo) {
		if (numCombo >= 2) {
			if (currentComboBmpTxt != null) {
				currentComboBmpTxt.SetText(numCombo.ToString());
			}
			comboContainerMc.setSequence("newvalue", false, true);
		}
		else {
			comboContainerMc.setSequence("canceled", false, false);
		}
	}

	// Update is called once per frame
	void Update () {
		// Main rhythm bar feedback
		float currPct = rhythmGameController.RhythmMeterPct;
		// Rounds before comparing, so moving from 49.6 to 50.2 keeps pct at 50 and skips the meter
		// and star update.
		uint pct = (uint)Mathf.Round(currPct);
		if (pct != prevPct) {
			SetRhythmMetersPct(pct);
		}
		prevPct = pct;

		// Action feedback
		if (currPct > prevPctFloat)
			PlayMeterFeedbackRightAnimation();
		else if (currPct < prevPctFloat)
			PlayMeterFeedbackWrongAnimation();
		prevPctFloat = currPct;

		// Coins
		if (rhythmGameController.Coins != numCoins) {
			numCoins = rhythmGameController.Coins;
			SetNewCoinsText(numCoins);
		}

		// Combo
		if (rhythmGameController.Combo != numCombo) {
			numCombo = rhythmGameController.Combo;
			SetNewComboText(numCombo);
		}

		// Once the "canceled" sequence has finished, the container returns to "nocombo".
		if (numCombo <= 2 && comboContainerMc.isSequenceComplete("canceled")) {
			comboContainerMc.setSequence("nocombo", false, true);
		}
	}

	public void BlockInput() {
		canvas.BlockInput();
	}

	public void UnblockInput() {
		canvas.UnblockInput();
	}
}
