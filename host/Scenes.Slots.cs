/*
 * Builds the save-slot, set-up, map, level-selection and story screens in code, and registers the
 * parallax-layer and dialog prefabs. RegisterSlots binds each scene name to a builder: both
 * level-selection names share one, and the two story scenes share Story with different root names.
 * Each builder adds a root carrying its screen manager, fills it with placeholder clips made
 * through Clip, Button and Label, and stores the pieces in the manager's fields. Every clip's
 * sequences take 10 frames each, in the order listed.
 */
using GAF.Assets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>Save slots, set-up, map, level selection, the story scenes and the prefabs they load.</summary>
public static partial class Scenes
{
	/// <summary>
	/// The order matters: save slot n uses bodyTypes[n - 1], so slot 1 is Quartz, 2 Pearl and 3
	/// Ruby.
	/// </summary>
	static readonly string[] bodyTypes = { "Quartz", "Pearl", "Ruby" };

	static partial void RegisterSlots()
	{
		SceneManager.AddScene("SelectSlot", SelectSlot);
		SceneManager.AddScene("SetUp", SetUp);
		SceneManager.AddScene("Map", Map);
		SceneManager.AddScene("LevelSelection_SD", LevelSelection);
		SceneManager.AddScene("LevelSelection_HD", LevelSelection);
		SceneManager.AddScene("StoryContinue", () => Story("StoryContinue"));
		SceneManager.AddScene("StoryEnd", () => Story("StoryEnd"));
		// All six paths, ParallaxLayers_W1 to ParallaxLayers_W6, build the same layout through
		// Parallax.
		for(int w = 1; w <= 6; w++)
			Resources.Register("LevelSelectionParallaxLayers/ParallaxLayers_W" + w, Parallax);
		Resources.Register("DialogFromAnimation", Dialog);
	}

	/// <summary>A clip that is already a UIButton, as the scripts find it.</summary>
	static GameObject Button(string name, Transform parent)
	{
		// The clip has the single init_idle sequence, frames 1–10.
		GameObject button = Clip(name, parent, "init_idle").gameObject;
		button.AddComponent<UIButton>();
		return button;
	}

	static TextScript Label(string name, Transform parent)
	{
		GameObject label = Add(name, parent);
		label.AddComponent<Text>();
		// Text and TextScript sit on the same object, and the TextScript is returned for the
		// manager fields.
		return label.AddComponent<TextScript>();
	}

	static void SelectSlot()
	{
		SelectSlotScreenManager manager = Add("SelectSlot").AddComponent<SelectSlotScreenManager>();
		manager.gameObject.AddComponent<SelectSlotAudioManager>();
		Transform screen = manager.transform;
		manager.fullScreenBlocker = Add("blocker", screen).AddComponent<InputBlocker>();
		manager.blockScreen = Add("blockScreen", screen);
		manager.gemsonasContainer = Add("gemsonas", screen);
		foreach(string body in bodyTypes)
			Add(body, manager.gemsonasContainer.transform);
		manager.iconsParent = Add("slots", screen);
		for(int n = 1; n <= 3; n++)
		{
			// The lowered name forms the sequence names, for example quartz_empty on frames 1–10
			// and quartz_playing on 11–20 for slot 1.
			string body = bodyTypes[n - 1].ToLower();
			Transform slot = Button("slot_" + n + "_clip", manager.iconsParent.transform).transform;
			Add("gemsonaContainer_mc", Clip("characterImage", slot, body + "_empty", body + "_playing").transform).AddComponent<MeshRenderer>();
			Clip("typeName", slot, body);
			Transform info = Clip("info", slot, "empty", "playing").transform;
			Label("coinsSlot_txt", info);
			Label("starsSlot_txt", info);
			Label("gemTypeTitle_txt", slot);
			// The erase button is nested under its own erase_n holder inside the slot.
			Button("erase_" + n + "_clip", Add("erase_" + n, slot).transform);
		}
		// The popup's buttons show on its "enter" frames, not once "exit" plays.
		GAFAnimationAsset popup = Asset("confirmPopup", "enter", "exit");
		foreach(string button in new[] { "accept", "cancel" })
			popup.getTimeline(0).AddObject(button, new Rect(0, 0, 0, 0), Frames(1, 10));
		// This Clip overload keeps the prepared asset, so the accept and cancel objects exist for
		// the Find calls below.
		manager.confirmPopup = Clip(Add("confirmPopup", screen), popup).gameObject;
		Button("accept_btn", manager.confirmPopup.transform.Find("accept"));
		Button("cancel_btn", manager.confirmPopup.transform.Find("cancel"));
	}

