/*
 * Runs a character-customization screen: a coroutine builds the tab group and the item button
 * groups from children of mainScreenGObj, loads the character clip for the player's body type and
 * applies the saved or default choices from persistence. The "items" config decides what each
 * group offers: free items (filtered by body type where listed) plus owned paid items set how many
 * buttons are cloned, given icons, hidden or locked. Clicking an item writes
 * "customization_<asset>" to the slot and rebuilds the character view, while scrollable groups get
 * a ScrollRect built at runtime for arrow and drag handling. The photo button checks the storage
 * permission, renders the character with a separate camera to a PNG, and LateUpdate moves the file
 * and asks the media scanner to index it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using GAF.Core;
using GAF.Objects;
using System.Linq;
using System.IO;

/// <summary>
/// Start and Update call the base versions before their own work, so the base screen behaviour
/// always runs first.
/// </summary>
public class CustomizationScrollScreenManager : UIScreenManager {

	/// <summary>
	/// Overwritten in InitializeButtons with the tab controller group built from uitabs_bg, so any
	/// Inspector value is replaced.
	/// </summary>
	public GameObject UITabs;
	/// <summary>
	/// Parent of the instantiated character prefab; setGemsonaContainer reparents it under
	/// gemsonaContainer_mc, and CapturarCamera moves it into the screenshot prefab and back.
	/// </summary>
	public GameObject gemsona;

	/// <summary>
	/// Character clip; its sequence follows the active tab, and its symbols are set from the saved
	/// customization values.
	/// </summary>
	private MovieClip mcGemsona;
	private MovieClip screenshotFeedbackAnimationMC;
	/// <summary>
	/// Shown while updateGemsonaViewCoroutine applies symbols and colors, then hidden again.
	/// </summary>
	private MovieClip loadingMC;
	private GemsonaCreatorAudioManager soundManager;

	// ANDROID PERMISSIONS();
	public MovieClip permissionsPopupMC;
	/// <summary>
	/// Shown together with permissionsPopupMC and hidden again by ExitPermissionsPopup.
	/// </summary>
	public InputBlocker permissionsPopupScreenBlocker;
	/// <summary>
	/// Cleared before a permission request and filled by OnPermissionCallback;
	/// CheckPermissionsAndTakePhoto polls it every frame until it is non-null.
	/// </summary>
	private AndroidPermissionRequestResult permissionRequestResult;

	// ATTRIBUTES();
	bool doChecK = true;
	/// <summary>
	/// Count of item buttons a scrollable group already holds and shows at once; used as the
	/// clone-number offset, the visible window width and the amount subtracted from the button
	/// count in every scroll range.
	/// </summary>
	int cantBotonesEnFlash = 3;
	public bool colorizeOnlyAssetsInUse = true;

	// UI BUTTON TAB'S ATTRIBUTES();
	[System.Serializable]
	public class Tab
	{
		/// <summary>
		/// InitializeButtons overwrites element 0 of tabs 0 to 4, so tabList needs at least five
		/// tabs, each with at least one slot.
		/// </summary>
		public GameObject[] elementosTab;
	}
	//.................................
	public List<Tab> tabList = new List<Tab>();
	/// <summary>
	/// Starts at 0 and is used as a tabList index by setInitialTab and setScreenStart; after a tab
	/// change it holds the one-based tab button number passed to tabEnter.
	/// </summary>
	int currentTab = 0;//Flowering por defecto
	/// <summary>
	/// Tab controller group, assigned in getUITabs and again in setScreenStart from UITabs.
	/// </summary>
	UIButtonGroup tabButtonGroup;
	/// <summary>
	/// Maps button group names to the asset keys used in "customization_" slot keys.
	/// CheckGemsonaChanges compares its values by position with gemsonaScreenshotValues, which is
	/// filled from the same enumeration.
	/// </summary>
	private Dictionary<string, string> assetsIds;
	//.................................

	//=========================================
	public GameObject nextTabButton;
	/// <summary>
	/// Replaced in InitializeButtons by the continue_btn child found under mainScreenGObj.
	/// </summary>
	public GameObject continueButton;
	/// <summary>
	/// The photo and random buttons stay hidden during the guided tab flow; the photo button
	/// appears when the last tab is reached.
	/// </summary>
	GameObject fotoBtnGameObj;
	GameObject randomBtnGameObj;

	//============================================
	// BUTON_GROUP ATTRIBUTES();
	public string buttonsGroupName = "buttonsGroup";
	/// <summary>
	/// Cloned buttons are registered with their group only when they contain a clip named this plus
	/// "_clip".
	/// </summary>
	string buttonMaskName = "buttonMask";

	//============================================

	// BUTTON_CUSTOMIZATION ATTRIBUTES();
	public GameObject buttonCustomizationContainerEarth;
	/// <summary>
	/// Holds the template button that createButton clones for the uniform, hair and weapon groups;
	/// the earth container plays the same role for earth. Both are hidden once cloning is done.
	/// </summary>
	public GameObject buttonCustomizationContainerUHW;
	/// <summary>
	/// Item ids for every group in config order, appended by getAllButtons; setIconsForButtons
	/// walks it with a running offset so each group takes the next run of ids.
	/// </summary>
	private List<int> buttonsToShowId;

	//============================================
	float distance = 0f;
	/// <summary>
	/// distance (non-earth) and distanceEarth hold the spacing between a group's buttons 1 and 2,
	/// measured in createButton. Groups that get no clones leave them unmeasured, and every scroll
	/// calculation divides by one of them.
	/// </summary>
	float distanceEarth = 0f;
	/// <summary>
	/// Scratch copy set to distance or distanceEarth before each scroll or layout calculation,
	/// depending on whether the group is earth.
	/// </summary>
	float uiBtnGroupDistance = 0f;
	float posButtongroup = 0f;
	float limiteScroll = 0f;
	/// <summary>
	/// Viewport height used when no Flash masks set the group height.
	/// </summary>
	float alturaBoton = 480f;

	string bodyType = string.Empty;

	/// <summary>
	/// Awake forces this back to FromSlot unless debug mode is on and the value is a defined enum
	/// member.
	/// </summary>
	public CustomizationInfo.GemsonaId gemsonaId = CustomizationInfo.GemsonaId.FromSlot;

	/// <summary>
	/// Instantiated from Resources on each capture while firstPicture is true, and destroyed once
	/// the photo is saved or skipped.
	/// </summary>
	private GameObject screenshotPrefab;
	private bool creatingFile;
	private Camera cameraScreenshot;
	private GameObject goGemsonaScreenshot;
	private string fileName = string.Empty;
	/// <summary>
	/// Customization values at the last saved photo, in assetsIds order; compared by
	/// CheckGemsonaChanges to skip saving an unchanged character.
	/// </summary>
	List<string> gemsonaScreenshotValues;
	/// <summary>
	/// Symbols set on the character in updateGemsonaViewCoroutine; color is absent because
	/// SetColorId applies it separately.
	/// </summary>
	List<string> itemsCustomizables = new List<string> {"uniform","hair","weapon","earth"};

	public GameObject mainScreenGObj;
	public GameObject textContainer;

	/// <summary>
	/// Raised when the screenshot feedback animation starts; Update waits for the sequence to
	/// complete, then clears it and takes the picture.
	/// </summary>
	private bool checkingEndEnter;
	private string prevColorId = string.Empty;
	/// <summary>
	/// lastScale and lastPosition hold the character's transform before the capture and are
	/// restored after it.
	/// </summary>
	private Vector3 lastScale = Vector3.zero;
	private Vector3 lastPosition = Vector3.zero;

	/// <summary>
	/// Only assigned here, so the character inside the screenshot prefab gets a zero sizeDelta.
	/// </summary>
	private Vector2 gemSizeDelta = Vector2.zero;
	/// <summary>
	/// The screenshot prefab child carrying SetLayersAction; its descendants named after the body
	/// type receive the character.
	/// </summary>
	private GameObject gemsonaContainer;
	Transform lastParent;
	int lastLayer;
	/// <summary>
	/// Sequence the character was playing before the "screenshot" sequence, restored after capture.
	/// </summary>
	private string lastSequence = "uniform";
	private MovieClip gemsonaMC;

	/// <summary>
	/// Makes the first photo save even though no earlier values exist to compare.
	/// </summary>
	private bool firstScreenshot = true;
	/// <summary>
	/// Checked in CapturarCamera; while true, every capture instantiates a fresh screenshot prefab
	/// and re-reads the character's current parent, position, scale and layer.
	/// </summary>
	private bool firstPicture = true;
	/// <summary>
	/// One-based number of the tab reached by the next-tab flow; starts at tab 1 and rises until it
	/// equals the tab button count.
	/// </summary>
	private int nroTabTutorial = 1;

	// CONTSTRUCTOR(Awake/Start);
	void Awake() {

		// Cleared here and set again only at the end of StartScreen, after every build stage has
		// run.
		isScreenReady = false;

		// Outside debug mode the Inspector choice is ignored and the body type always comes from
		// the save slot.
		if (!Config.Instance.DebugMode || !System.Enum.IsDefined(typeof(CustomizationInfo.GemsonaId), gemsonaId)) {
			gemsonaId = CustomizationInfo.GemsonaId.FromSlot;
		}

		soundManager = GetComponent<GemsonaCreatorAudioManager>();

		CharacterCustomizationManager.ResetPrevColorId();

		// Keys match the buttonGroupName values set in InitializeButtons, so customizar can turn a
		// clicked group into its asset key.
		assetsIds = new Dictionary<string, string>();
		assetsIds.Add("bg_color", "color");
		assetsIds.Add("bg_uniform", "uniform");
		assetsIds.Add("bg_hair", "hair");
		assetsIds.Add("bg_weapon", "weapon");
		assetsIds.Add("bg_earth", "earth");

	}

	public override void Start() {
		base.Start();
		StartCoroutine(StartScreen());
	}

	/// <summary>
	/// Builds the screen over several frames, raising sceneLoadProgress from 0.25 to 1.0. Order
	/// matters: groups must exist before tabs and listeners are wired, loadGemsona must set
	/// bodyType before items are filtered, getAllButtons must clone buttons and fill
	/// buttonsToShowId before setIconsForButtons indexes it, and saved values must be filled before
	/// setButtonSelected parses them.
	/// </summary>
	IEnumerator StartScreen() {

		yield return null;

		// INICIALIZACION DE LOS ELEMENTOS();
		InitializeButtons();

		sceneLoadProgress = 0.25f;
		yield return null;

		loadGemsona();

		sceneLoadProgress = 0.5f;
		yield return null;

		// setFlowButtons runs before getUITabs assigns tabButtonGroup; the lock step it starts is
		// deferred to the end of the frame, by which time the group is set.
		setFlowButtons();
		getUITabs();
		setInitialTab();

		sceneLoadProgress = 0.6f;
		yield return null;

		setButtonGroupsListeners();
		setScreenStart();

		sceneLoadProgress = 0.7f;
		yield return null;

		getAllButtons();
		setIconsForButtons();
		setButtonsListeners();

		sceneLoadProgress = 0.8f;
		yield return null;

		setButtonSelected();
		setListenerNavegacion();
		// Tab index 0 holds the color group, which is made non-scrollable, so no ScrollRect is
		// built for it here; scrollable groups get theirs when their tab is entered.
		setExtraButtonsMask(0, 0);
		// Runs after getAllButtons, because createButton reads the template buttons from these
		// containers.
		desactivarBotonAInstanciar();

		PreparePermissionsPopup();

		sceneLoadProgress = 0.9f;

		StartCoroutine(WaitAndAnimateGemsona());

		setGemsonaContainer();

		InitializeScreenshotFeedbackAnimation();

		sceneLoadProgress = 1.0f;
		yield return new WaitForEndOfFrame();		
		isScreenReady = true;

	}

	/// <summary>
	/// Initializes the Android permission helper and starts with the permission popup and its input
	/// blocker hidden.
	/// </summary>
	void PreparePermissionsPopup() {
		Signalphire.AndroidBuddy.Instance.ControlledInitialize();
		if (permissionsPopupMC != null) permissionsPopupMC.gameObject.SetActive(false);
		if (permissionsPopupScreenBlocker != null) permissionsPopupScreenBlocker.gameObject.SetActive(false);
	}

	/// <summary>
	/// Waits until the end of the frame, then locks every tab button except number 1 and refreshes
	/// the tab selection display.
	/// </summary>
	IEnumerator WaitAndLockTabButtons() {
		yield return new WaitForEndOfFrame();
		lockOtherTabButtons(1);
		tabButtonGroup.setSelectedButton();
	}

	/// <summary>
	/// Hides color buttons at indices 10 and 11, so the color group needs at least twelve buttons.
	/// </summary>
	void HideStripedColors(UIButtonGroup colorsBG) {
		colorsBG.GroupItemButtons[10].gameObject.SetActive(false);
		colorsBG.GroupItemButtons[11].gameObject.SetActive(false);
	}

	/// <summary>
	/// Finds each UI child of mainScreenGObj by name and wraps it. Each button group is configured
	/// before startButtonGroup is called. The tab controller has five buttons per page; the color
	/// group shows ten without scrolling, and the uniform, hair, weapon and earth groups show three
	/// and scroll.
	/// </summary>
	private void InitializeButtons() {

		UIButton nextTabButton = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "nextTab_btn"));
		nextTabButton.AddOnClickCallback(OnNextTabBtnClicked);
		this.nextTabButton = nextTabButton.gameObject;
		
		UIButton continueButton = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "continue_btn"));
		continueButton.AddOnClickCallback(OnContinueBtnClicked);
		this.continueButton = continueButton.gameObject;

		UIButton fotoBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "foto_btn"));
		fotoBtn.AddOnClickCallback(OnFotoBtnClicked);
		fotoBtnGameObj = fotoBtn.gameObject;

		UIButton randomBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "random_btn"));
		randomBtn.AddOnClickCallback(OnRandomBtnClicked);
		randomBtnGameObj = randomBtn.gameObject;

		UIMovieClip UITitle = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "MainScreen"));
		UITitle.playAutomatically = true;

		//UITabs
		UIMovieClip uiBtnGroup_bg = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "uitabs_bg"));
		uiBtnGroup_bg.setStartSequence("idle");

		//-------------------------------------
		UIButtonGroup uiBgTabs = UIButtonGroup.Create(GameObjectUtils.FindChild(mainScreenGObj, "uitabs_bg"));
		uiBgTabs.buttonGroupName = "bg_tabs";
		uiBgTabs.buttonsName = "button";
		uiBgTabs.mcInsideButtonName = "icon";
		uiBgTabs.buttonsPerPage = 5;
		uiBgTabs.isTabController = true;
		uiBgTabs.nroButtonSelected = 0;
		uiBgTabs.cantBotonesLocked = "";
		uiBgTabs.cantBotonesNotEnoughMoney = "";
		uiBgTabs.startButtonGroup();
		UITabs = uiBgTabs.gameObject;
		//-------------------------------------

		UIMovieClip uiBtnGroup_Color = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "colors_bg"));
		uiBtnGroup_Color.setStartSequence("idle");

		// Not scrollable, so it never gets a ScrollRect and OnBtnClicked applies its clicks
		// directly.
		UIButtonGroup uiBtnGroup = UIButtonGroup.Create(GameObjectUtils.FindChild(mainScreenGObj, "colors_bg"));
		uiBtnGroup.buttonGroupName = "bg_color";
		uiBtnGroup.buttonsName = "buttonCustomization";
		uiBtnGroup.mcInsideButtonName = "iconShop";
		uiBtnGroup.buttonsPerPage = 10;
		uiBtnGroup.nroButtonSelected = 0;
		uiBtnGroup.cantBotonesLocked = "";
		uiBtnGroup.cantBotonesNotEnoughMoney = "";
		uiBtnGroup.isTabController = false;
		uiBtnGroup.scrollable = false;
		uiBtnGroup.startButtonGroup();

		// Color fills tab slot 0, and uniform, hair, weapon and earth fill slots 1 to 4, matching
		// the one-based tab button numbers that tabEnter decrements.
		tabList[0].elementosTab[0] = uiBtnGroup.gameObject;

		HideStripedColors(uiBtnGroup);

		UIMovieClip uiBtnGroup_Uniforme = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "uniform_bg"));
		uiBtnGroup_Uniforme.setStartSequence("idle");

		// The uiBtnGroup variable is reused for each following group, so each one is stored in
		// tabList before the next is created.
		uiBtnGroup = UIButtonGroup.Create(GameObjectUtils.FindChild(mainScreenGObj, "uniform_bg"));
		uiBtnGroup.buttonGroupName = "bg_uniform";
		uiBtnGroup.buttonsName = "buttonCustomization";
		uiBtnGroup.mcInsideButtonName = "iconShop";
		uiBtnGroup.buttonsPerPage = 3;
		uiBtnGroup.isTabController = false;
		uiBtnGroup.scrollable = true;
		uiBtnGroup.cantBotonesLocked = "";
		uiBtnGroup.cantBotonesNotEnoughMoney = "";
		uiBtnGroup.startButtonGroup();

		tabList[1].elementosTab[0] = uiBtnGroup.gameObject;

		UIMovieClip uiBtnGroup_Hair = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "hair_bg"));
		uiBtnGroup_Hair.setStartSequence("idle");

		uiBtnGroup = UIButtonGroup.Create(GameObjectUtils.FindChild(mainScreenGObj, "hair_bg"));
		uiBtnGroup.buttonGroupName = "bg_hair";
		uiBtnGroup.buttonsName = "buttonCustomization";
		uiBtnGroup.mcInsideButtonName = "iconShop";
		uiBtnGroup.buttonsPerPage = 3;
		uiBtnGroup.isTabController = false;
		uiBtnGroup.scrollable = true;
		uiBtnGroup.cantBotonesLocked = "";
		uiBtnGroup.cantBotonesNotEnoughMoney = "";
		uiBtnGroup.startButtonGroup();

		tabList[2].elementosTab[0] =  uiBtnGroup.gameObject;

		UIMovieClip uiBtnGroup_Weapon = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "weapon_bg"));
		uiBtnGroup_Weapon.setStartSequence("idle");

		uiBtnGroup = UIButtonGroup.Create(GameObjectUtils.FindChild(mainScreenGObj, "weapon_bg"));
		uiBtnGroup.buttonGroupName = "bg_weapon";
		uiBtnGroup.buttonsName = "buttonCustomization";
		uiBtnGroup.mcInsideButtonName = "iconShop";
		uiBtnGroup.buttonsPerPage = 3;
		uiBtnGroup.isTabController = false;
		uiBtnGroup.scrollable = true;
		uiBtnGroup.cantBotonesLocked = "";
		uiBtnGroup.cantBotonesNotEnoughMoney = "";
		uiBtnGroup.startButtonGroup();

		tabList[3].elementosTab[0] = uiBtnGroup.gameObject;

		UIMovieClip uiBtnGroup_Earth = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "earth_bg"));
		uiBtnGroup_Earth.setStartSequence("idle");

		uiBtnGroup = UIButtonGroup.Create(GameObjectUtils.FindChild(mainScreenGObj, "earth_bg"));
		uiBtnGroup.buttonGroupName = "bg_earth";
		uiBtnGroup.buttonsName = "buttonCustomization";
		uiBtnGroup.mcInsideButtonName = "iconShop";
		uiBtnGroup.buttonsPerPage = 3;
		uiBtnGroup.isTabController = false;
		uiBtnGroup.scrollable = true;
		uiBtnGroup.cantBotonesLocked = "";
		uiBtnGroup.cantBotonesNotEnoughMoney = "";
		uiBtnGroup.startButtonGroup();

		tabList[4].elementosTab[0] = uiBtnGroup.gameObject;

		// Stays hidden until updateGemsonaView shows it.
		loadingMC = MovieClip.Create(GameObjectUtils.FindChild(this.mainScreenGObj, "loadingMC"));
		loadingMC.gameObject.SetActive(false);
	}

	/// <summary>
	/// Instantiates a per-body-type icon prefab from Resources (IconShopUHW or IconShopEarth with
	/// bodyType appended) into the button's containerIcon child; color buttons match neither branch
	/// and get no icon. Multires icons take half scale, earth icons are pushed back 50 on z, and
	/// the container's own MeshRenderer is turned off so only the icon shows.
	/// </summary>
	void loadButtonsIcons(UIButtonGroup uiBtnGroup, UIButton uiBtn) {

		GameObject icon = null;

		if (uiBtnGroup.name.Contains("uniform") || uiBtnGroup.name.Contains("hair") || uiBtnGroup.name.Contains("weapon")) {
			icon = Instantiate(Resources.Load("Icons/IconShopUHW" + bodyType, typeof(GameObject))) as GameObject;
		} else if(uiBtnGroup.name.Contains("earth")) {
			icon = Instantiate(Resources.Load("Icons/IconShopEarth" + bodyType, typeof(GameObject))) as GameObject;
		}

		if(icon != null) {

			// Renamed to mcInsideButtonName, iconShop, which SetIcon later finds by name.
			icon.name = uiBtnGroup.mcInsideButtonName;

			icon.transform.SetParent(GameObjectUtils.FindChild(uiBtn.gameObject, "containerIcon").transform);
			if(MovieClip.IsMultiresFromObject(icon)) {
				icon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
			} else {
				icon.transform.localScale = new Vector3(1f, 1f, 1f);
			}
			icon.transform.localPosition = Vector3.zero;

			if(uiBtnGroup.name.Contains("earth")) {
				icon.transform.localPosition -= new Vector3(0, 0, 50f);
			}

			icon.transform.parent.gameObject.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	/// <summary>
	/// The feedback clip starts hidden; BeginScreenshotFeedbackAnimation shows it and Update
	/// watches it.
	/// </summary>
	void InitializeScreenshotFeedbackAnimation() {
		screenshotFeedbackAnimationMC = MovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "screenshotFeedbackAnimation"));
		screenshotFeedbackAnimationMC.gameObject.SetActive(false);
	}

	//=========================================================================================
	// EVENT_LISTENERS_DE_UIBUTTON(OnBtnClicked);

	// CAMBIO DE TAB();
	void OnNextTabBtnClicked(UIButton uiBtn) {

		// Advances the guided flow one tab. With five tab buttons, clicks take nroTabTutorial from
		// 1 to 2, 3, 4, 5; tabEnter shows that tab and setExtraButtonsMask builds the scroller for
		// tabList index nroTabTutorial - 1. Until the last tab only the current one stays
		// unlocked; on reaching it the photo and continue buttons appear, this button hides and -1
		// unlocks all tabs.
		if(nroTabTutorial < tabButtonGroup.GroupItemButtons.Count) {
			
			nroTabTutorial++;
			soundManager.playSound(soundManager.click);
			currentTab = nroTabTutorial;

			tabEnter(nroTabTutorial);
			setExtraButtonsMask(nroTabTutorial - 1, 0);
			tabButtonGroup.deselectButton();
			tabButtonGroup.nroButtonSelected++;

			if(nroTabTutorial >= tabButtonGroup.GroupItemButtons.Count) {
				fotoBtnGameObj.SetActive(true);

				uiBtn.gameObject.SetActive(false);
				continueButton.SetActive(true);

				lockOtherTabButtons(-1);
			}else {
				lockOtherTabButtons(nroTabTutorial);
			}

			tabButtonGroup.setSelectedButton();

		}
	}
	  
	/// <summary>
	/// Goes to StoryContinue when the previous scene is SetUp, empty or null, and to Map when it is
	/// Map; any other previous scene leaves the click with no effect.
	/// </summary>
	void OnContinueBtnClicked(UIButton uiBtn) {
		// If we have NO prev scene, we go to the story. Else, to the previous scene
		if (prevScene == "SetUp" || prevScene == string.Empty || prevScene == null) {
			LoadLevelAsync ("StoryContinue");
		}else if(prevScene == "Map"){
			LoadLevelAsync("Map");
		}
	}

	void OnFotoBtnClicked(UIButton uiBtn) {
		// Przechecking permissions.
		StartCoroutine(CheckPermissionsAndTakePhoto());
	}

	/// <summary>
	/// Checks the write-storage permission. Granted starts the feedback animation. A requestable or
	/// rationale status subscribes to the callback, requests, and waits each frame for the answer;
	/// granted then starts the animation, and a never-ask-again answer opens the popup offering the
	/// app settings. A plain denial, or any other first status, shows nothing.
	/// </summary>
	IEnumerator CheckPermissionsAndTakePhoto() {
		var sr = Signalphire.AndroidBuddy.Instance.GetAndroidPermissionStatus("android.permission.WRITE_EXTERNAL_STORAGE");
		if (sr == Signalphire.AndroidBuddyPermissions.StatusResponse.PERMISSION_GRANTED) {
			BeginScreenshotFeedbackAnimation();
		} else if (sr == Signalphire.AndroidBuddyPermissions.StatusResponse.PERMISSION_RESPONSE_CAN_REQUEST
			|| sr == Signalphire.AndroidBuddyPermissions.StatusResponse.PERMISSION_RESPONSE_PROVIDE_RATIONALE) {
			Signalphire.AndroidBuddy.OnAndroidPermissionCallback += OnPermissionCallback;
			// Clearing before the request makes the wait loop below block until a fresh answer
			// arrives.
			permissionRequestResult = null;
			Signalphire.AndroidBuddy.Instance.RequestAndroidPermissions(new string[] { "android.permission.WRITE_EXTERNAL_STORAGE" });
			while (permissionRequestResult == null) yield return null;
			if (permissionRequestResult.Status == Signalphire.AndroidBuddyPermissions.StatusResponse.PERMISSION_GRANTED) {
				BeginScreenshotFeedbackAnimation();
			} else if (permissionRequestResult.NeverAskAgain) {
				permissionsPopupMC.gameObject.SetActive(true);
				permissionsPopupMC.setSequence("enter", false, true);
				permissionsPopupScreenBlocker.gameObject.SetActive(true);
				UIButton.Create(GameObjectUtils.FindChild(permissionsPopupMC.gameObject, "ok_btn")).AddOnClickCallback(OnPermissionOk);
				UIButton.Create(GameObjectUtils.FindChild(permissionsPopupMC.gameObject, "cancel_btn")).AddOnClickCallback(OnPermissionCancel);
			}
		}
	}

	/// <summary>
	/// Unsubscribes itself so handlers don't pile up across photo attempts, and keeps only the
	/// first result because a single permission was requested.
	/// </summary>
	void OnPermissionCallback(System.Collections.Generic.List<AndroidPermissionRequestResult> requestResult) {
		Signalphire.AndroidBuddy.OnAndroidPermissionCallback -= OnPermissionCallback;
		permissionRequestResult = requestResult[0];
	}

	/// <summary>
	/// Update sees checkingEndEnter and takes the picture once the "enter" sequence completes.
	/// </summary>
	void BeginScreenshotFeedbackAnimation() {
		screenshotFeedbackAnimationMC.gameObject.SetActive(true);
		screenshotFeedbackAnimationMC.setSequence("enter", false, true);
		checkingEndEnter = true;
	}

	void OnPermissionOk(UIButton uiBtn) {
		StartCoroutine(ExitPermissionsPopup(true));
	}

	void OnPermissionCancel(UIButton uiBtn) {
		StartCoroutine(ExitPermissionsPopup(false));
	}

	/// <summary>
	/// Plays the popup's exit sequence and waits for it to complete before hiding the popup and
	/// blocker; only the OK path then opens the app settings.
	/// </summary>
	IEnumerator ExitPermissionsPopup(bool gotoAppSettings) {		
		permissionsPopupMC.setSequence("exit", false, true);
		while (!permissionsPopupMC.isSequenceComplete("exit")) yield return null;
		permissionsPopupMC.gameObject.SetActive(false);
		permissionsPopupScreenBlocker.gameObject.SetActive(false);
		if (gotoAppSettings) Signalphire.AndroidBuddy.Instance.GotoAppSettings();
	}

	void OnRandomBtnClicked(UIButton uiBtn) {
		setRandomGemsona();
	}
	// END: EVENT_LISTENERS_DE_UIBUTTON(OnBtnClicked);
	//=========================================================================================

	IEnumerator WaitAndAnimateGemsona() {
		// One frame after being started near the end of StartScreen, switches the character to a
		// looping "color" sequence.
		yield return null;
		mcGemsona.setSequence("color", true, true);
	}
		
	/// <summary>
	/// Reads the body type for gemsonaId and instantiates the Resources prefab named
	/// CustomizationGemsona plus that body type under gemsona, at the local origin and unit scale
	/// with a top-left pivot. bodyType is reused for icon loading, item filtering and coloring, so
	/// this must run before getAllButtons.
	/// </summary>
	void loadGemsona() {
		
		bodyType = LevelsDataUtils.GetPlayerBodyType(gemsonaId);

		Debug.Log("bodyType: " + bodyType);

		GameObject myGemsona = Instantiate(Resources.Load("CustomizationGemsona" + bodyType, typeof(GameObject))) as GameObject;

		myGemsona.transform.SetParent (gemsona.transform);
		myGemsona.transform.localPosition = Vector2.zero;
		myGemsona.transform.localScale = new Vector3 (1f, 1f, 1f);

		myGemsona.GetComponent<RectTransform> ().pivot = new Vector2 (0f, 1f);

		mcGemsona = myGemsona.GetComponent<MovieClip>();
	}

	/// <summary>
	/// Moves the character holder under gemsonaContainer_mc and hides that container's own mesh,
	/// leaving only the character visible there.
	/// </summary>
	void setGemsonaContainer() {

		GameObject gemsonaContainer = GameObjectUtils.FindChild(mainScreenGObj, "gemsonaContainer_mc");
		gemsona.transform.SetParent(gemsonaContainer.transform);
		gemsonaContainer.GetComponent<MeshRenderer>().enabled = false;
		// Subtracting its own x and y leaves the local position at (0, 0, z); the next line also
		// sets z to 0.
		gemsona.transform.localPosition -= new Vector3(gemsona.transform.localPosition.x, gemsona.transform.localPosition.y, 0f);

		gemsona.transform.localPosition = new Vector3(gemsona.transform.localPosition.x, gemsona.transform.localPosition.y, 0f);
	}

	/// <summary>
	/// Only a tab controller group gets OnButtonSelected here, so item groups are not wired by this
	/// method.
	/// </summary>
	void getUITabs() {
		if (UITabs != null) {
			tabButtonGroup = UITabs.GetComponent<UIButtonGroup> ();
			if (tabButtonGroup.isTabController) {				
				tabButtonGroup.AddOnSelectedCallback (OnButtonSelected);
			}
		}
	}
		
	/// <summary>
	/// At start only the tab at index currentTab, 0 (color), keeps its elements active; every
	/// element of every other tab is hidden.
	/// </summary>
	void setInitialTab() {

		for (int i = 0; i < this.tabList.Count; i++) {

			int nroTab = i;

			for(int j = 0; j < this.tabList[i].elementosTab.Length; j++) {
				
				GameObject elemento = tabList [i].elementosTab [j];

				if (nroTab != currentTab) {
					elemento.SetActive (false);
				}
			}
		}
	}

	// EVENT_SELECTED_LISTENERS_PARA_CADA_BOTON_DEL_UIBTNGROUP();
	void setButtonGroupsListeners() {

		// Adds OnButtonSelected to each item group, but that handler acts only for tab controller
		// groups; item clicks are handled by OnBtnClicked, added in setButtonsListeners.
		GameObject parentBtnGroup = null;

		for (int i = 0; i < this.tabList.Count; i++) {   

			for (int j = 0; j < this.tabList[i].elementosTab.Length; j++) {

				parentBtnGroup = this.tabList[i].elementosTab[j];

				if (parentBtnGroup.GetComponent<UIButtonGroup> () != null) {
					parentBtnGroup.GetComponent<UIButtonGroup> ().AddOnSelectedCallback (OnButtonSelected);
				}
			}
		}
	}

	/// <summary>
	/// For the tab controller, parses the button id as a one-based tab number. Locked tabs and the
	/// current tab are ignored; otherwise it plays a click, records the tab, shows it and builds
	/// its scroller at index nroTab - 1. Example: tapping tab id 3 enters tabList[2], the hair
	/// group.
	/// </summary>
	void OnButtonSelected(UIButtonGroup uiBtnGroup, UIButton uiBtn) {

		if (uiBtnGroup.isTabController) {
			
			int nroTab = int.Parse(uiBtn.Id);

			// Locked tab buttons play a sequence whose name contains "locked", set by
			// lockOtherTabButtons or blockTab.
			if (uiBtn.returnSequence().Contains("locked") == false) { // si hay candados se desactiva();
				
				if (nroTab != currentTab) {
					
					soundManager.playSound(soundManager.click);

					 currentTab = nroTab;
				
					 tabEnter(nroTab);
					 setExtraButtonsMask(nroTab - 1, 0);
				}
			}
		}
	}

	/// <summary>
	/// Takes a one-based tab number and makes it a tabList index. The matching tab's elements are
	/// activated, play enter, and switch both the character and the group's bgTitle clips to the
	/// sequence named after the group (bg_hair gives hair); every other tab plays exit. Each
	/// element needs UIMovieClip and UIButtonGroup components.
	/// </summary>
	void tabEnter(int nroTab) {
		
		nroTab--;
		GameObject tabObject;

		for(int i = 0; i < this.tabList.Count; i++) {			
			
			if (nroTab == i) {				
				for(int j = 0; j < this.tabList[i].elementosTab.Length; j++) {
					
					tabObject = this.tabList [i].elementosTab [j];
					tabObject.SetActive (true);

					tabObject.GetComponent<UIMovieClip> ().callEnter ();
					string bgTitleSequence = getStringFromBgName(tabObject.GetComponent<UIButtonGroup> ().buttonGroupName);
					mcGemsona.setSequence(bgTitleSequence, true, false);
					setBGTitle(bgTitleSequence, tabObject.GetComponent<UIButtonGroup> ());
				}

				// Re-marks the saved choice in every group after the tab's elements are active
				// again.
				setButtonSelected ();

			} else {
				for(int j = 0; j < this.tabList[i].elementosTab.Length; j++) {
					
					tabObject = this.tabList [i].elementosTab [j];

					tabObject.GetComponent<UIMovieClip> ().callExit ();
				}
			}

		}
	}

	/// <summary>
	/// Every child clip whose name contains bgTitle switches to the named sequence.
	/// </summary>
	void setBGTitle(string nombreBG, UIButtonGroup uiBtnGrup) {
		GAFMovieClip[] clipMC = uiBtnGrup.GetComponentsInChildren<GAFMovieClip> ();

		foreach (GAFMovieClip gMC in clipMC) {

			if (gMC.name.Contains ("bgTitle")) {
				gMC.setSequence (nombreBG, true);
			}
		}
	}

	/// <summary>
	/// Keeps the local x of the last descendant whose name contains buttonsGroupName but not _clip;
	/// later matches overwrite earlier ones.
	/// </summary>
	void getButtonGroupPosition(GameObject buttonGroup) {
		Transform[] children = buttonGroup.GetComponentsInChildren<Transform> ();

		foreach (Transform child in children) {

			if (child.name.Contains (buttonsGroupName) && !(child.name.Contains("_clip"))) {
				posButtongroup = child.transform.localPosition.x;
			}
		}
	}

	/// <summary>
	/// Scrolls each group of tab index nroBtnGroup so the selected button comes into view. Position
	/// = selected * distance / ((count - cantBotonesEnFlash) * distance). Example: 8 buttons,
	/// selected 2, distance 200 give maximo 1000 and position 0.4. A selected index of 0 or a zero
	/// range gives 0.
	/// </summary>
	void goToSelected(int nroBtnGroup) {

		UIButtonGroup uiBtnGrup;
		GameObject parentBtnGroup;

		for(int i = 0; i < this.tabList.Count; i++) {

			for(int j = 0; j < this.tabList[i].elementosTab.Length; j++) {

				if (i == nroBtnGroup) {
					
					parentBtnGroup = this.tabList[i].elementosTab[j];

					uiBtnGrup = parentBtnGroup.GetComponent<UIButtonGroup>();

					int nroButtonSelected = uiBtnGrup.nroButtonSelected;
					int cantBotones = uiBtnGrup.GroupItemButtons.Count;  

					print ("BUTTON GROUP NAME: " + uiBtnGrup.buttonGroupName);

					float maximo = (cantBotones - cantBotonesEnFlash) * distance;

					float horizontalPosition = (uiBtnGrup.nroButtonSelected * distance) / (maximo);
					if(uiBtnGrup.nroButtonSelected == 0 || maximo == 0) {
						horizontalPosition = 0f;
					}
					uiBtnGrup.GetComponentInChildren<ScrollRect> ().horizontalNormalizedPosition = horizontalPosition;
				}
			}
		}
	}

	/// <summary>
	/// Returns the first button whose child clip's current sequence contains "selected", or null
	/// when none does.
	/// </summary>
	GameObject getButtonSelected(ArrayList botones) {

		for (int j = 0; j < botones.Count; j++) {

			GameObject boton = (GameObject)botones[j];
			if (boton.GetComponentInChildren<MovieClip> ().CurrentSequence.Contains ("selected")) {
				return boton;
			}
		}
		return null;
	}

	/// <summary>
	/// GetComponentsInParent starts at the object itself and walks up, so this returns the nearest
	/// object named with buttonsGroupName that is not a _clip, or null.
	/// </summary>
	GameObject getParentBoton(GameObject botonSelected) {
		
		Transform[] children = botonSelected.GetComponentsInParent<Transform> ();

		foreach (Transform child in children) {
			if (child.name.Contains (buttonsGroupName) && !(child.name.Contains("_clip"))) {			
				return child.gameObject;
			}
		}

		return null;
	}

	/// <summary>
	/// For each asset key, reads the saved customization; an empty value is replaced by the config
	/// default for the current slot and saved, so setButtonSelected can later parse every value as
	/// an int. The first-time branch writes back the value it just read. It then selects tab button
	/// 1, sets the character and bgTitle sequence for the tab at currentTab, and applies everything
	/// through updateGemsonaView.
	/// </summary>
	void setScreenStart() {
		int itemCount = 0;
		foreach (string item in assetsIds.Values) { 
			string itemGuardado = string.Empty;
			if (firstTimePlaying) {
				itemGuardado = CharacterCustomizationManager.getCustomizationValueFromPersistence(item);
				Persistence.Instance.SetStringInSlot("customization_" + item, itemGuardado); 

			}else {
				itemGuardado = CharacterCustomizationManager.getCustomizationValueFromPersistence(item);
			}

			if (itemGuardado == string.Empty) {
				
				// Appending an empty string converts the config value to text before it is saved.
				itemGuardado = Config.Instance.GetItem(item, Persistence.Instance.GetSlot()) + "";
				Persistence.Instance.SetStringInSlot("customization_" + item, itemGuardado); 
			}
			itemCount++;
		}
		if (UITabs != null) {
			tabButtonGroup = UITabs.GetComponent<UIButtonGroup>();
			// Tab button 1 shows as selected, matching nroTabTutorial's starting value.
			tabButtonGroup.nroButtonSelected = 1;
			tabButtonGroup.setSelectedButton();
		}

		GameObject objTab;

		for (int i = 0; i < this.tabList.Count; i++) {


			if (i == currentTab) {
				for(int j = 0; j < this.tabList[i].elementosTab.Length; j++) {

					objTab = this.tabList [i].elementosTab [j];

					if(objTab.GetComponent<UIButtonGroup>() != null) {
						string bgTitleSequence = getStringFromBgName(objTab.GetComponent<UIButtonGroup> ().buttonGroupName);
						mcGemsona.setSequence(bgTitleSequence, true, true);
						setBGTitle(bgTitleSequence, objTab.GetComponent<UIButtonGroup> ());
					}
				}
			}
		}

		updateGemsonaView();
	}

	/// <summary>
	/// idClicked is the asset key from customizar, or empty for a full refresh after setup or a
	/// random pick.
	/// </summary>
	void updateGemsonaView(string idClicked = "") {

		// GUARDAMOS LAS CUSTOMIZACIONES Y LOS COLORES();

		loadingMC.gameObject.SetActive(true);
		soundManager.playSound(soundManager.equip);

		StartCoroutine(updateGemsonaViewCoroutine(idClicked));
	}

	/// <summary>
	/// Yields one frame first, so the loading clip is visible during the work below. It sets the
	/// uniform, hair, weapon and earth symbols from saved values, then applies the saved color; a
	/// uniform or hair click passes its asset key as the last argument, and every other case uses
	/// the shorter call. prevColorId records the color applied.
	/// </summary>
	IEnumerator updateGemsonaViewCoroutine (string idClicked) {
		yield return null;

		foreach(var assetId in itemsCustomizables) {
			string assetValue = CharacterCustomizationManager.getCustomizationValueFromPersistence(assetId);
			mcGemsona.setSymbol(assetId, assetValue);
		}

		string currentColorId = Persistence.Instance.GetStringInSlot("customization_color", -1);

		if (idClicked == string.Empty) {
			CharacterCustomizationManager.SetColorId(bodyType, currentColorId, mcGemsona, colorizeOnlyAssetsInUse);
			prevColorId = currentColorId;
		} else if(idClicked == "uniform" || idClicked == "hair") {
			CharacterCustomizationManager.SetColorId(bodyType, currentColorId, mcGemsona, colorizeOnlyAssetsInUse, null, idClicked);
			prevColorId = currentColorId;
		} else {
			CharacterCustomizationManager.SetColorId(bodyType, currentColorId, mcGemsona, colorizeOnlyAssetsInUse);
			prevColorId = currentColorId;
		}

		loadingMC.gameObject.SetActive(false);
	}

	void GoToMap() {
		LoadLevelAsync("Map");
	}

	/// <summary>
	/// Coming from Map, continue shows at once, next-tab is disabled and back returns to Map.
	/// Otherwise the guided flow starts: only next-tab shows, continue, random and photo are
	/// hidden, and every tab but the first gets locked.
	/// </summary>
	void setFlowButtons() {
		if(prevScene == "Map") {
			continueButton.GetComponent<MovieClip>().gameObject.SetActive(true);
			nextTabButton.GetComponent<MovieClip>().DisableOnAwake();
			onBackButtonPressed = GoToMap;
		}else {
			nextTabButton.GetComponent<MovieClip>().gameObject.SetActive(true);
			continueButton.SetActive(false);
			randomBtnGameObj.SetActive(false);
			fotoBtnGameObj.SetActive(false);

			StartCoroutine(WaitAndLockTabButtons());
		}
	}

	// METODOS PARA OBTENER ELEMENTOS

	UIButtonGroup getButtonGroupFromName(string groupName) {
		// Substring match on buttonGroupName, so "hair" finds bg_hair; returns the first match in
		// tab order, or null. Every element must carry a UIButtonGroup.
		for (int i = 0; i < this.tabList.Count; i++) {   

			for (int j = 0; j < this.tabList[i].elementosTab.Length; j++) {

				GameObject parentBtnGroup = this.tabList [i].elementosTab [j];

				UIButtonGroup buttonGroup = parentBtnGroup.GetComponent<UIButtonGroup> ();

				if (buttonGroup.buttonGroupName.Contains (groupName)) {
					return buttonGroup;
				}
			}
		}
		return null;
	}

	// Obtiene todos los botones del backoffice una vez que ya estan instanciados();
	void getAllButtons() {

		// For each of the first assetsIds.Count config groups, collects ids to show: free items
		// whose bodytypes list contains bodyType (or that have no list), plus paid items owned in
		// the slot. Ids go into buttonsToShowId in config order, so config group order must match
		// the tab order used by setIconsForButtons. Then the group is given its surplus clones.
		buttonsToShowId = new List<int> ();

		int cantItemsToShow = 0;
		int cantGroups = assetsIds.Keys.Count;
		string jsonBname = string.Empty;


		for (int i = 0; i < cantGroups; i++) {

			// Element 0 of a config group is its name, matched against button group names, and
			// element 1 is its item list.
			jsonBname = Config.Instance.GetItem("items", -1)[i][0] + "";
			int cantFromJson = Config.Instance.GetItem("items", -1)[i][1].Count;

			for (int j = 0; j < cantFromJson; j++) {

				string itemId = Config.Instance.GetItem("items", -1)[i][1][j]["id"] + "";

				if (int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["cost"] + "") == 0) {

					// CHEQUEAMOS QUE EL ITEM COINCIDA CON EL BODYTYPE();
					string myJsonId = getTextFromJson(j, jsonBname, "bodytypes");
					ArrayList bodyTypesItemList = new ArrayList();

					// A non-"not_found" result is the index of the group named jsonBname, returned
					// because item j has a bodytypes key; the list below is read from that same
					// item.
					if (myJsonId != "not_found") {
						for (int bt = 0; bt < Config.Instance.GetItem("items", -1)[int.Parse(myJsonId)][1][j]["bodytypes"].Count; bt++) {
							bodyTypesItemList.Add(Config.Instance.GetItem("items", -1)[int.Parse(myJsonId)][1][j]["bodytypes"][bt] + "");
						}

						foreach(string btItem in bodyTypesItemList) {
							if(btItem == bodyType) {
								buttonsToShowId.Add(int.Parse(Config.Instance.GetItem("items", -1)[i][1][j][0] + ""));
								cantItemsToShow++;
							}
						}
					} else {
						buttonsToShowId.Add(int.Parse(Config.Instance.GetItem("items", -1)[i][1][j][0] + ""));
						cantItemsToShow++;
					}
						
				} else {
					
					// A paid item is offered once levelowned_<group>_<id> is at least 1 in the
					// slot.
					if (Persistence.Instance.GetIntInSlot("levelowned_" + jsonBname + "_" + itemId) >= 1) {	
						buttonsToShowId.Add(int.Parse(itemId));

						cantItemsToShow++;
					}
					
				}

			}

			// Scrollable groups arrive with cantBotonesEnFlash buttons already, so only the
			// surplus is cloned. For example, 5 items for this body type give 5 - 3 = 2 clones,
			// and 3 or fewer give none. cantItemsToShow restarts for each group.
			int cantBotonesEnPantalla = cantItemsToShow - cantBotonesEnFlash;
			// The config group name must be contained in some buttonGroupName, because the result
			// is used without a null check.
			UIButtonGroup bGroup = getButtonGroupFromName(jsonBname);
			UIButtonGroup component = bGroup.GetComponent<UIButtonGroup>();

			if (component.scrollable && cantBotonesEnPantalla > 0) {
				createButton(cantBotonesEnPantalla, bGroup);
			}
			cantItemsToShow = 0;
		}
	}

	// Obtiene una key de un buttonGroup que necesitemos();
	string getTextFromJson(int nroBoton, string bgName, string searchedKey) {

		// Finds the last config group whose "group" entry equals bgName (0 if none; the loop
		// doesn't break), then returns that index as text when item nroBoton of it has a key equal
		// to searchedKey, otherwise "not_found".
		int groupIndex = 0;
		for (int i = 0; i < Config.Instance.GetItem("items", -1).Count; i++) {			
			if (bgName == Config.Instance.GetItem("items", -1)[i]["group"] + "") {				
				groupIndex = i;
			}
		}

		foreach(string key in Config.Instance.GetItem("items", -1)[groupIndex][1][nroBoton].Keys){

			if(key == searchedKey) {
				return groupIndex + "";
			}

		}
		return "not_found";
	}

	/// <summary>
	/// Looks for objects named with btnName whose number after the first underscore is 1 and 2, and
	/// returns the absolute difference of their local x. Example: buttons at x 0 and 240 give a
	/// spacing of 240. Both must be found before the last line reads their positions.
	/// </summary>
	float getDistanceBetweenButtons(GAFObject[] gafObjs, string btnName) {

		GameObject firstButton_pos = null;
		GameObject secondButton_pos = null;

		foreach (GAFObject child in gafObjs) {

			if (child.name.Contains(btnName)) {
				if (firstButton_pos == null && getNroFromButtonName(child.name) == 1) {
					firstButton_pos = child.gameObject;
				}

				if (secondButton_pos == null && getNroFromButtonName(child.name) == 2) {
					secondButton_pos = child.gameObject;
				}

				if (firstButton_pos != null && secondButton_pos != null) {
					break;
				}
			}
		}

		return Mathf.Abs(firstButton_pos.transform.localPosition.x - secondButton_pos.transform.localPosition.x);
	}

	/// <summary>
	/// Parses the text after the first underscore: "button_12" gives 12. The rest of the name must
	/// be digits only, or int.Parse throws.
	/// </summary>
	int getNroFromButtonName(string buttonName) {

		string nroText = buttonName.Substring(buttonName.IndexOf("_") + 1, buttonName.Length - buttonName.IndexOf("_") - 1);

		return int.Parse(nroText);
	}

	/// <summary>
	/// Clones the template button cant times into the parent of the group's buttons. With
	/// cantBotonesEnFlash 3, the first clone is named &lt;buttonsName&gt;_4 with a first child
	/// &lt;buttonsName&gt;_4_clip, and sits at x = spacing * 3, right after the originals. The
	/// spacing comes from buttons 1 and 2 and is kept in distance or distanceEarth for later scroll
	/// math.
	/// </summary>
	void createButton(int cant, UIButtonGroup uiBtnGroup) {

		Transform parentButton = null;
		GameObject btn = null;

		string buttonName = uiBtnGroup.buttonsName;

		string mcInsideButtonName = uiBtnGroup.mcInsideButtonName;

		GameObject buttonCustomizationContainer = null;
		string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);

		if (bgName.Contains("hair") || bgName.Contains("weapon") || bgName.Contains("uniform")) {
			buttonCustomizationContainer = buttonCustomizationContainerUHW;
		} else if (bgName.Contains("earth")) {
			buttonCustomizationContainer = buttonCustomizationContainerEarth;
		}

		// Uses the first MovieClip in the container chosen above, so the group's name must contain
		// hair, weapon, uniform or earth.
		btn = buttonCustomizationContainer.GetComponentInChildren<MovieClip>().gameObject;

		GAFObject[] gafObjs = uiBtnGroup.GetComponentsInChildren<GAFObject> ();
		foreach (GAFObject child in gafObjs) {

			if (child.name.Contains(buttonName)) {
				// The parent of the last object named like a button is where the clones go.
				parentButton = child.transform.parent;
			}
		}

		if (bgName == "earth") {
			distanceEarth = getDistanceBetweenButtons(gafObjs, buttonName);
		} else {
			distance = getDistanceBetweenButtons(gafObjs, buttonName);
		}
		if (bgName == "earth") {
			uiBtnGroupDistance = distanceEarth;
		} else {
			uiBtnGroupDistance = distance;
		}
		if (btn != null) {
			for (int i = 0; i < cant; i++) {
				
				GameObject goBtn = GameObject.Instantiate(btn);
				goBtn.transform.SetParent(parentButton);

				goBtn.name = buttonName + "_" + (i + 1 + cantBotonesEnFlash);
				GameObject clip = goBtn.transform.GetChild (0).gameObject;
				clip.name = buttonName + "_" + (i + 1 + cantBotonesEnFlash) + "_clip";

				if (MovieClip.IsMultiresFromObject(goBtn)) {
					goBtn.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
				} else {
					goBtn.transform.localScale = new Vector3(1f, 1f, 1f);
				}

				goBtn.transform.localPosition = new Vector3(uiBtnGroupDistance * (cantBotonesEnFlash + i), 0f, 0f);

				GAFMovieClip[] clipChilds = goBtn.GetComponentsInChildren<GAFMovieClip>();
				foreach(GAFMovieClip movieClipChild in clipChilds) {					
					if (movieClipChild.name == buttonMaskName + "_clip") {

						// A clone is added to GroupItemButtons only when it holds a clip named
						// buttonMask_clip; its first child is registered as the button.
						uiBtnGroup.AddAndInitializeItemGroupButton(clip, movieClipChild.gameObject);
					}
				}
			}
		}
	}

	/// <summary>
	/// Walks each group in tab order, with posIniFromPrevButtonGroup as the running start in
	/// buttonsToShowId. Free plus owned items set how many buttons get an icon, id and body-type
	/// symbol. Example: 10 free colors take ids 0 to 9, then a uniform group with 2 free and 1
	/// owned takes 10 to 12. This lines up only when tab order equals config group order.
	/// </summary>
	void setIconsForButtons() {
		UIButtonGroup uiBtnGrup;
		GameObject parentBtnGroup;
		int posIniFromPrevButtonGroup = 0;

		for(int i = 0; i < this.tabList.Count; i++) {
			for(int j = 0; j < this.tabList[i].elementosTab.Length; j++) {
				
				parentBtnGroup = this.tabList[i].elementosTab[j];

				uiBtnGrup = parentBtnGroup.GetComponent<UIButtonGroup> ();

				if (uiBtnGrup != null) {
					var bgName = getStringFromBgName (uiBtnGrup.buttonGroupName);
					int myJsonLocation = getPositionInJson (bgName);
					int cantFreeItems = getFreeItemsAmount(myJsonLocation);
					List<UIButton> groupItemButtons = uiBtnGrup.GroupItemButtons;
					int cantItemsGuardados = getItemsGuardados(bgName);
					int cantAllItems = cantFreeItems + cantItemsGuardados;

					if (cantAllItems >= 0) {
						for (int k = 0; k < cantFreeItems + cantItemsGuardados; k++) {

							loadButtonsIcons(uiBtnGrup, uiBtnGrup.GroupItemButtons[k]);
							SetIcon(uiBtnGrup, k, k + posIniFromPrevButtonGroup);
							uiBtnGrup.GroupItemButtons[k].MC.setSymbol("iconfull", bodyType);
						}
						// With fewer than cantBotonesEnFlash items, the unused template buttons
						// are hidden, and a group with no free items also gets its tab locked.
						if (cantAllItems < cantBotonesEnFlash) {
							hideButtons(uiBtnGrup, (cantFreeItems + cantItemsGuardados));
							if (cantFreeItems <= 0) {
								blockTab(bgName, i);
							}
						}
						posIniFromPrevButtonGroup += cantAllItems;
					}
				}
			}
		}
	}
		
	/// <summary>
	/// Takes id nroItem from buttonsToShowId. Color buttons get bodyType_&lt;id&gt; on their
	/// iconShop symbol; other buttons play sequence &lt;asset&gt;_&lt;id&gt;, for example hair_7,
	/// on the iconShop child made by loadButtonsIcons. The id stored on the button is what
	/// customizar saves and setButtonSelected compares.
	/// </summary>
	void SetIcon(UIButtonGroup buttonGroup, int buttonIdx, int nroItem) {
		UIButton btn = buttonGroup.GroupItemButtons[buttonIdx];
		string assetName = getStringFromBgName(buttonGroup.buttonGroupName);
		string nroItemFromList = buttonsToShowId[nroItem] + "";
		string value;

		if (buttonGroup.buttonGroupName == "bg_color") {
			value = bodyType + "_" + nroItemFromList;
		} else {
			value = assetName + "_" + nroItemFromList;
		}	

		if (buttonGroup.name.Contains("color")) {
			btn.MC.setSymbol(buttonGroup.mcInsideButtonName,value);
		} else {
			GameObject childMaskButton = GameObjectUtils.FindChild(btn.gameObject, "iconShop");
			childMaskButton.GetComponent<MovieClip>().setSequence(value, false, true);
		}			

		btn.setId(nroItemFromList);
	}

	/// <summary>
	/// Counts the group's config items that the slot marks as owned with a value above 0.
	/// </summary>
	int getItemsGuardados(string bgName) {
		int cantGuardados = 0;
		// Ownership is keyed by the item's id, as the shop writes it.
		for(int i = 0; i < Config.Instance.GetItem("items", -1)[getPositionInJson(bgName)][1].Count; i++) {

			if(Persistence.Instance.GetIntInSlot("levelowned_" + bgName + "_" + Config.Instance.GetItem("items", -1)[getPositionInJson(bgName)][1][i]["id"]) > 0) {
				cantGuardados++;
			}
		}
		return cantGuardados;
	}

	/// <summary>
	/// Turns the tab index into the one-based number and matches tab clips whose name contains it
	/// as text. Each match stops auto-playing, plays once and goes to locked_idle, which
	/// OnButtonSelected's locked check then honors.
	/// </summary>
	void blockTab(string tabName, int nro) {
		nro++;
		GAFMovieClip[] tabClips = UITabs.GetComponentsInChildren<GAFMovieClip>();

		foreach(GAFMovieClip mc in tabClips) {
			if(mc.name.Contains(nro + "")) {
				print(mc.currentSequence.name);
				mc.settings.playAutomatically = false;
				mc.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;

				UIButton button = mc.GetComponentInChildren<UIButton>();
				button.playAutomatically = false;

				mc.setSequence("locked_idle", true);
			}
		}
	}

	/// <summary>
	/// Hides the clip of every button from index cantBotonesFree on. Example: 3 buttons and 1 item
	/// hide indices 1 and 2.
	/// </summary>
	void hideButtons(UIButtonGroup buttonGroup, int cantBotonesFree) {
		int i;
		for (i = 0; i < buttonGroup.GroupItemButtons.Count; i++) {
			if (i >= cantBotonesFree) {
				buttonGroup.GroupItemButtons[i].MC.gameObject.SetActive(false);
			}
		}
	}

	// Obtiene la cantidad de items que son gratuitos();
	int getFreeItemsAmount(int posInJson) {
		// Counts cost-0 items in group posInJson that either list bodyType in their bodytypes or
		// have no key containing "bodytypes". The break counts an item once even if its list
		// repeats the body type.
		int qty = 0;
		bool tieneBodyTypes = false;
		for (int i = 0; i < Config.Instance.GetItem("items", -1)[posInJson][1].Count; i++) {

			tieneBodyTypes = false;

			if (int.Parse(Config.Instance.GetItem("items", -1)[posInJson][1][i]["cost"] + "") == 0) {
				
				// CHEQUEAMOS QUE EL POSIBLE ITEM TENGA LA PROP "bodytypes" Y SI LA TIENE ME FIJO DE ELEGIR LOS BODY_TYPES CORRECTO();
				foreach (string key in Config.Instance.GetItem("items", -1)[posInJson][1][i].Keys) {
					if (key.Contains("bodytypes")) {
						tieneBodyTypes = true;
						break;
					}
				}

				if (tieneBodyTypes) {
					for (int j = 0; j < Config.Instance.GetItem("items", -1)[posInJson][1][i]["bodytypes"].Count; j++) {
						if(Config.Instance.GetItem("items", -1)[posInJson][1][i]["bodytypes"][j] + "" == bodyType) {
							qty++;
							break;
						}
					}
				} else {
					qty++;
				}				
			}
		}
		return qty;
	}

	/// <summary>
	/// Returns the text after the first underscore, so bg_earth gives earth; a name with no
	/// underscore gives an empty string.
	/// </summary>
	string getStringFromBgName(string nombre) {
		string final = string.Empty;

		if (nombre.IndexOf("_") != -1) {
			 final = nombre.Substring(nombre.IndexOf("_") + 1, nombre.Length - nombre.IndexOf("_") - 1);
		}

		return final;
	}

	/// <summary>
	/// Every tab element must carry a UIButtonGroup. After the loops, getButtonGroupPosition reads
	/// the last element visited.
	/// </summary>
	void setButtonsListeners () {
		GameObject btn = null;

		for (int i = 0; i < tabList.Count; i++) {   

			for (int j = 0; j < this.tabList[i].elementosTab.Length; j++) {
				
				btn = this.tabList [i].elementosTab [j];
				btn.GetComponent<UIButtonGroup> ().setListenersBotones ();
				btn.GetComponent<UIButtonGroup> ().AddOnSelectedCallback (OnBtnClicked);
			}
		}
		getButtonGroupPosition(btn);
	}
		
	/// <summary>
	/// Decides whether an item click counts. Non-scrolling groups apply it directly. For a
	/// scrolling group, desde = round(position * range / spacing) is the first visible slot, and
	/// the button's slot is its parent's x / spacing. Example: 6 free items, spacing 200, position
	/// 0.5 give maximo 600 and desde round(1.5) = 2, so a button at x 400 (slot 2) is applied.
	/// </summary>
	void OnBtnClicked(UIButtonGroup uiBtnGroup, UIButton uiBtn) {

		string myStringFromBgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
		int myJsonLocation = getPositionInJson(myStringFromBgName);
		int cantFreeItems = getFreeItemsAmount(myJsonLocation);

		if (myStringFromBgName == "earth") {
			uiBtnGroupDistance = distanceEarth;
		} else {
			uiBtnGroupDistance = distance;
		}

		// The scroll range here uses the group's free item count, not its button count.
		float maximo = (cantFreeItems - cantBotonesEnFlash) * uiBtnGroupDistance;

		int desde = 0;
		int hasta = 0;
		bool hasScrollRect = true;

		// si entro por aca no tiene MASCARAS DE FLASH();
		if (uiBtnGroup.ScrollRect != null) { // recordemos q por esto los botones q tienen mascaras de flash no dan null();

			desde = (int)Mathf.Round(uiBtnGroup.ScrollRect.horizontalNormalizedPosition * maximo / uiBtnGroupDistance);
			hasta = desde + cantBotonesEnFlash + 1;
			hasScrollRect = true;

		} else {
			hasScrollRect = false;
		}

		if (hasScrollRect) {
			GameObject botonParent = getButtonParent(uiBtn.gameObject, uiBtnGroup.buttonsName);
			Debug.Log("botonParent: " + botonParent);
			int nroClicked = (int)Mathf.Round(botonParent.transform.parent.localPosition.x / uiBtnGroupDistance);

			print("nroClicked: " + nroClicked + " desde: " + desde + " hasta: " + hasta);
			// Also rejects the button recorded by OnDrag, so releasing a press that turned into a
			// drag does not apply that item.
			if (nroClicked >= desde && int.Parse(uiBtn.Id) != uiBtnGroup.BotonPressedForDrag) {

				customizar(uiBtn, uiBtnGroup);

			}
		} else {
			customizar(uiBtn, uiBtnGroup);
		}
	}

	/// <summary>
	/// Saves the clicked id under customization_&lt;asset&gt;, where the asset comes from the group
	/// name through assetsIds (bg_hair gives hair), and refreshes the character for that asset.
	/// Every button then returns to init_idle and the one with the same id plays selected_idle, its
	/// index becoming the group's selection.
	/// </summary>
	void customizar(UIButton uiBtn, UIButtonGroup uiBtnGroup) {

		var myItemId = uiBtn.Id;
		var assetId = string.Empty;
		assetsIds.TryGetValue(uiBtnGroup.buttonGroupName, out assetId);
		Persistence.Instance.SetStringInSlot("customization_" + assetId, myItemId);
		updateGemsonaView(assetId);

		for (int i = 0; i < uiBtnGroup.GroupItemButtons.Count; i++) {

			UIButton boton = uiBtnGroup.GroupItemButtons [i];               

			if (boton != null) {
				
				boton.GetComponentInChildren<MovieClip> ().setSequence ("init_idle", false, true);

				if (myItemId == boton.Id) {

					if (boton.GetComponentInChildren<MovieClip> () != null) {
						boton.GetComponentInChildren<MovieClip> ().setSequence ("selected_idle", false, true);
					}
					uiBtnGroup.nroButtonSelected = i;
				}
			}
		}
	}

	/// <summary>
	/// Returns the nearest clip on the object or above it whose name holds both buttonParentName
	/// and _clip, the per-button clip named as createButton names clones; null when none matches.
	/// </summary>
	GameObject getButtonParent(GameObject uiBtn, string buttonParentName) {
		
		GAFMovieClip[] clipMC = uiBtn.GetComponentsInParent<GAFMovieClip> ();
		Debug.Log("getButtonParent(" + uiBtn.name + "," + buttonParentName + ")");
		foreach (GAFMovieClip gMC in clipMC) {

			if (gMC.name.Contains (buttonParentName) && gMC.name.Contains ("_clip")) {
				return gMC.gameObject;
			}
		}

		return null;
	}

	/// <summary>
	/// For each asset key, parses the saved value as an int, so it must be numeric. All buttons go
	/// back to init_idle, then among the first free-plus-owned buttons the one whose id equals the
	/// saved value is marked selected and stored as the group's selection.
	/// </summary>
	void setButtonSelected() {

		foreach(var value in assetsIds.Values) {

			string savedValue = CharacterCustomizationManager.getCustomizationValueFromPersistence(value);
			int nroItemCust = int.Parse(savedValue);
			UIButtonGroup buttonGroup = getButtonGroupFromName(value);
			int cantTotalItemsGratuitos = getFreeItemsAmount(getPositionInJson(value));
			int cantItemsGuardados = getItemsGuardados(value);

			for (int k = 0; k < buttonGroup.GroupItemButtons.Count; k++) {

				UIButton boton = buttonGroup.GroupItemButtons [k];

				if (boton != null) {
					boton.GetComponentInChildren<MovieClip> ().setSequence ("init_idle", false, true);
				}
			}

			for (int k = 0; k < cantTotalItemsGratuitos + cantItemsGuardados; k++) {

				UIButton buttonCust = buttonGroup.GroupItemButtons [k];

				if (int.Parse (buttonCust.Id) == nroItemCust) {

					buttonCust.playAutomatically = false;
					buttonCust.Selected = true;
					buttonGroup.nroButtonSelected = k;
					buttonCust.GetComponentInChildren<GAFMovieClip> ().setSequence ("selected_idle", true);

				}
			}
		}
	}

	/// <summary>
	/// Hooks OnBtnNavClickedScroll to every navigation button of every group.
	/// </summary>
	void setListenerNavegacion() {

		GameObject parentButton = null;
		ArrayList botonesNav;

		for (int i = 0; i < tabList.Count; i++) {

			for (int j = 0; j < this.tabList[i].elementosTab.Length; j++) {

				parentButton = this.tabList[i].elementosTab[j];

				botonesNav = parentButton.GetComponent<UIButtonGroup>().getBotonesNavegacionFromShop();
				botonesNav = parentButton.GetComponent<UIButtonGroup>().getBotonesNavegacionFromShop();
				for (int k = 0; k < botonesNav.Count; k++) {

					GameObject botonNav = (GameObject)botonesNav[k];
					botonNav.GetComponent<UIButton>().AddOnClickCallback(OnBtnNavClickedScroll);
				}
			}
		}
	}

	/// <summary>
	/// Pages a scrolling group by up to cantBotonesEnFlash buttons. Count is estimated as content
	/// width / spacing, which setExtraButtonsMask made Count + 1. Example: 8 buttons, spacing 200:
	/// width 1800, count 9, range 1200, one button = 1/6. At 0, next moves min(3, 8 - 2) = 3
	/// buttons, to 0.5; prev moves min(first visible, 3).
	/// </summary>
	void OnBtnNavClickedScroll(UIButton uiBtn) {

		UIButtonGroup btnGroup = uiBtn.GetComponentInParent<UIButtonGroup>();
		float cantBotonMax;
		float cantBotonMin;
		float cantBotonesAMover = 0;
		string myStringFromBgName = getStringFromBgName(btnGroup.buttonGroupName);
		if (myStringFromBgName == "earth") {
			uiBtnGroupDistance = distanceEarth;
		} else {
			uiBtnGroupDistance = distance;
		}
		float horizontalPosition = btnGroup.ScrollRect.horizontalNormalizedPosition;
		float cantBotones = Mathf.Round(btnGroup.ScrollRect.content.sizeDelta.x / uiBtnGroupDistance);
		float maximo = (cantBotones - cantBotonesEnFlash) * uiBtnGroupDistance;
		float primerBoton = Mathf.Round((btnGroup.ScrollRect.horizontalNormalizedPosition * maximo) / uiBtnGroupDistance);

		print("limiteScroll:" + maximo);
		print("primerBoton:" + primerBoton);
		print("cantBotones:" + cantBotones);
		print("horizontalPosition:" + horizontalPosition);

		soundManager.playSound(soundManager.arrows);

		//######(ABAJO HACIA DERECHA");
		if (uiBtn.name.Contains("next")) {

			if (horizontalPosition < 1) {

				btnGroup.setPosPrimerBoton((int)primerBoton);

				int hasta = cantBotonesEnFlash + btnGroup.PosPrimerBoton;
				int desde2 = 0 + btnGroup.PosPrimerBoton;

				cantBotonMax = hasta - desde2;

				int cantTotalBotones = btnGroup.GroupItemButtons.Count;
				int ultimoBoton = cantBotonesEnFlash - 1 + btnGroup.PosPrimerBoton;

				cantBotonMin = cantTotalBotones - ultimoBoton;

				cantBotonesAMover = Mathf.Min(cantBotonMax, cantBotonMin);
			
				float cantPixelxHorizontalPosition = (uiBtnGroupDistance / maximo);

				btnGroup.ScrollRect.horizontalNormalizedPosition += cantPixelxHorizontalPosition * cantBotonesAMover;
			}

			//##### (ARRIBA IZQUIERDA");
		} else if (uiBtn.name.Contains("prev")) {

			if (horizontalPosition > 0) {

				btnGroup.setPosPrimerBoton((int)primerBoton);

				int desde2 = 0;
				int hasta = 0 + btnGroup.PosPrimerBoton;

				cantBotonMax = hasta - desde2;

				int antesPrimerBoton = btnGroup.PosPrimerBoton - 1;
				int ultimoBoton = antesPrimerBoton + cantBotonesEnFlash;

				cantBotonMin = ultimoBoton - antesPrimerBoton;

				cantBotonesAMover = Mathf.Min(cantBotonMax, cantBotonMin);

				float cantPixelxHorizontalPosition = (uiBtnGroupDistance / maximo);

				btnGroup.ScrollRect.horizontalNormalizedPosition -= cantPixelxHorizontalPosition * cantBotonesAMover;
			}
		}
	}

	/// <summary>
	/// Using the non-earth distance, keeps only the buttons in the window starting at desde and
	/// cantBotonesEnFlash wide active. Example: 8 buttons at 0.4 give range 1000, desde 2, so
	/// indices 2 to 4 show.
	/// </summary>
	void getVisibleButtons(UIButtonGroup uiBtnGroup, float posScroll) {

		float maximo = (uiBtnGroup.GroupItemButtons.Count - cantBotonesEnFlash) * distance;
		int desde = (int)Mathf.Round((posScroll * maximo) / distance);
		int hasta = desde + cantBotonesEnFlash;

		for (int i = 0; i < uiBtnGroup.GroupItemButtons.Count; i++) {

			if (i >= desde && i < hasta) {
				uiBtnGroup.GroupItemButtons [i].gameObject.SetActive(true);

			} else {
				uiBtnGroup.GroupItemButtons [i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Builds a runtime scroller for each scrollable group of tab index nroTab that lacks one,
	/// marking it first so later visits skip it. The group clip gets content (Count + 1) spacings
	/// wide, and its parent gets an Image, a horizontal ScrollRect, a ScrollRectScript, drag
	/// triggers and a viewport (cantBotonesEnFlash + 1) spacings wide. Every call in this class
	/// passes 0 for usingFlashMasks.
	/// </summary>
	void setExtraButtonsMask(int nroTab, int usingFlashMasks) {

		GameObject parentButtonGroup;
		GameObject mask;
		Transform btnGroupParentMask = null;
		GameObject btnGroupClip;
		GameObject btnGroupObj;
		GAFObject firstMask = null;
		string myStringFromBgName = string.Empty;

		for (int i = 0; i < this.tabList[nroTab].elementosTab.Length; i++) {
			
			parentButtonGroup = this.tabList [nroTab].elementosTab [i];
			UIButtonGroup uiBtnGroup = parentButtonGroup.GetComponent<UIButtonGroup> ();

			if (uiBtnGroup.scrollable && !uiBtnGroup.containsScrollRect) {
					

					//####

					GAFObject[] gafObjs = uiBtnGroup.GetComponentsInChildren<GAFObject> ();

					if (usingFlashMasks == 1) {
						// Obtenemos la mascara que asignamos en flash();
						foreach (GAFObject gafObj in gafObjs) {

							if (gafObj.name.Contains ("mask")) {
								firstMask = gafObj;
								break;
							}
						}
					}
					//####

					uiBtnGroup.containsScrollRect = true;

					myStringFromBgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
					if (myStringFromBgName == "earth") {
						uiBtnGroupDistance = distanceEarth;
					} else {
						uiBtnGroupDistance = distance;
					}

					//####
					int cantBotones = uiBtnGroup.GroupItemButtons.Count - cantBotonesEnFlash;
					// A group with only its original buttons and fewer free items than it shows
					// just loses its arrows, and the return also skips any later element of the
					// tab.
					if (cantBotones == 0) {
						int myJsonLocation = getPositionInJson(myStringFromBgName);
						int cantGratis = getFreeItemsAmount(myJsonLocation);

						if (cantGratis < cantBotonesEnFlash) {
							apagarBotonesNavegacion (uiBtnGroup.getBotonesNavegacionFromShop ());
							return;
						}
					}
					//####

					for (int j = cantBotonesEnFlash; j < cantBotonesEnFlash + cantBotones; j++) {

						GameObject btnObject = uiBtnGroup.GroupItemButtons[j].gameObject;

						// Si no es la primera vez() (y) si no tenemos un padre de mascaras estableceslo();
						if (btnGroupParentMask == null) {
							btnGroupParentMask = getParentBoton(btnObject).transform;
						}

						if (usingFlashMasks == 1) {

							mask = getMaskInGameObject (btnObject);
							mask.transform.SetParent (btnGroupParentMask.parent);

							mask.transform.localPosition = Vector2.zero;
							mask.transform.localPosition += new Vector3 (0f, 0f, 18f);// (Z) index da igual;
						}
					}

					btnGroupClip = getBtnGroupClip(uiBtnGroup);

					btnGroupObj = btnGroupClip.transform.parent.gameObject;
					RectTransform contenido = btnGroupClip.AddComponent<RectTransform>();

					// Example: 8 buttons with spacing 200 give content 1800 wide, against a
					// viewport of 4 * 200 = 800.
					contenido.sizeDelta = new Vector2((uiBtnGroup.GroupItemButtons.Count + 1) * uiBtnGroupDistance, 100f);
				    contenido.pivot = new Vector2(0f, 1f);

				    // The Image, at alpha 0.01, gives the ScrollRect object a graphic so it
				    // receives pointer and drag events.
				    btnGroupObj.AddComponent<Image>().color = new Color(255, 255, 255, 0.01f);

				    RectTransform viewport = btnGroupObj.GetComponent<RectTransform>();

				    ScrollRect scrollRect = btnGroupObj.AddComponent<ScrollRect>();
				    ScrollRectScript scrollRectScript = scrollRect.gameObject.AddComponent<ScrollRectScript>();
				    scrollRectScript.cantBotonesEnFlash = cantBotonesEnFlash;
				    scrollRectScript.cantBotones = uiBtnGroup.GroupItemButtons.Count;
				    scrollRectScript.distance = distance;

				    EventTrigger eventTrigger = btnGroupObj.AddComponent<EventTrigger>();
				    uiBtnGroup.setMyEventTrigger(eventTrigger);

				    // setMyEventTrigger must run first, because AddEventTrigger adds its entries
				    // to the group's stored EventTrigger.
				    AddEventTrigger(OnEndDrag, EventTriggerType.EndDrag, uiBtnGroup, scrollRect);
				    AddEventTrigger(OnBeginDrag, EventTriggerType.BeginDrag, uiBtnGroup, scrollRect);
				    AddEventTrigger(OnDrag, EventTriggerType.Drag, uiBtnGroup, scrollRect);

				    uiBtnGroup.setScrollRect(scrollRect);

				    scrollRect.vertical = false;
				    scrollRect.content = contenido;

				    viewport.pivot = new Vector2(0f, 1);
				    viewport.sizeDelta = new Vector2(uiBtnGroupDistance * (cantBotonesEnFlash + 1), alturaBoton);

				    contenido.anchorMax = new Vector2(0, 1);
				    contenido.anchorMin = new Vector2(0, 1);
				    contenido.transform.localPosition = Vector2.zero;
					if (usingFlashMasks == 1) {

						//============ CALCULAMOS LA ALTURA DE UN BOTON DESDE LA ALTURA DE LA PRIMERA MASCARA EN FLASH / ZOCALO PARA SACAR EL TAMAÑO DEL BUTONGROUP
						float mask_height = firstMask.serializedProperties.atlasTextureRect.height;
						float contenido_btnGroup_height = btnGroupObj.GetComponent<RectTransform>().sizeDelta.y;

						btnGroupObj.GetComponent<RectTransform> ().sizeDelta += new Vector2(0, mask_height - contenido_btnGroup_height);
					} else {
						btnGroupObj.GetComponent<RectTransform>().sizeDelta = new Vector2(uiBtnGroupDistance * (cantBotonesEnFlash + 1), alturaBoton);
					}
				}            
		}
	}

	/// <summary>
	/// Each navigation button object is deactivated.
	/// </summary>
	void apagarBotonesNavegacion(ArrayList botonesNav) {
		foreach(GameObject botonNav in botonesNav) {
			botonNav.SetActive(false);
		}
	}

    /// <summary>
    /// Returns the first child clip named with both buttonsGroupName and _clip, or null.
    /// </summary>
    GameObject getBtnGroupClip (UIButtonGroup uiBtnGroup) {
	    GameObject btnGroupClip = null;

        GAFMovieClip[] clipMC = uiBtnGroup.GetComponentsInChildren<GAFMovieClip>();
        foreach (GAFMovieClip gMC in clipMC) {
            if (gMC.name.Contains(buttonsGroupName) && gMC.name.Contains("_clip")) {
                btnGroupClip = gMC.gameObject;
			    break;
            }
        }
        return btnGroupClip;
    }

    /// <summary>
    /// Returns the first descendant whose name contains _mask but not _reseter, or null.
    /// </summary>
    GameObject getMaskInGameObject(GameObject btnGameObj) {
	    GameObject mask = null;

        Transform[] children = btnGameObj.GetComponentsInChildren<Transform> ();
	    foreach (Transform child in children) {
		    if (child.name.Contains("_mask") && !child.name.Contains("_reseter")) {
                mask = child.gameObject;
			    break;
		    }
	    }
        return mask;
    }

    void desactivarBotonAInstanciar () {
	    //-------(BUY_BUTTON_A INSTANCIAR)
		buttonCustomizationContainerUHW.SetActive(false);
		buttonCustomizationContainerEarth.SetActive(false);
		//-------
    }

    /// <summary>
    /// Wraps the action in a TriggerEvent listener that ignores the event data and always passes
    /// the ScrollRect captured here.
    /// </summary>
    void AddEventTrigger (UnityAction<ScrollRect> action, EventTriggerType triggerType, UIButtonGroup btnGroup, ScrollRect sr) {
	    EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent ();
	    trigger.AddListener((scrollRect) => { action(sr); });

	    EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
	    btnGroup.MyEventTrigger.triggers.Add(entry);
    }

    //=============================
    public void OnEndDrag(ScrollRect sr) {
	    // Hands end-of-drag handling to ScrollRectScript through its checkEndDrag flag.
	    sr.GetComponent<ScrollRectScript>().checkEndDrag = true;
    }

    /// <summary>
    /// Reactivates any inactive button object in the group when a drag begins, so buttons scrolled
    /// into view are present.
    /// </summary>
    public void OnBeginDrag(ScrollRect sr) {
	    UIButtonGroup uiBtnGroup = sr.GetComponentInParent<UIButtonGroup>();

	    for (int k = 0; k < uiBtnGroup.GroupItemButtons.Count; k++) {
		    GameObject btn = uiBtnGroup.GroupItemButtons[k].gameObject;
		    if (!btn.activeSelf) {
			    btn.SetActive(true);
		    }
	    }
    }

    /// <summary>
    /// Any button whose sequence contains "down" during a drag is recorded as the group's
    /// pressed-for-drag button and put back to the idle form of its prefix, so "selected_down"
    /// becomes "selected_idle".
    /// </summary>
    public void OnDrag(ScrollRect sr) {

		UIButtonGroup uiBtnGroup = sr.GetComponentInParent<UIButtonGroup>();

		float maximo = (uiBtnGroup.GroupItemButtons.Count - cantBotonesEnFlash) * distance;
		int desde = (int)Mathf.Round((sr.horizontalNormalizedPosition * maximo) / distance);
		int hasta = desde + cantBotonesEnFlash;

		for (int i = 0; i < uiBtnGroup.GroupItemButtons.Count; i++) {

			GameObject btnGameObject = uiBtnGroup.GroupItemButtons[i].gameObject;

			if (btnGameObject != null) {

				UIButton btn = btnGameObject.GetComponentInChildren<UIButton>();

				if (btn != null && btn.MC.CurrentSequence.Contains("down")) {
					uiBtnGroup.setBotonPressedForDrag(int.Parse(btn.Id));

					string currentSeqBtn = btn.MC.CurrentSequence;
					string seqName = currentSeqBtn.Substring(0, currentSeqBtn.IndexOf("_"));

					btn.MC.setSequence(seqName + "_idle", false, true);
				}
			}
		}
	}

	/// <summary>
	/// The picture is taken only after the feedback "enter" sequence has completed, checked once
	/// per frame.
	/// </summary>
	public override void Update() {
		base.Update();
		if (checkingEndEnter) {
			if (screenshotFeedbackAnimationMC.isCurrentSequenceComplete) {
				checkingEndEnter = false;
				takeScreenshot();
			}
		}
	}

	public void takeScreenshot() {
		StartCoroutine(CapturarCamera());
	}

	/// <summary>
	/// Moves the character into the prefab child named after bodyType, resets its layout and plays
	/// "screenshot". A frame later, if values changed since the last photo, it renders the prefab
	/// camera to a screen-sized texture, writes a PNG to persistentDataPath and raises
	/// creatingFile; otherwise it closes the feedback and destroys the prefab. Both paths restore
	/// the character and report a body-type photo achievement.
	/// </summary>
	IEnumerator CapturarCamera() {
		if (firstPicture) {
			screenshotPrefab = Instantiate(Resources.Load("ScreenshotPrefab")) as GameObject;

			screenshotPrefab.transform.SetParent(Camera.main.transform.parent);
			screenshotPrefab.name = "ScreenshotPrefab";

			goGemsonaScreenshot = gemsona;
			gemsonaContainer = screenshotPrefab.GetComponentInChildren<SetLayersAction>().gameObject;
			lastParent = goGemsonaScreenshot.transform.parent;
			lastPosition = goGemsonaScreenshot.transform.localPosition;
			lastScale = goGemsonaScreenshot.transform.localScale;
			lastLayer = goGemsonaScreenshot.layer;
		}

		Transform[] children = gemsonaContainer.GetComponentsInChildren<Transform>();
		foreach (Transform child in children) {
			if (child.name.Contains(bodyType)) {
				goGemsonaScreenshot.transform.SetParent(child.transform);
				goGemsonaScreenshot.GetComponent<RectTransform>().sizeDelta = gemSizeDelta;
				break;
			}
		}

		goGemsonaScreenshot.transform.localScale = new Vector3(1f, 1f, 1f);
		goGemsonaScreenshot.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);
		goGemsonaScreenshot.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
		goGemsonaScreenshot.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
		goGemsonaScreenshot.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 1f);

		screenshotPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		screenshotPrefab.transform.localPosition = new Vector3(0f, 0f, 0f);
		screenshotPrefab.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0f);
		screenshotPrefab.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
		screenshotPrefab.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0f);
		screenshotPrefab.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0f);

		gemsonaContainer.GetComponent<SetLayersAction>().setLayer();
		cameraScreenshot = screenshotPrefab.GetComponentInChildren<Camera>();

		gemsonaMC = goGemsonaScreenshot.GetComponentInChildren<MovieClip>();
		lastSequence = gemsonaMC.CurrentSequence;
		gemsonaMC.setSequence("screenshot", true, true);

		soundManager.playSound(soundManager.cam);

		// One frame passes between setting up layers and the "screenshot" sequence and the render
		// below.
		yield return null;

		print ("CheckGemsonaChanges (): " + CheckGemsonaChanges());
		if (CheckGemsonaChanges() || firstScreenshot) {

			if(firstScreenshot) {
				firstScreenshot = false;
			}

			// Snapshot taken in assetsIds order, the same order CheckGemsonaChanges compares in.
			gemsonaScreenshotValues = new List<string>();

			foreach(var value in assetsIds.Values) {

				var screenshotValue = Persistence.Instance.GetStringInSlot("customization_" + value);
				gemsonaScreenshotValues.Add(screenshotValue);
			}

			int ancho = Screen.width;
			int alto = Screen.height;

			RenderTexture tempRT = new RenderTexture(ancho, alto, 24);

			cameraScreenshot.targetTexture = tempRT;
			cameraScreenshot.Render();

			// ReadPixels reads from the active RenderTexture, so tempRT is made active for the
			// read and unset before it is destroyed.
			RenderTexture.active = tempRT;
			Texture2D virtualPhoto = new Texture2D(ancho, alto, TextureFormat.RGB24, false);

			virtualPhoto.ReadPixels(new Rect(0, 0, ancho, alto), 0, 0);
			RenderTexture.active = null;
			cameraScreenshot.targetTexture = null;
			Destroy(tempRT);

			byte[] bytes = virtualPhoto.EncodeToPNG();
			Destroy(virtualPhoto);

			// The name uses month_day_year and a 12-hour hh_mm_ss clock with no AM/PM marker.
			fileName = "SoundtrackAttack_" + System.DateTime.Now.ToString("MM_dd_yyyy") + "_" + System.DateTime.Now.ToString("hh_mm_ss") + ".png";

			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), bytes);
			print("Screenshot saved in Application.persistentDataPath: " + Application.persistentDataPath);

			yield return null;
			// creatingFile is raised a frame after the write; LateUpdate then moves the file.
			creatingFile = true;

		} else {
			creatingFile = false;
			screenshotFeedbackAnimationMC.setSequence("exit", false, false);
			Destroy(screenshotPrefab);
		}

		// SetParent with false keeps local values, which are then set back to those saved before
		// capture; sizeDelta returns to zero.
		goGemsonaScreenshot.transform.SetParent(lastParent, false);
		goGemsonaScreenshot.transform.localScale = lastScale;
		goGemsonaScreenshot.transform.localPosition = lastPosition;
		goGemsonaScreenshot.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);
		Transform[] gemsonaChildren = goGemsonaScreenshot.GetComponentsInChildren<Transform>();
		foreach (Transform gemsonaChild in gemsonaChildren) {
			// Every descendant gets the single layer saved from the character root.
			gemsonaChild.gameObject.layer = lastLayer;
		}

		gemsonaMC.setSequence(lastSequence, true, true);

		// bodyType is compared with the enum member names as text; any other body type reports no
		// photo achievement.
		if (bodyType == CustomizationInfo.GemsonaId.Pearl + "") {
			AchievementsManager.ReportAchievementProgress (AchievementsManager.ID_PHOTO_PEARL, 100.0d);
		} else if (bodyType == CustomizationInfo.GemsonaId.Quartz + "") {
			AchievementsManager.ReportAchievementProgress (AchievementsManager.ID_PHOTO_QUARTZ, 100.0d);
		} else if (bodyType == CustomizationInfo.GemsonaId.Ruby + "") {
			AchievementsManager.ReportAchievementProgress (AchievementsManager.ID_PHOTO_RUBY, 100.0d);
		}
	}

	/// <summary>
	/// True for the first photo; otherwise compares each saved value with the snapshot at the same
	/// index and returns true at the first difference. Needs gemsonaScreenshotValues from an
	/// earlier photo.
	/// </summary>
	bool CheckGemsonaChanges() {
		int i = 0;

		if(firstScreenshot) {
			return true;
		}


		bool change = false;

		foreach (var value in assetsIds.Values) {
			print(value);
			string itemGuardado = Persistence.Instance.GetStringInSlot("customization_" + value);

			print("customization_" + value + ": " + itemGuardado + " vs " + gemsonaScreenshotValues[i]);

			if(itemGuardado != gemsonaScreenshotValues[i]) {
				change = true;
				return change;
			}
			i++;
		}

		return change;
	}

	/// <summary>
	/// While creatingFile is set, waits until the PNG exists, creates the shared pictures folder if
	/// needed, moves the file there and asks the media scanner to index it, then closes the
	/// feedback and destroys the prefab. If the file isn't there yet, it tries again next frame.
	/// </summary>
	void LateUpdate() {
		if (creatingFile) {
			string oldPath = "";
			string newDir = "";
			string newPath = "";

			oldPath = Path.Combine(Application.persistentDataPath, fileName);
			newDir = "/mnt/sdcard/Pictures/SoundtrackAttack";
			newPath = newDir + "/" + fileName;
			if (File.Exists(oldPath)) {
				print("SE CREÓ EN " + oldPath + " MOVER A: " + newPath);
				if (!Directory.Exists(newDir)) {
					Directory.CreateDirectory(newDir);
				}
				File.Move(oldPath, newPath);
				refreshGalleryMediaScanner(newPath);
				creatingFile = false;
				screenshotFeedbackAnimationMC.setSequence("exit", false, false);
				Destroy(screenshotPrefab);
			}
		}
	}	

	/// <summary>
	/// Through the Android bridge, gets the application context and calls
	/// MediaScannerConnection.scanFile with this single path and null MIME types and callback.
	/// </summary>
	void refreshGalleryMediaScanner(string target) {
		AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
        AndroidJavaClass classMediaScannerConnection = new AndroidJavaClass("android.media.MediaScannerConnection");
        classMediaScannerConnection.CallStatic("scanFile", context,new string[]{target}, null, null);
    }

	void refreshGallery(string target) {
        AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject objActivity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass classUri = new AndroidJavaClass("android.net.Uri");
        AndroidJavaObject objIntent = new AndroidJavaObject("android.content.Intent", new object[] {
            "android.intent.action.MEDIA_MOUNTED", classUri.CallStatic<AndroidJavaObject>("parse","file://"+target)});
        objActivity.Call("sendBroadcast", objIntent);
    }

	/// <summary>
	/// Callers pass either the text after bg_ in a group name or an assetsIds value.
	/// </summary>
	int getPositionInJson(string groupName) {
		int groupIndex = 0;
		// This finds the first group whose first property equals groupName. A result of 0 means either
		// the first group matched or nothing matched.
		for (int i = 0; i < Config.Instance.GetItem("items", -1).Count; i++) {

			if (Config.Instance.GetItem("items", -1)[i][0] + "" == groupName) {

				groupIndex = i;
				break;
			}
		}
		return groupIndex;
	}

	/// <summary>
	/// Stores a random offered id for every asset key, then re-marks the buttons, refreshes the
	/// character and reports the random-creator achievement.
	/// </summary>
	public void setRandomGemsona() {

		foreach(var value in assetsIds.Values) {
			string nroRandom = getRandomItemId(value) + "";
			Persistence.Instance.SetStringInSlot("customization_" + value, nroRandom);
		}

		soundManager.playSound(soundManager.randomButon);

		setButtonSelected();
		updateGemsonaView();
		AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_CREATOR_RANDOM, 100.0d);

	}

	/// <summary>
	/// Finds the config group named nombre among the first assetsIds.Count groups and collects its
	/// offered ids using the free, body-type and owned rules of getAllButtons, reading each item's
	/// "id". Random.Range excludes its upper bound, so with ids [0, 2, 5, 9] an index of 2 gives id
	/// 5. No matching group returns 0; an empty list makes the lookup throw.
	/// </summary>
	int getRandomItemId(string nombre) {
		List<int> availableItemIds = new List<int> ();
		int myItem = 0;
		int cantBotonesLibres = 0;
		int cantGroups = assetsIds.Keys.Count;
		string jsonBname = string.Empty;

		for (int i = 0; i < cantGroups; i++) {

			jsonBname = Config.Instance.GetItem("items", -1)[i][0] + "";
			int cantFromJson = Config.Instance.GetItem("items", -1)[i][1].Count;

			if (nombre == jsonBname) {
				// esto lo hago porque en el nro random hay algunos que pueden tener "cost" 0 y son de teclas o algo asi() y tenemos q ignorarlos deacuerdo a su bodytype();
				for (int j = 0; j < cantFromJson; j++) {

					if (int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["cost"] + "") == 0) {

						string myJsonIdSearched = getTextFromJson(j, jsonBname, "bodytypes");
						ArrayList bodyTypesItemList = new ArrayList();

						if (myJsonIdSearched != "not_found") {
							for (int bt = 0; bt < Config.Instance.GetItem("items", -1)[int.Parse(myJsonIdSearched)][1][j]["bodytypes"].Count; bt++) {
								bodyTypesItemList.Add(Config.Instance.GetItem("items", -1)[int.Parse(myJsonIdSearched)][1][j]["bodytypes"][bt] + "");
							}

							foreach(string btItem in bodyTypesItemList) {
								if(btItem == bodyType) {
									availableItemIds.Add(int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["id"] + ""));
									cantBotonesLibres++;
								}
							}
						} else {
							cantBotonesLibres++;
							availableItemIds.Add(int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["id"] + ""));
						}

					} else {
						if (Persistence.Instance.GetIntInSlot("levelowned_" + jsonBname + "_" + Config.Instance.GetItem("items", -1)[i][1][j]["id"]) >= 1) {
							cantBotonesLibres++;
							availableItemIds.Add(int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["id"] + ""));
						}
					}
				}

				int cantPossibleItems = availableItemIds.Count;

				// For color the index is drawn from at most the first ten offered, because
				// HideStripedColors hides indices 10 and 11.
				if(jsonBname == "color") {
					cantPossibleItems = Mathf.Min(10, availableItemIds.Count);
				}

				int nroRandom = Random.Range(0, cantPossibleItems);

				cantBotonesLibres = 0;
				// el index que retorna el random NO coincide necesariamente con el item que tengo elegido asi q tengo q ver de xq id es => id(long);  
				myItem = availableItemIds [nroRandom];
				break;
			}
		}
		return myItem;
	}

	/// <summary>
	/// -1 puts every tab button in idle; any other value locks every tab button whose id differs
	/// and idles the matching one. Example: 3 locks tabs 1, 2, 4 and 5.
	/// </summary>
	void lockOtherTabButtons(int notToBlock) {

		foreach(UIButton uiBtn in tabButtonGroup.GroupItemButtons) {
			if (int.Parse(uiBtn.Id) != notToBlock && notToBlock != -1) {
				uiBtn.callLocked();
			} else {
				uiBtn.callIdle();
			}
		}
	}

}
