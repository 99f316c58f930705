/*
 * Registers and builds the fusion minigame: the developer launcher menu, an empty staging scene,
 * the Fusion scene, and the cue, feedback and dancer prefabs. FusionVideoAsset lays six cues, two
 * alternating camera frames and three reference points on a 300-frame timeline. Fusion positions
 * those children by index, builds the canvases, meter, dancer containers and tutorial, and links
 * FusionVideoManager and FusionGameManager to each other. FusionActions supplies one template per
 * cue name, matching the six cue clips in the video asset.
 */
using System.Collections.Generic;
using GAF.Assets;
using GAF.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The developer launcher MainMenu, the Fusion scene with its placeholder fusion video, and the fusion prefabs.</summary>
public static partial class Scenes
{
	static partial void RegisterFusion()
	{
		SceneManager.AddScene("MainMenu", MainMenuScene);
		// The builder adds nothing, so GameStaging loads as an empty scene.
		SceneManager.AddScene("GameStaging", () => { });
		SceneManager.AddScene("Fusion", Fusion);
		Resources.Register("FusionActions", FusionActions);
		// Each call returns a component, so the chain steps back through .gameObject to put the
		// RectTransform and UIMovieClip on the same Feedback object.
		Resources.Register("Feedback", () => Clip("Feedback", null, "perfect", "right", "wrong", "clickFrame").gameObject.AddComponent<RectTransform>().gameObject.AddComponent<UIMovieClip>().gameObject);
		// Only Quartz gets the extra moves and the two fusion-pair sequences.
		Resources.Register("FusionDancingQuartz", () => Dancer("FusionDancingQuartz", "move1", "move2", "FusionQuartzPearl", "FusionQuartzRuby"));
		Resources.Register("FusionDancingPearl", () => Dancer("FusionDancingPearl", "move1"));
		Resources.Register("FusionDancingRuby", () => Dancer("FusionDancingRuby", "move1"));
	}

	static void MainMenuScene()
	{
		MainMenu menu = Add("MainMenu").AddComponent<MainMenu>();
		menu.loadingTxt = Add("loading_txt", menu.transform).AddComponent<Text>();
		// Typing "click runner_btn" invokes LoadRunner through this listener.
		Add("runner_btn", menu.transform).AddComponent<Button>().onClick.AddListener(menu.LoadRunner);
		Add("fusion_btn", menu.transform).AddComponent<Button>().onClick.AddListener(menu.LoadFusion);
	}

	/// <summary>The frames from each "from" to its "to", pairwise.</summary>
	static uint[] Frames(params uint[] ranges)
	{
		List<uint> frames = new List<uint>();
		for(int i = 0; i < ranges.Length; i += 2)
			for(uint f = ranges[i]; f <= ranges[i + 1]; f++)
				frames.Add(f);
		return frames.ToArray();
	}

	/// <summary>10 s at 30 fps: taps ft1 (beats 60, 240) and ft2 (90), swipes ss1 up (120) and ss2 right (200), holds fh1 (150) and
	/// fh2 (255), one zoom (frames 100 to 160), the dancers' reference points.</summary>
	static GAFAnimationAsset FusionVideoAsset()
	{
		GAFAnimationAsset asset = GAFAnimationAsset.Create("fusionVideo", 300);
		var video = asset.getTimeline(0);
		string[] cues = { "ft1", "ft2", "ss1", "ss2", "fh1", "fh2" };
		uint[][] shown = { Frames(60, 70, 240, 250), Frames(90, 100), Frames(120, 130), Frames(200, 210), Frames(150, 170), Frames(255, 270) };
		for(int i = 0; i < cues.Length; i++)
			video.AddClip(cues[i], asset.AddTimeline(cues[i], 1), shown[i]);
		video.AddObject("camera_frame", new Rect(0, 0, 1, 1), Frames(1, 100, 160, 300));
		// The two camera_frame objects split the frames: the first covers 1–100 and 160–300, the
		// second 101–159, so exactly one exists on each frame.
		video.AddObject("camera_frame", new Rect(0, 0, 1, 1), Frames(101, 159));
		foreach(string posRef in new[] { "posRefIzq", "posRefDer", "posRefCentro" })
			video.AddObject(posRef, new Rect(0, 0, 1, 1));
		return asset;
	}

