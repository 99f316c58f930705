/*
 * Tests the runner side of level 1-1: the countdown and music start, and the player's state
 * machine driven by the level's actions or by keys. It also covers coins, obstacles, triggers,
 * pausing, winning, losing and a few level helpers. States records each change of the player's
 * state type while the level plays, and tests look for runs of states as substrings of the joined
 * names. Some tests build scenes or assets in code through Scenes, Engine.BuildPrefab and the GAF
 * asset API instead of loading them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GAF.Assets;
using GAF.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RunnerTests : GameTest
{
	static Player Player { get { return Level.Player; } }

	/// <summary>The player's states, in order, as the level plays until done.</summary>
	static List<string> States(Func<bool> done)
	{
		// Only changes are recorded: a state lasting many frames appears once, and a state
		// re-entered after another one appears again.
		List<string> states = new List<string> { Player.CurrentState.GetType().Name };
		RunUntil(() =>
		{
			if(Player.CurrentState.GetType().Name != states[states.Count - 1])
				states.Add(Player.CurrentState.GetType().Name);
			return done();
		}, 20f);
		return states;
	}

	[Fact]
	public void StartsTheLevelAndRunsWithTheMusic()
	{
		Load("RunnerLevel_1-1");
		HostPlayer.Wait(0.7f);
		// At 0.7 s the ReadyGo banner shows and the music is silent. The music starts when the
		// level unpauses.
		Assert.True(GameObject.Find("ReadyGo").activeSelf);
		AudioSource music = Level.GetComponent<AudioSource>();
		Assert.False(music.isPlaying);
		RunUntil(() => !Level.Paused, 6f);
		Assert.True(music.isPlaying);
		Assert.IsType<StateRun>(Player.CurrentState);
		HostPlayer.Wait(1f);
		float x = Level.GetWorldXAtAudioPosition(Level.CurrentAudioPositionMs);
		// The player's x stays within half a unit of the x the level maps the current audio
		// position to.
		Assert.InRange(Player.transform.position.x, x - 0.5f, x + 0.5f);
		Assert.True(Player.Standing);
		RunUntil(() => Level.CurrentAudioPositionMs > 4100f);
		// Past 4100 ms the velocity factor equals 24 / 4 / baseVelocity to three decimals. The
		// seek test shows 18 / 4 before that mark.
		Assert.Equal(24f / 4f / Player.baseVelocity, Player.VelocityFactor, 3);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheLevelsActionsJumpAttackGlideSlideAndFly()
	{
		StartLevel();
		// With no input the level's own actions play until the warp out, and the joined state
		// names must contain each of these runs.
		string states = string.Join(" ", States(() => Player.CurrentState is StateWarpOut));
		Assert.Contains("StateRun StateJump StateFall StateLand StateAttack StateRun", states);
		Assert.Contains("StateJump StateGlide StateLand", states);
		Assert.Contains("StateSlide", states);
		Assert.Contains("StateFlyDown StateFlyUp StateFlyDown StateFlyingAttack", states);
	}

	[Fact]
	public void KeysJumpDoubleJumpAttackSlideAndGlide()
	{
		StartLevel();
		Input.PressKey(KeyCode.UpArrow);
		// Holding UpArrow reaches a glide above y 2. After the release the player trips, then runs
		// again.
		RunUntil(() => Player.CurrentState is StateGlide && Player.transform.position.y > 2f);
		Input.ReleaseKey(KeyCode.UpArrow);
		RunUntil(() => Player.CurrentState is StateTrip);
		RunUntil(() => Player.CurrentState is StateRun);
		// With AutoAction off, keys drive the states: up jumps, up again double jumps and right in
		// the air attacks. Down slides, and right from the slide attacks.
		Level.AutoAction = false;
		Key(KeyCode.UpArrow);
		Assert.IsType<StateJump>(Player.CurrentState);
		Key(KeyCode.UpArrow);
		Assert.IsType<StateDoubleJump>(Player.CurrentState);
		Key(KeyCode.RightArrow);
		Assert.IsType<StateJumpAttack>(Player.CurrentState);
		RunUntil(() => Player.CurrentState is StateRun);
		Key(KeyCode.DownArrow);
		Assert.IsType<StateSlide>(Player.CurrentState);
		Key(KeyCode.RightArrow);
		Assert.IsType<StateAttack>(Player.CurrentState);
		RunUntil(() => Player.CurrentState is StateRun);
	}

	[Fact]
	public void GrabsTheCoinAndBreaksTheObstacle()
	{
		StartLevel();
		GameObject coin = GameObject.Find("Coin");
		GameObject obstacle = GameObject.Find("Obstacle");
		// The coin deactivates once grabbed. The obstacle deactivates during an attack and leaves
		// an ObstaclePieces clone.
		RunUntil(() => !coin.activeSelf);
		Assert.IsType<CoinStateGrabbed>(coin.GetComponent<Coin>().CurrentState);
		RunUntil(() => !obstacle.activeSelf);
		Assert.NotNull(GameObject.Find("ObstaclePieces(Clone)"));
		Assert.IsType<StateAttack>(Player.CurrentState);
	}

	[Fact]
	public void SceneryAndCameraTriggersFireAsThePlayerPasses()
	{
		StartLevel();
		List<float> reachedAt = new List<float>();
		// Records the player's level x each time the scenery trigger fires. It must fire once,
		// between x 10 and 10.2, and the field of view changes to 50 only after x 23.
		GameObject.Find("SceneryTrigger").GetComponent<SceneryTrigger>().OnReachedEvt.AddListener(t => reachedAt.Add(Player.PositionInLevel.x));
		Camera camera = Level.GameCamera.NativeCamera;
		float fov = camera.fieldOfView;
		RunUntil(() => Player.transform.position.x > 12f);
		Assert.Single(reachedAt);
		Assert.InRange(reachedAt[0], 10f, 10.2f);
		Assert.Equal(fov, camera.fieldOfView);
		RunUntil(() => Player.transform.position.x > 23f);
		Assert.Equal(50f, camera.fieldOfView, 1);
	}

	[Fact]
	public void PausesResumesGoesHomeAndPlaysAgain()
	{
		StartLevel();
		HostPlayer.Click("pause");
		Assert.True(Level.Paused);
		// Pause stops time and freezes the audio position. Escape then opens and closes the pause
		// menu and restores timeScale 1.
		Assert.Equal(0f, Time.timeScale);
		float ms = Level.CurrentAudioPositionMs;
		HostPlayer.Wait(1f);
		Assert.Equal(ms, Level.CurrentAudioPositionMs);
		HostPlayer.Click("resume");
		Assert.False(Level.Paused);
		Key(KeyCode.Escape);
		Assert.True(GameObject.Find("pause_menu").activeSelf);
		Key(KeyCode.Escape);
		Assert.Null(GameObject.Find("pause_menu"));
		Assert.Equal(1f, Time.timeScale);

		HostPlayer.Click("pause");
		HostPlayer.Click("play_again");
		// play_again reloads the level, which comes back paused with the player running and time
		// restored.
		RunUntil(() => Level.Paused && Level.Player.CurrentState is StateRun && Time.timeScale == 1f);
		Assert.Equal("RunnerLevel_1-1", ActiveScene);
		HostPlayer.Click("pause");
		HostPlayer.Click("home");
		RunUntil(() => ActiveScene.StartsWith("LevelSelection"));
	}

	[Fact]
	public void ReachingTheEndPortalWins()
	{
		StartLevel();
		RunUntil(() => Level.LevelFinished, 20f);
		Engine.Step();
		Assert.True(Level.LevelWon);
		Assert.IsType<StateWarpOut>(Player.CurrentState);
		// On a win the player warps out with its movie clip hidden, and lastStars gets the stars
		// the rhythm controller counted.
		Assert.False(Player.MovieClip.Visible);
		Assert.Equal(Level.RhythmGController.StarsWon, Persistence.Instance.GetIntInSlot("lastStars", -1, -1));
	}

	[Fact]
	public void AnEmptyRhythmMeterKillsThePlayerAndLoses()
	{
		StartLevel();
		// Holding A empties the meter. The player dies, the level ends lost and the music stops.
		Input.PressKey(KeyCode.A);
		RunUntil(() => Level.RhythmGController.RhythmMeterPct == 0f);
		Input.ReleaseKey(KeyCode.A);
		RunUntil(() => Level.LevelFinished);
		Assert.False(Level.LevelWon);
		Assert.IsType<StateDie>(Player.CurrentState);
		Assert.False(Level.GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void PlaysALevelFromTheHost()
	{
		// Marking slot 0 as started skips setup, so the clicks lead straight to 1-1, where two
		// keys and 12 s reach the win log lines.
		Persistence.Instance.SetIntInSlot("gameStarted", 1, 0);
		string printed = Run("click play", "wait 2", "click slot_1_clip", "wait 2", "click world_1_btn", "wait 2", "click level_1_clip",
			"wait 5", "key UpArrow", "wait 1.5", "key RightArrow", "wait 12", "scene");
		Assert.Contains("[scene] RunnerLevel_1-1", printed);
		Assert.Contains("PrepareLevelFinish", printed);
		Assert.Contains("levelController.LevelWon: True", printed);
		Assert.Contains("scene: RunnerLevel_1-1", printed);
	}

	// Slips

	[Fact]
	public void TheNearestActionFollowsThePlayer()
	{
		StartLevel();
		RunUntil(() => Level.CurrentActionData != null);
		LevelActionData first = Level.CurrentActionData;
		// Once the player is half a unit past the midpoint between the current and next actions,
		// the next action is the nearest.
		RunUntil(() => Player.transform.position.x > (first.xStart + Level.NextActionData.xStart) / 2f + 0.5f);
		Assert.Same(Level.NextActionData, Level.NearestActionData);
	}

	[Fact]
	public void SeekingSetsTheSpeedOfTheMarkBeforeThePosition()
	{
		StartLevel();
		// Seeking to 6000 gives the 24 / 4 speed and back to 2000 the 18 / 4 speed, so a seek in
		// either direction applies the speed of the last mark before the new position.
		Level.SeekMusicMs(6000);
		Assert.Equal(24f / 4f / Player.baseVelocity, Player.VelocityFactor, 3);
		Level.SeekMusicMs(2000);
		Assert.Equal(18f / 4f / Player.baseVelocity, Player.VelocityFactor, 3);
	}

	[Fact]
	public void TheWinSavesTheCountedCoins()
	{
		StartLevel();
		// X just after 2980 ms earns the level's one coin, and the win saves it as lastCoins.
		RunUntil(() => Level.CurrentAudioPositionMs > 2980f);
		Key(KeyCode.X);
		Assert.Equal(1, Level.RhythmGController.Coins);
		RunUntil(() => Level.LevelFinished, 20f);
		Engine.Step();
		Assert.Equal(1, Persistence.Instance.GetIntInSlot("lastCoins", -1, -1));
	}

	[Fact]
	public void HittingAWallEndsOnceTheHitIsPlayed()
	{
		StartLevel();
		// A forced hit-wall state must end within 2 s, and the player then moves more than a unit
		// in half a second.
		Player.SetState<StateHitWall>();
		RunUntil(() => !(Player.CurrentState is StateHitWall), 2f);
		float x = Player.transform.position.x;
		HostPlayer.Wait(0.5f);
		Assert.True(Player.transform.position.x > x + 1f, "the run goes on after the hit");
	}

	[Fact]
	public void TheTutorialPlaysItsLastSequenceAndTheLevelStarts()
	{
		// RunnerLevel is a private static builder on Scenes, so it is called by reflection inside
		// a replacement scene. That scene adds a tutorial with its clip, continue button, audio
		// and RunnerTutorial component.
		MethodInfo level = typeof(Scenes).GetMethod("RunnerLevel", BindingFlags.NonPublic | BindingFlags.Static);
		SceneManager.AddScene("RunnerLevel_1-1", () =>
		{
			level.Invoke(null, null);
			GameObject tutorial = Scenes.Add("RunnerTutorial");
			Scenes.Clip(tutorial, Scenes.Asset("tutorial", "paso1_loop", "paso2"));
			Scenes.Clip("botoncontinuar", tutorial.transform, "init_idle", "init_down");
			tutorial.AddComponent<AudioSource>();
			tutorial.AddComponent<TutorAudioManager>();
			tutorial.AddComponent<RunnerTutorial>();
		});
		Load("RunnerLevel_1-1");
		MovieClip steps = UnityEngine.Object.FindObjectOfType<RunnerTutorial>().Mc;
		// Each continue click advances the tutorial one sequence. After paso2 the level unpauses
		// by itself.
		HostPlayer.Click("botoncontinuar");
		Assert.Equal("paso1_loop", steps.CurrentSequence);
		HostPlayer.Click("botoncontinuar");
		Assert.Equal("paso2", steps.CurrentSequence);
		RunUntil(() => !Level.Paused, 8f);
	}

	[Fact]
	public void EachFt2SequenceOfTheVideoStartsItsCopyOnItsFrame()
	{
		// Builds a video asset whose first timeline holds one holder clip for each ft2 name, plus
		// the sequences _ft2a and _ft2b.
		GAFAnimationAsset asset = GAFAnimationAsset.Create("video", 90);
		foreach(string clip in new[] { "ft2a", "ft2b" })
			asset.getTimeline(0).AddClip("holder_" + clip, asset.AddTimeline("clip_" + clip, 10));
		asset.getTimeline(0).AddSequence("_ft2a", 35, 40).AddSequence("_ft2b", 45, 50);
		GameObject video = Scenes.Add("video");
		Scenes.Clip(video, asset).gameObject.AddComponent<UIMovieClip>();
		LevelFromFlash level = Scenes.Add("level").AddComponent<LevelFromFlash>();
		level.fusionVideo = video;
		// aft2 becomes a prefab whose beat clip does not play automatically. Two frames later the
		// video holds one copy for each ft2 sequence.
		level.aft2 = Engine.BuildPrefab(() =>
		{
			GameObject copy = Scenes.Add("aft2");
			copy.AddComponent<RectTransform>();
			Scenes.Clip(copy, Scenes.Asset("aft2", "beat")).gameObject.AddComponent<UIMovieClip>();
			copy.GetComponent<GAFMovieClip>().settings.playAutomatically = false;
			return copy;
		});
		HostPlayer.Frames(2);
		GAFMovieClip[] copies = video.GetComponentsInChildren<GAFMovieClip>().Where(c => c.name.StartsWith("aft2")).ToArray();
		Assert.Equal(2, copies.Length);
		HostPlayer.Wait(1f);
		// A second later both copies are on frame 10, so each one was started.
		Assert.All(copies, c => Assert.Equal(10u, c.currentFrameNumber));
	}

	[Fact]
	public void ACoinResetGoesBackToItsPlace()
	{
		StartLevel();
		Coin coin = GameObject.Find("Coin").GetComponent<Coin>();
		Vector3 start = coin.transform.position;
		RunUntil(() => !coin.gameObject.activeSelf);
		// Moving the grabbed coin and resetting it puts it back at its start position in the idle
		// state.
		coin.transform.position += Vector3.up;
		coin.Reset();
		Assert.Equal(start, coin.transform.position);
		Assert.IsType<CoinStateIdle>(coin.CurrentState);
	}

	[Fact]
	public void AnEmptyFirstPowerupSlotTakesAnotherThanTheSecondSlots()
	{
		// Slot 1 names powerup 1, which is not owned, while powerups 2 and 3 are owned. The level
		// fills slot 1 with powerup 3 rather than powerup 2, which slot 2 already holds.
		Persistence.Instance.SetIntInSlot("powerupSlot_1", 1, -1);
		Persistence.Instance.SetIntInSlot("powerupSlot_2", 2, -1);
		Persistence.Instance.SetIntInSlot("levelowned_powerup_2", 3, -1);
		Persistence.Instance.SetIntInSlot("levelowned_powerup_3", 2, -1);
		Load("RunnerLevel_1-1");
		Assert.Equal(3, Persistence.Instance.GetIntInSlot("powerupSlot_1", -1, 0));
		Assert.Equal(2, Persistence.Instance.GetIntInSlot("powerupSlot_2", -1, 0));
	}
}