	static void SetUp()
	{
		SetUpScreenManager manager = Add("SetUp").AddComponent<SetUpScreenManager>();
		manager.setupMC = Clip("setup_mc", manager.transform, "enter");
		manager.setupMC.gameObject.AddComponent<UIMovieClip>();
	}

	/// <summary>A story plays its clip; when it leaves "enter" the inspector's OnFinish goes on to Map through the transition.</summary>
	static void Story(string name)
	{
		UIScreenManager manager = Add(name).AddComponent<UIScreenManager>();
		MovieClip story = Clip("story_mc", manager.transform, "enter", "idle");
		story.gameObject.AddComponent<UIMovieClip>();
		OnSequenceFinish finish = story.gameObject.AddComponent<OnSequenceFinish>();
		// The listener fires for enter, frames 1–10, rather than idle on 11–20. It calls GoToScene
		// on this screen's own manager.
		finish.sequenceName = "enter";
		finish.OnFinish.AddListener(() => manager.GoToScene("Map"));
	}

	static void Map()
	{
		MapScreenManager manager = Add("Map").AddComponent<MapScreenManager>();
		manager.gameObject.AddComponent<MapAudioManager>();
		Transform screen = manager.transform;
		manager.mainMC = Clip("map_mc", screen, "enter", "idle");
		manager.mainMC.gameObject.AddComponent<UIMovieClip>();
		for(int n = 1; n <= 6; n++)
		{
			// Each world button sits under a world_n holder with four states: init_idle on frames
			// 1–10, played_idle on 11–20, completed_idle on 21–30 and locked_idle on 31–40.
			Transform world = Clip("world_" + n + "_btn", Add("world_" + n, manager.mainMC.transform).transform, "init_idle", "played_idle", "completed_idle", "locked_idle").transform;
			Add("worldName_txt", world).AddComponent<Text>();
			Add("worldStars_txt", world).AddComponent<Text>();
		}
		manager.shopBtnGObj = Add("shop", screen);
		Clip("shop_btn", manager.shopBtnGObj.transform, "init_idle");
		manager.editBtnGObj = Add("edit", screen);
		Clip("edit_btn", manager.editBtnGObj.transform, "init_idle");
		Add("gemsonaContainer", manager.editBtnGObj.transform);
		manager.homeBtnGObj = Add("home", screen);
		Clip("home_btn", manager.homeBtnGObj.transform, "enter");
		manager.soundBtnGObj = Add("sound", screen);
		Clip("sound_btn", manager.soundBtnGObj.transform, "enter");
		Clip("muted_icon", manager.soundBtnGObj.transform, "muted", "unmuted");
		manager.gemsonaContainer = Add("gemsonas", screen);
		manager.gemsonaContainer.AddComponent<RectTransform>();
		foreach(string body in bodyTypes)
			Add(body, manager.gemsonaContainer.transform);
		manager.coinsGObj = Add("coins", screen);
		// The chain adds a UIMovieClip to coins_mc and uses its transform, so the label is a child
		// of the clip. The stars counter below follows the same pattern.
		manager.coinsTexts = Label("coins_txt", Clip("coins_mc", manager.coinsGObj.transform, "enter", "idle").gameObject.AddComponent<UIMovieClip>().transform);
		manager.starsGObj = Add("stars", screen);
		manager.starsTexts = Label("stars_txt", Clip("stars_mc", manager.starsGObj.transform, "enter", "idle").gameObject.AddComponent<UIMovieClip>().transform);
		manager.tutorial = Add("tutorial", screen);
		Clip("tutor_mc", manager.tutorial.transform, "tutor_1_1", "tutor_1_2", "tutor_2_1", "tutor_2_2", "tutor_3_1", "tutor_3_2");
		Clip("botoncontinuar_clip", manager.tutorial.transform, "init_idle");
		manager.tutorMano = Add("tutorMano", screen);
		Clip("mano_mc", manager.tutorMano.transform, "tutor_shop", "tutor_edit");
		manager.darkScreenTutor = Add("darkScreenTutor", screen);
		manager.screenBlock = Add("screenBlock", screen).AddComponent<BoxCollider>();
		manager.WorldUnlockedAnimation = Add("worldUnlocked", screen);
		// For n from 2 to 6, indices 2n-4 and 2n-3 run from 0,1 up to 8,9, filling all ten
		// entries. That gives world_2_unlocked on frames 1–10 through world_6_unlocked_exit on
		// 91–100.
		string[] unlocks = new string[10];
		for(int n = 2; n <= 6; n++)
		{
			unlocks[2 * n - 4] = "world_" + n + "_unlocked";
			unlocks[2 * n - 3] = "world_" + n + "_unlocked_exit";
		}
		Clip("worldUnlocked_mc", manager.WorldUnlockedAnimation.transform, unlocks);
	}

