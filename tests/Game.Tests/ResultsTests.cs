using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ResultsTests : GameTest
{
	public ResultsTests()
	{
		typeof(AdsUtils).TypeInitializer.Invoke(null, null);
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
}