	static void Fusion()
	{
		GameObject cameraGo = Add("Main Camera");
		cameraGo.tag = "MainCamera";
		Camera camera = cameraGo.AddComponent<Camera>();
		camera.orthographic = true;
		// The camera sees 768 units top to bottom, matching the canvas's reference height.
		camera.orthographicSize = 384;
		cameraGo.transform.position = new Vector3(0, 0, -100);
		AudioSource music = cameraGo.AddComponent<AudioSource>();
		music.playOnAwake = false;
		// 44100 × 12 samples at 44100 Hz, mono, make a 12-second clip, two seconds longer than the
		// 300-frame video at 30 fps.
		music.clip = AudioClip.Create("fusion_music", 44100 * 12, 1, 44100, false);

		Canvas canvas = Add("Canvas").AddComponent<Canvas>();
		canvas.gameObject.AddComponent<RectTransform>();
		canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1024, 768);
		GameObject videoGo = Add("fusionVideo", canvas.transform);
		videoGo.AddComponent<RectTransform>();
		MovieClip video = Clip(Add("video", videoGo.transform), FusionVideoAsset());
		Transform markers = video.transform;
		Vector3[] places = { new Vector3(-300, 100), new Vector3(300, 100), new Vector3(-300, -100), new Vector3(300, -100), new Vector3(0, 200), new Vector3(0, -200) };
		// Child indices follow the order the asset added its objects: 0–5 are the cues as listed,
		// 6 and 7 the camera frames, 8–10 the reference points. Reordering the asset moves these
		// settings onto other objects.
		for(int i = 0; i < places.Length; i++)
			markers.GetChild(i).localPosition = places[i];
		// Index 3 is ss2, turned 270 degrees.
		markers.GetChild(3).localEulerAngles = new Vector3(0, 0, 270);
		// Index 6 is the first camera_frame, the one present outside the zoom.
		markers.GetChild(6).localScale = new Vector3(512, 576, 1);
		markers.GetChild(6).localPosition = new Vector3(100, -50);
		// posRefIzq and posRefDer go 200 to either side, and posRefCentro stays at the origin.
		markers.GetChild(8).localPosition = new Vector3(-200, 0);
		markers.GetChild(9).localPosition = new Vector3(200, 0);

		Canvas canvasActions = Add("CanvasActions").AddComponent<Canvas>();
		canvasActions.gameObject.AddComponent<RectTransform>();
		GameObject actions = Add("actions", canvasActions.transform);
		actions.AddComponent<RectTransform>();

		GameObject meter = Clip("RhythmMeter", canvas.transform, MeterSequences()).gameObject;
		meter.tag = "RhythmMeter";
		GameObject stars = Add("RhythmMeter", meter.transform);
		for(int i = 1; i <= 3; i++)
			Clip("star_" + i, stars.transform, "empty", "won", "lost");

		GameObject managerGo = Add("FusionVideoManager");
		managerGo.tag = "FusionVideoManager";
		FusionGameConfig config = managerGo.AddComponent<FusionGameConfig>();
		// Flat curves from 0 to 1: a right hit adds 3, a perfect adds 6 and a wrong drains 3
		// wherever the curve is sampled in that range.
		config.meterGainOnRight = new AnimationCurve(new Keyframe(0, 3), new Keyframe(1, 3));
		config.meterGainOnPerfect = new AnimationCurve(new Keyframe(0, 6), new Keyframe(1, 6));
		config.meterDrainOnWrong = new AnimationCurve(new Keyframe(0, 3), new Keyframe(1, 3));
		FusionVideoManager manager = managerGo.AddComponent<FusionVideoManager>();
		// The manager's MovieClip sits on the parent of the baked video clip, the same layering
		// Dancer uses.
		manager.fusionVideo = videoGo.AddComponent<MovieClip>();
		manager.cameraMain = camera;
		manager.canvas = canvas;
		manager.canvasActions = canvasActions;
		manager.actionsCanvasContainer = actions;
		manager.fusionGameConfig = config;
		manager.exitToLevelSelectorAfterComplete = false;
		manager.readyGo = Clip("readyGo", canvas.transform, "default").gameObject;
		ScreenshotCapture screenshot = managerGo.AddComponent<ScreenshotCapture>();
		screenshot.cameraScreenshot = camera;
		screenshot.targetGameObject = Add("screenshot", canvas.transform);
		screenshot.targetGameObject.AddComponent<Image>().enabled = false;

