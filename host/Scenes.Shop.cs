/*
 * Builds the shop screen in code as a tree of named GameObjects and placeholder GAF clips, and
 * registers one popup icon prefab per body type. RegisterShop binds both shop scene names to the
 * same Shop builder. Shop creates the root with its ShopScrollScreenManager, then adds the main
 * screen, tabs, button groups, powerup slots, counters, popups and tutorial objects, assigning
 * each to a manager field as it is made. Gaf gives a clip named placeholder objects on timeline 0,
 * and ShopGroup, PowerupSlots and Shop use Transform.Find on those names to nest further clips
 * under them.
 */
using GAF.Assets;
using GAF.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>The shop: Shop_SD/Shop_HD and the prefabs it loads (the character and the icons of each body type).</summary>
public static partial class Scenes
{
	/// <summary>
	/// Asset gives each sequence 10 frames in order, so a shop button has init_idle on frames 1–10,
	/// selected_idle on 11–20, owned_idle on 21–30 and notenoughmoney_idle on 31–40.
	/// </summary>
	static readonly string[] ButtonStates = { "init_idle", "selected_idle", "owned_idle", "notenoughmoney_idle" };

	static partial void RegisterShop()
	{
		SceneManager.AddScene("Shop_SD", Shop);
		SceneManager.AddScene("Shop_HD", Shop);
		foreach(string bodyType in new[] { "Quartz", "Pearl", "Ruby" })
		{
			// Each iteration has its own bodyType, so the three paths build objects named
			// IconPopUpQuartz, IconPopUpPearl and IconPopUpRuby. Their asset is always named
			// IconPopUp and has the single coins sequence.
			Resources.Register("Icons/IconPopUp" + bodyType, () => Clip(Add("IconPopUp" + bodyType), Asset("IconPopUp", "coins")).gameObject);
		}
	}

	/// <summary>A bare GAF clip (no MovieClip) with named placeholder objects, as the GAF importer leaves it.</summary>
	static GameObject Gaf(string name, Transform parent, string[] objects, params string[] sequences)
	{
		// Each placeholder object gets a 100 by 40 rect on timeline 0 before the clip is
		// initialized with the asset.
		GAFAnimationAsset asset = Asset(name, sequences);
		foreach(string o in objects)
			asset.getTimeline(0).AddObject(o, new Rect(0, 0, 100, 40));
		GameObject go = Add(name, parent);
		// Unlike Clip, this puts only the GAFMovieClip on the object, with no game MovieClip over
		// it.
		go.AddComponent<GAFMovieClip>().initialize(asset);
		return go;
	}

	static void ShopButton(Transform holder, string name, bool powerup)
	{
		// Powerup buttons carry packCant_txt where other buttons carry containerIcon, and only
		// they get a powerup_level_clip nested under the button clip.
		GameObject clip = Gaf(name, holder, powerup ? new[] { "precio_txt", "itemName_txt", "packCant_txt" } : new[] { "precio_txt", "itemName_txt", "containerIcon" }, ButtonStates);
		if(powerup)
			Gaf("powerup_level_clip", clip.transform, new string[0]);
	}

	/// <summary>A tab's group: the row of three authored buttons, 300 apart, and its page arrows.</summary>
	static GameObject ShopGroup(string name, Transform main, bool powerup)
	{
		GameObject group = Gaf(name, main, new[] { "buttonsGroup" }, "idle");
		// The row clip is parented under the group's buttonsGroup placeholder. Its own
		// placeholders hold the three buttons and the two page arrows.
		GameObject row = Gaf("buttonsGroup_clip", group.transform.Find("buttonsGroup"), new[] { "buttonShop_1", "buttonShop_2", "buttonShop_3", "prevPage", "nextPage" });
		Gaf("prev_clip", row.transform.Find("prevPage"), new string[0], "idle");
		Gaf("next_clip", row.transform.Find("nextPage"), new string[0], "idle");
		for(int i = 1; i <= 3; i++)
		{
			Transform holder = row.transform.Find("buttonShop_" + i);
			// Holders are spaced 300 apart on x: buttonShop_1 at 0, buttonShop_2 at 300 and
			// buttonShop_3 at 600.
			holder.localPosition = new Vector3(300 * (i - 1), 0, 0);
			ShopButton(holder, "buttonShop_" + i + "_clip", powerup);
		}
		return group;
	}

