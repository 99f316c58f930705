/*
 * Follows longer paths through the game: the level's music seeker and debug loop, the level
 * camera's sort mode, and two scripted host sessions. One session goes from Splash into a level
 * and back to the map, the other buys items in the map's shop. InOrder checks that the expected
 * lines appear in the given sequence. It also checks that the session reported no failed click and
 * recorded no engine exception.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PathsTests : GameTest
{
	[Fact]
	public void TheLevelDebugSeekerAndLoopMoveTheMusic()
	{
		// debugMode is a private instance field on Config, so it is set by reflection before the
		// level loads.
		typeof(Config).GetField("debugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Config.Instance, true);
		Load("RunnerLevel_1-1");
		LevelController level = LevelController.Instance;
		RunUntil(() => !level.Paused, 6f);
		HostPlayer.Wait(1f);
		Slider seeker = GameObject.Find("musicSeeker").GetComponent<Slider>();
		// One second after the level unpauses, the seeker's value matches the level's percentage
		// to two decimals.
		Assert.Equal(level.GetPercentage(), seeker.value, 2);
		// Sliding to 0.5 lands near 6000 ms, which fits a track of about 12000 ms.
		HostPlayer.Execute("slide musicSeeker 0.5");
		Assert.InRange(level.CurrentAudioPositionMs, 5990f, 6030f);
		LevelDebug debug = level.GetComponent<LevelDebug>();
		// Once the loop is on, the next frame jumps to loopFromMs even though play was past
		// loopToMs. Play past 2950 then wraps back below 2100 within 0.2 s.
		debug.loopFromMs = 2000;
		debug.loopToMs = 3000;
		debug.loop = true;
		HostPlayer.Frames(1);
		Assert.InRange(level.CurrentAudioPositionMs, 2000f, 2050f);
		RunUntil(() => level.CurrentAudioPositionMs > 2950f);
		RunUntil(() => level.CurrentAudioPositionMs < 2100f, 0.2f);
		// The time label shows the current position rounded to whole milliseconds.
		Assert.Equal(Mathf.RoundToInt(level.CurrentAudioPositionMs).ToString(), GameObject.Find("time").GetComponent<Text>().text);
	}

	[Fact]
	public void TheLevelCameraSortsTransparencyOrthographically()
	{
		Load("RunnerLevel_1-1");
		Assert.Equal(TransparencySortMode.Orthographic, LevelController.Instance.GameCamera.NativeCamera.transparencySortMode);
	}

	static void InOrder(string output, params string[] lines)
	{
		// Each search starts where the previous line matched, so the lines must appear in the
		// given order.
		int at = 0;
		foreach(string line in lines)
			Assert.True((at = output.IndexOf(line, at)) >= 0, line);
		Assert.DoesNotContain("no visible object", output);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void ANewUserGoesFromSplashToALevelAndBackToMap()
	{
		string output = Run("click play", "wait 2", "click slot_1_clip", "wait 3", "click nextTab_btn", "click nextTab_btn", "click nextTab_btn",
			"click nextTab_btn", "click continue_btn", "wait 8", "click botoncontinuar_clip", "click world_1_btn", "wait 2", "click level_1_clip",
			"wait 4", "scene", "click pause", "click home", "wait 2", "click home_btn", "wait 2", "scene");
		InOrder(output, "[scene] Splash", "[scene] SelectSlot", "[scene] SetUp", "[scene] GemsonaCreator_SD", "[scene] StoryContinue", "[scene] Map",
			"[scene] LevelSelection_SD", "scene: RunnerLevel_1-1", "[scene] LevelSelection_SD", "scene: Map");
	}

	[Fact]
	public void BuysAnItemAndAPowerupPackFromTheMapsShopAndGoesBack()
	{
		// Marking slot 0 as started makes the slot button skip the new-game scenes and go straight
		// to the map.
		Persistence.Instance.SetIntInSlot("gameStarted", 1, 0);
		string output = Run("click play", "wait 2", "click slot_1_clip", "wait 3", "click botoncontinuar_clip", "click shop_btn", "wait 3",
			"click botoncontinuar_clip", "click acceptReward_btn_clip", "click botoncontinuar_clip", "click buttonShop_1_clip", "click accept_btn_clip",
			"click botoncontinuar_clip", "wait 2", "click buttonShop_2_clip", "click accept_btn_clip", "click button_5_clip", "click buttonShop_1_clip",
			"click accept_btn_clip", "click continue_btn", "wait 3", "scene");
		// Money goes from 400 to 320 to 160 to 60 through purchases of 80, 160 and 100. The coins
		// label then shows 60.
		InOrder(output, "[scene] Map", "[scene] Shop_SD", "userMoney: 400 - precioCompra: 80", "userMoney: 320 - precioCompra: 160",
			"userMoney: 160 - precioCompra: 100", "scene: Map");
		Assert.Equal("60", GameObject.Find("coins_txt").GetComponent<Text>().text);
		Assert.Equal(3, Persistence.Instance.GetIntInSlot("levelowned_powerup_1", 0));
	}
}
