using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : GameTest
{
	public ResultsTests()
	{
		AdsUtils.firstTime = true;
		typeof(AdsUtils).GetField("timerStarted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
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

	static bool Active(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void WinSavesBestStarsShowsThemAndContinueGoesToTheNextLevel()
	{
		Persistence.Instance.SetIntInSlot("Level_1_2_Stars", 3);
		Persistence.Instance.SetIntInSlot("lastCoins", 15);
		PlayLevel(1, 2).setStars(2);
		HostPlayer.Wait(3f);
		Assert.Equal(3, Persistence.Instance.GetIntInSlot("Level_1_2_Stars", -1, 0));
		Assert.Equal(2, Persistence.Instance.GetIntInSlot("lastStars", -1, 0));
		Assert.Equal(new[] { "won", "won", "empty" }, new[] { Seq("star1_mc"), Seq("star2_mc"), Seq("star3_mc") });
		Assert.Equal("15", GameObject.Find("coins_txt").GetComponent<Text>().text);
		Assert.Equal("Sunny Beach · level 2", GameObject.Find("levelName_txt").GetComponent<Text>().text);
		Click("continue_btn");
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
		for(int i = 1; i <= starsBefore / 3; i++)
			Persistence.Instance.SetIntInSlot("Level_1_" + i + "_Stars", 3);
		PlayLevel(world, level).setStars(3);
		HostPlayer.Wait(5f);
		Click(button);
		RunUntil(() => ActiveScene == scene && UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>() == null);
		Assert.Equal(level, Persistence.Instance.GetCurrentLevel());
	}

	[Theory]
	[InlineData("playagain_btn", "Gameplay")]
	[InlineData("back_btn", "LevelSelection_SD")]
	public void LosePopupShowsAndReplayOrBackLeaves(string button, string scene)
	{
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
		string log = Logged(() => { Click("watchad_btn"); HostPlayer.Wait(4f); });
		Assert.Contains("ReportAchievementProgress(sur_adreward_levelwon,100%)", log);
		Assert.Equal("30", GameObject.Find("adrewardCoins_txt").GetComponent<Text>().text);
		Assert.Equal(330f, Persistence.Instance.GetFloatInSlot("money", -1, 0));
		Assert.False(Active("watchad_btn"));
		Click("adreward_accept_btn");
		Click("playagain_btn");
		RunUntil(() => ActiveScene == "Gameplay" && UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>() == null);
		HostPlayer.Frames(2);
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
		Assert.Single(log.Split('\n'), l => l.StartsWith("ReportAchievementProgress"));
	}

	[Fact]
	public void ZeroStarWinReleasesTheBlocker()
	{
		PlayLevel(1, 2).setStars(0);
		HostPlayer.Wait(2f);
		Assert.False(UnityEngine.Object.FindObjectOfType<LevelWonPopupManager>().fullScreenBlocker.gameObject.activeSelf);
		Click("back_btn");
		RunUntil(() => ActiveScene == "LevelSelection_SD");
	}

	static string Logged(Action run)
	{
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try { run(); }
		finally { Console.SetOut(console); }
		return log.ToString();
	}
}
