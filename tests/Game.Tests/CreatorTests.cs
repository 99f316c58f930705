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

public class CreatorTests : GameTest
{
	/// <summary>Bare stand-ins for the scenes of another part around the creator (the real ones replace them in the program).</summary>
	class SetUpStandIn : UIScreenManager
	{
		public override void Start() { base.Start(); LoadLevelAsyncSetupCreator("GemsonaCreator"); }
	}

	static void StandIns()
	{
		foreach(string name in new[] { "Map", "StoryContinue" })
			SceneManager.AddScene(name, () => Scenes.Add(name).AddComponent<UIScreenManager>());
		SceneManager.AddScene("SelectSlot", () =>
		{
			UIScreenManager manager = Scenes.Add("SelectSlot").AddComponent<UIScreenManager>();
			Scenes.Add("slot_1_clip", manager.transform).AddComponent<Button>().onClick.AddListener(() => manager.LoadLevelAsync("SetUp"));
		});
		SceneManager.AddScene("SetUp", () => Scenes.Add("SetUp").AddComponent<SetUpStandIn>());
	}

	CustomizationScrollScreenManager creator;

	void Open(string from, int slot = 0, string bodyType = "Quartz")
	{
		StandIns();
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
		return string.Join(",", creator.tabList[tab].elementosTab[0].GetComponent<UIButtonGroup>().GroupItemButtons.Where(b => b.gameObject.activeSelf).Select(b => b.Id));
	}

	static string Saved(string part) { return Persistence.Instance.GetStringInSlot("customization_" + part); }

	static string Shown(string part) { return GameObject.Find(part + "_clip").GetComponent<GAFMovieClip>().currentSequence.name; }

	static string Tabs() { return string.Join(",", Enumerable.Range(1, 5).Select(n => GameObject.Find("button_" + n + "_clip").GetComponent<MovieClip>().CurrentSequence)); }

	static Color HairPixel() { return (GameObject.Find("color_hair").GetComponent<GAFObject>().currentMaterial.mainTexture as Texture2D).GetPixel(9, 1); }

	static LitJson.JsonData Item(int group, int item) { return Config.Instance.GetItem("items", -1)[group][1][item]; }

	[Fact]
	public void ChoosingAnItemOrAColourSavesItAndPutsItOnTheCharacter()
	{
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
	}
}
