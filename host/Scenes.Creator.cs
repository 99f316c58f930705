/*
 * Builds the character-creator scenes and the resources they load: the creator screen and its tab
 * button groups, the clone templates, the character for each body type with its shop icons, and
 * the photo booth. Each piece is a GAF animation asset built in code from timelines, sequences,
 * nested clips and objects. Child objects are looked up or positioned by name only after Clip has
 * wrapped the asset. Creator wires the screen manager's fields to those children, while Group,
 * Timeline and Ids supply the nested timelines and sequence names.
 */
using System.Collections.Generic;
using GAF.Assets;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The character creator (GemsonaCreator_SD/_HD), the gemsona, its icons and the screenshot prefab.</summary>
public static partial class Scenes
{
	static partial void RegisterCreator()
	{
		SceneManager.AddScene("GemsonaCreator_SD", Creator);
		SceneManager.AddScene("GemsonaCreator_HD", Creator);
		Resources.Register("ScreenshotPrefab", Screenshot);
		foreach(string bodyType in new[] { "Quartz", "Pearl", "Ruby" })
		{
			// A per-iteration copy, so each registered factory keeps its own body type.
			string b = bodyType;
			Resources.Register("CustomizationGemsona" + b, () => Gemsona("CustomizationGemsona" + b));
			// The shop icon lists uniform_1 to uniform_9, hair_1 to hair_7 and weapon_1 to
			// weapon_6, 22 sequences in that order.
			Resources.Register("Icons/IconShopUHW" + b, () => Clip("IconShopUHW", null, Ids("uniform", 9, Ids("hair", 7, Ids("weapon", 6)))).gameObject);
			Resources.Register("Icons/IconShopEarth" + b, () => Clip("IconShopEarth", null, Ids("earth", 6)).gameObject);
		}
	}

	static string[] Ids(string prefix, int count, params string[] more)
	{
		List<string> names = new List<string>();
		for(int i = 1; i <= count; i++)
			names.Add(prefix == "" ? i + "" : prefix + "_" + i);
		names.AddRange(more);
		return names.ToArray();
	}

	/// <summary>A nested timeline of the asset, shown by a child clip named linkage.</summary>
	static int Timeline(GAFAnimationAsset asset, string linkage, params string[] sequences)
	{
		// Ten frames per sequence; with no sequences the timeline has zero frames, as
		// buttonsGroup_clip does.
		int id = asset.AddTimeline(linkage, (uint)(10 * sequences.Length));
		AddSequences(asset, id, sequences);
		return id;
	}

