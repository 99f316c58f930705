/*
 * Plays the Fusion rhythm game by simulated touches and checks the cues, judgements, meter and
 * scene flow. Input.SetTouch and ReleaseTouch set the finger state, and each Engine.Step runs one
 * frame. FusionVideoManager.frameActual serves as the game clock. A judgement is seen as a
 * Feedback_ object existing and as the change in RhythmMeterPct: a wrong input gives -3, a right
 * one +3 and a perfect one +6. StartFusion sets the meter after loading and returns once the music
 * plays.
 */
using System.Collections.Generic;
using System.Linq;
using GAF.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FusionTests : GameTest
{
	/// <summary>
	/// Found afresh on each call, so after the scene reloads it gives the new manager.
	/// </summary>
	static FusionVideoManager Manager { get { return Object.FindObjectOfType<FusionVideoManager>(); } }
	static AudioSource Music { get { return Camera.main.GetComponent<AudioSource>(); } }

	/// <summary>Loads Fusion and waits through the tutorial and ReadyGo until the music starts.</summary>
	static void StartFusion(float meter)
	{
		Load("Fusion");
		Manager.RhythmMeterPct = meter;
		RunUntil(() => Music.isPlaying);
	}

	static void RunToFrame(uint frame)
	{
		// Stops on the first frame at or past the target, so the test acts on that frame or just
		// after it.
		RunUntil(() => FusionVideoManager.frameActual >= frame);
	}

	static ActionMC Cue(string name)
	{
		// Cue names repeat; ft1 comes back at frame 240. Only the active one is taken.
		return Object.FindObjectsOfType<ActionMC>().First(a => a.name == name && a.gameObject.activeInHierarchy);
	}

	static void Tap()
	{
		// The touch is at the centre of the 1280×720 screen that GameTest sets.
		Input.SetTouch(640, 360);
		Engine.Step();
		Input.ReleaseTouch();
		Engine.Step();
	}

	static void Swipe(Vector2 from, Vector2 by)
	{
		Input.SetTouch(from.x, from.y);
		Engine.Step();
		Input.SetTouch(from.x + by.x, from.y + by.y);
		Engine.Step();
		Input.ReleaseTouch();
		Engine.Step();
	}

	static bool Shown(string feedback)
	{
		return GameObject.Find("Feedback_" + feedback) != null;
	}

	[Fact]
	public void MarkersBecomeCuesInTimeOrderWithTheZoomKeys()
	{
		StartFusion(100);
		Assert.True(FusionVideoManager.frameActual < 5);
		List<string> seen = new List<string>();
		Transform actions = GameObject.Find("actions").transform;
		RunUntil(() =>
		{
			foreach(Transform cue in actions)
			{
				ActionMC a = cue.GetComponent<ActionMC>();
				if(a == null)
					continue;
				string kind = a.IsHoldAction ? "hold " + a.HoldStart + "-" + a.HoldEnd : a.IsSwipe ? "swipe " + a.Orientacion : "tap";
				string entry = cue.name + " " + kind + " @" + a.BeatFrame;
				if(cue.gameObject.activeSelf && !seen.Contains(entry))
					seen.Add(entry);
			}
			return FusionVideoManager.frameActual >= 220;
		}, 15);
		// ft1 @240 and fh2 @255 are listed even though the run stops at frame 220, so cues are
		// shown well before their beat frame.
		Assert.Equal(new[] { "ft1 tap @60", "ft2 tap @90", "ss1 swipe up @120", "fh1 hold 150-187 @150", "ss2 swipe right @200", "ft1 tap @240", "fh2 hold 255-292 @255" }, seen);
		Assert.Equal(new Vector2(512, 576), GameObject.Find("Canvas").GetComponent<UnityEngine.UI.CanvasScaler>().referenceResolution);
		// The expected position works out to (-356, 338, 0).
		Assert.Equal(new Vector3(-100 - 512 * 0.5f, 50 + 384 * 0.75f, 0), GameObject.Find("fusionVideo").transform.localPosition);
	}

	[Fact]
	public void TheVideoWaitsOnItsFirstFrameUntilTheMusicIsPastTheLatency()
	{
		StartFusion(50);
		uint highest = 0;
		RunUntil(() =>
		{
			highest = System.Math.Max(highest, FusionVideoManager.frameActual);
			return Music.time >= 0.3f;
		});
		// Until the music reaches 0.3 s, the video never passes frame 1.
		Assert.Equal(1u, highest);
		RunUntil(() => Music.time >= 1.3f);
		// About 30 frames come from one second of music.
		Assert.InRange(FusionVideoManager.frameActual, 28u, 31u);
	}

	[Fact]
	public void TapsSwipesAndHoldsAreJudgedByFrame()
	{
		StartFusion(50);
		RunToFrame(40);
		Tap();
		Assert.True(Shown("wrong"));
		// The first tap, at frame 40, meets no cue: 50 - 3 = 47.
		Assert.Equal(47, Manager.RhythmMeterPct);
		RunToFrame(60);
		Tap();
		Assert.True(Shown("perfect"));
		Assert.Equal(53, Manager.RhythmMeterPct);
		RunToFrame(98);
		// This tap is 8 frames after ft2's beat at 90, so it is judged right: 53 + 3 = 56.
		Tap();
		Assert.True(Shown("right"));
		Assert.Equal(56, Manager.RhythmMeterPct);

		RunToFrame(117);
		Vector2 ss1 = Camera.main.WorldToScreenPoint(Cue("ss1").PosicionWorld);
		// The swipe goes right, but ss1 wants up. It is judged wrong, and the cue stays open for
		// another try.
		Swipe(ss1, new Vector2(100, 0));
		Assert.True(Shown("wrong"));
		Assert.True(Cue("ss1").CheckingTolerance);
		Assert.Equal(53, Manager.RhythmMeterPct);
		Swipe(ss1, new Vector2(0, 100));
		Assert.False(Cue("ss1").CheckingTolerance);
		Assert.True(Shown("perfect"));
		Assert.Equal(59, Manager.RhythmMeterPct);

		RunToFrame(147);
		Input.SetTouch(640, 360);
		Engine.Step();
		// A press at 147, near fh1's beat at 150, is already judged perfect.
		Assert.True(Shown("perfect"));
		Assert.Equal("idle_touched", Cue("fh1").Mc.CurrentSequence);
		RunToFrame(186);
		Input.ReleaseTouch();
		RunUntil(() => Cue("fh1").Mc.CurrentSequence == "exit");
		// The release is judged again once the hold cue has played its exit.
		RunUntil(() => Shown("perfect"));
		Assert.Equal(100, Manager.RhythmMeterPct);
	}

	[Fact]
	public void ATapOnASwipeCueIsWrongAndTheSwipeStillScores()
	{
		StartFusion(50);
		RunToFrame(116);
		float meter = Manager.RhythmMeterPct;
		Tap();
		Assert.True(Shown("wrong"));
		// A tap on a swipe cue is judged wrong and leaves the cue open; the later swipe earns +6,
		// for a net of +3.
		Assert.Equal(meter - 3, Manager.RhythmMeterPct);
		Assert.True(Cue("ss1").CheckingTolerance);
		Swipe(Camera.main.WorldToScreenPoint(Cue("ss1").PosicionWorld), new Vector2(0, 100));
		Assert.True(Shown("perfect"));
		Assert.Equal(meter + 3, Manager.RhythmMeterPct);
	}

	[Theory]
	[InlineData(186, "perfect")]
	[InlineData(194, "right")]
	[InlineData(200, "wrong")]
	public void AHoldIsJudgedByTheFrameOfItsRelease(uint release, string judgement)
	{
		StartFusion(50);
		RunToFrame(147);
		Input.SetTouch(640, 360);
		Engine.Step();
		RunToFrame(release);
		Input.ReleaseTouch();
		RunUntil(() => !Object.FindObjectsOfType<ActionMC>().Any(a => a.name == "fh1" && a.gameObject.activeInHierarchy));
		// Exactly one of the three feedbacks must be shown.
		Assert.Equal(new[] { judgement }, new[] { "perfect", "right", "wrong" }.Where(Shown));
	}

	[Fact]
	public void TheQuartzAndPearlFusionWearsThePearlsHairNotAColour()
	{
		// The player's saved colour is 8 and Pearl's default hair is 2. The printed result shows
		// hair 2 and colour 1.
		Persistence.Instance.SetStringInSlot("customization_color", "8");
		Config.Instance.GetItem("default_customization", -1)["Pearl"]["hair"] = "2";
		System.IO.StringWriter output = new System.IO.StringWriter();
		System.IO.TextWriter console = System.Console.Out;
		System.Console.SetOut(output);
		try
		{
			Load("Fusion");
		}
		finally
		{
			System.Console.SetOut(console);
		}
		Assert.Contains("FUSION RESULT -> CustomizationInfo: {bodyType: FusionQuartzPearl, uniform: 1, hair: 2, earth: 0, weapon: 0, color: 1}", output.ToString());
	}

	[Fact]
	public void AnEmptyMeterFreezesTheGameAndReloadsTheScene()
	{
		StartFusion(5);
		RunToFrame(20);
		Tap();
		Tap();
		// Two wrong taps from 5 would give -1, so the meter stops at 0.
		Assert.Equal(0, Manager.RhythmMeterPct);
		uint frozen = FusionVideoManager.frameActual;
		HostPlayer.Wait(1);
		Assert.False(Music.isPlaying);
		Assert.Equal(frozen, FusionVideoManager.frameActual);
		FusionVideoManager before = Manager;
		HostPlayer.Wait(4.5f);
		Assert.Equal("Fusion", ActiveScene);
		// After the reload, a new manager exists and the meter starts again at 10.
		Assert.NotSame(before, Manager);
		Assert.Equal(10, Manager.RhythmMeterPct);
	}

	[Fact]
	public void AtTheEndTheMeterIsSavedTheFusedCharacterShowsAndTheRunnerLevelLoads()
	{
		StartFusion(60);
		RunUntil(() => GameObject.Find("fondoResultado") != null, 15);
		// Started at 60, the meter ends at 39, and that value is stored in the slot.
		Assert.Equal(39, Persistence.Instance.GetIntInSlot("lastRhythmMeterPct", -1, 0));
		Assert.Null(GameObject.Find("FusionDancingPearl(Clone)"));
		Assert.Equal("FusionQuartzPearl", GameObject.Find("FusionDancingQuartz(Clone)").GetComponent<MovieClip>().CurrentSequence);
		Assert.Null(GameObject.FindWithTag("RhythmMeter"));
		// The screenshot Image is taken before the runner level loads. It must outlive that load,
		// on the loader's root and in the transition layer.
		RunUntil(() => GameObject.Find("LoaderResultadoFusion(Clone)") != null, 5);
		Image shot = GameObject.Find("screenshot").GetComponent<Image>();
		RunUntil(() => ActiveScene == "RunnerLevel_1-1");
		// Unity's bool conversion of a destroyed object is false, so this also checks that shot
		// still exists.
		Assert.True(shot && shot.enabled && shot.sprite != null);
		Assert.Equal("LoaderResultadoFusion(Clone)", shot.transform.root.name);
		Assert.Equal(LayerMask.NameToLayer("transition"), shot.gameObject.layer);
	}

	[Fact]
	public void ASecondScreenshotOnTheTargetFreesTheFirst()
	{
		Load("Fusion");
		ScreenshotCapture capture = Manager.GetComponent<ScreenshotCapture>();
		Image shot = capture.targetGameObject.GetComponent<Image>();
		capture.CallScreenShot();
		HostPlayer.Frames(2);
		Sprite first = shot.sprite;
		Texture2D texture = first.texture;
		capture.CallScreenShot();
		HostPlayer.Frames(2);
		Assert.True(shot.sprite != null && shot.sprite != first && shot.sprite.texture != null);
		// A destroyed Unity object compares equal to null, so the first sprite and its texture
		// have been freed.
		Assert.True(first == null && texture == null);
	}

	[Fact]
	public void TheTutorialStepsWithContinueThenReadyGoStartsTheGame()
	{
		Load("Fusion");
		MovieClip tutorial = GameObject.Find("FusionTutorial").GetComponent<MovieClip>();
		foreach(string step in new[] { "paso1", "paso2_loop", "paso3_auto" })
		{
			HostPlayer.Click("botoncontinuar");
			// Each click of botoncontinuar moves the tutorial on one sequence.
			Assert.Equal(step, tutorial.CurrentSequence);
		}
		RunUntil(() => GameObject.Find("readyGo") != null);
		Assert.Equal("default", GameObject.Find("readyGo").GetComponent<MovieClip>().CurrentSequence);
		// ReadyGo plays before the music starts.
		Assert.False(Music.isPlaying);
		RunUntil(() => Music.isPlaying, 5);
	}

	[Fact]
	public void MainMenuButtonsOpenGameStagingAndFusion()
	{
		Load("MainMenu");
		HostPlayer.Click("runner_btn");
		Assert.Equal("GameStaging", ActiveScene);
		// Loaded again so that the second button is clicked from the menu.
		Load("MainMenu");
		HostPlayer.Click("fusion_btn");
		Assert.Equal("Fusion", ActiveScene);
	}

	[Fact]
	public void BothDancersDanceTheirOwnMovesWhateverTheSharedIndex()
	{
		StartFusion(100);
		// Index 1 is set for both dancers. The Pearl dancer must play move1 without an exception.
		Object.FindObjectOfType<FusionGameManager>().setNextMove(1);
		HostPlayer.Wait(1);
		Assert.Empty(Engine.Exceptions);
		Assert.Equal("move1", GameObject.Find("FusionDancingPearl(Clone)").GetComponentInChildren<GAFBakedMovieClip>().currentSequence.name);
	}

	[Fact]
	public void AFingerHeldSinceBeforeTheStartDoesNotStopTheGame()
	{
		Load("Fusion");
		// The finger goes down before the game starts and stays down.
		Input.SetTouch(100, 100);
		RunUntil(() => Music.isPlaying);
		RunToFrame(20);
		Assert.True(Cue("ft1").gameObject.activeSelf);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void AFingerLeftDownAfterTheFirstLiftsTapsTheNextCue()
	{
		StartFusion(50);
		RunToFrame(55);
		// Finger 0 goes down at frame 55 and finger 1 joins it. Lifting finger 0 taps ft1, whose
		// beat is at 60.
		Input.SetTouch(0, 640, 360);
		Engine.Step();
		Input.SetTouch(1, 700, 360);
		Engine.Step();
		Input.ReleaseTouch(0);
		Engine.Step();
		Assert.True(Cue("ft1").Clicked);
		RunToFrame(88);
		// Finger 1, left down, is lifted at frame 88 and taps ft2 (beat 90) perfectly.
		Input.ReleaseTouch(1);
		Engine.Step();
		Assert.True(Cue("ft2").Clicked);
		Assert.True(Shown("perfect"));
		Input.SetTouch(0, 640, 360);
		Engine.Step();
		Input.ReleaseTouch(0);
		Engine.Step();
		// A further tap with no cue near is judged wrong.
		Assert.True(Shown("wrong"));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FromTheHostANewUserPlaysTheFusionToTheEnd()
	{
		// A host script in seconds: open Fusion from the menu, tap twice, hold once, then wait
		// past the video's end.
		string output = Run("load MainMenu", "click fusion_btn", "wait 7.7", "touch 640 360", "release", "wait 0.9", "touch 640 360", "release",
			"wait 1.8", "touch 640 360", "wait 1.3", "release", "wait 9", "scene");
		Assert.Contains("[scene] MainMenu", output);
		Assert.Contains("[scene] Fusion", output);
		Assert.Contains("PERFECT tap", output);
		Assert.Contains("FusionVideoEnded!", output);
		Assert.Contains("[scene] RunnerLevel_1-1", output);
	}
}
