/*
 * Exercises the end-of-level popups: the win and lose screens opened directly from the Gameplay
 * scene, the ad rewards and their cool-down, and the achievements reported on a win. It also plays
 * full runner levels that are won, lost and revived. PlayLevel stores the world and level before
 * loading Gameplay. Logged captures console output around an action, and Click fails the test when
 * no object takes the click. The constructor marks the shop tutorial as seen for every test, and
 * the routing theory overrides it per row.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : GameTest
{
	public ResultsTests()
	{
		Persistence.Instance.SetInt("tutorial_shop", 1);
	}

	static GameplayScreenManager PlayLevel(int world, int level)
	{
		Persistence.Instance.SetCurrentWorld(world);
		Persistence.Instance.SetCurrentLevel(level);
		Load("Gameplay");
		return UnityEngine.Object.FindObjectOfType<GameplayScreenManager>();
	}

	static void Click(string name)
	{
		Assert.True(HostPlayer.Click(name), name);
	}

	static string Seq(string name) { return GameObject.Find(name).GetComponent<MovieClip>().CurrentSequence; }

	/// <summary>
	/// Active relies on GameObject.Find, which finds only active objects, so a hidden button counts
	/// as absent.
	/// </summary>
	static bool Active(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void WinSavesBestStarsShowsThemAndContinueGoesToTheNextLevel()
	{
		// The earlier best is 3 stars. Winning with 2 keeps the saved best at 3, records 2 as
		// lastStars and fills two of the three star clips.
		Persistence.Instance.SetIntInSlot("Level_1_2_Stars", 3);
		Persistence.Instance.SetIntInSlot("lastCoins", 15);
		PlayLevel(1, 2).setStars(2);
		HostPlayer.Wait(3f);
		Assert.Equal(3, Persistence.Instance.GetIntInSlot("Level_1_2_Stars", -1, 0));
		Assert.Equal(2, Persistence.Instance.GetIntInSlot("lastStars", -1, 0));
		Assert.Equal(new[] { "won", "won", "empty" }, new[] { Seq("star1_mc"), Seq("star2_mc"), Seq("star3_mc") });
		Assert.Equal("15", GameObject.Find("coins_txt").GetComponent<Text>().text);
		// The name label joins the world name and the level number with a middle dot.
		Assert.Equal("Sunny Beach · level 2", GameObject.Find("levelName_txt").GetComponent<Text>().text);
		Click("continue_btn");
		// Continue closes the popup and reloads Gameplay for level 3, one past the level just won.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>() == null && Active("Gameplay"));
		Assert.Equal(3, Persistence.Instance.GetCurrentLevel());
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData("continue_btn", 1, 10, 1, 0, "Map")]
	[InlineData("continue_btn", 1, 5, 1, 12, "Map")]
	[InlineData("continue_btn", 6, 10, 1, 0, "StoryEnd")]
	[InlineData("continue_btn", 3, 5, 1, 0, "LevelSelection_SD")]
	[InlineData("continue_btn", 1, 2, 0, 0, "Map")]
	[InlineData("back_btn", 1, 2, 1, 0, "LevelSelection_SD")]
	[InlineData("back_btn", 1, 2, 0, 0, "Map")]
	[InlineData("playagain_btn", 1, 2, 1, 0, "Gameplay")]
	public void WinPopupButtonsGoWhereTheScreenSays(string button, int world, int level, int tutorialShop, int starsBefore, string scene)
	{
		Persistence.Instance.SetInt("tutorial_shop", tutorialShop);
		// starsBefore / 3 earlier levels of world 1 get three stars each: 12 fills levels 1 to 4,
		// and 0 fills none.
		for(int i = 1; i <= starsBefore / 3; i++)
			Persistence.Instance.SetIntInSlot("Level_1_" + i + "_Stars", 3);
		PlayLevel(world, level).setStars(3);
		HostPlayer.Wait(5f);
		Click(button);
		RunUntil(() => ActiveScene == scene && UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>() == null);
		// None of these routes changes the stored current level, unlike continue into the next
		// Gameplay in the first test.
		Assert.Equal(level, Persistence.Instance.GetCurrentLevel());
	}

	[Theory]
	[InlineData("playagain_btn", "Gameplay")]
	[InlineData("back_btn", "LevelSelection_SD")]
	[InlineData("continue_btn", "Gameplay")]
	public void LosePopupShowsAndReplayBackOrContinueLeaves(string button, string scene)
	{
		// With no network the lose popup shows idle with its ad offer hidden.
		Application.internetReachability = NetworkReachability.NotReachable;
		PlayLevel(2, 3).Lose();
		HostPlayer.Wait(1f);
		Assert.Equal("Crystal Canyon · level 3", GameObject.Find("levelName_txt").GetComponent<Text>().text);
		Assert.Equal("idle", Seq("LevelLostPopup_mc"));
		Assert.False(Active("watchad_btn"));
		Click(button);
		RunUntil(() => ActiveScene == scene && UnityEngine.Object.FindObjectOfType<LevelLostPopupManager>() == null);
	}

	[Fact]
	public void WinAdAddsItsCoinsOnceAndNotAgainBeforeTheCoolDown()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Persistence.Instance.SetIntInSlot("lastCoins", 15);
		GameplayScreenManager screen = PlayLevel(1, 2);
		new GameObject("ads").AddComponent<FreeWheelController>();
		screen.setStars(3);
		HostPlayer.Wait(1f);
		// Watching the ad reports its achievement and grants 30 coins. Money reads 330 and the
		// offer hides.
		string log = Logged(() => { Click("watchad_btn"); HostPlayer.Wait(4f); });
		Assert.Contains("ReportAchievementProgress(sur_adreward_levelwon,100%)", log);
		Assert.Equal("30", GameObject.Find("adrewardCoins_txt").GetComponent<Text>().text);
		Assert.Equal(330f, Persistence.Instance.GetFloatInSlot("money", -1, 0));
		Assert.False(Active("watchad_btn"));
		Click("adreward_accept_btn");
		Click("playagain_btn");
		RunUntil(() => ActiveScene == "Gameplay" && UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>() == null);
		HostPlayer.Frames(2);
		// A replayed win with a fresh ads object still has the offer hidden and money at 330, so
		// the reward is not granted again before the cool-down.
		new GameObject("ads").AddComponent<FreeWheelController>();
		UnityEngine.Object.FindObjectOfType<GameplayScreenManager>().setStars(3);
		HostPlayer.Wait(1f);
		Assert.NotNull(GameObject.Find("continue_btn"));
		Assert.False(Active("watchad_btn"));
		Assert.Equal(330f, Persistence.Instance.GetFloatInSlot("money", -1, 0));
	}

	[Fact]
	public void LoseAdThatFailsHidesTheOfferAndKeepsThePopup()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		GameplayScreenManager screen = PlayLevel(1, 2);
		// requestFails makes the ad request fail. The offer disappears, the lose popup stays up
		// and nothing throws.
		new GameObject("ads").AddComponent<FreeWheelController>().requestFails = true;
		screen.Lose();
		HostPlayer.Wait(1f);
		Click("watchad_btn");
		HostPlayer.Wait(3f);
		Assert.False(Active("watchad_btn"));
		Assert.True(Active("LevelLostPopup_mc"));
		Assert.Empty(Engine.Exceptions);
	}

	[Theory]
	[InlineData(1, 1, "Quartz", "sur_win_firstlevel")]
	[InlineData(1, 10, "Quartz", "sur_win_world1")]
	[InlineData(3, 6, "Quartz", "sur_win_mrgreg")]
	[InlineData(6, 10, "Pearl", "sur_win_game_pearl")]
	public void WinReportsTheLevelsAchievement(int world, int level, string bodyType, string achievement)
	{
		Persistence.Instance.SetStringInSlot("bodyType", bodyType);
		GameplayScreenManager screen = PlayLevel(world, level);
		string log = Logged(() => { screen.setStars(1); HostPlayer.Frames(3); });
		Assert.Contains("ReportAchievementProgress(" + achievement + ",100%)", log);
		// Exactly one achievement line may be logged within the three frames after the win.
		Assert.Single(log.Split('\n'), l => l.StartsWith("ReportAchievementProgress"));
	}

	[Fact]
	public void ZeroStarWinReleasesTheBlocker()
	{
		PlayLevel(1, 2).setStars(0);
		HostPlayer.Wait(2f);
		// Even with no stars the full-screen blocker ends inactive, so back_btn can still be
		// clicked.
		Assert.False(UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>().fullScreenBlocker.gameObject.activeSelf);
		Click("back_btn");
		RunUntil(() => ActiveScene == "LevelSelection_SD");
	}

	static void LoseRunnerLevel()
	{
		StartLevel();
		// Holding A drains the rhythm meter to zero, and the lose popup follows.
		Input.PressKey(KeyCode.A);
		RunUntil(() => Level.RhythmGController.RhythmMeterPct == 0f);
		Input.ReleaseKey(KeyCode.A);
		RunUntil(() => Active("LevelLostPopup_mc"));
	}

	/// <summary>Plays level 1-1 to its end, grabbing the coin on the way, until the win popup shows.</summary>
	static void WinRunnerLevel()
	{
		Load("RunnerLevel_1-1");
		// X is pressed for a single step just after 2980 ms, which hits the note there and earns
		// the level's coin.
		RunUntil(() => Level.CurrentAudioPositionMs > 2980f, 8f);
		Input.PressKey(KeyCode.X);
		Engine.Step();
		Input.ReleaseKey(KeyCode.X);
		RunUntil(() => Active("LevelWonPopup_mc"), 20f);
	}

	[Fact]
	public void RunnerWinSavesStarsAndCoinsOnceAndContinueLoadsTheNextLevel()
	{
		Persistence.Instance.SetIntInSlot("Level_1_1_Stars", 3);
		WinRunnerLevel();
		int stars = Level.RhythmGController.StarsWon;
		HostPlayer.Wait(4f);
		// The saved best stays at 3 and lastStars takes this run's count. The one coin shows as 1
		// and brings money to 301.
		Assert.Equal(3, Persistence.Instance.GetIntInSlot("Level_1_1_Stars", -1, 0));
		Assert.Equal(stars, Persistence.Instance.GetIntInSlot("lastStars", -1, -1));
		Assert.Equal("1", GameObject.Find("coins_txt").GetComponent<Text>().text);
		Assert.Equal(301f, Persistence.Instance.GetFloatInSlot("money", -1, 0));
		// Escape while the win popup shows must not pause the game: timeScale stays 1.
		Key(KeyCode.Escape);
		Assert.Equal(1f, Time.timeScale);
		Click("continue_btn");
		RunUntil(() => ActiveScene == "RunnerLevel_1-2" && UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>() == null);
		Assert.Equal(2, Persistence.Instance.GetCurrentLevel());
		// Continue marks level 1-2 as played and leaves money at 301, so the win's coins are not
		// added twice.
		Assert.Equal(1, Persistence.Instance.GetIntInSlot("Level_1_2_played", -1, 0));
		Assert.Equal(301f, Persistence.Instance.GetFloatInSlot("money", -1, 0));
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void RunnerWinAdRewardsShopButtonOpensTheShop()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		WinRunnerLevel();
		new GameObject("ads").AddComponent<FreeWheelController>();
		HostPlayer.Wait(4f);
		Click("watchad_btn");
		HostPlayer.Wait(4f);
		// The ad after a runner win brings money to 303, two more than the 301 a plain win gives.
		Assert.Equal(303f, Persistence.Instance.GetFloatInSlot("money", -1, 0));
		Click("adreward_shop_btn");
		RunUntil(() => ActiveScene == "Shop_SD");
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ReviveAfterTheAdResumesTheRunnerLevelWithTheMeterReset()
	{
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Load("Splash");
		LoseRunnerLevel();
		HostPlayer.Wait(1f);
		Click("watchad_btn");
		HostPlayer.Wait(2f);
		// Two seconds after the ad the popup is still up. Once it closes the level resumes
		// unpaused, with the meter at 50 and the player running, and it can still be won.
		Assert.True(Active("LevelLostPopup_mc"));
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelLostPopupManager>() == null);
		Assert.False(Level.LevelFinished);
		Assert.False(Level.Paused);
		Assert.Equal(50f, Level.RhythmGController.RhythmMeterPct);
		Assert.IsType<StateRun>(Level.Player.CurrentState);
		RunUntil(() => Active("LevelWonPopup_mc"), 20f);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void FromTheHostWinALevelAndContinueThenLoseOneAndReplay()
	{
		// Waits 20 s to win 1-1 and continues into 1-2. Twelve A presses 0.2 s apart then lose
		// that level, and playagain reloads it.
		List<string> commands = new List<string> { "load RunnerLevel_1-1", "wait 20", "click continue_btn", "wait 3", "scene", "wait 5" };
		for(int i = 0; i < 12; i++)
			commands.AddRange(new[] { "key A", "wait 0.2" });
		commands.AddRange(new[] { "wait 10", "click playagain_btn", "wait 3", "scene", "quit" });
		string output = Run(commands.ToArray());
		Assert.Contains("[scene] RunnerLevel_1-1", output);
		// Split gives one more part than there are matches, hence the minus one. Level 1-2 is
		// loaded twice and reported twice by scene.
		Assert.Equal(2, output.Split("[scene] RunnerLevel_1-2").Length - 1);
		Assert.Equal(2, output.Split("scene: RunnerLevel_1-2").Length - 1);
		Assert.True(output.IndexOf("LoseLevel") < output.LastIndexOf("[scene] RunnerLevel_1-2"));
		Assert.DoesNotContain("no visible object", output);
		Assert.DoesNotContain("Exception", output);
	}

	static string Logged(Action run)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		// The previous writer is restored in finally, so an exception thrown by run cannot leave
		// console output redirected.
		try { run(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}
}
