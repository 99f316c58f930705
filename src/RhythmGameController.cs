using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class RhythmGameController {	

	public static RhythmGameController Instance;

	public float RhythmMeterPct {
		get {
			return rhythmMeterPct;
		}
		set {
			// Clamps every write to 0..100, so a gain at 100 or a drain below 0 is silently
			// absorbed; Update treats exactly 0 as death.
			rhythmMeterPct = value <= 0 ? 0 : (value >= 100 ? 100 : value);
		}
	}
	private float rhythmMeterPct = 50; 

	public bool PlayerAlive {
		get {
			return playerAlive;
		}
	}	

	public int Coins {
		get {
			return coins;
		}
	}	

	public int Combo {
		get {
			return combo;
		}
	}

	public int StarsWon {
		get {
			// Rounds before comparing, so 0.5 already counts as 1 and earns the first star; 98.5
			// rounds to 99 and earns the third.
			uint pct = (uint)Mathf.Round(RhythmMeterPct);

			int starsWon = 0;
			// Walks the three thresholds in StarsPct; with 1, 50 and 99 a meter of 60 gives 2
			// stars.
			for (int i=0; i<3; i++) {
				if (pct >= StarsPct[i])
					starsWon++;
			}
			return starsWon;
		}
	}
	
	public uint[] StarsPct {
		get {
			return starsPct;
		}
	}

	private SideRhythmController leftController;
	private SideRhythmController rightController;

	private RhythmGameConfig rhythmGameConfig;

	// Animations pools
	private Dictionary<RhythmActionView.ActionViewType, List<RhythmActionView>> animationPools;
	private Dictionary<RhythmActionView.ActionViewType, int> nextElementIdxs;

	private ActionsFeedbackManager actionsFeedbackManager;

	private Camera canvasNativeCamera;

	private uint[] starsPct;

	private TrailRenderer holdIndicatorTrail;
	// Holding your finger down without pause -> show the trail renderer on the player,
	// so you know that it is enough, without taking down your finger
	private MovieClip holdIndicatorMC;
	private Transform trailRendererParentOnPlayer;
	private Vector3 trailRendererLocalPositionInParent;
	private bool hasToShowHoldIndicator;

	// Gaining coins on hold
	private float lastTimeHoldCoinEarned;
	// Gaining combo on hold
	private float lastTimeHoldComboEarned;
	// Keeping track the current time in the controller.
	// It seems that it's easier to keep track of it here and not on LevelController,
	// since the later has to pass it down to this class anyway
	private float currentTimeMs;


	private RunnerCanvas canvas;

	private bool playerAlive;
	
	private int coins;

	private int combo;

	private Dictionary<AudioFeedback.Action, AudioFeedback> audioFeedbacks;

	public RhythmGameController(RhythmGameConfig rhythmGameConfig) {
		Debug.Log("NEW RhythmGameController(rhythmGameConfig: " + rhythmGameConfig + ")");

		Instance = this;

		// Star thresholds are ascending percentages of the meter; RhythmHUD compares against these
		// same values to play won and lost animations.
		starsPct = new uint[3];
		starsPct[0] = 1;
		starsPct[1] = 50;
		starsPct[2] = 99;

		this.rhythmGameConfig = rhythmGameConfig;

		// Animations fetching - two steps:
		// Creation of the animation pools (one pool per Type - one Type per Spot)
		animationPools = new Dictionary<RhythmActionView.ActionViewType, List<RhythmActionView>>();
		nextElementIdxs = new Dictionary<RhythmActionView.ActionViewType, int>();
		// Every enum value gets an empty pool and a zero index, so later lookups by type never
		// miss a key.
		foreach (RhythmActionView.ActionViewType type in System.Enum.GetValues (typeof(RhythmActionView.ActionViewType))) {
			animationPools.Add(type, new List<RhythmActionView>());
			nextElementIdxs.Add(type, 0);
		}

		// Fetching all animations available in the scene
		RhythmActionView[] animations = Object.FindObjectsOfType<RhythmActionView>();
		foreach (RhythmActionView animation in animations) {
			List<RhythmActionView> pool = null;
			// Only views whose type has a pool are kept; every view is deactivated either way so
			// none shows until handed out.
			animationPools.TryGetValue(animation.type, out pool);
			if (pool != null) {
				pool.Add(animation);
			}
			animation.gameObject.SetActive(false);
		}
		
		// LevelController.Instance must already exist, and the scene must hold the tagged hold
		// feedback object, a TrailRenderer and a MovieClip, or construction throws.
		canvasNativeCamera = LevelController.Instance.CanvasCamera.NativeCamera;

		holdIndicatorTrail = GameObject.FindWithTag("RunnerLayerHoldActionFeedback").GetComponentInChildren<TrailRenderer>();
		holdIndicatorTrail.Clear();
		// The trail's original parent and local offset are saved so it can be detached and later
		// snapped back to the same spot on the player.
		trailRendererParentOnPlayer = holdIndicatorTrail.gameObject.transform.parent;
		trailRendererLocalPositionInParent = holdIndicatorTrail.gameObject.transform.localPosition;
		hasToShowHoldIndicator = false;
		
		holdIndicatorMC = trailRendererParentOnPlayer.GetComponentInChildren<MovieClip>();
		holdIndicatorMC.setSequence("show", true, true);
		holdIndicatorMC.gameObject.SetActive(false);

		// Set starting rhythm meter value
		RhythmMeterPct = rhythmGameConfig.startingRhythmMeterPct;

		// Controllers
		leftController = new SideRhythmController(RhythmAction.Side.Left, rhythmGameConfig, this);
		rightController = new SideRhythmController(RhythmAction.Side.Right, rhythmGameConfig, this);

		audioFeedbacks = new Dictionary<AudioFeedback.Action, AudioFeedback>();
		GameObject[] audioFeedbackGObjs = GameObject.FindGameObjectsWithTag("AudioFeedback");
		foreach (GameObject gObj in audioFeedbackGObjs) {
			AudioFeedback audioFeedback = gObj.GetComponent<AudioFeedback>();
			// One AudioFeedback per action; a later object with the same action replaces the
			// earlier one.
			audioFeedbacks[audioFeedback.action] = audioFeedback;
		}

		coins = 0;
		currentTimeMs = lastTimeHoldCoinEarned = 0;
		combo = 0;
		lastTimeHoldComboEarned = 0;
		playerAlive = true;

		canvas = UnityEngine.Object.FindObjectOfType<RunnerCanvas>();
		actionsFeedbackManager = UnityEngine.Object.FindObjectOfType<ActionsFeedbackManager>();
	}

	//
	// Action results
	//

	public void OnActionResult(RhythmAction action, RhythmAction.Result result, IndividualTouchAction touch, RhythmAction.Side side) {
		// The meter gain multiplier; only the powerup checks in the Perfect and Right branches
		// raise it to 2.
		float factor = 1;

		switch (result) {
			case RhythmAction.Result.Perfect: 
				// Plonk feedback
				// Note: there is no Plonk for Hold action
				if (action is RhythmAction_SingleAction) {
					if (actionsFeedbackManager != null)
						actionsFeedbackManager.OnActionPerfect();
					// Status feedback
					showActionFeedback(action, result, touch, side);
				}
				// Coin
				if (action.coinValue == RhythmAction.CoinValue.Coin) {
					earnCoin(action);
				}
				// Combo
				increaseCombo(action);
				// Audio feedback
				playAudioFeedback(action, result);
				// Simple Powerups
				if (LevelController.Instance.SimplePowerupsMgr.IsActive<SimplePowerup_ExtraMeterGain>()) {
					Debug.Log("Double meter gain");
					factor = 2.0f;
				}
				// Meter update
				RhythmMeterPct += rhythmGameConfig.meterGainOnPerfect.Evaluate(RhythmMeterPct * 0.01f) * action.BaseMeterDeltaPct * factor;
				break;

			case RhythmAction.Result.Right: 
				// Plonk feedback
				// Note: there is no Plonk for Hold action
				if (action is RhythmAction_SingleAction) {
					if (actionsFeedbackManager != null)
						actionsFeedbackManager.OnActionGood();
					// Status feedback
					showActionFeedback(action, result, touch, side);
				}
				// Coin
				if (action.coinValue == RhythmAction.CoinValue.Coin) {
					earnCoin(action);
				}
				// Combo
				increaseCombo(action);
				// Audio feedback
				playAudioFeedback(action, result);
				// Simple Powerups
				if (LevelController.Instance.SimplePowerupsMgr.IsActive<SimplePowerup_ExtraMeterGain>()) {
					Debug.Log("Double meter gain");
					factor = 2.0f;
				}
				// Meter update
				RhythmMeterPct += rhythmGameConfig.meterGainOnRight.Evaluate(RhythmMeterPct * 0.01f) * action.BaseMeterDeltaPct * factor;
				break;

			// With the shield active a miss costs nothing: combo and meter stay as they are.
			case RhythmAction.Result.Missed: 
				// Simple Powerups
				if (LevelController.Instance.SimplePowerupsMgr.IsActive<SimplePowerup_Shield>()) {
					Debug.Log("Saved by shield");
				}
				else {
					// Plonk feedback
					// Note: there is no Plonk for Hold action
					if (action is RhythmAction_SingleAction) {
						if (actionsFeedbackManager != null)
							actionsFeedbackManager.OnActionMiss();
						LevelController.Instance.Player.OnActionMiss();
						// No status feedback
					}
					// Combo
					cancelCombo();
					// Meter update
					RhythmMeterPct -= rhythmGameConfig.meterDrainOnWrong.Evaluate(RhythmMeterPct * 0.01f) * action.BaseMeterDeltaPct;
					// No audio feedback
				}
				break;

			case RhythmAction.Result.Finished:
				break;

			case RhythmAction.Result.Wrong:
				// Simple Powerups
				if (LevelController.Instance.SimplePowerupsMgr.IsActive<SimplePowerup_Shield>()) {
					Debug.Log("Saved by shield");
				}
				else {
					// A null action means a tap with nothing to hit; it still drains the meter
					// using the config's default delta.
					if (action == null || action is RhythmAction_SingleAction) {
						if (actionsFeedbackManager != null)
							actionsFeedbackManager.OnActionWrong();
						LevelController.Instance.Player.OnActionWrong();
						// Status feedback
						showActionFeedback(action, result, touch, side);
					}
					// Combo
					cancelCombo();
					// Audio feedback
					playAudioFeedback(action, result);
					// Meter update
					float deltaPct = action != null ? action.BaseMeterDeltaPct : rhythmGameConfig.baseMeterDeltaPctWrongAction;
					RhythmMeterPct -= rhythmGameConfig.meterDrainOnWrong.Evaluate(RhythmMeterPct * 0.01f) * deltaPct;
				}
				break;
		}
	}

	private void earnCoin(RhythmAction action) {
		if (action is RhythmAction_SingleAction) {
			// Single taps pay one coin each; holds call this every frame they are judged, so they
			// are throttled by time.
			coins++;
		} else { // A hold action - only earn a new coin once every timeBetweenCoinsOnHoldMs
			// Uses currentTimeMs from the last Update; with a 250 ms interval a 1 s hold yields
			// about four coins.
			if (currentTimeMs - lastTimeHoldCoinEarned >= rhythmGameConfig.timeBetweenCoinsOnHoldMs) {
				lastTimeHoldCoinEarned = currentTimeMs;
				coins++;
			}
		}
	}

	private void increaseCombo(RhythmAction action) {
		int oldCombo = combo;

		if (action is RhythmAction_SingleAction) {
			combo++;
		} 
		else // A hold action - only increase a new combo once every timeBetweenComboOnHoldMs
		{
			if (currentTimeMs - lastTimeHoldComboEarned >= rhythmGameConfig.timeBetweenComboOnHoldMs) {
				lastTimeHoldComboEarned = currentTimeMs;
				combo++;
			}
		}

		// Reports only when the combo lands exactly on 100 or 200 in this call, so each milestone
		// is reported once per run up.
		if (oldCombo < 100 && combo == 100) {
			AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_COMBO_100, 100.0, null);
		} else if (oldCombo < 200 && combo == 200) {
			AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_COMBO_200, 100.0, null);
		}
	}

	private void cancelCombo() {
		combo = 0;
	}

	private void showActionFeedback(RhythmAction action, RhythmAction.Result result, IndividualTouchAction touchAction, RhythmAction.Side side) {
		// The FEEDBACK pool must hold RhythmActionView_SingleMC views, or the cast throws.
		RhythmActionView_SingleMC animation = (RhythmActionView_SingleMC)GetNextAnimation(RhythmActionView.ActionViewType.FEEDBACK);

		string sideStr = (side == RhythmAction.Side.Left) ? "left" : "right";
		// Any result other than Perfect or Right picks the wrong sequence.
		string resultStr = (result == RhythmAction.Result.Perfect) ? "perfect" : (result == RhythmAction.Result.Right ? "right" : "wrong");
		string sequence = resultStr + "_" + sideStr;
		GameObject feedbackPosition = side == RhythmAction.Side.Left ? canvas.leftFeedbackPosition.gameObject : canvas.rightFeedbackPosition.gameObject;
		animation.transform.position = feedbackPosition.transform.position;
		animation.MC.setSequence(sequence, false, true);
		animation.gameObject.SetActive(true);
	}
	
	private void playAudioFeedback(RhythmAction action, RhythmAction.Result result) {
		AudioFeedback.Action audioFeedbackType = AudioFeedback.Action.Tap;
		bool hasToPlayAudio = false;

		if (result == RhythmAction.Result.Wrong) {
			hasToPlayAudio = true;
			audioFeedbackType = AudioFeedback.Action.Wrong;
		} else if (action.coinValue != RhythmAction.CoinValue.Coin && (result == RhythmAction.Result.Right || result == RhythmAction.Result.Perfect)) {
			hasToPlayAudio = false;
		}

		if (hasToPlayAudio) {
			// Throws if no AudioFeedback was registered for the chosen action.
			AudioFeedback audioFeedback = audioFeedbacks[audioFeedbackType];
			audioFeedback.PlayAudio();
		}
	}
	
	//
	// Animations
	//
	
	public RhythmActionView GetNextAnimation(RhythmActionView.ActionViewType type) {
		List<RhythmActionView> pool = null;
		animationPools.TryGetValue(type, out pool);

		// Round robin over the pool; with 3 views the fourth request reuses the first, even if it
		// is still playing. An empty pool throws here.
		int idx = nextElementIdxs[type];
		RhythmActionView view = pool[idx];

		idx++;
		if (idx >= pool.Count)
			idx = 0;
		nextElementIdxs[type] = idx;

		return view;
	}
	
	//
	// Time
	//
	 
	public void Update(float currentAudioPositionMs) {
		// Debug - hides timed actions
		currentTimeMs = currentAudioPositionMs;

		// Time is stored before this early return so hold throttling still sees the current time.
		if (rhythmGameConfig.hideActions) {
			return;
		}
		
		if (playerAlive) {
			leftController.Update(currentAudioPositionMs);
			rightController.Update(currentAudioPositionMs);

			UpdateHoldIndicator();
		}
		
		// Player dying
		if (playerAlive) {
			// Death is checked once per update after both sides have been judged, so a frame's
			// gains can still save the player.
			if (rhythmMeterPct <= 0) {
				playerAlive = false;
				LevelController.Instance.OnPlayerDead();
			}
		}
	}

	public void CreateLevelData(XmlDocument root) {
		leftController.CreateLevelData(root);
		rightController.CreateLevelData(root);
	}

	public void DoStartLevel() {
		leftController.DoStartLevel();
		rightController.DoStartLevel();

		// Restore normal operation at game start
		if (!Config.Instance.DebugMode)
			rhythmGameConfig.hideActions = false;
	}

	public void SeekMusicPosition(float newAudioPositionMs) {
		leftController.SeekMusicPosition(newAudioPositionMs);
		rightController.SeekMusicPosition(newAudioPositionMs);
	}

	// At the moment represents only the trail renderer showing for Pad users and the touch spinner for mouse users
	public void SetHoldIndicatorInfoForThisFrame(RhythmAction.Result result) {
		// A one frame flag: UpdateHoldIndicator consumes it, so callers must set it on every frame
		// the hold lasts.
		hasToShowHoldIndicator = true;
	}
	
	private void UpdateHoldIndicator() {		
		// Flag active - either by putting pressing a key or through some rule in the level
		// (if always on => just remove any input check at once)
		if (rhythmGameConfig.showTrailWithSpacebar) {
			if (Input.GetKey(KeyCode.Space)) {
				// Reattaching clears the trail first so it does not draw a streak from where it
				// was left while detached.
				if (holdIndicatorTrail.gameObject.transform.parent != trailRendererParentOnPlayer) {
					holdIndicatorTrail.Clear();
					holdIndicatorTrail.gameObject.transform.parent = trailRendererParentOnPlayer;
					holdIndicatorTrail.gameObject.transform.localPosition = trailRendererLocalPositionInParent;
				}
			}
			else {
				if (holdIndicatorTrail.gameObject.transform.parent != null) {
					// Detaching lets the trail stay behind in world space instead of following the
					// player.
					holdIndicatorTrail.gameObject.transform.parent = null;
				}
			}
		}
		else {
			// Only enable the hold indicator on the player when you touched the screen
			if (hasToShowHoldIndicator) {
				if (holdIndicatorTrail.gameObject.transform.parent != trailRendererParentOnPlayer) {
					holdIndicatorTrail.Clear();
					holdIndicatorTrail.gameObject.transform.parent = trailRendererParentOnPlayer;
					holdIndicatorTrail.gameObject.transform.localPosition = trailRendererLocalPositionInParent;
				}
				// Show holdIndicator animation when trail appears (for mobile)
				holdIndicatorMC.gameObject.SetActive(true);

				// We don't need them anymore
				hasToShowHoldIndicator = false;
			}
			// Release information for the mouse version
			else {
				if (holdIndicatorTrail.gameObject.transform.parent != null) {
					holdIndicatorTrail.gameObject.transform.parent = null;
				}
				holdIndicatorMC.gameObject.SetActive(false);
			}
		}
	}

	//
	// Player
	//

	public void OnPlayerRevived() {
		// Revival restarts the meter from the configured start, not from where it was before
		// death.
		RhythmMeterPct = rhythmGameConfig.startingRhythmMeterPct;
		playerAlive = true;
	}

	//
	// HUD
	//

	public void HideAlmostDie() {
		canvas.HideAlmostDie();
	}

	//
	// Controllers
	//

	public void SetLeftActionXLimit(float worldX) {
		leftController.SetLeftActionXLimit(worldX);
	}

	public void SetRightActionXLimit(float worldX) {
		rightController.SetRightActionXLimit(worldX);
	}
}
