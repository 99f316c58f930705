/*
 * Builds the world-map screen: world buttons found in the map animation, star and coin totals, the
 * player's gemsona, the shop, editor, home and sound buttons, and a short tutorial picked when the
 * scene starts. Start runs a fixed chain in which each step reads state filled by earlier ones:
 * SetScene picks the tutorial, getUserStars feeds the lock checks, and btns is sized, filled and
 * then labelled and locked. Update waits for the map's enter animation to reach "idle" before it
 * shows the gemsona and sets up the tutorial clip. Star totals, money, tutorial flags and
 * unlock-animation flags are all read from and written to Persistence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;
using System;
using GAF.Core;

public class MapScreenManager : UIScreenManager
{
	/// <summary>
	/// Used only through forceTutorial, which SetScene honours only in debug mode.
	/// </summary>
	public enum TutorialId {
		None,
		Level,
		Shop,
		Editor
	}

	private GameObject buttonShop;
	private UIButton buttonGemsonaCustomization;
	public MovieClip mainMC;

	public GameObject shopBtnGObj;
	public GameObject editBtnGObj;
	public GameObject soundBtnGObj;
	public GameObject homeBtnGObj;

	public GameObject textObjectsToDisplayContainer;
	private int cantBotones;

	private List<UIButton> btns;
	string bodyType;
	private string buttonName = "world";  // Es el nombre del mc del mundo
	/// <summary>
	/// Debug-only override of which body prefab is loaded; Awake resets it to FromSlot outside
	/// debug mode or when it holds a value the enum doesn't define.
	/// </summary>
	public CustomizationInfo.GemsonaId gemsonaId = CustomizationInfo.GemsonaId.FromSlot;
	private string worldNameTxtName = "worldName_txt";
	private string worldStarsTxtName = "worldStars_txt";
	public GameObject gemsonaContainer;
	MovieClip gemsonaMC;
	int userStars;

	public GameObject tutorial;
	MovieClip tutorActionMC;
	int cantSequencesTutorial;
	/// <summary>
	/// 0 means no tutorial, 1 the world-unlock tutorial, 2 the shop tutorial and 3 the editor
	/// tutorial. SetScene sets it, and loadGemsona, PrepareScreenForTutorials, ShowUnlockAnimation
	/// and showNextTutorial branch on it.
	/// </summary>
	private int currentSequenceTutorial;
	/// <summary>
	/// Screen within the current tutorial, counted from 1 and used in the
	/// "tutor_&lt;tutorial&gt;_&lt;screen&gt;" sequence names.
	/// </summary>
	private int currentNroScreenTutorial;
	private uint tutorActionLastFrame;
	/// <summary>
	/// Makes Update run the enter-end setup only once.
	/// </summary>
	private bool checkEnterEnd = true;
	public BoxCollider screenBlock;
	/// <summary>
	/// Last screen number of each tutorial, indexed by tutorial number, so slot 0 is a placeholder.
	/// </summary>
	private List<int> cantScreenTutorial;
	GameObject goGemsona;
	public TutorialId forceTutorial = TutorialId.None;

	public TextScript starsTexts;
	public TextScript coinsTexts;
	public GameObject darkScreenTutor;
	public GameObject coinsGObj;
	public GameObject starsGObj;

	private MapAudioManager soundManager;

	public GameObject WorldUnlockedAnimation;
	private MovieClip WorldUnlockedAnimationMC;

	public GameObject tutorMano;

    private UIButton homeBtn;
    private UIButton muteBtn;
    private MovieClip mutedIcon;

	void Awake()
	{
		soundManager = GetComponent<MapAudioManager>();
		// debug item
		if (!Config.Instance.DebugMode || System.Enum.IsDefined(typeof(CustomizationInfo.GemsonaId), gemsonaId) == false)
			gemsonaId = CustomizationInfo.GemsonaId.FromSlot;
	}

	public override void Start()
	{
		cantScreenTutorial = new List<int>();
		// Index 0 is filled here so getTutorSequences's appends land at indices 1, 2 and 3.
		cantScreenTutorial.Add(0);
		// Must run before SetScene, which shows and hides these buttons.
		InitializeButtons();

		base.Start();
		// settear el scene
		CharacterCustomizationManager.ResetPrevColorId(string.Empty);

		SetScene();
		getUserStars();
		// Hacer stuff con botones
		createArrays();
		getButtonsCount();
		// Pads btns with nulls so placeButtonsInArrayList can assign each button at its world
		// index, whatever order the clips are found in.
		initializeVector(btns, cantBotones);
		placeButtonsInArrayList();
		setLevelTextfields(worldNameTxtName);
		setLevelTextfields(worldStarsTxtName);
		// Needs userStars from getUserStars and a filled btns; setButtonsState below reads the
		// Locked values it sets.
		setLockedWorlds();
		disableTextObjectContainer();
		// Cargar Gemsona
		loadGemsona();
		// Cargar esfera segun el color segun el jugador
		StartCoroutine(WaitAndAnimateGemsona());
		// Cargar botones
		setButtonsState();
		showStars();
		showCoins();

		// Runs after setButtonsState, so the button sequences come from the real locks even when
		// tutorial 1 then locks every world.
		PrepareScreenForTutorials();
	}

	private void PrepareScreenForTutorials()
	{
		// The worlds stay locked until showNextTutorial reaches this tutorial's last screen and
		// calls setLockedWorlds.
		if (currentSequenceTutorial == 1) { // world unlock
			lockAllLevels();
			screenBlock.enabled = true;
		}
		else if (currentSequenceTutorial == 2){ // Shop
			print("Shop tutor");
			// firstTime la tiene q activar
			if (goGemsona != null) goGemsona.SetActive(false);
			editBtnGObj.SetActive(false);
		}
		else if (currentSequenceTutorial == 3){ // Gemsona
			print("Edit tutor");
			shopBtnGObj.SetActive(false);
		}

		if (currentSequenceTutorial >= 1 && currentSequenceTutorial <= 3) {
			darkScreenTutor.SetActive(true);
		}
		else {
			darkScreenTutor.SetActive(false);
		}
	}

	void showStars ()
	{
		starsTexts.TextComponent.text = userStars.ToString ();
	}

	void showCoins ()
	{
		// Money is stored as a float in the slot, with the configured start amount as default, and
		// shown rounded to a whole number.
		float userCoins = Persistence.Instance.GetFloatInSlot ("money", -1, float.Parse (Config.Instance.GetItem ("moneyStart", -1).ToString ()));
		coinsTexts.TextComponent.text = Mathf.RoundToInt(userCoins).ToString ();
	}

	IEnumerator WaitAndAnimateGemsona()
	{
		// Waits one frame after loadGemsona set "earth", so "uniform" is the sequence that stays.
		yield return null;
		gemsonaMC.setSequence("uniform", true, true);
	}

	private void InitializeButtons()
	{
		UIButton shopBtn = UIButton.Create(GameObjectUtils.FindChild(shopBtnGObj, "shop_btn"));
		shopBtn.AddOnClickCallback(OnShopBtnClicked);
		buttonShop = shopBtn.gameObject;

		buttonGemsonaCustomization = UIButton.Create(GameObjectUtils.FindChild(editBtnGObj, "edit_btn"));
		buttonGemsonaCustomization.AddOnClickCallback(OnCustomizationBtnClicked);

		homeBtn = UIButton.Create(GameObjectUtils.FindChild(homeBtnGObj, "home_btn"));
		homeBtn.AddOnClickCallback(OnHomeBtnClicked);

		muteBtn = UIButton.Create(GameObjectUtils.FindChild(soundBtnGObj, "sound_btn"));
		muteBtn.AddOnClickCallback(OnSoundBtnClicked);

		mutedIcon = MovieClip.Create(GameObjectUtils.FindChild(soundBtnGObj, "muted_icon"));
		// The icon is set from the mute state at load, before any click.
		if (AudioManager.Mute) {
			mutedIcon.setSequence("muted", false, true);
		}
		else {
			mutedIcon.setSequence("unmuted", false, true);
		}
	}

	void OnShopBtnClicked (UIButton uiBtn)
	{
		soundManager.playSound(soundManager.button);
		LoadLevelAsync ("Shop");
	}

	void OnCustomizationBtnClicked (UIButton uiBtn)
	{
		soundManager.playSound(soundManager.button);
		LoadLevelAsync ("GemsonaCreator");
	}

	void OnHomeBtnClicked (UIButton uiBtn)
	{
		soundManager.playSound(soundManager.button);
		LoadLevelAsync ("Splash");
	}

	void OnSoundBtnClicked (UIButton uiBtn)
	{
		soundManager.playSound(soundManager.button);
		// The button sound plays before the toggle and the popup sound after it.
		AudioManager.ToggleMute (!AudioManager.Mute);
		if (AudioManager.Mute) {
			mutedIcon.setSequence("muted", false, true);
		}
		else {
			mutedIcon.setSequence("unmuted", false, true);
		}
		soundManager.playSound(soundManager.popup);
	}


	void getUserStars ()
	{
		// Adds up the stars of worlds 1 to 6. userStars is not reset here, so this relies on
		// running once per scene.
		for (int i = 0; i < 6; i++) {
			userStars = userStars + sumaStars (i + 1);
		}
		if (Config.Instance.DebugMode) {
			userStars += int.Parse (Config.Instance.GetItem ("debugExtraStars", -1).ToString ());
		}

	}

	private void loadGemsona ()
	{
		// The persisted body type falls back to "Quartz" when the slot has none.
		if (gemsonaId == CustomizationInfo.GemsonaId.FromSlot)
			bodyType = Persistence.Instance.GetStringInSlot ("bodyType", -1, "Quartz");
		else
			bodyType = gemsonaId.ToString();
		
		goGemsona = Instantiate (Resources.Load ("CustomizationGemsona" + bodyType, typeof(GameObject))) as GameObject;
		goGemsona.transform.SetParent (gemsonaContainer.transform, false);

		Transform[] allChildren = gemsonaContainer.GetComponentsInChildren<Transform> ();
		// This scans every descendant, so the gemsona ends up parented to the last transform whose
		// name contains bodyType.
		foreach (Transform go in allChildren) {
			if (go.name.Contains (bodyType))
				goGemsona.transform.SetParent (go, false);
		}

		GameObject editGemsonaContainer = GameObjectUtils.FindChild (editBtnGObj, "gemsonaContainer");
		gemsonaContainer.transform.localPosition = Vector2.zero;
		// Multires clips are shown at half scale inside the edit button.
		if (MovieClip.IsMultiresFromObject (gemsonaContainer)) {
			gemsonaContainer.transform.localScale = new Vector3 (0.5f, 0.5f, 1);
		} else {
			gemsonaContainer.transform.localScale = new Vector3 (1f, 1f, 1);
		}
		gemsonaContainer.transform.SetParent (editGemsonaContainer.transform, false);
		gemsonaContainer.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

		goGemsona.GetComponent<RectTransform>().pivot = new Vector2(0, 1);

		// Hidden during tutorials 1 and 2. Update shows it again once the map reaches "idle".
		if (currentSequenceTutorial == 1 || currentSequenceTutorial == 2) {
			goGemsona.GetComponent<UIMovieClip>().disableOnAwake = true;
			goGemsona.SetActive(false);
		}

		gemsonaMC = goGemsona.GetComponent<MovieClip>();

		CharacterCustomizationManager.CustomizeFromPersistence(bodyType, gemsonaMC, true);
		gemsonaMC.setSequence ("earth", true, true);

	}

	private void disableTextObjectContainer() {
		//Hack to destroy the text objects as we can't destroy their containers, we need to disable them all instead.
		if (textObjectsToDisplayContainer != null) {
			textObjectsToDisplayContainer.SetActive(false);
		}
	}

	private void SetScene ()
	{
		WorldUnlockedAnimationMC = WorldUnlockedAnimation.GetComponentInChildren <MovieClip>();
		WorldUnlockedAnimationMC.gotoAndStop(1);
		WorldUnlockedAnimationMC.gameObject.SetActive(false);
		tutorMano.gameObject.SetActive(false);


        if (!Config.Instance.DebugMode)
            forceTutorial = TutorialId.None;

		// Tutorial 1 does not set tutorial_shop, so it comes back on every arrival from
		// "StoryContinue" until the shop tutorial has run.
		if (forceTutorial == TutorialId.Level || (forceTutorial == TutorialId.None && prevScene == "StoryContinue" && Persistence.Instance.GetInt("tutorial_shop", 0) == 0)) {
			tutorial.SetActive (false);
			currentSequenceTutorial = 1;
			currentNroScreenTutorial = 1;

			buttonShop.SetActive(false);
			buttonGemsonaCustomization.gameObject.SetActive(false);
            homeBtn.gameObject.SetActive(false);
            muteBtn.gameObject.SetActive(false);
			print("first time, ocultar Shop y GemsonaEditor");
        } else {
            tutorial.SetActive (false);

			// The flag is saved as soon as the tutorial starts, so it is offered once even if the
			// player leaves early. The same holds for tutorial_edit below.
			if (forceTutorial == TutorialId.Shop || (forceTutorial == TutorialId.None && Persistence.Instance.GetInt ("tutorial_shop", 0) == 0)) { // no pasó nunca el tutorial
				Persistence.Instance.SetInt ("tutorial_shop", 1);
				currentSequenceTutorial = 2;
				currentNroScreenTutorial = 1;
				buttonShop.SetActive (true); // No lo oculto porque necesito tutorial
				homeBtn.gameObject.SetActive(false);
                muteBtn.gameObject.SetActive(false);
			} else if (forceTutorial == TutorialId.Editor || (forceTutorial == TutorialId.None && Persistence.Instance.GetInt ("tutorial_edit", 0) == 0)) {	
				Persistence.Instance.SetInt ("tutorial_edit", 1);
				currentSequenceTutorial = 3;
				currentNroScreenTutorial = 1;
				buttonGemsonaCustomization.gameObject.SetActive (true); // NO lo oculto porque necesito tutorial
				homeBtn.gameObject.SetActive(false);
                muteBtn.gameObject.SetActive(false);

			} else { // Si no tiene tutorial q esconderse
				if (tutorMano != null) {
					Destroy (tutorMano);
					tutorMano = null;
				}
				screenBlock.enabled = false;
                buttonGemsonaCustomization.gameObject.SetActive (true);
                homeBtn.gameObject.SetActive(true);
                muteBtn.gameObject.SetActive(true);
                homeBtnGObj.GetComponentInChildren<UIMovieClip>().playAutomatically = true;
                homeBtnGObj.GetComponentInChildren<MovieClip>().setSequence("enter", false, true);
                soundBtnGObj.GetComponentInChildren<UIMovieClip>().playAutomatically = true;
                soundBtnGObj.GetComponentInChildren<MovieClip>().setSequence("enter", false, true);
			}

			// Coins and stars animate in only in this branch. Tutorial 1 leaves them as they are.
			coinsGObj.GetComponentInChildren<UIMovieClip> ().playAutomatically = true;
			coinsGObj.GetComponentInChildren<MovieClip> ().setSequence ("enter", false, true);
			starsGObj.GetComponentInChildren<UIMovieClip> ().playAutomatically = true;
			starsGObj.GetComponentInChildren<MovieClip> ().setSequence ("enter", false, true);
		}
	}

	private void createArrays ()
	{
		cantBotones = 0;
		btns = new List<UIButton> ();
	}

	private void getButtonsCount ()
	{
		//todos los componentes a parte del padre
		GAFMovieClip [] gafComponents = mainMC.gameObject.GetComponentsInChildren <GAFMovieClip> ();

		// Uses the same name filter as placeButtonsInArrayList, so btns gets exactly one slot per
		// button found there.
		foreach (GAFMovieClip comp in gafComponents) {
			if (comp.name.Contains (buttonName)) {
				cantBotones++;
			}
		}
	}

	/// <summary>
	/// Inicializa vector
	/// </summary>
	/// <param name="vector">Vector.</param>
	/// <param name="count">Count.</param>
	private void initializeVector (IList vector, int count)
	{
		for (var i = 0; i < count; i++) {
			vector.Add (null);
		}
	}

	private string getNroFromString (string objectName)
	{
		string stringNroWorldThumb;

		// With two underscores it returns the text between them, so "world_3_clip" gives "3". With
		// one it returns the text after it, so "world_3" gives "3". With none it returns the whole
		// name.
		if (objectName.IndexOf ("_") != objectName.LastIndexOf ("_")) {
			stringNroWorldThumb = objectName.Substring (objectName.IndexOf ("_") + 1, objectName.LastIndexOf ("_") - objectName.IndexOf ("_") - 1);
		} else {
			stringNroWorldThumb = objectName.Substring (objectName.IndexOf ("_") + 1, objectName.Length - objectName.IndexOf ("_") - 1);
		}

		return stringNroWorldThumb;
	}


	/// <summary>
	/// Places the buttons in array list.
	/// </summary>
	private void placeButtonsInArrayList ()
	{
		MovieClip buttonMC;
		UIButton button;

		//todos los componentes a parte del padre
		GAFMovieClip [] gafComponents = mainMC.gameObject.GetComponentsInChildren <GAFMovieClip> ();

		foreach (GAFMovieClip comp in gafComponents) {
			if (comp.name.Contains (buttonName)) {
				// The clip that setButtonsState drives sits on the parent, while the click target
				// is the child clip itself.
				buttonMC = comp.transform.parent.gameObject.AddComponent<UIMovieClip>().movieClip;
				button = comp.gameObject.AddComponent<UIButton> ();
				button.playAutomatically = false;
				button.AddOnClickCallback(OnWorldClicked);

				// The parent's number is 1-based and turned into a 0-based index, so the numbers
				// must run from 1 to the count of matching clips.
				int worldIndex = int.Parse (getNroFromString (comp.transform.parent.name)) - 1;
				button.setId (worldIndex.ToString ());

				int btnsListValue = int.Parse (button.Id);

				btns [btnsListValue] = button;
				buttonMC.setSequence ("init_idle", false);
			}
		}
	}

	private void setButtonsState ()
	{
		// Por defecto queda en el mc de inicio
		int initButton = -1;
		bool playLocked = false;
		for (int i = 0; i < btns.Count; i++) {
			int stars = sumaStars (i + 1);
			// Full marks is 3 stars per configured level. For example, with 10 levels a world with
			// 30 stars shows "completed_idle".
			if (stars == int.Parse (Config.Instance.GetItem ("cantLevels", -1).ToString ()) * 3) {
				btns [i].MC.setSequence ("completed_idle", false);
			}
			else if (!btns[i].Locked && Persistence.Instance.GetIntInSlot("world_" + (i+1).ToString() + "_unlock_animation", -1, 0) == 1 || i == 0) {
				initButton = i;
				btns [i].MC.setSequence ("played_idle");
			}
			else if (!btns[i].Locked && Persistence.Instance.GetIntInSlot("world_" + (i+1).ToString() + "_unlock_animation", -1, 0) == 0 && stars == 0) {
				// Estoy desbloqueado pero no he jugado. No tiene estrellas
				initButton = i;
				if (i != 0) {
					btns [i].MC.setSequence ("locked_idle");
					shopBtnGObj.SetActive(false);
					editBtnGObj.SetActive(false);
					homeBtn.gameObject.SetActive(false);
                    soundBtnGObj.gameObject.SetActive(false);
                    coinsGObj.gameObject.SetActive(false);
                    starsGObj.gameObject.SetActive(false);

					// The unlock clip serves one world a visit; a further world plays on the next visit.
					if (!playLocked)
						StartCoroutine(ShowUnlockAnimation(i));
					playLocked = true;
				}
			}
		}
			
		// initButton is the last world that matched the played or newly unlocked branch. It is
		// highlighted only when no unlock animation is running, because ShowUnlockAnimation
		// highlights its own world.
		if (initButton > -1 && playLocked == false) {
			btns [initButton].MC.setSequence ("init_idle");
		}
	}

	IEnumerator ShowUnlockAnimation (int nroWorld)
	{
		yield return new WaitForSeconds(1);

		WorldUnlockedAnimationMC.gameObject.SetActive(true);
		WorldUnlockedAnimationMC.setSequence ("world_" + (nroWorld + 1).ToString() + "_unlocked", false, true);
		soundManager.playSound(soundManager.unlockWorld);

		// Polls each frame until the unlock sequence finishes, then swaps in the exit sequence and
		// polls again.
		while (!WorldUnlockedAnimationMC.isSequenceComplete("world_" + (nroWorld + 1).ToString() + "_unlocked")) {
			yield return null;
		}

		btns[nroWorld].MC.setSequence ("init_idle", false);
		WorldUnlockedAnimationMC.setSequence ("world_" + (nroWorld + 1).ToString() + "_unlocked_exit", false, true);
		while (!WorldUnlockedAnimationMC.isSequenceComplete("world_" + (nroWorld + 1).ToString() + "_unlocked_exit")) {
			yield return null;
		}
		
		// Buttons that a running tutorial hides stay hidden.
		shopBtnGObj.SetActive(currentSequenceTutorial != 3);
		editBtnGObj.SetActive(currentSequenceTutorial != 2);
		homeBtn.gameObject.SetActive(currentSequenceTutorial == 0);
		soundBtnGObj.gameObject.SetActive(currentSequenceTutorial == 0);
		coinsGObj.gameObject.SetActive(true);
		starsGObj.gameObject.SetActive(true);

        homeBtnGObj.GetComponentInChildren<MovieClip>().setSequence("enter", false, true);
        soundBtnGObj.GetComponentInChildren<MovieClip>().setSequence("enter", false, true);
        coinsGObj.GetComponentInChildren<MovieClip>().setSequence("enter", false, true);
        starsGObj.GetComponentInChildren<MovieClip>().setSequence("enter", false, true);

		WorldUnlockedAnimationMC.gameObject.SetActive(false);
		// The animation object is destroyed here, so it can play only once per scene.
		Destroy(WorldUnlockedAnimationMC.gameObject);
		// With this flag saved, the next visit shows the world as "played_idle" in
		// setButtonsState.
		Persistence.Instance.SetIntInSlot("world_" + (nroWorld + 1).ToString() + "_unlock_animation", 1, -1);
	}


	private void setLevelTextfields (string textToSearch)
	{
		MovieClip buttonMC;

		// maxStars assumes 3 stars per level, as the completed check in setButtonsState does.
		int cantLevelsInWorld = int.Parse (Config.Instance.GetItem ("cantLevels", -1).ToString ());
		int maxStars = cantLevelsInWorld * 3;

		for (int i = 0; i < btns.Count; i++) {
			buttonMC = btns [i].MC;

			//Busca el hijo boton_1_o_clip que es donde estan los textfields
			Transform[] childs = buttonMC.gameObject.GetComponentsInChildren<Transform> ();
			foreach (Transform go in childs) {
				if (go.name.Contains (textToSearch)) {
					Text txt = go.gameObject.GetComponent <Text> ();
					if (txt != null) {
						if (textToSearch == worldNameTxtName) {
							// Muestro nombre del World
							txt.text = Config.Instance.GetItem ("world_" + (i + 1).ToString (), -1).ToString ();
						} else if (textToSearch == worldStarsTxtName) {
							// A locked world shows the total stars needed to unlock it, and an
							// unlocked one shows earned over maximum. For example, 17 stars with
							// 10 levels gives "17/30".
							if (isWorldLocked (i + 1)) {
								int starsToUnlock = LevelsDataUtils.GetStarsToUnlockWorld (i + 1);
								txt.text = starsToUnlock.ToString ();
							} else {
								int userWorldstars = sumaStars (i + 1);
								txt.text = userWorldstars.ToString () + "/" + maxStars.ToString ();
							}
						}
					}
				}
			}

		}
	}

	private void setLockedWorlds ()
	{
		for (int i = 0; i < btns.Count; i++) {
			UIButton btn = btns [i];
			btn.Locked = isWorldLocked (i + 1);
		}
	}

	
	private void lockAllLevels ()
	{
		for (int i = 0; i < btns.Count; i++) {
			UIButton btn = btns [i];
			// Used only by tutorial 1. showNextTutorial restores the real locks through
			// setLockedWorlds.
			btn.Locked = true;
		}
	}	
	
	private bool isWorldLocked (int worldNumber)
	{
		int worldStars = LevelsDataUtils.GetStarsToUnlockWorld (worldNumber);

		// Compares the player's total stars with the world's requirement. For example, a
		// requirement of 20 with 15 stars means locked, and a requirement of 0 is never locked.
		return userStars < worldStars; // No me sirve negar porque pasaria a desbloqueado el mundo 1 (0)
	}

	private int sumaStars (int nroWorld)
	{
		int cant = 0;
		// Always reads levels 1 to 10, whatever "cantLevels" is configured to. A missing key adds
		// 0.
		for (int i = 1; i < 11; i++) {
			string levelKey = "Level_" + nroWorld + "_" + i + "_" + "Stars";
			cant = cant + Persistence.Instance.GetIntInSlot (levelKey, -1, 0);
		}
		return cant;
	}

	private void OnWorldClicked(UIButton clickedWorld)
	{
		// Button Ids are 0-based, as set in placeButtonsInArrayList, and world numbers are
		// 1-based.
		int nroWorld = int.Parse (clickedWorld.Id) + 1;

		print ("nroWorld: " + nroWorld);
		print ("isWorldLocked(nroWorld): " + isWorldLocked(nroWorld));

		// A click on a locked world does nothing beyond the log lines.
		if (!isWorldLocked(nroWorld)) {
			soundManager.playSound(soundManager.selectWorld);
			Persistence.Instance.SetCurrentWorld (nroWorld);
			LoadLevelAsync ("LevelSelection");
		}
	}

	public override void Update ()
	{
		base.Update ();

		if (checkEnterEnd) {
			// The map's enter animation has ended once its current sequence is "idle".
			if (mainMC.CurrentSequence == "idle") {
				checkEnterEnd = false;
				goGemsona.SetActive(true);

				setTutorScreen ();
			}
		}
	}

	private void setTutorScreen ()
	{
		// With no tutorial the object stays inactive, but its clip is still looked up and given a
		// sequence below.
		if (currentSequenceTutorial > 0)
			tutorial.SetActive (true);

		// The tutorial stays inactive when none is pending, so inactive children are searched too.
		tutorActionMC = tutorial.GetComponentInChildren<MovieClip> (true);

		getTutorSequences ();

		// Hace la animación del screen actual
		tutorActionMC.setSequence ("tutor_" + currentSequenceTutorial.ToString () + "_" + currentNroScreenTutorial.ToString (), false, false);

		cantSequencesTutorial = tutorActionMC.getSequences ().Length - 1;

		Transform[] childs = tutorial.GetComponentsInChildren<Transform> ();

		foreach (Transform go in childs) {
			// Each continue button gets a MovieClip and a UIButton added at runtime, and clicking
			// it advances the tutorial.
			if (go.name.Contains ("botoncontinuar") && go.name.Contains ("_clip")) {
				go.gameObject.AddComponent<MovieClip> (); //Sin esto no funciona, deberia estar en el prefab de unity?
				UIButton boton = go.gameObject.AddComponent<UIButton> ();
				boton.playAutomatically = false;
				boton.AddOnClickCallback(showNextTutorial);
			}
		}
	}


	private void getTutorSequences ()
	{
		// Turns the clip's sequence names into per-tutorial screen counts appended to
		// cantScreenTutorial. It expects the names grouped by tutorial in ascending order,
		// starting at tutorial 1.
		string [] sequences = tutorActionMC.getSequences ();

		int categoria = 0;
		int tempCategoria = 0;
		int cantCategorias = 0;

		int screen = 0;
		int tempScreen = 0;
		foreach (string s in sequences) {
			if (!s.Contains ("Default")) {
				// Sequence names follow "tutor_<tutorial>_<screen>".
				categoria = int.Parse (s.Substring (s.IndexOf ("_") + 1, s.LastIndexOf ("_") - s.IndexOf ("_") - 1));
				screen = int.Parse (s.Substring (s.LastIndexOf ("_") + 1, s.Length - s.LastIndexOf ("_") - 1));
				// The first parsed name starts the first group and counts its screen.
				if (tempCategoria == 0) {
					tempCategoria = categoria;
					tempScreen = screen;
					cantCategorias++;
				}

				if (screen > tempScreen)
					tempScreen = screen;
				
				
				// When the tutorial number changes, the previous group's maximum is stored and the
				// count restarts at 0 without this entry's screen. For example, tutor_1_1,
				// tutor_1_2, tutor_2_1, tutor_2_2, tutor_2_3 append 2 and then 3, giving [0, 2,
				// 3].
				if (categoria != tempCategoria) {
					cantScreenTutorial.Add (tempScreen);
					cantCategorias++;
					tempCategoria = categoria;
					tempScreen = 0;
				}
			}
		}
		
		// Stores the last group's maximum. It is 0 if that group has only one screen, which
		// showNextTutorial then treats as already finished.
		cantScreenTutorial.Add (tempScreen); 
	}

	private void showNextTutorial (UIButton uiBtn)
	{
				
		// Stops at the last screen, so extra clicks replay the final screen.
		if (currentNroScreenTutorial < cantScreenTutorial [currentSequenceTutorial])
			currentNroScreenTutorial++;

		soundManager.playSound(soundManager.button);

		tutorActionMC.setSequence ("tutor_" + currentSequenceTutorial + "_" + currentNroScreenTutorial.ToString (), false, false);
		screenBlock.enabled = true;
		// Resets the blocker to the full 1024 by 768 area on every click, before the last-screen
		// branch opens a gap.
		screenBlock.size = new Vector3(1024, 768, 0);

		if (currentNroScreenTutorial >= cantScreenTutorial [currentSequenceTutorial]) {
			if (currentSequenceTutorial == 1) {
				screenBlock.enabled = false;
				setLockedWorlds ();
			} else if (currentSequenceTutorial == 2) {
				// el tutorMano ya tiene su [ositión con los transforms correspondiento]
				screenBlock.center = new Vector3(200, 0, 0);
				tutorMano.gameObject.SetActive (true);
                tutorMano.transform.SetParent(buttonShop.transform);
                tutorMano.transform.localPosition = Vector3.zero;
                tutorMano.GetComponentInChildren<MovieClip>().setSequence("tutor_shop", false, false);

			} else if (currentSequenceTutorial == 3) {
				// el tutorMano ya tiene su [ositión con los transforms correspondiento]
                screenBlock.size -= new Vector3(280, 0, 0);
                screenBlock.center = new Vector3(-140, 0, 0);

				tutorMano.gameObject.SetActive (true);
                tutorMano.transform.SetParent(buttonGemsonaCustomization.transform);
                tutorMano.transform.localPosition = Vector3.zero;
                tutorMano.GetComponentInChildren<MovieClip>().setSequence("tutor_edit", false, false);

			}
		}

		print ("currentNroScreenTutorial: " + currentNroScreenTutorial + " - currentSequence: " + currentSequenceTutorial + "  de: " + cantScreenTutorial [currentSequenceTutorial]);
		// The dark overlay is removed only once the last screen is reached.
		if (currentNroScreenTutorial >= cantScreenTutorial [currentSequenceTutorial]) {
			darkScreenTutor.SetActive(false);
		}
	}
}
