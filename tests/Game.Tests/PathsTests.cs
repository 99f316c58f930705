using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PathsTests : GameTest
{
	[Fact]
	public void TheLevelDebugSeekerAndLoopMoveTheMusic()
	{
		typeof(Config).GetField("debugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Config.Instance, true);
		Load("RunnerLevel_1-1");
		LevelController level = LevelController.Instance;
		RunUntil(() => !level.Paused, 6f);
		HostPlayer.Wait(1f);
		Slider seeker = GameObject.Find("musicSeeker").GetComponent<Slider>();
		Assert.Equal(level.GetPercentage(), seeker.value, 2);
		seeker.value = 0.5f;
		Assert.InRange(level.CurrentAudioPositionMs, 5990f, 6010f);
		LevelDebug debug = level.GetComponent<LevelDebug>();
		debug.loopFromMs = 2000;
		debug.loopToMs = 3000;
		debug.loop = true;
		HostPlayer.Frames(1);
		Assert.InRange(level.CurrentAudioPositionMs, 2000f, 2050f);
		RunUntil(() => level.CurrentAudioPositionMs > 2950f);
		RunUntil(() => level.CurrentAudioPositionMs < 2100f, 0.2f);
		Assert.Equal(Mathf.RoundToInt(level.CurrentAudioPositionMs).ToString(), GameObject.Find("time").GetComponent<Text>().text);
	}
}
