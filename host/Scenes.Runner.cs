/*
 * Builds the runner levels and the prefabs they load. Every level listed in the levelsData config
 * registers its scene name with the same RunnerLevel builder. That builder lays out a short course
 * along x (floor, position marks, triggers, a coin, an obstacle, and start and end portals) and
 * loads the same RunnerLevel text asset as its level data. RunnerPlayer assembles the runner with
 * one state component per state, each told which trigger colliders it uses. RunnerCanvasPrefab and
 * RhythmLanes build the HUD, pause menu, lane marks and pooled note views.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The runner level: one scene built for every level of levelsData, its canvas and the runner's body.</summary>
public static partial class Scenes
{
	/// <summary>
	/// Seventeen animation sequence names for each runner body.
	/// </summary>
	static readonly string[] PlayerSequences = { "run", "jump_up", "jump_down", "double_jump_up", "land", "attack", "jump_attack", "attack_down", "slide", "glide", "trip", "HitOnAir", "die", "fly_down", "fly_up", "FlyAttack", "hitWall" };
	/// <summary>
	/// Ten note states: idle, right, perfect and missed, each with and without a coin, plus two
	/// regular idle variants.
	/// </summary>
	static readonly string[] NoteSequences = { "idle_coin", "idle_nocoin", "idle_coin_regular", "idle_nocoin_regular", "right_coin", "right_nocoin", "perfect_coin", "perfect_nocoin", "missed_coin", "missed_nocoin" };

	static partial void RegisterRunner()
	{
		foreach(LitJson.JsonData level in Config.Instance.GetItem("levelsData", -1))
			SceneManager.AddScene(level["runnerSceneName"].ToString(), RunnerLevel);
		Resources.Register("Canvas", RunnerCanvasPrefab);
		foreach(string body in new[] { "Quartz", "Pearl", "Ruby" })
		{
			// Declared inside the loop so each factory keeps its own name.
			string name = "RunnerGemsona" + body;
			Resources.Register(name, () => Clip(name, null, PlayerSequences).gameObject);
		}
	}

	static void RunnerLevel()
	{
		GameObject game = Add("GameController");
		game.tag = "GameController";
		AudioSource music = game.AddComponent<AudioSource>();
		music.playOnAwake = false;
		// 44100 × 12 samples at 44100 Hz, mono, make a 12-second clip.
		music.clip = AudioClip.Create("music", 44100 * 12, 1, 44100, false);
		ActionIds ids = game.AddComponent<ActionIds>();
		// Maps input ids to actions: a left tap jumps, a right tap attacks, a left hold glides and
		// a right swipe slides.
		ids.jumpIds.Add("tap_left");
		ids.attackIds.Add("tap_right");
		ids.jumpGlideIds.Add("hold_left");
		ids.slideIds.Add("swipe_right");
		ids.coinIds.Add("coin");
		// Every runner scene loads the same level data asset.
		game.AddComponent<LevelController>().levelConfig = Resources.Load<TextAsset>("Levels/RunnerLevel");
		game.AddComponent<GameController>().exitToLevelSelectorAfterComplete = true;
		LevelDebug debug = game.AddComponent<LevelDebug>();
		// The debugger and its music seeker are active only in debug mode.
		debug.enabled = Config.Instance.DebugMode;
		debug.musicSeeker = Add("musicSeeker").AddComponent<Slider>();
		Add("time", debug.musicSeeker.transform).AddComponent<Text>();
		debug.musicSeeker.gameObject.SetActive(Config.Instance.DebugMode);

		GameObject camera = Add("GameCamera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 2f, -10f);
		camera.AddComponent<CameraController>();
		camera.AddComponent<CameraControllerInEditor>();
		// The Camera itself is on a child, below the controllers on GameCamera.
		Add("container", camera.transform).AddComponent<Camera>();

		GameObject floor = Add("Floor");
		floor.layer = LayerMask.NameToLayer("ground");
		floor.transform.position = new Vector3(25f, -0.5f, 0f);
		// Centred at x 25 and 70 long, the floor runs from x −10 to 60 with its top at y 0, under
		// both portals at x 0 and 50.
		floor.AddComponent<BoxCollider>().size = new Vector3(70f, 1f, 4f);

		RunnerPlayer();

		GameObject marks = Add("Player Position Marks");
		// Pairs of time in ms and x: 0 ms at x 0, 4000 ms at x 18, 8000 ms at x 42.
		int[][] markAt = { new[] { 0, 0 }, new[] { 4000, 18 }, new[] { 8000, 42 } };
		foreach(int[] m in markAt)
		{
			GameObject mark = Add("PositionMark " + m[0], marks.transform);
			mark.tag = "PositionMark";
			mark.transform.position = new Vector3(m[1], 3f, 0f);
			Add("label", mark.transform).AddComponent<TextMesh>();
			mark.AddComponent<PositionMark>().timeMs = m[0];
		}

		// Triggers stand along the course at x 10 (scenery), 20 (camera field of view 50), and 38
		// and 48 (flight start and end).
		Trigger<SceneryTrigger>("SceneryTrigger", 10f);
		Trigger<CameraTrigger>("CameraTrigger", 20f).targetFieldOfView = 50f;
		FlyingTrigger flying = Add("FlyingTrigger").AddComponent<FlyingTrigger>();
		// The flying component has no position of its own; these two scenery triggers switch it on
		// at x 38 and off at x 48.
		Trigger<SceneryTrigger>("FlyStart", 38f).OnReachedEvt.AddListener(t => flying.SetFlying(true));
		Trigger<SceneryTrigger>("FlyEnd", 48f).OnReachedEvt.AddListener(t => flying.SetFlying(false));

		// The coin at x 4 comes before the obstacle at x 15, and both use trigger colliders.
		GameObject coin = Clip("Coin", null, "idle", "grabbed").gameObject;
		coin.transform.position = new Vector3(4f, 1f, 0f);
		coin.AddComponent<BoxCollider>().isTrigger = true;
		coin.AddComponent<AudioSource>().playOnAwake = false;
		// 4410 samples at 44100 Hz make a 0.1-second clip.
		coin.GetComponent<AudioSource>().clip = AudioClip.Create("coin", 4410, 1, 44100, false);
		coin.AddComponent<CoinStateIdle>();
		coin.AddComponent<CoinStateGrabbed>();
		coin.AddComponent<Coin>();

		GameObject obstacle = Add("Obstacle");
		obstacle.transform.position = new Vector3(15f, 1f, 0f);
		obstacle.AddComponent<BoxCollider>().isTrigger = true;
		// The broken pieces come from a prefab factory, not from a scene object.
		obstacle.AddComponent<Obstacle>().destroyedObstacle = Engine.BuildPrefab(() =>
		{
			GameObject pieces = Add("ObstaclePieces");
			for(int i = 0; i < 2; i++)
				Add("piece", pieces.transform).AddComponent<Rigidbody>().transform.localPosition = new Vector3(0f, i - 0.5f, 0f);
			// Only the ObstaclePieces root gets the brokenobstacle layer here.
			pieces.layer = LayerMask.NameToLayer("brokenobstacle");
			return pieces;
		});

		GameObject feedbacks = Add("ActionsFeedback");
		foreach(LevelActionData.ActionType type in new[] { LevelActionData.ActionType.Jump, LevelActionData.ActionType.JumpGlide, LevelActionData.ActionType.Attack, LevelActionData.ActionType.Slide, LevelActionData.ActionType.Miss, LevelActionData.ActionType.Wrong })
		{
			// The lower-cased enum name, so JumpGlide gives "jumpglide".
			string id = type.ToString().ToLower();
			GameObject feedback = Add(id + "_feedback", feedbacks.transform);
			feedback.AddComponent<ActionFeedback>().actionType = type;
			// Types at or past Wrong in the enum's order get one sequence named after the type.
			// The others get a perfect and a good one, e.g. Jump gives jump_perfect and jump_good.
			string[] sequences = type >= LevelActionData.ActionType.Wrong ? new[] { id } : new[] { id + "_perfect", id + "_good" };
			Clip(id, feedback.transform, sequences).gameObject.AddComponent<ActionFeedbackAnimation>().animationId = id;
		}
		// The manager is added after all six feedbacks exist under it.
		feedbacks.AddComponent<ActionsFeedbackManager>();

		// The start portal at x 0 is flagged as the level start; the end portal sits at x 50, near
		// the floor's end.
		RunnerPortal("StartPortal", 0f, true);
		RunnerPortal("EndPortal", 50f, false);
	}

	static T Trigger<T>(string name, float x) where T : SceneryTrigger
	{
		GameObject trigger = Add(name);
		trigger.tag = "SceneryTrigger";
		// Triggers stand on the ground line, y 0, each with a marker child.
		trigger.transform.position = new Vector3(x, 0f, 0f);
		Add("marker", trigger.transform);
		return trigger.AddComponent<T>();
	}

	static void RunnerPortal(string name, float x, bool levelStart)
	{
		GameObject portal = Add(name);
		portal.tag = "Portal";
		portal.transform.position = new Vector3(x, 1f, 0f);
		portal.AddComponent<BoxCollider>().isTrigger = true;
		Clip("portal_mc", portal.transform, "warp");
		Portal script = portal.AddComponent<Portal>();
		script.levelStart = levelStart;
		script.coveringFrame = 5;
	}

	/// <summary>The runner: a body standing on the ground, the state components, its trigger colliders and the hold trail.</summary>
	static void RunnerPlayer()
	{
		GameObject player = Add("Player");
		player.layer = LayerMask.NameToLayer("player");
		player.transform.position = new Vector3(0f, 1f, 0f);
		Rigidbody body = player.AddComponent<Rigidbody>();
		// Gravity is off and z is frozen, so the body stays in the x–y plane.
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezePositionZ;
		// The capsule collider is also the StandingChecker's standing collider.
		player.AddComponent<StandingChecker>().standingCollider = player.AddComponent<CapsuleCollider>();
		player.AddComponent<InputController>();

		GameObject colliders = Add("Colliders", player.transform);
		Collider bodyCollider = PlayerCollider("BodyCollider", colliders, 0f);
		// The attack box sits 0.8 ahead of the body box on x.
		Collider attackCollider = PlayerCollider("AttackCollider", colliders, 0.8f);
		Type[] attacks = { typeof(StateAttack), typeof(StateJumpAttack), typeof(StateAttackDown), typeof(StateFlyingAttack), typeof(StateFlyingAttackDown) };
		foreach(Type state in new[] { typeof(StateRun), typeof(StateJump), typeof(StateDoubleJump), typeof(StateFall), typeof(StateLand), typeof(StateSlide), typeof(StateGlide), typeof(StateTrip), typeof(StateDie), typeof(StateHitWall), typeof(StateBeingMoved), typeof(StateWarpOut), typeof(StateFlyDown), typeof(StateFlyUp) }.Concat(attacks))
			((PlayerState)player.AddComponent(state)).activeColliders = Array.IndexOf(attacks, state) >= 0 ? new[] { bodyCollider, attackCollider } : new[] { bodyCollider };
		// Player is added after every state component.
		player.AddComponent<Player>();

		// A tagged, empty holder for the runner's animation.
		Add("Animation", player.transform).tag = "PlayerAnimationContainer";
		GameObject hold = Add("HoldActionFeedback", player.transform);
		hold.tag = "RunnerLayerHoldActionFeedback";
		Add("trail", hold.transform).AddComponent<TrailRenderer>();
		Clip("hold_indicator", hold.transform, "show");
	}

	static Collider PlayerCollider(string name, GameObject parent, float x)
	{
		GameObject go = Add(name, parent.transform);
		go.tag = "PlayerCollider";
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		// 1 × 1.8 × 1 trigger boxes, so they report overlaps without blocking movement.
		box.size = new Vector3(1f, 1.8f, 1f);
		return box;
	}

	/// <summary>The in-level canvas: countdown, meter, coins, combo, powerup slots, pause menu, the rhythm lanes' marks and note views.</summary>
	static GameObject RunnerCanvasPrefab()
	{
		GameObject root = Add("Canvas");
		root.AddComponent<Canvas>();
		GameObject canvasCamera = Add("CanvasCamera", root.transform);
		canvasCamera.tag = "CanvasCamera";
		canvasCamera.transform.position = new Vector3(0f, 0f, -10f);
		canvasCamera.AddComponent<Camera>();
		canvasCamera.AddComponent<CanvasCameraController>();

		RunnerCanvas canvas = root.AddComponent<RunnerCanvas>();
		canvas.readyGoMC = Clip("ReadyGo", root.transform, "hidden", "enter");
		canvas.leftFeedbackPosition = Add("left_feedback", root.transform).AddComponent<RawImage>();
		canvas.rightFeedbackPosition = Add("right_feedback", root.transform).AddComponent<RawImage>();
		canvas.fullScreenBlocker = Add("blocker", root.transform).AddComponent<InputBlocker>();
		canvas.almostDieGObj = Add("almost_die", root.transform);
		// Meter sequences "0" to "100", 101 in all.
		string[] pcts = new string[101];
		for(int i = 0; i <= 100; i++)
			pcts[i] = i.ToString();
		canvas.rhythmMeterMC = Clip("rhythm_meter", root.transform, pcts);
		canvas.rhythmMeterMC.gameObject.tag = "RhythmMeter";
		Clip("action_right", canvas.rhythmMeterMC.transform, "hide", "show");
		Clip("action_wrong", canvas.rhythmMeterMC.transform, "hide", "show");
		// The stars' holder reuses the name RhythmMeter beneath the tagged meter, as in the fusion
		// scene.
		GameObject stars = Add("RhythmMeter", canvas.rhythmMeterMC.transform);
		for(int i = 1; i <= 3; i++)
			Clip("star_" + i, stars.transform, "empty", "won", "lost");

		GameObject coins = Clip("coins", root.transform, "idle", "grabbed").gameObject;
		coins.tag = "CoinsContainer";
		Add("current_coins_bitmaptxt", coins.transform);
		GameObject combo = Clip("combo", root.transform, "nocombo", "idle", "newvalue", "canceled").gameObject;
		combo.tag = "ComboContainer";
		Add("combo_value_bitmaptxt", combo.transform);

		string[] progress = new string[101];
		// Progress sequences are numbered from 1, so progress[0] is "1" and progress[100] is
		// "101", unlike the meter's 0 to 100.
		for(int i = 1; i <= 101; i++)
			progress[i - 1] = i.ToString();
		foreach(string slot in new[] { "PowerupLeft", "PowerupRight" })
		{
			// Two slots, each with five state sequences, two progress clips, a hit area and the
			// PowerupButton added last.
			GameObject button = Clip(slot, root.transform, "full", "in_use", "charging", "down", "empty").gameObject;
			button.tag = "PowerupSlot";
			Clip("use_progress", button.transform, progress);
			Clip("charge_progress", button.transform, progress);
			Add("hit_area", button.transform);
			button.AddComponent<PowerupButton>();
		}

		RhythmGameConfig config = root.AddComponent<RhythmGameConfig>();
		// Flat curves: a right hit adds 5, a perfect adds 10 and a wrong drains 5 across 0 to 1.
		config.meterGainOnRight = AnimationCurve.Linear(0f, 5f, 1f, 5f);
		config.meterGainOnPerfect = AnimationCurve.Linear(0f, 10f, 1f, 10f);
		config.meterDrainOnWrong = AnimationCurve.Linear(0f, 5f, 1f, 5f);
		root.AddComponent<RhythmHUD>();
		root.AddComponent<Animated>();

		IngamePauseButtons pause = root.AddComponent<IngamePauseButtons>();
		pause.pauseButton = Add("pause", root.transform).AddComponent<Button>();
		pause.pauseMenu = Add("pause_menu", root.transform);
		Transform menu = pause.pauseMenu.transform;
		pause.resumeButton = Add("resume", menu).AddComponent<Button>();
		pause.exitMenuButton = Add("close", menu).AddComponent<Button>();
		pause.playAgainButton = Add("play_again", menu).AddComponent<Button>();
		pause.homeButton = Add("home", menu).AddComponent<Button>();
		pause.audioMutedButton = Add("audio_muted", menu).AddComponent<Button>();
		pause.audioUnmutedButton = Add("audio_unmuted", menu).AddComponent<Button>();

		RhythmLanes(root.transform);
		return root;
	}

	/// <summary>Each lane's start, middle, target and front marks, the pooled note views and the wrong-note sound.</summary>
	static void RhythmLanes(Transform root)
	{
		foreach(string side in new[] { "left", "right" })
		{
			float dir = side == "left" ? -1f : 1f;
			// x and y per mark before the side's sign, so the left start is at (−2, 3) and the
			// right target at (4, −3); target and front share a spot.
			float[][] at = { new[] { 2f, 3f }, new[] { 3.5f, 0f }, new[] { 4f, -3f }, new[] { 4f, -3f } };
			string[] names = { "start", "middle", "target", "front" };
			for(int i = 0; i < 4; i++)
			{
				MovieClip mark = Clip(side + "_" + names[i] + "_mark", root, "idle", "single_action");
				mark.gameObject.tag = "RhythmActionMark";
				mark.transform.position = new Vector3(dir * at[i][0], at[i][1], 0f);
			}
		}

		Dictionary<RhythmActionView.ActionViewType, string[]> views = new Dictionary<RhythmActionView.ActionViewType, string[]>
		{
			{ RhythmActionView.ActionViewType.TAP, NoteSequences },
			{ RhythmActionView.ActionViewType.SWIPE_L, NoteSequences },
			{ RhythmActionView.ActionViewType.SWIPE_R, NoteSequences },
			{ RhythmActionView.ActionViewType.SWIPE_DIRECTION, new[] { "idle_coin", "idle_nocoin" } },
			{ RhythmActionView.ActionViewType.HOLD_START, NoteSequences },
			{ RhythmActionView.ActionViewType.HOLD_END, NoteSequences },
			{ RhythmActionView.ActionViewType.PLAYER_ACTION_INDICATOR, new[] { "down", "hold", "up" } },
			{ RhythmActionView.ActionViewType.HOLD_INDICATOR, new[] { "perfect", "right" } },
			{ RhythmActionView.ActionViewType.FEEDBACK, new[] { "perfect_left", "right_left", "wrong_left", "perfect_right", "right_right", "wrong_right" } },
		};
		// Four pooled views per type, named after the enum value and index, e.g. TAP_0 to TAP_3,
		// so nine types give 36 views.
		foreach(KeyValuePair<RhythmActionView.ActionViewType, string[]> view in views)
			for(int i = 0; i < 4; i++)
				Clip(view.Key + "_" + i, root, view.Value).gameObject.AddComponent<RhythmActionView_SingleMC>().type = view.Key;
		// Two hold-line views, each with three 30-point line renderers named for idle, hold and
		// wrong.
		for(int i = 0; i < 2; i++)
		{
			GameObject holdLines = Add("HOLD_HOLD_" + i, root);
			foreach(string line in new[] { "LineRendererIdle", "LineRendererHold", "LineRendererWrong" })
				Add(line, holdLines.transform).AddComponent<LineRenderer>().positionCount = 30;
			holdLines.AddComponent<RhythmActionView_HoldLines>().type = RhythmActionView.ActionViewType.HOLD_HOLD;
		}

		GameObject wrong = Add("wrong_sound", root);
		wrong.tag = "AudioFeedback";
		// A 0.1-second clip for the wrong-note sound, not played on awake.
		wrong.AddComponent<AudioSource>().clip = AudioClip.Create("wrong", 4410, 1, 44100, false);
		wrong.GetComponent<AudioSource>().playOnAwake = false;
		wrong.AddComponent<AudioFeedback>().action = AudioFeedback.Action.Wrong;
	}
}
