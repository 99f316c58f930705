/*
 * Drives the character creator scene by clicks and checks three things: what is saved in the
 * player's slot, what the character's clips show, and which item buttons each tab offers. Open
 * registers bare scenes around the creator and sets the scene it was entered from, the slot and
 * the body type. It then loads GemsonaCreator_SD and waits until the screen is ready; the entry
 * scene decides whether the tabs open in turn and where continue leads. Several tests edit the
 * loaded config or persistence first, so that prices, ids and defaults shape what is offered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GAF.Core;
using GAF.Objects;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class CreatorTests : GameTest
{
	/// <summary>Bare stand-ins for the scenes of another part around the creator (the real ones replace them in the program).</summary>
	class SetUpStandIn : UIScreenManager
	{
		/// <summary>
		/// Base Start runs first, then the loader goes on to the creator, so a path from SelectSlot
		/// through SetUp lands in the creator as the host test needs.
		/// </summary>
		public override void Start() { base.Start(); LoadLevelAsyncSetupCreator("GemsonaCreator"); }
	}

	/// <summary>
	/// Continue in the creator has to land on a registered scene. Map and StoryContinue are bare
	/// screens, and SelectSlot's only button loads SetUp.
	/// </summary>
	static void AroundTheCreator()
	{
		StandIns("Map", "StoryContinue");
		SceneManager.AddScene("SelectSlot", () =>
		{
			UIScreenManager manager = Scenes.Add("SelectSlot").AddComponent<UIScreenManager>();
			Scenes.Add("slot_1_clip", manager.transform).AddComponent<Button>().onClick.AddListener(() => manager.LoadLevelAsync("SetUp"));
		});
		SceneManager.AddScene("SetUp", () => Scenes.Add("SetUp").AddComponent<SetUpStandIn>());
	}

	CustomizationScrollScreenManager creator;

	/// <summary>
	/// prevScene, slot and body type must all be set before Load, because the creator reads them
	/// when it builds its screen.
	/// </summary>
	void Open(string from, int slot = 0, string bodyType = "Quartz")
	{
		AroundTheCreator();
		UIScreenManager.prevScene = from;
		Persistence.Instance.SetSlot(slot);
		Persistence.Instance.SetStringInSlot("bodyType", bodyType);
		Load("GemsonaCreator_SD");
		creator = Object.FindObjectOfType<CustomizationScrollScreenManager>();
		RunUntil(() => creator.isScreenReady);
		HostPlayer.Frames(2);
	}

	string Ids(int tab)
	{
		// The first element of a tab holds its button group. Only active buttons count, joined in
		// order, for example "1,2,8,9".
		return string.Join(",", creator.tabList[tab].elementosTab[0].GetComponent<UIButtonGroup>().GroupItemButtons.Where(b => b.gameObject.activeSelf).Select(b => b.Id));
	}

	static string Saved(string part) { return Persistence.Instance.GetStringInSlot("customization_" + part); }

	static string Shown(string part) { return GameObject.Find(part + "_clip").GetComponent<GAFMovieClip>().currentSequence.name; }

	/// <summary>
	/// Reads the current sequence of tab buttons 1 to 5, such as selected_idle, locked_idle or
	/// init_idle.
	/// </summary>
	static string Tabs() { return string.Join(",", Enumerable.Range(1, 5).Select(n => GameObject.Find("button_" + n + "_clip").GetComponent<MovieClip>().CurrentSequence)); }

	static Color HairPixel() { return (GameObject.Find("color_hair").GetComponent<GAFObject>().currentMaterial.mainTexture as Texture2D).GetPixel(9, 1); }

	/// <summary>
	/// In the items config, entry 1 of each group is its item list, so Item(0, 3) is the fourth
	/// item of group 0.
	/// </summary>
	static LitJson.JsonData Item(int group, int item) { return Config.Instance.GetItem("items", -1)[group][1][item]; }

	[Fact]
	public void ChoosingAnItemOrAColourSavesItAndPutsItOnTheCharacter()
	{
		// The whole Quartz atlas is painted pure red before the creator opens. Each colour's hue
		// turn then shows as a change in which channel leads.
		Texture2D atlas = ((GameObject)Resources.Load("CustomizationGemsonaQuartz")).GetComponentInChildren<GAFObject>(true).currentMaterial.mainTexture as Texture2D;
		for(int x = 0; x < atlas.width; x++)
			for(int y = 0; y < atlas.height; y++)
				atlas.SetPixel(x, y, new Color(1f, 0f, 0f, 1f));
		Open("Map");
		HostPlayer.Click("button_2_clip");
		HostPlayer.Click("buttonCustomization_2_clip");
		HostPlayer.Frames(1);
		Assert.Equal("2", Saved("uniform"));
		Assert.Equal("2", Shown("uniform"));

		Color before = HairPixel();
		HostPlayer.Click("button_1_clip");
		HostPlayer.Click("buttonCustomization_2_clip");
		HostPlayer.Frames(1);
		Assert.Equal("2", Saved("color"));
		Assert.True(before.r > before.g && HairPixel().g > HairPixel().r, "colour 2 turns the hair's hue by 120 degrees");

		HostPlayer.Click("buttonCustomization_3_clip");
		HostPlayer.Frames(1);
		Assert.True(HairPixel().b > HairPixel().r && HairPixel().b > HairPixel().g, "colour 3 turns the source's hue by 240 degrees, not colour 2's");
	}

	[Fact]
	public void OnlyFreeItemsOfTheBodyTypeAndBoughtOnesAreOffered()
	{
		// The purchase goes into slot 1, the slot opened below, so bought hair 3 joins the Pearl
		// character's free items in tab 2.
		Persistence.Instance.SetIntInSlot("levelowned_hair_3", 1, 1);
		Open("Map", 1, "Pearl");
		Assert.Equal("1,2,8,9", Ids(1));
		Assert.Equal("1,2,3,5,6,7", Ids(2));
	}

	[Fact]
	public void FromSetUpTheTabsOpenInTurnAndContinueGoesToTheStory()
	{
		Open("SetUp");
		// Entered from SetUp, only the first tab is open and continue is hidden. Each nextTab_btn
		// selects the next tab, and the tabs already visited turn init_idle.
		Assert.Null(GameObject.Find("continue_btn"));
		Assert.Equal("selected_idle,locked_idle,locked_idle,locked_idle,locked_idle", Tabs());
		HostPlayer.Click("nextTab_btn");
		Assert.Equal("locked_idle,selected_idle,locked_idle,locked_idle,locked_idle", Tabs());
		for(int i = 0; i < 3; i++)
			HostPlayer.Click("nextTab_btn");
		Assert.Equal("init_idle,init_idle,init_idle,init_idle,selected_idle", Tabs());
		Assert.Null(GameObject.Find("nextTab_btn"));
		HostPlayer.Click("continue_btn");
		RunUntil(() => ActiveScene == "StoryContinue");
	}

	[Fact]
	public void FromMapAllTabsAreOpenAndContinueGoesBack()
	{
		Open("Map");
		Assert.Null(GameObject.Find("nextTab_btn"));
		Assert.DoesNotContain("locked", Tabs());
		HostPlayer.Click("button_4_clip");
		Assert.True(GameObject.Find("weapon_bg").activeInHierarchy);
		HostPlayer.Click("continue_btn");
		RunUntil(() => ActiveScene == "Map");
	}

	[Fact]
	public void RandomPicksAnItemForEachPartAndSavesIt()
	{
		Open("Map");
		// A fixed seed makes the random picks repeat run to run.
		Random.InitState(3);
		HostPlayer.Click("random_btn");
		HostPlayer.Frames(1);
		Assert.Contains(Saved("color"), "1,2,3,4,5,6,7,8,9,10".Split(','));
		// Without purchases, Quartz is offered hairs 1, 5, 6 and 7.
		Assert.Contains(Saved("hair"), new[] { "1", "5", "6", "7" });
		foreach(string part in new[] { "uniform", "hair", "weapon", "earth" })
			Assert.Equal(Saved(part), Shown(part));
	}

	[Fact]
	public void ThePhotoAsksForStorageAndWritesAPngOncePerChange()
	{
		Open("Map");
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		List<string> photos = new List<string>();
		try
		{
			// Storage is refused on the first press and granted on the next two; across the three
			// presses only one move is logged.
			foreach(bool grant in new[] { false, true, true })
			{
				Signalphire.AndroidBuddy.UserGrants = grant;
				HostPlayer.Click("foto_btn");
				HostPlayer.Wait(1f);
				// Each written photo logs " MOVER A: " followed by its path. The offset 10 is that
				// marker's length.
				foreach(string line in log.ToString().Split('\n').Where(l => l.Contains(" MOVER A: ")))
					if(!photos.Contains(line.Trim()))
						photos.Add(line.Trim());
				foreach(string photo in photos)
					File.Delete(photo.Substring(photo.IndexOf(" MOVER A: ") + 10));
			}
			Assert.Single(photos);
			HostPlayer.Click("buttonCustomization_3_clip");
			HostPlayer.Click("foto_btn");
			HostPlayer.Wait(1f);
		}
		finally
		{
			Console.SetOut(console);
			// Restart does not reset UserGrants, so it is set back here for later tests.
			Signalphire.AndroidBuddy.UserGrants = true;
		}
		Assert.Equal("exit", GameObject.Find("screenshotFeedbackAnimation").GetComponent<MovieClip>().CurrentSequence);
		Assert.Null(GameObject.Find("ScreenshotPrefab"));
		Assert.Empty(Engine.Exceptions);
		string[] moved = log.ToString().Split('\n').Where(l => l.Contains(" MOVER A: ")).Select(l => l.Substring(l.IndexOf(" MOVER A: ") + 10).Trim()).ToArray();
		Assert.Equal(2, moved.Length);
		// Only two moves are logged in the whole test: one from the three presses and one after
		// item 3 changes the character. The second file starts with the PNG signature.
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(moved[1]).Take(4).ToArray());
		File.Delete(moved[1]);
	}

	[Fact]
	public void TheDebuggerCyclesThePartsFromTheKeyboard()
	{
		Load("Helpers");
		foreach(KeyCode key in new[] { KeyCode.Alpha2, KeyCode.Alpha2, KeyCode.Alpha1 })
			Key(key);
		Assert.Equal("3", Shown("hair"));
		Assert.Equal("2", Shown("uniform"));
	}

	[Fact]
	public void NewUserMakesACharacterFromTheHost()
	{
		AroundTheCreator();
		// Quartz offers hairs 1, 5, 6 and 7, so buttonCustomization_2 on the third tab saves hair
		// 5.
		string output = Run("click play", "wait 3", "click slot_1_clip", "wait 4", "scene", "click buttonCustomization_3_clip",
			"click nextTab_btn", "click nextTab_btn", "click buttonCustomization_2_clip", "click nextTab_btn", "click nextTab_btn",
			"click continue_btn", "wait 3", "quit");
		Assert.Contains("[scene] SetUp", output);
		Assert.Contains("scene: GemsonaCreator_SD", output);
		Assert.Contains("[scene] StoryContinue", output);
		Assert.Equal("3", Saved("color"));
		Assert.Equal("5", Saved("hair"));
	}

	[Fact]
	public void OwnedItemsAreFoundByTheirIdNotTheirPlace()
	{
		// A hair's id is changed to 9 and id 9 is owned. It then shows in the place of the changed
		// entry, "1,9,5,6,7", so ownership is looked up by id.
		Item(2, 3)["id"] = 9;
		Persistence.Instance.SetIntInSlot("levelowned_hair_9", 1);
		Open("Map");
		Assert.Equal("1,9,5,6,7", Ids(2));
		Assert.Equal("1,4,5,6", Ids(3));
		Random.InitState(1);
		HashSet<string> hairs = new HashSet<string>();
		for(int i = 0; i < 30; i++)
		{
			HostPlayer.Click("random_btn");
			hairs.Add(Saved("hair"));
		}
		// With seed 1, thirty random presses must pick the owned hair at least once.
		Assert.Contains("9", hairs);
	}

	[Fact]
	public void RandomColourIsOneOfTheColoursOffered()
	{
		// Colours 4 to 10 get a price, leaving only colours 1 to 3 free, and random must choose
		// among those.
		for(int i = 3; i < 10; i++)
			Item(0, i)["cost"] = 50;
		Open("Map");
		Random.InitState(1);
		for(int i = 0; i < 10; i++)
		{
			HostPlayer.Click("random_btn");
			Assert.Contains(Saved("color"), new[] { "1", "2", "3" });
		}
	}

	[Fact]
	public void AnotherSlotsCharacterFallsBackToItsOwnBodyTypesDefaults()
	{
		Config.Instance.GetItem("default_customization", -1)["Pearl"]["hair"] = "2";
		MovieClip gemsona = Object.Instantiate((GameObject)Resources.Load("CustomizationGemsonaPearl")).GetComponent<MovieClip>();
		// Slot 1 has nothing saved, so the hair falls back to Pearl's default, which is set to 2
		// above.
		CharacterCustomizationManager.CustomizeFromPersistence("Pearl", gemsona, true, null, false, 1);
		Assert.Equal("2", Shown("hair"));
	}
}