	static void LevelSelection()
	{
		LevelSelectionScreenManager manager = Add("LevelSelection").AddComponent<LevelSelectionScreenManager>();
		Transform screen = manager.transform;
		Add("camera", screen).tag = "MainCamera";
		manager.homeBtnGObj = Add("home", screen);
		Clip("home_btn", manager.homeBtnGObj.transform, "init_idle");
		manager.backToMap = Add("backToMap", screen);
		manager.starsTexts = Label("stars_txt", screen);
		manager.coinsTexts = Label("coins_txt", screen);
		manager.worldNameTextScript = Label("worldName_txt", screen);
		manager.textObjectsToDisplayContainer = Add("texts", screen);
		manager.debugLevel = Add("debugLevel", screen).AddComponent<Toggle>();
		manager.audioSourceGameObject = Add("preview", screen);
		manager.audioSourceGameObject.AddComponent<AudioSource>();
		manager.iconsParent = Add("levels", screen);
		manager.iconsParent.AddComponent<ScrollRect>();
		manager.iconsParent.AddComponent<Image>();
		// The level icons go under levels_mc, inside the object that carries the ScrollRect, Image
		// and UIMovieClip.
		Transform content = Clip("levels_mc", manager.iconsParent.transform, "Default").transform;
		manager.iconsParent.AddComponent<UIMovieClip>();
		for(int n = 1; n <= 10; n++)
		{
			// Ten level clips, each with played_idle on frames 1–10, notplayed_idle on 11–20 and
			// locked_idle on 21–30.
			Transform level = Clip("level_" + n + "_clip", content, "played_idle", "notplayed_idle", "locked_idle").transform;
			Clip("iconStars", level, "Default");
			Add("levelNro_txt", level).AddComponent<Text>();
			Add("levelName_txt", level).AddComponent<Text>();
		}
	}

	static GameObject Parallax()
	{
		GameObject layers = Add("ParallaxLayers");
		// The only layer holds both the SpriteRenderer and the LayerParallax.
		Add("layer", layers.transform).AddComponent<SpriteRenderer>().gameObject.AddComponent<LayerParallax>();
		return layers;
	}

	/// <summary>The skip button and one hidden dialog clip per level that has a dialog.</summary>
	static GameObject Dialog()
	{
		GameObject dialog = Add("DialogFromAnimation");
		dialog.AddComponent<DialogAudioManager>();
		dialog.AddComponent<DialogFromAnimation>();
		Clip("skip_btn", dialog.transform, "init_idle");
		// Up to 60 clips, one for each world-and-level pair that LevelsDataUtils.HasDialog
		// accepts, named like dialog_2_5 and created inactive.
		for(int w = 1; w <= 6; w++)
			for(int l = 1; l <= 10; l++)
				if(LevelsDataUtils.HasDialog(w, l))
					Clip("dialog_" + w + "_" + l, dialog.transform, "Default").gameObject.SetActive(false);
		return dialog;
	}
}