	static void Creator()
	{
		Add("Main Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
		GameObject screen = Add("GemsonaCreator");
		screen.AddComponent<AudioSource>();
		screen.AddComponent<GemsonaCreatorAudioManager>();
		CustomizationScrollScreenManager manager = screen.AddComponent<CustomizationScrollScreenManager>();
		Transform main = Add("creator_mc", screen.transform).transform;
		manager.mainScreenGObj = main.gameObject;
		foreach(string name in new[] { "MainScreen", "nextTab_btn", "continue_btn", "foto_btn", "random_btn", "loadingMC" })
			Clip(name, main);
		Clip("screenshotFeedbackAnimation", main, "enter", "exit");
		Add("gemsonaContainer_mc", main).AddComponent<MeshRenderer>();
		manager.gemsona = Add("gemsona", main);
		manager.gemsona.AddComponent<RectTransform>();
		Group("uitabs_bg", main, "button", 5, null, "init_idle", "selected_idle", "locked_idle");
		manager.tabList = new List<CustomizationScrollScreenManager.Tab>();
		foreach(string part in new[] { "color", "uniform", "hair", "weapon", "earth" })
		{
			// Colours get twelve buttons in colors_bg; every other part gets three in PART_bg.
			Group(part == "color" ? "colors_bg" : part + "_bg", main, "buttonCustomization", part == "color" ? 12 : 3, part, "init_idle", "selected_idle");
			// One tab per part, five in all, each with a single empty element slot.
			manager.tabList.Add(new CustomizationScrollScreenManager.Tab { elementosTab = new GameObject[1] });
		}
		manager.buttonCustomizationContainerUHW = ButtonTemplate("buttonContainerUHW", screen.transform);
		manager.buttonCustomizationContainerEarth = ButtonTemplate("buttonContainerEarth", screen.transform);
		manager.permissionsPopupMC = Clip("permissionsPopup", main, "enter", "exit");
		Clip("ok_btn", manager.permissionsPopupMC.transform);
		Clip("cancel_btn", manager.permissionsPopupMC.transform);
		manager.permissionsPopupScreenBlocker = Add("permissionsBlocker", main).AddComponent<InputBlocker>();
	}

	/// <summary>A group clip: "buttonsGroup" > "buttonsGroup_clip" > NAME_n (one spacing apart) > NAME_n_clip with a "containerIcon", and a "bgTitle" clip showing the part.</summary>
	static void Group(string name, Transform parent, string buttonsName, int count, string part, params string[] buttonSequences)
	{
		GAFAnimationAsset asset = Asset(name, "idle");
		// The inner timeline has no sequences of its own and only holds the buttons.
		int inner = Timeline(asset, "buttonsGroup_clip");
		asset.getTimeline(0).AddClip("buttonsGroup", inner);
		if(part != null)
			asset.getTimeline(0).AddClip("bgTitle", Timeline(asset, "bgTitle", part));
		for(int n = 1; n <= count; n++)
		{
			int button = Timeline(asset, buttonsName + "_" + n + "_clip", buttonSequences);
			asset.getTimeline(button).AddObject("containerIcon", new Rect(0, 0, 0, 0));
			asset.getTimeline(inner).AddClip(buttonsName + "_" + n, button);
		}
		GameObject group = Add(name, parent);
		Clip(group, asset);
		for(int n = 1; n <= count; n++)
			GameObjectUtils.FindChild(group, buttonsName + "_" + n).transform.localPosition = new Vector3(200f * (n - 1), 0f, 0f);
	}

	/// <summary>The button the creator clones for items past the authored three.</summary>
	static GameObject ButtonTemplate(string name, Transform parent)
	{
		GameObject container = Add(name, parent);
		GAFAnimationAsset asset = Asset("buttonCustomization_clip", "init_idle", "selected_idle");
		// Both the icon holder and the buttonMask clip are chained onto the root timeline.
		asset.getTimeline(0).AddObject("containerIcon", new Rect(0, 0, 0, 0)).AddClip("buttonMask", Timeline(asset, "buttonMask_clip"));
		GameObject button = Add("buttonCustomization", container.transform);
		button.AddComponent<MovieClip>();
		Clip(Add("buttonCustomization_clip", button.transform), asset);
		return container;
	}

	/// <summary>The character (CustomizationGemsona<body type>, for every screen that shows it): sequences per tab, a part clip per customizable part (a sequence per item id) and the coloured objects.</summary>
	static GameObject Gemsona(string name)
	{
		GameObject gemsona = Add(name);
		gemsona.AddComponent<RectTransform>();
		// Seven root sequences: one per tab, plus "1" and "screenshot".
		GAFAnimationAsset asset = Asset(name, "1", "color", "uniform", "hair", "weapon", "earth", "screenshot");
		asset.getTimeline(0).AddObject("color_skin", new Rect(0, 0, 3, 3));
		asset.getTimeline(0).AddClip("uniform", Timeline(asset, "uniform_clip", Ids("", 9)));
		asset.getTimeline(0).AddClip("hair", Timeline(asset, "hair_clip", Ids("", 7)));
		asset.getTimeline(0).AddClip("weapon", Timeline(asset, "weapon_clip", Ids("", 6)));
		asset.getTimeline(0).AddClip("earth", Timeline(asset, "earth_clip", Ids("", 6)));
		// The coloured areas start at x 0, 4 and 8 and are each 3 wide, so they never overlap.
		asset.getTimeline(1).AddObject("color_uniform", new Rect(4, 0, 3, 3));
		asset.getTimeline(2).AddObject("color_hair", new Rect(8, 0, 3, 3));
		Clip(gemsona, asset);
		gemsona.AddComponent<UIMovieClip>();
		return gemsona;
	}

	/// <summary>The photo booth: a camera and, under the SetLayersAction, a place per body type.</summary>
	static GameObject Screenshot()
	{
		GameObject booth = Add("ScreenshotPrefab");
		booth.AddComponent<RectTransform>();
		GameObject places = Add("gemsonas", booth.transform);
		// The layer target sits on the parent of the three body-type places.
		places.AddComponent<SetLayersAction>().layerTarget = "UI";
		foreach(string bodyType in new[] { "Quartz", "Pearl", "Ruby" })
			Add(bodyType, places.transform);
		Add("screenshotCamera", booth.transform).AddComponent<Camera>();
		return booth;
	}
}