	static GameObject PowerupSlots(Transform main)
	{
		// Two slots. Each gets paging arrows and an icon clip with show and hide sequences, an
		// inner clip with three powerup sequences and a count label.
		GameObject slots = Gaf("powerupslots_mc", main, new[] { "slot_1", "slot_2" }, "idle");
		for(int s = 1; s <= 2; s++)
		{
			GameObject slot = Gaf("slot_" + s + "_clip", slots.transform.Find("slot_" + s), new[] { "prevPage", "nextPage" });
			GameObject icon = Gaf("powerupSlot_clip", slot.transform, new string[0], "slot_showIcon", "slot_hideIcon");
			Gaf("powerupIcon_clip", icon.transform, new string[0], "powerup_1", "powerup_2", "powerup_3");
			Add("cant_txt", icon.transform).AddComponent<Text>().gameObject.AddComponent<TextScript>();
			// The slot number goes into the arrow names, so slot 1 gets prev1_clip and next1_clip.
			Gaf("prev" + s + "_clip", slot.transform.Find("prevPage"), new string[0], "idle");
			Gaf("next" + s + "_clip", slot.transform.Find("nextPage"), new string[0], "idle");
		}
		return slots;
	}

	static GameObject Popup(string name, Transform parent, string accept, params string[] texts)
	{
		// The root holds the collider and the UIMovieClip. The GAF clip, named name plus _clip, is
		// its first child, with enter on frames 1–10 and idle on 11–20.
		GameObject popup = Add(name, parent);
		popup.AddComponent<BoxCollider>();
		popup.AddComponent<UIMovieClip>();
		GameObject clip = Gaf(name + "_clip", popup.transform, new string[0], "enter", "idle");
		Add("containerIcon", clip.transform).AddComponent<MeshRenderer>();
		Gaf(accept, clip.transform, new string[0], "init_idle").AddComponent<UIButton>();
		foreach(string t in texts)
			Add(t, clip.transform).AddComponent<Text>();
		return popup;
	}

	static void Clicks(GameObject go, ShopScrollScreenManager manager, UnityEngine.Events.UnityAction call)
	{
		go.AddComponent<BoxCollider>();
		// The collider is added before the click component. The component gets its manager and
		// createOnClick runs before the listener goes onto OnClick.
		ShopPopUpManager clicks = go.AddComponent<ShopPopUpManager>();
		clicks.shopScrollScreenManager = manager;
		clicks.createOnClick();
		clicks.OnClick.AddListener(call);
	}

