/*
 * Covers slot selection, the map, level selection and the scene chain from Splash, reading and
 * writing save data per slot through Persistence. Slot clip and erase names are one-based, while
 * the slot indices passed to Persistence are zero-based: slot_2_clip is slot 1 and erase_3_clip is
 * slot 2. StartSlot marks a slot started and gives chosen levels three stars. ClickAndLoad waits
 * until both the scene is active and no LoaderManager remains. Two tests drive the host with text
 * commands through Run and assert on its output. Others set Config's private debugMode by
 * reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using GAF.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SlotsTests : GameTest
{
	static Persistence Saved { get { return Persistence.Instance; } }

	static void ClickAndLoad(string button, string scene)
	{
		Assert.True(HostPlayer.Click(button));
		// An active scene alone is not enough, because a loader can still be running after the
		// switch.
		RunUntil(() => ActiveScene == scene && Object.FindObjectOfType<LoaderManager>() == null);
	}

	static string TextIn(string parent, string name)
	{
		return GameObject.Find(parent).FindChild(name).GetComponent<Text>().text;
	}

	static void StartSlot(int slot, params string[] starredLevels)
	{
		// The slot is always passed explicitly, so seeding does not depend on the current slot.
		Saved.SetIntInSlot("gameStarted", 1, slot);
		foreach(string level in starredLevels)
			Saved.SetIntInSlot("Level_" + level + "_Stars", 3, slot);
	}

	[Fact]
	public void AnEmptySlotStartsAGameAndGoesThroughSetUpToTheCreator()
	{
		StandIns("GemsonaCreator_SD");
		Load("SelectSlot");
		HostPlayer.Click("slot_2_clip");
		RunUntil(() => ActiveScene == "SetUp");
		// Starting slot 1 saves gameStarted 1, money 300 and bodyType Pearl before the chain goes
		// on from SetUp.
		Assert.Equal(1, Saved.GetIntInSlot("gameStarted", 1));
		Assert.Equal(300f, Saved.GetFloatInSlot("money", 1));
		Assert.Equal("Pearl", Saved.GetStringInSlot("bodyType", 1));
		RunUntil(() => ActiveScene == "GemsonaCreator_SD");
	}

	[Fact]
	public void AStartedSlotShowsItsStarsAndCoinsAndGoesToMap()
	{
		StartSlot(0, "1_1", "2_3");
		Saved.SetFloatInSlot("money", 120f, 0);
		Load("SelectSlot");
		// Two levels at 3 stars show 3 + 3 = 6. The unstarted second slot shows empty coins.
		Assert.Equal("6", TextIn("slot_1_clip", "starsSlot_txt"));
		Assert.Equal("120", TextIn("slot_1_clip", "coinsSlot_txt"));
		Assert.Equal("", TextIn("slot_2_clip", "coinsSlot_txt"));
		Assert.NotNull(GameObject.Find("slot_1_clip").FindChild("GemsonasContainer"));
		ClickAndLoad("slot_1_clip", "Map");
		Assert.Equal(0, Saved.GetSlot());
	}

	[Fact]
	public void ErasingASlotAsksFirstAndClearsItsProgressOnlyWhenAccepted()
	{
		StartSlot(0);
		StartSlot(2, "1_1");
		Load("SelectSlot");
		HostPlayer.Click("erase_3_clip");
		// Cancel keeps slot 2. Accept clears its keys, including the PlayerPrefs key prefixed
		// slot_2_, and removes its erase button. A later accept click finds nothing, and slot 0
		// stays started.
		HostPlayer.Click("cancel_btn");
		Assert.Equal(1, Saved.GetIntInSlot("gameStarted", 2));
		HostPlayer.Click("erase_3_clip");
		HostPlayer.Click("accept_btn");
		Assert.Equal(0, Saved.GetIntInSlot("gameStarted", 2));
		Assert.False(PlayerPrefs.HasKey("slot_2_Level_1_1_Stars"));
		Assert.Null(GameObject.Find("erase_3_clip"));
		HostPlayer.Frames(1);
		Assert.Null(GameObject.Find("slot_3_clip").FindChild("GemsonasContainer"));
		Assert.False(HostPlayer.Click("accept_btn"));
		Assert.Equal(1, Saved.GetIntInSlot("gameStarted", 0));
	}

	[Fact]
	public void ErasingASlotLetsGoOfItsCharacterAndClearsItsTexts()
	{
		StartSlot(0);
		StartSlot(2, "1_1");
		Saved.SetFloatInSlot("money", 120f, 2);
		Load("SelectSlot");
		Assert.Equal("120", TextIn("slot_3_clip", "coinsSlot_txt"));
		HostPlayer.Click("erase_3_clip");
		HostPlayer.Click("accept_btn");
		HostPlayer.Frames(2);
		// The private gemsonasMCs list is read by reflection. After the erase, exactly one live
		// clip remains, under slot_1_clip.
		List<MovieClip> gemsonas = (List<MovieClip>)typeof(SelectSlotScreenManager).GetField("gemsonasMCs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Object.FindObjectOfType<SelectSlotScreenManager>());
		MovieClip gemsona = Assert.Single(gemsonas);
		Assert.True(gemsona);
		Assert.True(gemsona.transform.IsChildOf(GameObject.Find("slot_1_clip").transform));
		Assert.Equal("", TextIn("slot_3_clip", "coinsSlot_txt"));
		Assert.Equal("", TextIn("slot_3_clip", "starsSlot_txt"));
	}

	[Fact]
	public void TwoWorldsUnlockedAtOnceAnimateOneAVisitAndBothAreSaved()
	{
		typeof(Config).GetField("debugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Config.Instance, true);
		Saved.SetInt("tutorial_shop", 1);
		Saved.SetInt("tutorial_edit", 1);
		StartSlot(0, "1_1", "1_2");
		Load("Map");
		RunUntil(() => GameObject.Find("shop_btn") != null);
		// Stars on 1_1 and 1_2 unlock two worlds. The first visit flags only world 2's animation,
		// and the second visit flags world 3's.
		Assert.Equal(1, Saved.GetIntInSlot("world_2_unlock_animation", 0));
		Assert.Equal(0, Saved.GetIntInSlot("world_3_unlock_animation", 0));
		Load("Map");
		RunUntil(() => GameObject.Find("shop_btn") != null);
		Assert.Equal(1, Saved.GetIntInSlot("world_3_unlock_animation", 0));
	}

	[Fact]
	public void MapOpensAWorldOnceItsStarsAreReachedAndItsButtonsLeadOn()
	{
		StandIns("LevelSelection_SD", "Shop_SD", "GemsonaCreator_SD");
		Saved.SetInt("tutorial_shop", 1);
		Saved.SetInt("tutorial_edit", 1);
		StartSlot(0, "1_1", "1_2", "1_3", "1_4");
		Saved.SetIntInSlot("Level_1_5_Stars", 2, 0);
		Saved.SetIntInSlot("world_2_unlock_animation", 1, 0);
		Load("Map");
		// Four levels at 3 plus one at 2 give 14 stars, below the 15 shown, so the click keeps
		// Map. Raising 1_5 to 3 gives 15, and world_2_btn then loads LevelSelection_SD.
		Assert.Equal("15", TextIn("world_2_btn", "worldStars_txt"));
		HostPlayer.Click("world_2_btn");
		HostPlayer.Frames(5);
		Assert.Equal("Map", ActiveScene);
		Saved.SetIntInSlot("Level_1_5_Stars", 3, 0);
		// The map is reloaded before each button, so every click starts from a fresh Map. Going
		// through world_2_btn leaves current world 2.
		foreach(string[] go in new[] { new[] { "world_2_btn", "LevelSelection_SD" }, new[] { "shop_btn", "Shop_SD" }, new[] { "edit_btn", "GemsonaCreator_SD" }, new[] { "home_btn", "Splash" } })
		{
			Load("Map");
			ClickAndLoad(go[0], go[1]);
		}
		Assert.Equal(2, Saved.GetCurrentWorld());
	}

	[Fact]
	public void MapShowsTheShopThenTheEditTutorialOnce()
	{
		// The first map visit plays tutor_2_1, the second tutor_3_1 and the third none, and both
		// tutorial flags end at 1.
		string[] expected = { "tutor_2_1", "tutor_3_1", null };
		foreach(string sequence in expected)
		{
			Load("Map");
			RunUntil(() => Object.FindObjectOfType<MapScreenManager>().mainMC.CurrentSequence == "idle");
			HostPlayer.Frames(1);
			GameObject tutorial = GameObject.Find("tutor_mc");
			Assert.Equal(sequence, tutorial == null ? null : tutorial.GetComponent<MovieClip>().CurrentSequence);
		}
		Assert.Equal(1, Saved.GetInt("tutorial_shop"));
		Assert.Equal(1, Saved.GetInt("tutorial_edit"));
	}

	[Fact]
	public void LevelSelectionShowsStarsLocksLaterLevelsAndPlaysALevelAfterItsDialog()
	{
		StandIns("RunnerLevel_1-1", "RunnerLevel_1-2");
		Saved.SetIntInSlot("Level_1_1_Stars", 2);
		Load("LevelSelection_SD");
		RunUntil(() => Object.FindObjectOfType<LevelSelectionScreenManager>().isScreenReady);
		// Two stars on level 1 are expected to show frame 3 of iconStars, and level 3 stays
		// locked.
		Assert.Equal(3u, GameObject.Find("level_1_clip").FindChild("iconStars").GetComponent<MovieClip>().currentFrame());
		Assert.Equal("locked_idle", GameObject.Find("level_3_clip").GetComponent<UIButton>().returnSequence());
		Assert.Equal("Sunny Beach", GameObject.Find("worldName_txt").GetComponent<Text>().text);
		// Clicking the locked level 3 does not set its played flag.
		HostPlayer.Click("level_3_clip");
		Assert.Equal(0, Saved.GetIntInSlot("Level_1_3_played"));
		HostPlayer.Click("level_1_clip");
		HostPlayer.Frames(5);
		// Level 1 shows its dialog before the run loads. Level 2 loads without a dialog.
		Assert.NotNull(GameObject.Find("dialog_1_1"));
		RunUntil(() => ActiveScene == "RunnerLevel_1-1");
		Assert.Equal(1, Saved.GetIntInSlot("Level_1_1_played"));

		Load("LevelSelection_SD");
		RunUntil(() => Object.FindObjectOfType<LevelSelectionScreenManager>().isScreenReady);
		HostPlayer.Click("level_2_clip");
		HostPlayer.Frames(2);
		Assert.Null(GameObject.Find("DialogFromAnimation(Clone)"));
		RunUntil(() => ActiveScene == "RunnerLevel_1-2");
	}

	[Fact]
	public void FromTheHostANewUserReachesSetUpAndAStartedSlotReachesALevel()
	{
		string output = Run("click play", "wait 2", "click slot_1_clip", "wait 2", "scene", "quit");
		Assert.Contains("[scene] SelectSlot", output);
		Assert.Contains("[scene] SetUp", output);
		Restart();
		// After Restart, the same slot click is expected to reach Map, then a world and a level.
		output = Run("click play", "wait 2", "click slot_1_clip", "wait 2", "click world_1_btn", "wait 2", "click level_1_clip", "wait 3", "scene", "quit");
		Assert.Contains("[scene] Map", output);
		Assert.Contains("[scene] LevelSelection_SD", output);
		Assert.Contains("scene: RunnerLevel_1-1", output);
	}

	[Fact]
	public void ClickPlayOnSplashReachesSelectSlot()
	{
		string output = Run("click play", "wait 2", "scene", "quit");
		Assert.Contains("scene: SelectSlot", output);
		Assert.DoesNotContain("Exception", output);
	}

	[Fact]
	public void TheStoryScenesMoveOnToMap()
	{
		foreach(string story in new[] { "StoryContinue", "StoryEnd" })
		{
			Load(story);
			RunUntil(() => ActiveScene == "Map");
			// A transition must be present on arrival at Map. Waiting for showingTransition to
			// clear keeps the next story load from starting under it.
			Assert.NotNull(Object.FindObjectOfType<TransicionScript>());
			RunUntil(() => !TransicionScript.showingTransition);
		}
	}

	[Fact]
	public void SetUpStartsOneLoaderOnly()
	{
		StandIns("GemsonaCreator_SD");
		Load("SetUp");
		RunUntil(() => Object.FindObjectOfType<LoaderManager>() != null);
		// Ten more frames give a second loader time to appear if one were started.
		HostPlayer.Frames(10);
		Assert.Single(Object.FindObjectsOfType<LoaderManager>());
	}

	[Fact]
	public void TheForcedDebugSlotIsTheOneThatStarts()
	{
		StandIns("SetUp");
		// With debugMode on, clicking slot_3_clip starts slot 1 and leaves slot 2 unstarted.
		typeof(Config).GetField("debugMode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Config.Instance, true);
		Load("SelectSlot");
		ClickAndLoad("slot_3_clip", "SetUp");
		Assert.Equal(1, Saved.GetSlot());
		Assert.Equal(1, Saved.GetIntInSlot("gameStarted", 1));
		Assert.Equal(300f, Saved.GetFloatInSlot("money", 1));
		Assert.Equal(0, Saved.GetIntInSlot("gameStarted", 2));
	}

	[Fact]
	public void TutorialScreensPastNineKeepTheirTutorialNumber()
	{
		Saved.SetInt("tutorial_shop", 1);
		Load("Map");
		// Adding tutor_3_10 to the tutor clip's first timeline creates a sequence whose name also
		// begins with tutor_3_1. The map must still reach tutor_3_1 itself.
		Object.FindObjectOfType<MapScreenManager>().tutorial.FindChild("tutor_mc").GetComponent<GAFMovieClip>().asset.getTimeline(0).AddSequence("tutor_3_10", 1, 10);
		RunUntil(() => GameObject.Find("tutor_mc") != null && GameObject.Find("tutor_mc").GetComponent<MovieClip>().CurrentSequence == "tutor_3_1");
	}
}