		FusionGameManager game = Add("FusionGameManager").AddComponent<FusionGameManager>();
		manager.fgMgr = game;
		// Each manager holds the other.
		game.fvmgr = manager;
		game.fusionAnimation = Clip("fusionAnimation", canvas.transform, "enter", "exit").gameObject;
		game.fondoResultadoAnimation = Add("fondoResultado", canvas.transform);
		game.leftGemsonaContainer = DancerContainer("leftGemsonaContainer", canvas.transform);
		game.rightGemsonaContainer = DancerContainer("rightGemsonaContainer", canvas.transform);
		game.fusionGemsonaContainer = DancerContainer("fusionGemsonaContainer", canvas.transform);

		Add("FusionMeter").AddComponent<FusionMeter>().fusionVideoManager = manager;

		GameObject tutorial = Add("FusionTutorial", canvas.transform);
		// The last sequence, one frame of its own, ends the tutorial.
		GAFAnimationAsset steps = GAFAnimationAsset.Create("tutorial", 31);
		AddSequences(steps, 0, new[] { "paso1", "paso2_loop", "paso3_auto" });
		steps.getTimeline(0).AddSequence("fin", 31, 31);
		Clip(tutorial, steps);
		Clip("botoncontinuar", tutorial.transform, "init_idle", "init_down");
		tutorial.AddComponent<FusionTutorial>();
	}

	static string[] MeterSequences()
	{
		string[] names = new string[101];
		// 101 names, "0" to "100", one sequence per meter percentage.
		for(int i = 0; i <= 100; i++)
			names[i] = i.ToString();
		return names;
	}

	static GameObject DancerContainer(string name, Transform parent)
	{
		GameObject container = Add(name, parent);
		container.AddComponent<RectTransform>();
		container.AddComponent<GemsonaContainerManager>().positionFlash = true;
		return container;
	}

	/// <summary>A dancer: the game's MovieClip on the root over a baked clip with its idle, dance, fusion and fused-body sequences.</summary>
	static GameObject Dancer(string name, params string[] sequences)
	{
		GameObject root = Add(name);
		root.AddComponent<RectTransform>();
		// The three shared sequences come first and the caller's follow, so Quartz's asset holds
		// seven.
		List<string> all = new List<string> { "idle", "fusion", "FusionJump" };
		all.AddRange(sequences);
		Add("gemsona", root.transform).AddComponent<GAFBakedMovieClip>().initialize(Asset(name, all.ToArray()));
		root.AddComponent<MovieClip>();
		return root;
	}

	/// <summary>The cue templates: taps and swipes enter for 55 frames (until 10 past the beat), holds wait in "enter" and
	/// "idle_touched" while pressed, then exit.</summary>
	static GameObject FusionActions()
	{
		GameObject root = Add("FusionActions");
		root.AddComponent<SetLayersAction>().layerTarget = "UI";
		foreach(string name in new[] { "ft1", "ft2", "ss1", "ss2", "fh1", "fh2" })
		{
			// Holds run 125 frames and taps and swipes 75; the three sequences tile each timeline
			// without gaps.
			GAFAnimationAsset asset = GAFAnimationAsset.Create(name, name.StartsWith("fh") ? 125u : 75u);
			if(name.StartsWith("fh"))
				asset.getTimeline(0).AddSequence("enter", 1, 55).AddSequence("idle_touched", 56, 115).AddSequence("exit", 116, 125);
			else
				asset.getTimeline(0).AddSequence("enter", 1, 55).AddSequence("right", 56, 65).AddSequence("miss", 66, 75);
			asset.getTimeline(0).AddObject("cue", new Rect(0, 0, 1, 1));
			GameObject cue = Add(name, root.transform);
			cue.AddComponent<RectTransform>();
			Clip(cue, asset);
			cue.AddComponent<ActionMC>();
		}
		return root;
	}
}