	static void Shop()
	{
		GameObject screen = Add("Shop");
		screen.AddComponent<AudioSource>();
		screen.AddComponent<ShopAudioManager>();
		ShopScrollScreenManager shop = screen.AddComponent<ShopScrollScreenManager>();
		GameObject main = Add("main", screen.transform);
		shop.mainScreenGObj = main;
		Gaf("MainScreen", main.transform, new string[0], "idle");
		Gaf("continue_btn", main.transform, new string[0], "init_idle");
		// There is one shadow sequence per tab, in tab order: uniform on frames 1–10 through
		// powerup on 41–50.
		Gaf("shadow_mc", main.transform, new string[0], "uniform", "hair", "weapon", "earth", "powerup");
		GameObject tabs = Gaf("uitabs_bg", main.transform, new[] { "tabs" }, "idle");
		GameObject tabRow = Gaf("tabs_clip", tabs.transform.Find("tabs"), new[] { "button_1", "button_2", "button_3", "button_4", "button_5" });
		for(int i = 1; i <= 5; i++)
			Gaf("button_" + i + "_clip", tabRow.transform.Find("button_" + i), new string[0], "init_idle", "selected_idle");
		// The list is cleared first so it ends with exactly five tabs in group order. The four
		// plain tabs get a one-element elementosTab array, and the powerup tab gets two, because
		// it adds both its group and the powerup slots.
		shop.tabList.Clear();
		foreach(string group in new[] { "uniform_bg", "hair_bg", "weapon_bg", "earth_bg" })
		{
			ShopGroup(group, main.transform, false);
			shop.tabList.Add(new ShopScrollScreenManager.Tab { elementosTab = new GameObject[1] });
		}
		ShopGroup("powerup_bg", main.transform, true);
		PowerupSlots(main.transform);
		shop.tabList.Add(new ShopScrollScreenManager.Tab { elementosTab = new GameObject[2] });
		foreach(string counter in new[] { "money_mc", "stars_mc" })
			Add(counter.Replace("_mc", ""), Gaf(counter, main.transform, new string[0], "idle").transform).AddComponent<Text>();
		Add("CuadradoSobreGemsona", main.transform);
		shop.showAds_btn = Add("showAds_btn", main.transform);
		Clicks(shop.showAds_btn, shop, shop.OnShowAdsBtnClicked);

		shop.gemsona = Add("gemsona", screen.transform);
		shop.textContainer = Add("texts", screen.transform);
		foreach(string t in new[] { "precio_txt", "itemName_txt", "packCant_txt" })
			Add(t, shop.textContainer.transform).AddComponent<Text>();
		// There are three containers. Only the third (c == 2) holds a powerup-style button. Each
		// holder gets a MovieClip while the clip inside it stays bare.
		shop.buttonShopContainer = new GameObject[3];
		for(int c = 0; c < 3; c++)
		{
			shop.buttonShopContainer[c] = Add("buttonShopContainer" + c, screen.transform);
			GameObject holder = Add("buttonShop", shop.buttonShopContainer[c].transform);
			ShopButton(holder.transform, "buttonShop_clip", c == 2);
			holder.AddComponent<MovieClip>();
		}
		shop.shopPopUp = Popup("shopPopup", screen.transform, "accept_btn_clip", "shopPopup_txt", "precioPopUp_txt", "cantPopUp_txt", "description_txt");
		// GetChild(0) is the shopPopup_clip that Popup added first, so the cancel button sits
		// beside the accept button.
		Gaf("cancel_btn_clip", shop.shopPopUp.transform.GetChild(0), new string[0], "init_idle").AddComponent<UIButton>();
		shop.postAdsPopup = Popup("postAdsPopup", screen.transform, "acceptReward_btn_clip", "itemWonAds_txt");
		shop.panelPopUp = Add("panelPopUp", screen.transform);
		Clicks(shop.panelPopUp, shop, shop.cancelPopUp);
		shop.buyFeedbackAnimation = Add("buyFeedback", screen.transform);
		Clip("buyFeedback_mc", shop.buyFeedbackAnimation.transform, "enter");

		// Six tutorial sequences of 10 frames each, so tutor_3_2 spans frames 51–60.
		shop.tutorShop = Clip("tutorShop", screen.transform, "tutor_1_1", "tutor_1_2", "tutor_2_1", "tutor_2_2", "tutor_3_1", "tutor_3_2").gameObject;
		Gaf("botoncontinuar_clip", shop.tutorShop.transform, new string[0], "init_idle");
		shop.darkScreenTutor = Add("darkScreenTutor", screen.transform);
		shop.manoTutor = Add("manoTutor", screen.transform);
		shop.manoTutor.AddComponent<RectTransform>();
		shop.panelTutor = Add("panelTutor", screen.transform).AddComponent<BoxCollider>();
		shop.panelTutor2 = Add("panelTutor2", screen.transform).AddComponent<BoxCollider>();
		shop.panelTutor3 = Add("panelTutor3", screen.transform).AddComponent<BoxCollider>();
		// Only panelTutor starts active; the second and third panels start hidden.
		shop.panelTutor2.gameObject.SetActive(false);
		shop.panelTutor3.gameObject.SetActive(false);
	}
}
