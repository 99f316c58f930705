/*
 * Runs the shop screen, where persisted money buys customization items and power-up packs that are
 * previewed on a character clip. StartScreen sets up in a fixed order: five item button groups are
 * filled from config "items" through the flat itemsToShow list, extra buttons are cloned beyond
 * the three authored ones, and the shown tab's group is wrapped in a ScrollRect. A shop button
 * click fills the pending-purchase *Compra fields and opens a popup. Its accept button writes
 * "levelowned_", "customization_" and "money" keys. A first-visit tutorial and a rewarded-ad prize
 * drawn from itemsToWin reuse that same purchase state.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;
using GAF.Objects;
using GAFInternal.Core;
using GAF;
using UnityEngine.EventSystems;

/// <summary>
/// Every Persistence call in this class passes slot -1 or no slot at all. Most lookups of tabs,
/// buttons, texts and clips match substrings of node names from the animation assets, so renaming
/// those nodes changes which objects are found.
/// </summary>
public class ShopScrollScreenManager : UIScreenManager {

    /// <summary>
    /// Awake resets this to FromSlot unless DebugMode is on and the value is a defined enum member.
    /// loadGemsona turns it into bodyType, so the inspector value can choose another body type only
    /// under DebugMode.
    /// </summary>
    [SerializeField]
    public CustomizationInfo.GemsonaId gemsonaId = CustomizationInfo.GemsonaId.FromSlot;

    /// <summary>
    /// Holds the objects shown together for one tab. InitializeButtons writes each tab's item
    /// UIButtonGroup into slot 0 and the power-up slots clip into slot 1 of tabList[4]. The
    /// inspector must therefore size tabList to at least five entries with arrays long enough. Most
    /// loops over tabList call methods on every element without a null check.
    /// </summary>
    [Serializable]
    public class Tab
    {
        public GameObject[] elementosTab;
    }

    private GameObject moneyMC;
    private GameObject starsMC;
    public GameObject textContainer;
    private GameObject UITabs;
    public GameObject gemsona;

    private AudioSource screenAudio;
    private ShopAudioManager soundManager;

    
    private GameObject backButton;
    public GameObject shopPopUp;
    public GameObject postAdsPopup;
    public GameObject[] buttonShopContainer;
    public List<Tab> tabList;
    private UIMovieClip shopPopUpMC;

    /// <summary>
    /// Holds a 1-based tab number once setScreenStart sets it. Before that it is 0, and
    /// setCurrentTab compares it against 0-based indices, so tabList[0] is the tab left visible at
    /// startup. selectRandomItem passes it back to tabEnter to refresh the current tab after a coin
    /// reward.
    /// </summary>
    private int currentTab;

    /// <summary>
    /// Mirrors the persisted "money" value. Every purchase or reward changes this field first,
    /// writes it with SetFloatInSlot, and then calls getUserMoney to reload it and redraw the
    /// counter.
    /// </summary>
    private float userMoney;
    private float userStars;

    /// <summary>
    /// Maps each item group's buttonGroupName to the asset id used in "customization_", "shop_" and
    /// "levelowned_" keys and as character symbol and sequence names. firstTimeShop takes a value's
    /// position in the Values enumeration as a tab index.
    /// </summary>
    private Dictionary<string, string> assetsIds;

    private MovieClip mcGemsona;

    private UIButtonGroup tabButtonGroup;

    /// <summary>
    /// Pack size of the pending power-up purchase, which comprarPowerup adds to the stock.
    /// OnBtnClicked parses it from the clicked button's packCant text, and selectRandomItem does
    /// the same for a prize. It starts at 1.
    /// </summary>
    private int cantPowerUpCompra = 1;

    private UIButtonGroup uiBtnGroupToDeselect;
    /// <summary>
    /// strNumeroCompra, assetIdCompra, uiBtnCompra and precioCompra describe the pending purchase.
    /// OnBtnClicked fills them before opening the popup, and selectRandomItem overwrites them for
    /// an ad prize. ClickPopUp, comprarItem, comprarPowerup and deselectButton read them, so they
    /// must be set before any of those run.
    /// </summary>
    private string strNumeroCompra;
    private string assetIdCompra;
    private UIButton uiBtnCompra;
    private float precioCompra;

    /// <summary>
    /// Flat list of item JSON objects in config group order: one entry per shown customization item
    /// and one per pack cost of each power-up. setButtonsText, setIconsForButtons and
    /// crearTextfield index it with a running offset, so button k of a group maps to entry offset +
    /// k. The offset is the count of the earlier groups' items, taken in tabList order.
    /// </summary>
    private List<JsonData> itemsToShow;
    /// <summary>
    /// Candidate ad prizes built by addToItemsToWin. A won or bought entry has its probability set
    /// to 0, so it cannot be drawn again while this screen lives.
    /// </summary>
    private List<ItemToWinData> itemsToWin;

    /// <summary>
    /// Number of authored buttons per item group, and also the number of buttons visible at once in
    /// a group's scroll window. createButton clones only the buttons beyond this count, and the
    /// scroll math subtracts it from the button count to get the scrollable range.
    /// </summary>
    private int cantBotonesEnFlash = 3;

    /// <summary>
    /// Horizontal spacing between adjacent buttons, measured by createButton: distance for uniform,
    /// hair and weapon, distanceEarth for earth, distancePowerUp for power-ups. uiBtnGroupDistance
    /// is a scratch copy chosen per group before each piece of scroll math.
    /// </summary>
    private float distance;
    private float distancePowerUp;
    private float distanceEarth;
    private float uiBtnGroupDistance;
    
    /// <summary>
    /// x position of the buttonsGroup node recorded by getButtonGroupPosition. tabEnter places
    /// every group's button strip relative to it.
    /// </summary>
    private float posButtongroup;
    /// <summary>
    /// Each list holds two entries after createSlots: the power-up slot clips, and the GameObjects
    /// holding their count text. Index 0 is slot 1 and index 1 is slot 2.
    /// </summary>
    private List<GameObject> powerupSlotsList = new List<GameObject>();
    private List<GameObject> powerupSlotsTextList = new List<GameObject>();
    public string buttonsGroupName = "buttonsGroup";
    private string buttonMaskName = "buttonMask";
    /// <summary>
    /// Persistence keys ("levelowned_powerup_N") of every power-up with stock. setCantPack seeds
    /// the list and comprarPowerup appends to it. Its order decides which power-up the slot arrows
    /// show next.
    /// </summary>
    private List<string> powerupOwned = new List<string>();
    /// <summary>
    /// Height of the scroll viewport created by setExtraButtonsMask.
    /// </summary>
    private float alturaBoton = 690f;
    /// <summary>
    /// Multiplier on the viewport width and on each arrow-button scroll step. At 1 it leaves both
    /// unchanged.
    /// </summary>
    private float ajusteMask = 1f;
    /// <summary>
    /// Number of worlds getUserStars sums, each with levels 1 to 10.
    /// </summary>
    private int cantWorlds = 6;
    private string powerupMcName = "powerup_level";

    private List<MovieClip> popUpIcons = new List<MovieClip>();
    /// <summary>
    /// Added to each button's spacing when sizing the scroll content: seven buttons spaced 200
    /// apart give a content width of 7 × 203 = 1421.
    /// </summary>
    private float ajusteScroll = 3f; // Para corregir el problema del scroll que se corta abruptamente

    private GameObject panelSobreGemsona;
    public GameObject showAds_btn;
    /// <summary>
    /// Body type suffix from loadGemsona. It is appended to resource paths such as
    /// "CustomizationGemsona" and "Icons/IconShopUHW", to text keys and to the "iconfull" symbol,
    /// so it must be set in Awake before any of them load.
    /// </summary>
    private string bodyType;

    public GameObject mainScreenGObj; // GameObject principal, lo que se muestra en Unity

    // Popup Collider
    private BoxCollider popupCollider;
    private BoxCollider popupAdsCollider;

    // Animacion cuando compras un item
    private MovieClip buyFeedbackAnimationMC;
    public GameObject buyFeedbackAnimation;

    // Tutorial
    public GameObject tutorShop;
    public GameObject manoTutor;
    public GameObject powerUpSlots;
    /// <summary>
    /// Real time at which the ad controller reported SLOT_LOADED. endShowingAd grants the prize
    /// only if more than minAdTime seconds have passed since then.
    /// </summary>
    private float slotLoadedTime;
    /// <summary>
    /// Tutorial position: currentSequenceTutorial and currentNroScreenTutorial form the sequence
    /// name "tutor_&lt;sequence&gt;_&lt;screen&gt;". cantScreenTutorial[n] holds the screen count
    /// of sequence n, and index 0 is a placeholder.
    /// </summary>
    private int currentNroScreenTutorial;
    private int cantSequencesTutorial;
    private int currentSequenceTutorial;
    private List<int> cantScreenTutorial;
    public BoxCollider panelTutor;
    public BoxCollider panelTutor2;
    public BoxCollider panelTutor3;
    private MovieClip tutorMC;
    public GameObject darkScreenTutor;
    /// <summary>
    /// In DebugMode this forces the tutorial to run and makes Awake clear progress 0, 1 and 2.
    /// </summary>
    public bool forceTutor;

    /// <summary>
    /// Minimum seconds between SLOT_LOADED and the end of the ad for a reward to be given.
    /// </summary>
    private float minAdTime = 2f;

    public GameObject panelPopUp;
    private MovieClip shadowMC;

    /// <summary>
    /// Last result of the internet check. After popups close, the ads button comes back only when
    /// this is true.
    /// </summary>
    private bool hasInternet = true;

    /// <summary>
    /// Runs before Start: applies the debug overrides and instantiates the character prefab, so
    /// bodyType is known when StartScreen builds icons, popups and texts.
    /// </summary>
    void Awake() {
        hasInternet = true;
        isScreenReady = false;
        CharacterCustomizationManager.ResetPrevColorId(string.Empty);

        if (forceTutor && Config.Instance.DebugMode) {
            PersistenceUtils.ClearProgress(0);
            PersistenceUtils.ClearProgress(1);
            PersistenceUtils.ClearProgress(2);
        }

        if (!Config.Instance.DebugMode || !Enum.IsDefined(typeof(CustomizationInfo.GemsonaId),gemsonaId)) {
            gemsonaId = CustomizationInfo.GemsonaId.FromSlot;
        }

        soundManager = GetComponent<ShopAudioManager>();
        screenAudio = GetComponent<AudioSource>();

        loadGemsona();
    }

    // Use this for initialization
    public override void Start () {
        base.Start();

        StartCoroutine( StartScreen() );
    }

    /// <summary>
    /// Spreads setup over several frames, raising sceneLoadProgress after each batch, and sets
    /// isScreenReady only at the end. The order matters. InitializeButtons creates the groups
    /// tabList relies on. getAllButtons must fill itemsToShow and clone buttons before texts, icons
    /// and listeners are added. setButtonShopState creates the power-up slots that setPowerupSlots
    /// then fills. firstTimeShop needs tabButtonGroup and the scroll rects to exist.
    /// </summary>
    private IEnumerator StartScreen() {
        yield return null;


        // Index 0 is a placeholder, so cantScreenTutorial can be indexed by the 1-based sequence
        // number parsed in getTutorSequences.
        cantScreenTutorial = new List<int>();
        cantScreenTutorial.Add(0);

        InitializeButtons();
        sceneLoadProgress = 0.15f;
        yield return null;

        // Lista de los ids correspondientes de cada bgName
        assetsIds = new Dictionary<string, string>();
        // Keys match the buttonGroupName values assigned in InitializeButtons. OnBtnClicked uses
        // the clicked group's name to look up the asset id.
        assetsIds.Add("bg_uniform", "uniform");
        assetsIds.Add("bg_hair", "hair");
        assetsIds.Add("bg_weapon", "weapon");
        assetsIds.Add("bg_earth", "earth");
        assetsIds.Add("bg_powerup", "powerup");

        // Hides the animation's own "_txt" meshes in the money and star counters, because
        // getUserMoney and getUserStars write to a Unity UI Text instead.
        disableFlashTextfield(moneyMC);
        disableFlashTextfield(starsMC);

        sceneLoadProgress = 0.3f;
        yield return null;

        getUserMoney();
        getUserStars();

        sceneLoadProgress = 0.45f;
        yield return null;

        // getUITabs registers the tab listener. setCurrentTab runs while currentTab is still 0;
        // setScreenStart then sets it to 1 and selects that tab button.
        getUITabs();
        setCurrentTab();
        setGemsona();
        setScreenStart();

        sceneLoadProgress = 0.55f;
        yield return null;
        // Fills itemsToShow and itemsToWin and clones the extra buttons. The next three calls
        // index buttons and itemsToShow by the counts used here.
        getAllButtons();
        setButtonsText();
        setIconsForButtons();
        // Also records posButtongroup, which tabEnter needs to position button strips.
        setButtonsListeners();
        setListenerNavegacion();
        
        sceneLoadProgress = 0.7f;
        yield return null;

        // Builds the ScrollRect for tabList[0] only. Other tabs get theirs when first entered
        // through OnButtonSelected, WaitAndSetShopTutorial or selectRandomItem.
        setExtraButtonsMask(0, 0);
        // The templates in buttonShopContainer are hidden only now, because createButton cloned
        // them during getAllButtons.
        desactivarBotonAInstanciar();
        // setButtonShopState calls setCantPack, which creates the slot lists that setPowerupSlots
        // reads.
        setButtonShopState();
        setPowerupSlots();

        sceneLoadProgress = 0.8f;
        yield return null;

        mcGemsona.setSequence("uniform", true);
        mcGemsona.GetComponent<UIMovieClip>().playCurrentSequence();

        sceneLoadProgress = 0.9f;
        yield return null;

        InitializeBuyFeedbackAnimation();
        setAds();

        yield return null;

        // Runs last because the tutorial selects a tab and disables its ScrollRect, both built
        // above.
        firstTimeShop();
        yield return new WaitForEndOfFrame();

        sceneLoadProgress = 1;
        isScreenReady = true;
    }

    /// <summary>
    /// Adds the per-body-type icon prefab into a button's containerIcon node. One prefab serves
    /// uniform, hair and weapon, another serves earth, and power-up buttons get none. The icon
    /// takes the group's mcInsideButtonName, so SetIcon can find its clips by parent name. Multires
    /// assets are placed at half scale, and the container's own MeshRenderer is hidden.
    /// </summary>
    private void loadButtonsIcons(UIButtonGroup uiBtnGroup, UIButton uiBtn) {
        GameObject icon = null;
        // Cargamos el icono correspondiente
        if (uiBtnGroup.name.Contains("uniform") || uiBtnGroup.name.Contains("hair") || uiBtnGroup.name.Contains("weapon")) {
            icon = Instantiate(Resources.Load("Icons/IconShopUHW" + bodyType, typeof(GameObject))) as GameObject;
        } else if (uiBtnGroup.name.Contains("earth")) {
            icon = Instantiate(Resources.Load("Icons/IconShopEarth" + bodyType, typeof(GameObject))) as GameObject;
        }

        if (icon != null) {
            icon.name = uiBtnGroup.mcInsideButtonName;
            icon.transform.SetParent(GameObjectUtils.FindChild(uiBtn.gameObject,"containerIcon").transform);
            if (MovieClip.IsMultiresFromObject(icon))
            {
                icon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            else
            {
                icon.transform.localScale = new Vector3(1, 1, 1);
            }
            icon.transform.localPosition = Vector3.zero;
            icon.transform.parent.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Starts the tutorial when DebugMode and forceTutor are both on, or when "tutorial_shop" is 1
    /// and "tutorial_edit" is 0; otherwise it destroys every tutorial object and points the back
    /// button to the map. In the tutorial branch, the tab whose asset id equals config
    /// "shop_first_tab" is opened at the end of the frame, or the first tab button when none
    /// matches. The screen counts are parsed, and each "botoncontinuar" clip becomes a button that
    /// advances the tutorial.
    /// </summary>
    private void firstTimeShop()
    {
        if ((Config.Instance.DebugMode && forceTutor) || (Persistence.Instance.GetInt("tutorial_shop", 0) == 1 && Persistence.Instance.GetInt("tutorial_edit", 0) == 0))
        {
            print("FIRST TIME");
            panelTutor.gameObject.SetActive(true);
            string shopFirstTab = (Config.Instance.GetItem("shop_first_tab", -1)).ToString(); // ojo es syncronoso
            int i = 0;
            int nroTab = 0;
            // Relies on assetsIds.Values enumerating in the order the entries were added, so the
            // found position matches the tab button index.
            foreach (var atlasName in assetsIds.Values)
            {
                if (atlasName == shopFirstTab)
                {
                    nroTab = i;
                    break;
                }
                i++;
            }
            StartCoroutine(WaitAndSetShopTutorial(nroTab, shopFirstTab));

            tutorMC = tutorShop.GetComponentInChildren<MovieClip>();
            currentSequenceTutorial = 1;
            currentNroScreenTutorial = 1;
            getTutorSequences();
            tutorMC.setSequence("tutor_" + currentSequenceTutorial + "_" + currentNroScreenTutorial, false);

            cantSequencesTutorial = tutorMC.getSequences().Length - 1;


            Transform[] tutors = tutorShop.GetComponentsInChildren<Transform>();
            foreach (var t in tutors)
            {
                if (t.name.Contains("botoncontinuar")
                    && t.name.Contains("_clip"))
                {
                    t.gameObject.AddComponent<MovieClip>();
                    UIButton btn = t.gameObject.AddComponent<UIButton>();
                    btn.playAutomatically = false;

                    btn.AddOnClickCallback(OnClickNextTutorial);
                }
            }
            // Ads stay hidden during the tutorial. The dark overlay stays until sequence 2 reaches
            // its last screen.
            showAds_btn.SetActive(false);
            darkScreenTutor.SetActive(true);
        }
        else
        {
            Destroy(tutorShop);
            Destroy(darkScreenTutor);
            Destroy(panelTutor.gameObject);
            Destroy(panelTutor2.gameObject);
            Destroy(panelTutor3.gameObject);
            Destroy(manoTutor.gameObject);

            onBackButtonPressed = GoToMap;
        }
    }

    private void GoToMap()
    {
        LoadLevelAsync("Map");
    }

    /// <summary>
    /// Parses names "tutor_&lt;seq&gt;_&lt;screen&gt;" into cantScreenTutorial. It appends a
    /// sequence's highest screen number when the sequence number changes, and once more at the end;
    /// names containing "Default" are skipped, and entries of one sequence must be consecutive. For
    /// "tutor_1_1", "tutor_1_2", "tutor_2_1", "tutor_2_2" the list becomes [0, 2, 2]. A new
    /// sequence's first screen is compared before the change is seen, then lastScreen is reset to
    /// 0, so a single-screen sequence records 0.
    /// </summary>
    private void getTutorSequences()
    {
        var seqs = tutorMC.getSequences();
        int actualSeq = 0;
        int lastSeqNumber = 0;

        int cantScreens = 0;
        int lastScreen = 0;
        int actualScreen = 0;

        foreach (var s in seqs)
        {
            if (!s.Contains("Default"))
            {
                // For "tutor_2_3" the first underscore is at index 5 and the last at 7, so both
                // Substring calls take one character, giving sequence 2 and screen 3. The length
                // taken for the sequence equals the length of the screen number.
                actualSeq = int.Parse(s.Substring(s.IndexOf("_") + 1, s.Length - s.LastIndexOf("_") - 1));
                actualScreen = int.Parse(s.Substring(s.LastIndexOf("_") + 1, s.Length - s.LastIndexOf("_") - 1));

                if (lastSeqNumber == 0)
                {
                    lastSeqNumber = actualSeq;
                    lastScreen = actualScreen;
                    cantScreens++;
                }
                if (actualScreen > lastScreen)
                {
                    lastScreen = actualScreen;
                }

                if (actualSeq != lastSeqNumber)
                {
                    cantScreenTutorial.Add(lastScreen);
                    cantScreens++;
                    lastSeqNumber = actualSeq;
                    lastScreen = 0;
                }
            }
        }
        cantScreenTutorial.Add(lastScreen);
    }

    private void OnClickNextTutorial(UIButton uiBtn)
    {
        showNextTutorial();
    }

    /// <summary>
    /// Advances one screen within the current sequence, never past its count, and plays
    /// "tutor_&lt;seq&gt;_&lt;screen&gt;". On sequence 1's last screen it opens the coin popup and
    /// moves to sequence 2 at screen 0; closing that popup calls back here and lands on screen 1.
    /// On sequence 2's last screen the shop buttons are opened up, and ClickPopUp starts sequence 3
    /// after a purchase. Sequence 3's last screen removes the tutorial panels and re-enables
    /// scrolling.
    /// </summary>
    private void showNextTutorial()
    {
        if (currentNroScreenTutorial < cantScreenTutorial[currentSequenceTutorial])
        {
            currentNroScreenTutorial++;
        }

        soundManager.playSound(soundManager.button);
        tutorMC.setSequence("tutor_" + currentSequenceTutorial + "_" + currentNroScreenTutorial, false);
        if (currentNroScreenTutorial >= cantScreenTutorial[currentSequenceTutorial])
        {
            if (currentSequenceTutorial == 1) // Press any arrows
            {
                callPopUpPostTutorial();
                currentSequenceTutorial++;
                currentNroScreenTutorial = 0;
            }
            else if (currentSequenceTutorial == 2) // showArrows
            {
                Debug.Log("fin text, start buying");
                darkScreenTutor.SetActive(false);
                panelTutor.size = new Vector3(2731, 200f, 1f);
                panelTutor.center = new Vector3(0, 200f, 500f);
                panelTutor2.gameObject.SetActive(true);
                panelTutor3.gameObject.SetActive(true);
                manoTutor.SetActive(true);
            }
            else if (currentSequenceTutorial == 3) // tutorEnd
            {
                Debug.Log("fin tutorial");

                // CheckTutorEnd destroys the clip once its last sequence finishes. From then on
                // Unity compares tutorMC as equal to null, which is how cancelPopUp,
                // exitPostAdsPopUp and ClickPopUp detect that the tutorial is over.
                StartCoroutine(CheckTutorEnd());

                Destroy(panelTutor.gameObject);
                Destroy(panelTutor2.gameObject);
                Destroy(panelTutor3.gameObject);
                Destroy(manoTutor.gameObject);

                string shopFirstTab = (Config.Instance.GetItem("shop_first_tab", -1)).ToString(); // ojo es syncronoso
                // Re-enables the ScrollRect that WaitAndSetShopTutorial disabled, found through
                // the same "<shop_first_tab>_bg" name.
                ScrollRect scr = GameObjectUtils.FindChild(mainScreenGObj, shopFirstTab + "_bg").GetComponentInChildren<ScrollRect>();
                scr.enabled = true;
            }
        }
    }

    private IEnumerator CheckTutorEnd()
    {
        while (!tutorMC.isCurrentSequenceComplete)
        {
            yield return null;
        }
        Destroy(tutorMC.gameObject);
    }

    /// <summary>
    /// Pays config "coins_post_shop_tutorial" coins into the persisted money and opens the reward
    /// popup with the coin icon and text. It then calls tabEnter(4), which shows tabList[3] because
    /// tabEnter counts from 1; the tab button selection does not change.
    /// </summary>
    private void callPopUpPostTutorial()
    {
        UIMovieClip uiMC = postAdsPopup.GetComponentInChildren<UIMovieClip>();
        uiMC.callEnter();

        GameObjectUtils.FindChild(uiMC.gameObject, "shopRewardIcon").GetComponent<MovieClip>().setSequence("coins", false, true);

        int coinsReward = int.Parse(Config.Instance.GetItem("coins_post_shop_tutorial", -1).ToString());
        userMoney += coinsReward;
        Persistence.Instance.SetFloatInSlot("money", userMoney, -1);
        getUserMoney();

        tabEnter(4);

        Text[] texts = postAdsPopup.GetComponentsInChildren<Text>();
        // Only the first Text whose name contains "itemWonAds_txt" receives the amount.
        foreach (Text t in texts)
        {
            if (t.name.Contains("itemWonAds_txt"))
            {
                t.text = coinsReward + " Crystal Coins!";
                break;
            }
        }

        soundManager.playSound(soundManager.coinsLoop);
    }

    /// <summary>
    /// Waits until the end of the frame, then opens tab nroTab the way OnButtonSelected would. It
    /// deselects and reselects the tab button so its selected animation restarts, and finally
    /// disables dragging in the "&lt;shopFirstTab&gt;_bg" group until the tutorial ends. The button
    /// Id is 1-based, so Id 4 enters tabList[3] and builds the scroll for index 3.
    /// </summary>
    private IEnumerator WaitAndSetShopTutorial(int nroTab, string shopFirstTab)
    {
        yield return new WaitForEndOfFrame();

        UIButton uiBtn = tabButtonGroup.GroupItemButtons[nroTab];
        if (tabButtonGroup.isTabController)
        {
            soundManager.playSound(soundManager.tabs);
            currentTab = int.Parse(uiBtn.Id);
            tabEnter(int.Parse(uiBtn.Id));
            setExtraButtonsMask(int.Parse(uiBtn.Id) - 1, 0);
            updateGemsonaView("customization");

            // Para asegurarnos de que comience el loop de selected
            tabButtonGroup.deselectButton();

            tabButtonGroup.nroButtonSelected = int.Parse(uiBtn.Id);
            tabButtonGroup.setSelectedButton();
        }
        ScrollRect scr = GameObjectUtils.FindChild(mainScreenGObj, shopFirstTab + "_bg").GetComponentInChildren<ScrollRect>();
        scr.enabled = false;
    }

    private void InitializeBuyFeedbackAnimation()
    {
        buyFeedbackAnimationMC.gameObject.SetActive(false);
    }

    /// <summary>
    /// Wraps the authored scene nodes in UI helper components: the continue button, the tab group
    /// with five tabs per page, and five item groups of three buttons per page. The groups are
    /// created in the order uniform, hair, weapon, earth, powerup and stored in tabList[0] to
    /// tabList[4]. It also caches the counter, shadow and overlay objects, so it must run before
    /// anything reads tabList, moneyMC, starsMC or shadowMC.
    /// </summary>
    private void InitializeButtons()
    {
        /**
         * Boton Continuar
         */
        UIButton continueButton = UIButton.Create( GameObjectUtils.FindChild(mainScreenGObj, "continue_btn") );
        continueButton.AddOnClickCallback(OnContinueBtnClicked);
        backButton = continueButton.gameObject;

        // Stays hidden until setAds checks the connection.
        showAds_btn.SetActive(false);

        /**
         * UIMovieClips de los diferentes nodos
         */
        UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "MainScreen")).playAutomatically = true;

        UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "uitabs_bg")).setStartSequence("idle");
        shadowMC = MovieClip.Create( GameObjectUtils.FindChild(mainScreenGObj, "shadow_mc") );

        /**
         * Grupos de botones
         */
        UIButtonGroup uiBtnGroup = UIButtonGroup.Create( GameObjectUtils.FindChild(mainScreenGObj, "uitabs_bg") );
        uiBtnGroup.buttonGroupName = "bg_tabs";
        uiBtnGroup.buttonsName = "button";
        uiBtnGroup.mcInsideButtonName = "icon";
        uiBtnGroup.buttonsPerPage = 5;
        uiBtnGroup.isTabController = true;
        // Starts on tab 0; setScreenStart selects tab 1 afterwards.
        uiBtnGroup.nroButtonSelected = 0;
        uiBtnGroup.cantBotonesLocked = "";
        uiBtnGroup.cantBotonesNotEnoughMoney = "";
        uiBtnGroup.startButtonGroup();
        UITabs = uiBtnGroup.gameObject;

        UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "uniform_bg")).setStartSequence("idle");
        uiBtnGroup = UIButtonGroup.Create( GameObjectUtils.FindChild(mainScreenGObj, "uniform_bg") );
        uiBtnGroup.buttonGroupName = "bg_uniform";
        uiBtnGroup.buttonsName = "buttonShop";
        uiBtnGroup.mcInsideButtonName = "iconShop";
        uiBtnGroup.buttonsPerPage = 3;
        uiBtnGroup.isTabController = false;
        uiBtnGroup.scrollable = true;
        uiBtnGroup.cantBotonesLocked = "";
        uiBtnGroup.cantBotonesNotEnoughMoney = "";
        uiBtnGroup.startButtonGroup();
        // Tabs estan manejados en modo de un array de arrays, el elemento corresponde al nivel de tab dentro de su nivel superior.
        // Entonces el segundo elemento del array tiene que ir en el elemento 1, no en la posición del elemento padre (clase Tab)
        tabList[0].elementosTab[0] = uiBtnGroup.gameObject;

        UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "hair_bg")).setStartSequence("idle");
        uiBtnGroup = UIButtonGroup.Create( GameObjectUtils.FindChild(mainScreenGObj, "hair_bg") );
        uiBtnGroup.buttonGroupName = "bg_hair";
        uiBtnGroup.buttonsName = "buttonShop";
        uiBtnGroup.mcInsideButtonName = "iconShop";
        uiBtnGroup.buttonsPerPage = 3;
        uiBtnGroup.isTabController = false;
        uiBtnGroup.scrollable = true;
        uiBtnGroup.cantBotonesLocked = "";
        uiBtnGroup.cantBotonesNotEnoughMoney = "";
        uiBtnGroup.startButtonGroup();
        // Tabs estan manejados en modo de un array de arrays, el elemento corresponde al nivel de tab dentro de su nivel superior.
        // Entonces el segundo elemento del array tiene que ir en el elemento 1, no en la posición del elemento padre (clase Tab)
        tabList[1].elementosTab[0] = uiBtnGroup.gameObject;

        UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "weapon_bg")).setStartSequence("idle");
        uiBtnGroup = UIButtonGroup.Create( GameObjectUtils.FindChild(mainScreenGObj, "weapon_bg") );
        uiBtnGroup.buttonGroupName = "bg_weapon";
        uiBtnGroup.buttonsName = "buttonShop";
        uiBtnGroup.mcInsideButtonName = "iconShop";
        uiBtnGroup.buttonsPerPage = 3;
        uiBtnGroup.isTabController = false;
        uiBtnGroup.scrollable = true;
        uiBtnGroup.cantBotonesLocked = "";
        uiBtnGroup.cantBotonesNotEnoughMoney = "";
        uiBtnGroup.startButtonGroup();
        // Tabs estan manejados en modo de un array de arrays, el elemento corresponde al nivel de tab dentro de su nivel superior.
        // Entonces el segundo elemento del array tiene que ir en el elemento 1, no en la posición del elemento padre (clase Tab)
        tabList[2].elementosTab[0] = uiBtnGroup.gameObject;

        UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "earth_bg")).setStartSequence("idle");
        uiBtnGroup = UIButtonGroup.Create( GameObjectUtils.FindChild(mainScreenGObj, "earth_bg") );
        uiBtnGroup.buttonGroupName = "bg_earth";
        uiBtnGroup.buttonsName = "buttonShop";
        uiBtnGroup.mcInsideButtonName = "iconShop";
        uiBtnGroup.buttonsPerPage = 3;
        uiBtnGroup.isTabController = false;
        uiBtnGroup.scrollable = true;
        uiBtnGroup.cantBotonesLocked = "";
        uiBtnGroup.cantBotonesNotEnoughMoney = "";
        uiBtnGroup.startButtonGroup();
        // Tabs estan manejados en modo de un array de arrays, el elemento corresponde al nivel de tab dentro de su nivel superior.
        // Entonces el segundo elemento del array tiene que ir en el elemento 1, no en la posición del elemento padre (clase Tab)
        tabList[3].elementosTab[0] = uiBtnGroup.gameObject;

        UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "powerup_bg")).setStartSequence("idle");
        uiBtnGroup = UIButtonGroup.Create( GameObjectUtils.FindChild(mainScreenGObj, "powerup_bg") );
        uiBtnGroup.buttonGroupName = "bg_powerup";
        uiBtnGroup.buttonsName = "buttonShop";
        uiBtnGroup.mcInsideButtonName = "iconShop";
        uiBtnGroup.buttonsPerPage = 3;
        uiBtnGroup.isTabController = false;
        uiBtnGroup.scrollable = true;
        uiBtnGroup.cantBotonesLocked = "";
        uiBtnGroup.cantBotonesNotEnoughMoney = "";
        uiBtnGroup.startButtonGroup();
        // Tabs estan manejados en modo de un array de arrays, el elemento corresponde al nivel de tab dentro de su nivel superior.
        // Entonces el segundo elemento del array tiene que ir en el elemento 1, no en la posición del elemento padre (clase Tab)
        tabList[4].elementosTab[0] = uiBtnGroup.gameObject;

        UIMovieClip uiMovieClip = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "powerupslots_mc"));
        uiMovieClip.setStartSequence("idle");
        powerUpSlots = uiMovieClip.gameObject;
        // The power-up tab holds both its button group and the slot clip, so tabEnter and
        // setCurrentTab toggle them together.
        tabList[4].elementosTab[1] = uiMovieClip.gameObject;

        /**
         * Textos de Puntaje
         */
        UIMovieClip movieClip = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "money_mc"));
        movieClip.setStartSequence("idle");
        moneyMC = movieClip.gameObject;

        movieClip = UIMovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "stars_mc"));
        movieClip.setStartSequence("idle");
        starsMC = movieClip.gameObject;

        /**
         * Cuadrado detrás de la gemsona cuando ganas un item
         */
        MovieClip mc = MovieClip.Create(GameObjectUtils.FindChild(mainScreenGObj, "CuadradoSobreGemsona"));
        panelSobreGemsona = mc.gameObject;
        // Shown only while the ad reward popup is open.
        panelSobreGemsona.SetActive(false);
    }

    /// <summary>
    /// Leaves for the map scene with the button sound; the back button reaches the same scene
    /// through GoToMap, without the sound.
    /// </summary>
    private void OnContinueBtnClicked(UIButton uiBtn) {
        soundManager.playSound(soundManager.button);
        LoadLevelAsync("Map");
    }

    /// <summary>
    /// Called from the ads button. RequestLoadingAd restarts the wait timer before asking for an
    /// ad.
    /// </summary>
    public void OnShowAdsBtnClicked() {
        Debug.Log("show ad");
        RequestLoadingAd();
    }

    /// <summary>
    /// Loads the "CustomizationGemsona&lt;bodyType&gt;" prefab under gemsona at the local origin
    /// with a top-left pivot. setGemsona later takes the MovieClip inside it as mcGemsona.
    /// </summary>
    private void loadGemsona() {
        bodyType = LevelsDataUtils.GetPlayerBodyType( gemsonaId );
        var obj = Instantiate(Resources.Load("CustomizationGemsona" + bodyType, typeof(GameObject))) as GameObject;
        obj.transform.SetParent(gemsona.transform);
        obj.transform.localPosition = (Vector2.zero);
        obj.transform.localScale = new Vector3(1f, 1f, 1);
        obj.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
    }

    private void disableFlashTextfield(GameObject textGameObject) {
        MeshRenderer[] mesh = textGameObject.GetComponentsInChildren<MeshRenderer>();
        foreach(var m in mesh) {
            if (m.name.Contains("_txt")) {
                m.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Reads "money", using config "moneyStart" as the default for a player with nothing stored,
    /// and shows it as text.
    /// </summary>
    private void getUserMoney() {
        userMoney = Persistence.Instance.GetFloatInSlot("money", -1, float.Parse((Config.Instance.GetItem("moneyStart", -1)).ToString()));

         moneyMC.GetComponentInChildren<Text>().text = userMoney.ToString();
    }

    /// <summary>
    /// Sums the stored stars of levels 1 to 10 in worlds 1 to cantWorlds, which is 60 keys with the
    /// default of 6. A key that was never stored counts as 0.
    /// </summary>
    private void getUserStars() {
        int sumatoriaStars = 0;
        for (int i = 0; i < cantWorlds; i++) {
            sumatoriaStars += sumaStars(i + 1);
        }
        starsMC.GetComponentInChildren<Text>().text = sumatoriaStars.ToString();
    }

    private int sumaStars(int nroWorld) {
        int sumatorioStars = 0;
        for (int i = 1; i < 11; i++) {
            var levelNameMostrarEstrellas = "Level_" + nroWorld + "_" + i + "_" + "Stars";
            sumatorioStars += Persistence.Instance.GetIntInSlot(levelNameMostrarEstrellas, -1, 0);
        }
        return sumatorioStars;
    }

    private void desactivarBotonAInstanciar() {
        foreach (GameObject btn in buttonShopContainer) {
            btn.SetActive(false);
        }
    }

    // Esto es para que carge los UIButtons de los Tabs.
    private void getUITabs() {
        if (UITabs != null) {
            tabButtonGroup = UITabs.GetComponent<UIButtonGroup>();
  
            if (tabButtonGroup.isTabController) {
                tabButtonGroup.AddOnSelectedCallback(OnButtonSelected);
            }
        }
    }

    /// <summary>
    /// Reacts to a tab click: plays the tab sound, stores the 1-based tab Id in currentTab and
    /// swaps the visible tab with tabEnter. It builds that tab's ScrollRect if it has none and
    /// reapplies the stored customization, so any shop preview is dropped. tabEnter receives
    /// nroButtonSelected while the other calls use the Id, so the two must agree.
    /// </summary>
    private void OnButtonSelected(UIButtonGroup uiBtnGroup, UIButton uiBtn) {
        // Si es el tab, lo que tiene que hacer es enseñar la categoría y miniatura correspondiente.
        if (uiBtnGroup.isTabController) {
            soundManager.playSound(soundManager.tabs);
            currentTab = int.Parse(uiBtn.Id);
            tabEnter(uiBtnGroup.nroButtonSelected);
            setExtraButtonsMask(int.Parse(uiBtn.Id) - 1, 0);
            updateGemsonaView("customization");
        }
    }

    /// <summary>
    /// Shows tab nroTab, counted from 1, and plays the exit animation on all the others; a number
    /// outside 1..tabList.Count hides every tab. Each element of the shown tab is activated and
    /// entered. Its button group is shifted to its first visible button and its button states are
    /// refreshed. Power-ups hide the character and update the slot arrows and affordability; other
    /// groups show the matching character sequence and set the owned and affordable states.
    /// </summary>
    private void tabEnter(int nroTab) {
        Debug.Log("TABENTER("+nroTab+")");
        nroTab--;

        for (int i = 0; i < tabList.Count; i++) {
            if (nroTab == i) {
                for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                    GameObject uiMCBg = tabList[i].elementosTab[j];
                    if (uiMCBg != null) {
                        uiMCBg.SetActive(true);
						if(uiMCBg.GetComponent<UIMovieClip>() != null) {
							uiMCBg.GetComponent<UIMovieClip>().callEnter();
						}

                        UIButtonGroup uiBtnGroup = uiMCBg.GetComponent<UIButtonGroup>();

                        if (uiBtnGroup != null) {
                            // Aca posicionamos correctamente el boton, si hay un scroll que tengo que hacer primero
                            GameObject buttonsGroupGO = getParentBoton(uiBtnGroup.gameObject);
                            // With posButtongroup 0, PosPrimerBoton 2 and distance 200, the strip
                            // moves to x = -400, so button 2 sits where button 0 started.
                            buttonsGroupGO.transform.localPosition = new Vector3(posButtongroup - uiBtnGroup.PosPrimerBoton*distance, 0, 0);
                            uiBtnGroup.refreshGafMasks();

                            // Aca escogemos qué seuqence del boton tenemos que elegir que depende del BG name.
                            string bgName = getStringFromBgName(uiMCBg.GetComponent<UIButtonGroup>().buttonGroupName);
                            // The power-up tab has no character sequence of its own, so the
                            // character clip is hidden while it is shown.
                            if (bgName == "powerup") {
                                mcGemsona.gameObject.SetActive(false);

                                checkBotonesNavegacionSlotsPowerup();
                                checkEnoughMoneyPowerup(uiBtnGroup);
                            } else {
                                mcGemsona.setSequence(bgName, true);
                                mcGemsona.gameObject.SetActive(true);
                                
                                setEnoughMoney(uiBtnGroup);
                                setButtonsOwned(uiBtnGroup);
                            }

                            // The shadow clip is given the sequence named after the group's asset
                            // id.
                            shadowMC.setSequence(bgName);
                        }
                    }
                }
            } else {
                for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                    GameObject uiMCBg = tabList[i].elementosTab[j];
					// Every element of the hidden tabs must carry a UIMovieClip, because this call
					// has no null check.
					uiMCBg.GetComponent<UIMovieClip>().callExit();
                }
            }
        }
    }

    /// <summary>
    /// Sets each item group's initial look. It fetches the GAF masks, marks owned items, fills
    /// power-up pack sizes and prices (creating the slots), assigns power-up icons and marks
    /// unaffordable items. setButtonsOwned and setEnoughMoney apply their sequences at the end of
    /// the frame, while checkOwnedPowerup applies at once.
    /// </summary>
    private void setButtonShopState() {
        for (int i = 0; i < tabList.Count; i++) {
            for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                GameObject uiMCBg = tabList[i].elementosTab[j];
                if (uiMCBg.GetComponent<UIButtonGroup>() != null) {
                    UIButtonGroup uiBtnGroup = uiMCBg.GetComponent<UIButtonGroup>();
                    uiBtnGroup.getGafMasks();
                    setButtonsOwned(uiBtnGroup);
                    setCantPack(uiBtnGroup);
                    setIconsForPowerUpButtons(uiBtnGroup);

                    setEnoughMoney(uiBtnGroup);
                }
            }
        }
    }

    /// <summary>
    /// Returns the first node, the object itself included, in depth-first order whose name contains
    /// buttonsGroupName but not "_clip", or null. tabEnter moves this node to scroll a group.
    /// </summary>
    private GameObject getParentBoton(GameObject uiBtnGroupGameObject) {
        Transform[] tArr = uiBtnGroupGameObject.GetComponentsInChildren<Transform>();
        foreach(Transform t in tArr) {
            if (t.name.Contains(buttonsGroupName)
                && !t.name.Contains("_clip")) {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the same search over the object and its ancestors, nearest first.
    /// </summary>
    private GameObject getParentBotonInParent(GameObject uiBtnGroupGameObject) {
        Transform[] tArr = uiBtnGroupGameObject.GetComponentsInParent<Transform>();
        foreach (Transform t in tArr) {
            if (t.name.Contains(buttonsGroupName)
                && !t.name.Contains("_clip")) {
                return t.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Deactivates every element of every tab except the one at index currentTab. tabEnter
    /// reactivates the tab being shown later.
    /// </summary>
    private void setCurrentTab() {
        for (int i = 0; i < tabList.Count; i++) {
            for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                GameObject uiMCBg = tabList[i].elementosTab[j];
                if (i != currentTab) {
                    uiMCBg.SetActive(false);
                }
            }
        }
    }

    private void setGemsona() {
        if (gemsona != null) {
            mcGemsona = gemsona.GetComponentInChildren<MovieClip>();
        }
    }

	/// <summary>
	/// Prepares the opening state. It hides the purchase overlay, sets currentTab to 1 and writes
	/// each customization asset's current value back to Persistence. It then selects tab button 1,
	/// dresses the character from the "customization_" keys, and builds both popups with their
	/// icons, colliders and listeners before hiding them. bodyType and assetsIds must already be
	/// set.
	/// </summary>
	private void setScreenStart() {
        panelPopUp.SetActive(false);
        buyFeedbackAnimationMC = buyFeedbackAnimation.GetComponentInChildren<MovieClip>();

        currentTab = 1; // 1, porque los de fuera son el 0 = uniform, 1 = hair.
        if (manoTutor != null) {
            manoTutor.SetActive(false);
        }

        // Verificamos si el player tiene persistencia, si no existe le corresponde un item por default.
        // Pero si existe, no se vuelve a setear este item.
        // Esto visualmente es lo mismo, pero lo que hace es validar la persistencia para cada Atlas.
        foreach(var atlasName in assetsIds.Values) {
            if (atlasName != "powerup") {
                string strGemsona = CharacterCustomizationManager.getCustomizationValueFromPersistence(atlasName);
                Persistence.Instance.SetStringInSlot("customization_" + atlasName, strGemsona, -1);
            }
        }
        
        if (UITabs != null) {
            tabButtonGroup = UITabs.GetComponent<UIButtonGroup>();
            tabButtonGroup.nroButtonSelected = currentTab;
            tabButtonGroup.setSelectedButton();
        }

        mcGemsona.setSequence("1", false, true);
        shadowMC.setSequence("uniform", false, false);
        updateGemsonaView("customization");
        setShopPopUp();

        setPostAdsPopUp();
        setPopUpListeners();
        setPopUpPostAdsListeners();
        postAdsPopup.SetActive(false);

        // Creamos padre temporal para mover el panel de la gemsona
        GameObject popUp_clip = GameObjectUtils.FindChild(shopPopUp, "shopPopup_clip");
        panelPopUp.transform.SetParent(popUp_clip.transform);

        shopPopUp.SetActive(false);
    }

    /// <summary>
    /// Sets the reward popup's "iconfull" symbol to bodyType and adds an
    /// "Icons/IconPopUp&lt;bodyType&gt;" icon named "shopRewardIcon". callPopUpPostTutorial and
    /// selectRandomItem later switch that icon to the prize's sequence.
    /// </summary>
    private void setPostAdsPopUp() {
        var postAdsPopup_clip = postAdsPopup.GetComponentInChildren<UIMovieClip>();

        postAdsPopup_clip.movieClip.setSymbol("iconfull", bodyType);

        GameObject icon = Instantiate(Resources.Load("Icons/IconPopUp" + bodyType, typeof(GameObject))) as GameObject;

        if (icon != null) {
            icon.name = "shopRewardIcon";
            icon.transform.SetParent(GameObjectUtils.FindChild(postAdsPopup,"containerIcon").transform);
            if (MovieClip.IsMultiresFromObject(icon))
            {
                icon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            else
            {
                icon.transform.localScale = new Vector3(1, 1, 1);
            }
            icon.transform.localPosition = Vector3.zero;
            icon.transform.parent.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }
    }

    /// <summary>
    /// Builds the purchase popup: sets its body-type symbol and adds the "shopPopupIcon" that
    /// OnBtnClicked switches per item. Each "shopPopup_clip" node gets a BoxCollider with the atlas
    /// size and position of the "fondo_popup" art; the last match wins, and the collider has zero
    /// depth. It then enables the BoxColliders on the roots of both popups, which must exist.
    /// </summary>
    private void setShopPopUp() {
        shopPopUpMC = shopPopUp.GetComponent<UIMovieClip>();

        shopPopUpMC.movieClip.setSymbol("iconfull", bodyType);

        GameObject icon = Instantiate(Resources.Load("Icons/IconPopUp" + bodyType, typeof(GameObject))) as GameObject;

        if (icon != null) {
            icon.name = "shopPopupIcon";
            icon.transform.SetParent(GameObjectUtils.FindChild(shopPopUp,"containerIcon").transform);
            if (MovieClip.IsMultiresFromObject(icon))
            {
                icon.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            }
            else
            {
                icon.transform.localScale = new Vector3(1, 1, 1);
            }
            icon.transform.localPosition = Vector3.zero;
            icon.transform.parent.gameObject.GetComponent<MeshRenderer>().enabled = false;
        }

        GAFMovieClip[] gafMCs = shopPopUpMC.GetComponentsInChildren<GAFMovieClip>();
        Transform[] ts = shopPopUpMC.GetComponentsInChildren<Transform>();
        Vector2 tamanioPopup = Vector2.zero;
        Vector3 posPopup = new Vector3(0, 0, 0);
        foreach (var t in ts) {
            if (t.name.Contains("fondo_popup")) {
                tamanioPopup = t.GetComponentInChildren<GAF.Objects.GAFObject>().serializedProperties.atlasTextureRect.size;
                posPopup = t.transform.localPosition;
            }
        }

        foreach (var mc in gafMCs) {
            if (mc.name.Contains("shopPopup_clip")) {
                var collider = mc.gameObject.AddComponent<BoxCollider>();
                collider.size = new Vector3(tamanioPopup.x, tamanioPopup.y, 0);
                collider.center = posPopup;
            }
        }

        popupCollider = shopPopUp.GetComponent<BoxCollider>();
        popupCollider.enabled = true;

        popupAdsCollider = postAdsPopup.GetComponent<BoxCollider>();
        popupAdsCollider.enabled = true;
    }

    /// <summary>
    /// Writes the title into every Text whose name contains "shopPopup_txt".
    /// </summary>
    private void setTitleText(string texto) {
        Text[] t_arr = shopPopUp.GetComponentsInChildren<Text>();
        foreach(var t in t_arr) {
            if (t.name.Contains("shopPopup_txt")) {
                t.text = texto;
            }
        }
    }

    /// <summary>
    /// Both this and ownButton act on uiBtnCompra, the button of the pending purchase.
    /// </summary>
    private void deselectButton() {
        uiBtnCompra.callIdle();
    }

    private void ownButton() {
        uiBtnCompra.callOwned();
    }

    private void ClickPostAdsPopUp(UIButton uiBtn)
    {
        exitPostAdsPopUp();
    }


    /// <summary>
    /// Closes the reward popup and its overlay. While the tutorial clip still exists, closing
    /// advances the tutorial instead of bringing back the ads button.
    /// </summary>
    public void exitPostAdsPopUp()
    {
        UIMovieClip uiMC = postAdsPopup.GetComponentInChildren<UIMovieClip>();
        panelSobreGemsona.SetActive(false);
        popupAdsCollider.enabled = false;
        uiMC.callExit();

        if (tutorMC != null)
        {
            showNextTutorial();
        }
        else
        {
            showAds_btn.SetActive(hasInternet);
        }
    }

    /// <summary>
    /// Handles the purchase popup by the name prefix before the first underscore ("accept" or
    /// "cancel"), or null from CancelBuy. Accept buys only when userMoney - precioCompra &gt;= 0,
    /// so 100 money buys a 100 item and leaves 0. Customization items not yet owned are equipped,
    /// marked owned and charged here; power-ups go to comprarPowerup, which charges itself. Cancel
    /// restores the stored look. Whatever the button, the popup closes, the ads button follows
    /// hasInternet and the back button returns to the map.
    /// </summary>
    private void ClickPopUp(UIButton uiBtn) {
        if (uiBtn != null && getName(uiBtn.name) == "accept") {
            Debug.Log("userMoney: " + userMoney + " - precioCompra: " + precioCompra);
            if (userMoney - precioCompra >= 0) {
                if (assetIdCompra != "powerup") {
                    if (Persistence.Instance.GetIntInSlot("levelowned_" + assetIdCompra + "_" + strNumeroCompra, -1, 0) == 0) {
                        print ("assetIdCompra: " + assetIdCompra);
                        print ("strNumeroCompra: " + strNumeroCompra);
                        comprarItem();
                        ownButton();

                        userMoney -= precioCompra;
                        Persistence.Instance.SetFloatInSlot("money", userMoney, -1);
                        getUserMoney();

                        // During the tutorial, the first purchase starts the next sequence at
                        // screen 1.
                        if (tutorMC != null)
                        {
                            currentSequenceTutorial++;
                            currentNroScreenTutorial = 1;
                            tutorMC.setSequence("tutor_" + currentSequenceTutorial + "_" + currentNroScreenTutorial, false);
                            showAds_btn.SetActive(true);
                        }

                        // Setear si ahora no hay suficiente dinero.
                        setEnoughMoney(uiBtnCompra.GetComponentInParent<UIButtonGroup>());
                    } else {
                        print ("You already own this item");
                    }
                } else {
                    comprarPowerup();
                }
            } else {
                print ("no te alcanza");
                deselectButton();
            }
        } else if (uiBtn == null || getName(uiBtn.name) == "cancel") {
            soundManager.playSound(soundManager.cancelBuy);
            updateGemsonaView("customization");
            deselectButton();
        }

        shopPopUpMC.callExit();
        panelPopUp.SetActive(false);

        showAds_btn.SetActive(hasInternet);
        onBackButtonPressed = GoToMap;
    }

    /// <summary>
    /// Back-button handler while the purchase popup is open; it behaves like the cancel button.
    /// </summary>
    private void CancelBuy()
    {
        ClickPopUp(null);
    }

    /// <summary>
    /// Has no effect while the tutorial clip exists. Otherwise it closes the popup the way the
    /// cancel button does, without the cancel sound.
    /// </summary>
    public void cancelPopUp()
    {
        if (tutorMC == null)
        {
            updateGemsonaView("customization");
            deselectButton();

            shopPopUpMC.callExit();
            showAds_btn.SetActive(hasInternet);
            panelPopUp.SetActive(false);

            onBackButtonPressed = GoToMap;
        }
    }

    /// <summary>
    /// Plays "powerup_&lt;n&gt;" on every "powerupIcon_clip" inside the slot clip.
    /// </summary>
    private void setPowerupSlotIcon(GAFMovieClip gafMC, string nroCompra) {
        GAFMovieClip[] gaft_arr = gafMC.gameObject.GetComponentsInChildren<GAFMovieClip>();
        foreach(GAFMovieClip gaft in gaft_arr) {
            if (gaft.name.Contains("powerupIcon_clip")) {
                gaft.setSequence("powerup_" + nroCompra, true);
            }
        }
    }

    /// <summary>
    /// Writes each slot's stock into its count text. Slot i+1's power-up number comes from
    /// "powerupSlot_&lt;i+1&gt;", and its stock from "levelowned_powerup_&lt;n&gt;". With
    /// powerupSlot_1 = 3 and a stock of 5, the first slot shows "5". A stock of 0, or an empty
    /// slot, leaves the text as it was.
    /// </summary>
    private void refreshPowerupPrices() {
        for (int i = 0; i < powerupSlotsTextList.Count; i++) {
            int nroPowerup = Persistence.Instance.GetIntInSlot("levelowned_powerup_" + Persistence.Instance.GetIntInSlot("powerupSlot_" + (i + 1).ToString(), -1, 0),-1,0);
            var powerupSlotText = powerupSlotsTextList[i];

            if (nroPowerup != 0) {
                powerupSlotText.GetComponent<Text>().text = nroPowerup.ToString();
            }
        }
    }

    /// <summary>
    /// Adds a pack of cantPowerUpCompra to the powerup's stock, charging precioCompra.
    /// </summary>
    private void comprarPowerup() {
        string strPersistence = "levelowned_" + assetIdCompra + "_" + strNumeroCompra;
        Debug.Log("strPersistencePowerup: " + strPersistence);
        int nroValue = Persistence.Instance.GetIntInSlot(strPersistence, -1, 0);
        int maxValuePowerup = int.Parse(Config.Instance.GetItem("powerup_max_amount", -1).ToString());
        // At or above powerup_max_amount nothing is bought or charged. Otherwise the new stock is
        // capped at the maximum: with a maximum of 10, a stock of 8 and a pack of 5, the stored
        // value is 10.
        if (nroValue < maxValuePowerup) {
            int nroValueToSet = 0;
            if ((nroValue + cantPowerUpCompra) > maxValuePowerup) {
                nroValueToSet = maxValuePowerup;
            } else {
                nroValueToSet = nroValue + cantPowerUpCompra;
            }
            Persistence.Instance.SetIntInSlot(strPersistence, nroValueToSet, -1);

            // An owned powerup can no longer be won from an ad, as at the screen's start.
            foreach (ItemToWinData item in itemsToWin) {
                if (item.groupName == assetIdCompra && item.id.ToString() == strNumeroCompra) {
                    item.probability = 0;
                }
            }

            userMoney -= precioCompra;
            Persistence.Instance.SetFloatInSlot("money", userMoney, -1);
            getUserMoney();

            deselectButton();

            // A stock that reached the maximum turns the group's buttons for that power-up to
            // owned.
            if (nroValueToSet == maxValuePowerup) {
                checkOwnedPowerup(uiBtnCompra.GetComponentInParent<UIButtonGroup>());
            }

            // A power-up bought for the first time fills slot 1 when no power-up is owned yet and
            // slot 2 when exactly one is. Later ones are only appended to powerupOwned and reached
            // through the slot arrows.
            bool nuevoPowerup = true;
            foreach(string s in powerupOwned) {
                if (s == strPersistence) {
                    nuevoPowerup = false;
                }
            }
            if (nuevoPowerup) {
                if (powerupOwned.Count <= 1) {
                    placeInSlot(powerupOwned.Count, strNumeroCompra, nroValueToSet);
                }
                powerupOwned.Add(strPersistence);
            }

            // Refreshes the slot counts, the slot arrows, the affordability of every power-up
            // button and the count in the popup, in that order.
            refreshPowerupPrices();

            checkBotonesNavegacionSlotsPowerup();
            checkEnoughMoneyPowerup(uiBtnCompra.GetComponentInParent<UIButtonGroup>());

            Text[] tarr = shopPopUpMC.GetComponentsInChildren<Text>();
            foreach (var t in tarr) {
                if (t.name.Contains("cantPopUp_txt")) {
                    t.text = nroValueToSet.ToString();
                }
            }

            buyFeedbackAnimationMC.gameObject.SetActive(true);
            buyFeedbackAnimationMC.setSequence("enter", false, true);

            soundManager.playSound(soundManager.equipPowerUp);
        } else {
            print("powerup maxed out");
            deselectButton();
        }
    }

    /// <summary>
    /// Equips the item by storing its number in "customization_&lt;asset&gt;", marks it owned and
    /// removes it from the ad prizes. It then redraws the character and plays the feedback
    /// animation. Money is not touched here: ClickPopUp charges for bought items, while ad prizes
    /// come free.
    /// </summary>
    private void comprarItem() {
        Persistence.Instance.SetStringInSlot("customization_" + assetIdCompra, strNumeroCompra, -1);
        Persistence.Instance.SetIntInSlot("levelowned_" + assetIdCompra + "_" + strNumeroCompra, 1, -1);

        // An owned item can no longer be won from an ad.
        foreach (ItemToWinData item in itemsToWin) {
            if (item.groupName == assetIdCompra && item.id.ToString() == strNumeroCompra) {
                item.probability = 0;
            }
        }

        updateGemsonaView("customization");

        buyFeedbackAnimationMC.gameObject.SetActive(true);
        buyFeedbackAnimationMC.setSequence("enter", false, true);

        soundManager.playSound(soundManager.confirmBuy);

        // Reportando achievements
        if(assetIdCompra == "earth") {
            if(strNumeroCompra == "4") { // Camiseta
                AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_BUY_STEVENTSHIRT, 100);
            } else if(strNumeroCompra == "15") { // Lentes
                AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_BUY_GARNETGLASSES, 100);
            }
        }
    }


    /// <summary>
    /// Finds a Text in textContainer whose name has the same prefix before the first underscore as
    /// nombreMC, or null. Names without an underscore all share the empty prefix.
    /// </summary>
    private Text getTextFieldFromContainer(string nombreMC) {
        Text[] t = textContainer.GetComponentsInChildren<Text>();
        foreach(Text txt in t) {
            if (getName(txt.name) == getName(nombreMC)) {
                return txt;
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the part before the first underscore: "accept_btn_clip" gives "accept". A name
    /// without an underscore gives an empty string, which matches neither popup button.
    /// </summary>
    private string getName(string nombre) {
        string s;
        if (nombre.IndexOf("_") != -1) {
            s = nombre.Substring(0, nombre.IndexOf("_"));
        } else {
            s = string.Empty;
        }
        return s;
    }

    /// <summary>
    /// Dresses mcGemsona from Persistence. "customization" applies the stored
    /// "customization_&lt;asset&gt;" symbol for every asset id. "shop" applies only the
    /// "shop_&lt;itemToShow&gt;" preview that OnBtnClicked stores, so the other parts keep their
    /// current look. The stored color is then reapplied, and the asset is passed to SetColorId only
    /// for uniform or hair previews.
    /// </summary>
    private void updateGemsonaView(string sequence, string itemToShow = "") {

        Debug.Log("updateGemsonaView("+sequence+","+itemToShow+")");

        // Si es customization, tienen que tener los avatares
        if (sequence == "customization") {
            foreach (var item in assetsIds.Values)
            {
                string nroItem = Persistence.Instance.GetStringInSlot(sequence + "_" + item,-1,string.Empty);
                mcGemsona.setSymbol(item, nroItem);
            }
        } else if (sequence == "shop") {
            foreach (var item in assetsIds.Values)
            {
                if (item == itemToShow)
                {
                    string nroItem = Persistence.Instance.GetStringInSlot(sequence + "_" + item, -1, string.Empty);
                    Debug.Log("setSymbol("+item+","+nroItem+")");
                    mcGemsona.setSymbol(item, nroItem);
                }
            }
        }

        // Colores:
        bool isShop = true;
        string color = Persistence.Instance.GetStringInSlot( "customization_" + "color" ,-1,string.Empty );

        if ( itemToShow == string.Empty ) {
            CharacterCustomizationManager.SetColorId(bodyType, color,
                                                     mcGemsona, isShop);
        }
        else if (itemToShow == "uniform" || itemToShow == "hair"){
            CharacterCustomizationManager.SetColorId(bodyType, color,
                                                     mcGemsona, isShop, null, itemToShow);
        }
        else {
            CharacterCustomizationManager.SetColorId(bodyType, color,
                                                     mcGemsona, isShop);
        }
    }

    /// <summary>
    /// Returns the text between the first and last underscore, or everything after the only one:
    /// "slot_2_clip" and "slot_2" both give "2".
    /// </summary>
    private string getNroFromString(string temp) {
        string s;
                
        if (temp.IndexOf("_") != temp.LastIndexOf("_")) {
            s = temp.Substring(temp.IndexOf("_") + 1, temp.LastIndexOf("_") - temp.IndexOf("_") - 1);
        } else {
            s = temp.Substring(temp.IndexOf("_") + 1, temp.Length - temp.IndexOf("_") - 1);
        }
        return s;
    }

    /// <summary>
    /// For each item group, sets up as many buttons as getShopItemsAmount counts. Every "_txt"
    /// child gets a Unity Text clone from textContainer, filled from itemsToShow, and the button Id
    /// becomes the first value of its item JSON object. A group with fewer items than the three
    /// authored buttons hides the extras. The running total cantidadButtones keeps the itemsToShow
    /// offset.
    /// </summary>
    private void setButtonsText() {
        int cantidadButtones = 0;
        for (int i = 0; i < tabList.Count; i++) {
            for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                UIButtonGroup uiBtnGroup = tabList[i].elementosTab[j].GetComponent<UIButtonGroup>();
                if (uiBtnGroup != null) {
                    string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
                    int cantButtons = getShopItemsAmount(getPositionInJson(bgName));

                    if (cantButtons > 0) {
                        for (int k = 0; k < cantButtons; k++) {

                            UIButton uiBtn = uiBtnGroup.GroupItemButtons[k];

                            Transform[] tArr = uiBtn.GetComponentsInChildren<Transform>(); 
                            foreach(Transform t in tArr) {
                                if (t.name.Contains("_txt")) {
                                    searchTextfieldInContainer(t.gameObject, uiBtnGroup, (cantidadButtones + k));
                                }
                            }

                            // [0] reads the item object's first property by position, which must
                            // be its id, because getPriceByItemNumber matches button Ids against
                            // the "id" key.
                            uiBtn.setId(itemsToShow[k + cantidadButtones][0].ToString());
                        }

                        // Se suben todos los botones del array por el numero de items que tocan por full screen
                        // Y se guardan botones de sobra
                        if (cantButtons < cantBotonesEnFlash) {
                            hideButtons(uiBtnGroup, cantButtons);
                        }

                        cantidadButtones += cantButtons;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Freezes tab clips on "locked_idle". nro is shifted to 1-based, and clips are matched by
    /// whether their name contains that number, so 1 also matches names containing 10 or 11.
    /// </summary>
    private void blockTab(string tabName, int nro) {
        nro++;
        var moviesClip = UITabs.GetComponentsInChildren<GAFMovieClip>();
        foreach (var mc in moviesClip) {
            if (mc.name.Contains(nro.ToString())) {
                mc.settings.playAutomatically = false;
                mc.settings.wrapMode = GAFWrapMode.Once;
                UIButton btn = mc.GetComponentInChildren<UIButton>();
                btn.playAutomatically = false;
                mc.setSequence("locked_idle", true);
            }
        }
    }

    /// <summary>
    /// Deactivates the clip of every button at index cantBotonesFree or later.
    /// </summary>
    private void hideButtons(UIButtonGroup butonGroup, int cantBotonesFree) {
        for (int i = 0; i < butonGroup.GroupItemButtons.Count; i++) {
            if (i >= cantBotonesFree) {
                butonGroup.GroupItemButtons[i].MC.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds OnBtnClicked to every item group. lastUiBtnGroup is overwritten on every element, null
    /// included, so posButtongroup is read from the last element of the last tab. It stays 0 when
    /// that element has no UIButtonGroup.
    /// </summary>
    private void setButtonsListeners() {
        UIButtonGroup lastUiBtnGroup = null;
        for (int i = 0; i < tabList.Count; i++) {
            for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                UIButtonGroup uiBtnGroup = tabList[i].elementosTab[j].GetComponent<UIButtonGroup>();
                if (uiBtnGroup != null) {
                    uiBtnGroup.setListenersBotones();
                    uiBtnGroup.AddOnSelectedCallback(OnBtnClicked);
                }

                lastUiBtnGroup = uiBtnGroup;
            }
        }

        getButtonGroupPosition(lastUiBtnGroup);
    }

    /// <summary>
    /// Returns the nearest ancestor MovieClip whose name contains buttonsName, or null.
    /// </summary>
    private GameObject getButtonParent(UIButton uiBtn, string buttonsName) {
        GameObject ret = null;
        // Obtenemos el padre de Unity para poder cambiar el index del mismo
        MovieClip[] mc_arr = uiBtn.GetComponentsInParent<MovieClip>();
        foreach (MovieClip mc in mc_arr) {
            if (mc.name.Contains(buttonsName)) {
                ret = mc.gameObject;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Handles a shop button click by its current sequence. A button that is not locked,
    /// unaffordable or owned opens the purchase popup, but only if it sits in the visible window
    /// and was not the button pressed when a drag began. The pending-purchase fields are filled,
    /// the character previews the item, and the popup gets title, icon, price, stock and
    /// description. An owned button is equipped at once; a locked or unaffordable one only plays a
    /// sound.
    /// </summary>
    private void OnBtnClicked(UIButtonGroup uiBtnGroup, UIButton uiBtn) {
        print("ID: " + uiBtn.Id);
        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);

        // Earth groups use distanceEarth, power-up groups distancePowerUp and the rest distance.
        // The same choice recurs in createButton, OnBtnNavClickedScroll and setExtraButtonsMask.
        if(!bgName.Contains("powerup") && !bgName.Contains("earth")) {
            uiBtnGroupDistance = distance;
        }else if(!bgName.Contains("powerup")) {
            uiBtnGroupDistance = distanceEarth;
        } else {
            uiBtnGroupDistance = distancePowerUp;
        }

        // The visible window starts at round(normalized scroll × (buttons − 3)). With 7 buttons at
        // scroll 0.5 it starts at 2 and covers positions 2, 3 and 4.
        float tamMask = (uiBtnGroup.GroupItemButtons.Count-cantBotonesEnFlash) * uiBtnGroupDistance;

        // Estos son los 3 iconos que se ven en pantalla.
        int posInicialMask = 0;
        int posFinalMask = 0;
        bool contieneScroll = true;
        
        if(uiBtnGroup.ScrollRect != null) {
            posInicialMask = (int)Mathf.Round(uiBtnGroup.ScrollRect.horizontalNormalizedPosition * tamMask / uiBtnGroupDistance);
            posFinalMask = posInicialMask + cantBotonesEnFlash;
        } else {
            contieneScroll = false;
        }
        
        int posBotonActual = 0;
        int nroValue = 0;

        if (uiBtn.name.Contains(uiBtnGroup.buttonsName)) {
            // The button's index is its parent's x divided by the spacing, so a parent at x 800
            // with spacing 200 gives index 4. Buttons not named like the group's buttons are
            // resolved through getButtonParent.
            posBotonActual = (int)Mathf.Round(uiBtn.transform.parent.localPosition.x / uiBtnGroupDistance);
        } else { 
            // Obtenemos el padre de Unity para poder cambiar el index del mismo
            GameObject currentButtonParent = getButtonParent(uiBtn, uiBtnGroup.buttonsName);
            posBotonActual = (int)Mathf.Round(currentButtonParent.transform.localPosition.x / uiBtnGroupDistance);
        }

        string nroItem = uiBtn.Id;

        #region Aca se hace la magia para que se pueda ver un popup para cada item, con sus respectivos contenidos
        // Si los botones estan aprobados para su mascara, estan locked = false y tienen plata.
        // Y si el botón donde clickeaste no es el botón que estás dragueando.
        if (!uiBtn.returnSequence().Contains("locked") && !uiBtn.returnSequence().Contains("notenoughmoney") && !uiBtn.returnSequence().Contains("owned")) {
            // A group without a ScrollRect accepts clicks on any of its buttons.
            if (( (posBotonActual < posFinalMask) && (posBotonActual >= posInicialMask) ) || (!contieneScroll) ) {
                // BotonPressedForDrag is set by OnDrag, so releasing a button after dragging the
                // strip does not open the popup.
                if (int.Parse(uiBtn.Id) != uiBtnGroup.BotonPressedForDrag) {

                    shopPopUpMC.callEnter();
                    panelPopUp.SetActive(true);
                    onBackButtonPressed = CancelBuy;

                    // Posicionar la mano en el popup del tutorial.
                    if (tutorMC != null) {
                        // The tutorial hand is reparented to the popup's accept button, shifted
                        // half its size right and down, and brought in front.
                        manoTutor.transform.localPosition = Vector3.zero;
                        manoTutor.transform.SetParent(GameObjectUtils.FindChild(shopPopUpMC.gameObject, "accept_btn_clip").transform);

                        float x = manoTutor.GetComponent<RectTransform>().sizeDelta.x;
                        float y = manoTutor.GetComponent<RectTransform>().sizeDelta.y;
                        manoTutor.transform.localPosition = Vector3.zero;
                        manoTutor.transform.localPosition += new Vector3(x / 2, y / -2, -100);

                        panelTutor.center = new Vector3(0, 200, 0);
                    }

                    showAds_btn.SetActive(false);

                    soundManager.playSound(soundManager.buyElement);
                    popupCollider.enabled = true;

                    string assetId = string.Empty;
                    // An unknown group name leaves assetId null, since TryGetValue sets the out
                    // value to its default.
                    assetsIds.TryGetValue(uiBtnGroup.buttonGroupName, out assetId);
                    // The preview number is stored under "shop_<asset>" and read back by
                    // updateGemsonaView("shop") and by nroCompraPersistence below.
                    Persistence.Instance.SetStringInSlot("shop_" + assetId, uiBtn.Id);
                    updateGemsonaView("shop", assetId);

                    uiBtnGroupToDeselect = uiBtnGroup;
                    strNumeroCompra = uiBtn.Id;
                    assetIdCompra = assetId;
                    uiBtnCompra = uiBtn;

                    int nroCompraPersistence = int.Parse(Persistence.Instance.GetStringInSlot("shop_" + assetId, -1, string.Empty));

                    // Titles prefer a body-type-specific text and fall back to the generic one.
                    // Power-ups always use "shop_powerup_<n>".
                    string strTitle = Texts.Instance.GetText("item_" + assetIdCompra + "_" + strNumeroCompra + "_" + bodyType + "_name");
                    if (strTitle == string.Empty) {
                        strTitle = Texts.Instance.GetText("item_" + assetIdCompra + "_" + strNumeroCompra + "_generic_name");
                    }
                    if (assetIdCompra == "powerup") {
                        strTitle = Texts.Instance.GetText("shop_powerup_" + strNumeroCompra);
                    }
                    setTitleText(strTitle);

                    uiBtn.GetComponentInChildren<MovieClip>().setSequence("selected_idle", false, true);
                    GameObjectUtils.FindChild(shopPopUpMC.gameObject, "shopPopupIcon").GetComponent<MovieClip>().setSequence(assetId + "_" + uiBtn.Id, false, true);

                    Text[] txtArr = uiBtn.GetComponentsInChildren<Text>();

                    if (uiBtnGroup.buttonGroupName.Contains("powerup")) {
                        foreach(Text t in txtArr) {
                            if (t.name.Contains("packCant")) {
                                // The pack text reads either "x5" or "5"; a leading x or X is cut
                                // off. getCantPackPos then gives the pack's index, so pack 5 of a
                                // power-up whose cantPack is [1, 5, 10] shows the icon sequence
                                // "powerup_<id>_pack_2".
                                if (t.text.IndexOf("x") != -1 || t.text.IndexOf("X") != -1) {
                                    cantPowerUpCompra = int.Parse(t.text.Substring(1, t.text.Length - 1));
                                } else {
                                    cantPowerUpCompra = int.Parse(t.text);
                                }

                                int posArrayPowerupPack = getCantPackPos(int.Parse(strNumeroCompra), cantPowerUpCompra);
                                posArrayPowerupPack++;

                                GameObjectUtils.FindChild(shopPopUpMC.gameObject, "shopPopupIcon").GetComponent<MovieClip>().setSequence(assetId + "_" + uiBtn.Id + "_pack_" + posArrayPowerupPack.ToString(), false, true);
                            }
                        }
                    }

                    // The price is parsed from the button's first "precio" text, written earlier
                    // by setCantPack or crearTextfield. The loop stops after that text.
                    foreach (Text t in txtArr) {
                        if (t.name.Contains("precio")) {
                            precioCompra = float.Parse(t.text);
                            Text[] tarr = shopPopUpMC.GetComponentsInChildren<Text>();

                            foreach(Text txt in tarr) {
                                if (txt.name.Contains("precioPopUp_txt")) {
                                    txt.text = precioCompra.ToString(); ;
                                }

                                if (txt.name.Contains("cantPopUp_txt")) {
                                    if (uiBtnGroup.buttonGroupName.Contains("powerup")) {
                                        // Power-ups show their current stock from
                                        // "levelowned_powerup_<n>"; other items show an empty
                                        // count.
                                        string strLevelOwnedPersistence = "levelowned_" + assetId + "_" + nroCompraPersistence;
                                        nroValue = Persistence.Instance.GetIntInSlot(strLevelOwnedPersistence, -1, 0);
                                        txt.text = nroValue.ToString();
                                    } else {
                                        txt.text = string.Empty;
                                    }
                                    
                                }

                                string strDescription = string.Empty;
                                if (txt.name.Contains("description_txt")) {

                                    if (uiBtnGroup.buttonGroupName.Contains("powerup")) {
                                        strDescription = Texts.Instance.GetText("shop_powerup_" + strNumeroCompra + "_description");
                                        txt.text = strDescription;
                                    } else {
                                        strDescription = Texts.Instance.GetText("item_" + assetIdCompra + "_" + strNumeroCompra + "_" + bodyType + "_description");
                                        if (strDescription == string.Empty) {
                                            strDescription = Texts.Instance.GetText("item_" + assetIdCompra + "_" + strNumeroCompra + "_generic_description");
                                        }
                                        txt.text = strDescription;
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        } else if (uiBtn.returnSequence().Contains("owned")) {
            // Si el botón está owned, solo cambiamos el vestuario entero
            string assetId = string.Empty;
            assetsIds.TryGetValue(uiBtnGroup.buttonGroupName, out assetId);
            strNumeroCompra = uiBtn.Id;
            assetIdCompra = assetId;

            soundManager.playSound(soundManager.buyElement);
            Persistence.Instance.SetStringInSlot("customization_" + assetIdCompra, strNumeroCompra);
            updateGemsonaView("customization");
        } else if (uiBtn.returnSequence().Contains("locked") || uiBtn.returnSequence().Contains("notenoughmoney")) {
            Debug.Log("LOCKED");
            soundManager.playSound(soundManager.lockedButton);
        }
        #endregion
    }

    /// <summary>
    /// Adds ClickPopUp to every "_clip" node whose name contains "accept" or "cancel"; each of
    /// those nodes must have a UIButton.
    /// </summary>
    private void setPopUpListeners() {
        Transform[] tarr = shopPopUp.GetComponentsInChildren<Transform>();
        foreach(Transform t in tarr) {
            if (t.name.Contains("accept") || t.name.Contains("cancel")) {
                if (t.name.Contains("_clip")) {
                    t.GetComponent<UIButton>().AddOnClickCallback(ClickPopUp);
                }
            }
        }    
    }

    /// <summary>
    /// Adds ClickPostAdsPopUp to the accept clip of the reward popup.
    /// </summary>
    private void setPopUpPostAdsListeners()
    {
        Transform[] tarr = postAdsPopup.GetComponentsInChildren<Transform>();
        foreach (Transform t in tarr)
        {
            if (t.name.Contains("accept") && t.name.Contains("_clip"))
            {
                t.GetComponent<UIButton>().AddOnClickCallback(ClickPostAdsPopUp);
            }
        }
    }

    /// <summary>
    /// Returns the index of the pack size within the cantPack array of powerup nroCompra, or 0
    /// when it does not list it.
    /// </summary>
    private int getCantPackPos(int nroCompra, int cantPowerupCompra) {
        int jsonPosition = getPositionInJson("powerup");

        int cantPowerupsInJson = (Config.Instance.GetItem("items", -1)[jsonPosition][1].Count);
        int nroBotonInJson = 0;
        int cantPackBotonInJson = 0;

        for (int i = 0; i < cantPowerupsInJson; i++) {
            cantPackBotonInJson = Config.Instance.GetItem("items", -1)[jsonPosition][1][i]["cantPack"].Count;
            for (int j = 0; j < cantPackBotonInJson; j++) {
                // Both the pack size and the power-up id must match, so the same size listed by
                // another power-up is ignored.
                if (cantPowerupCompra == int.Parse(Config.Instance.GetItem("items", -1)[jsonPosition][1][i]["cantPack"][j].ToString()) && nroCompra == int.Parse(Config.Instance.GetItem("items", -1)[jsonPosition][1][i]["id"].ToString())) {
                    nroBotonInJson = j;
                    break;
                }
            }
        }
        return nroBotonInJson;
    }

    /// <summary>
    /// Returns the index of the config group whose first value equals str, or 0 when none does, so
    /// an unknown name falls back to the first group.
    /// </summary>
    private int getPositionInJson (string str) {
        int i = 0;

        for (int j = 0; j < (Config.Instance.GetItem("items", -1)).Count; ++j ) {
            if ((Config.Instance.GetItem("items", -1))[j][0].ToString() == str ) {
                i = j;
                break;
            }
        }

        return i;
    }

    /// <summary>
    /// For every item group, gives each shown button its icon prefab, item symbol, body-type symbol
    /// and level clip state. It passes k plus the running offset stepValue as the itemsToShow
    /// index.
    /// </summary>
    private void setIconsForButtons() {
        int stepValue = 0;

        for (int i = 0; i < tabList.Count; i++) {
            for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                UIButtonGroup buttonGroup = tabList[i].elementosTab[j].GetComponent<UIButtonGroup>();
                if (buttonGroup != null) {
                    int cant = getShopItemsAmount(getPositionInJson(getStringFromBgName(buttonGroup.buttonGroupName)));

                    for (int k = 0; k < cant; k++) {
                        UIButton uiBtn = buttonGroup.GroupItemButtons[k];
                        if ((k + stepValue) < itemsToShow.Count) {
                            loadButtonsIcons(buttonGroup, uiBtn);

                            SetIcon(buttonGroup, k, (k + stepValue));
                            buttonGroup.GroupItemButtons[k].MC.setSymbol("iconfull", bodyType);
                            setPowerUpLevel(buttonGroup, uiBtn, k);
                        }
                    }

                    stepValue += cant;
                }
            }
        }
    }

    /// <summary>
    /// For the power-up group only, names each button's icon symbol
    /// "powerup_&lt;i&gt;_pack_&lt;j&gt;", both 1-based, in config order. Two power-ups with three
    /// costs each give six names, and the group must not have more buttons than names.
    /// </summary>
    private void setIconsForPowerUpButtons(UIButtonGroup uiBtnGroup) {
        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);

        List<string> arrPowerup = new List<string>();

        int jsonPosition = getPositionInJson("powerup");

        int cantPowerupsInJson = (Config.Instance.GetItem("items", -1)[jsonPosition][1].Count);
        int cantBotonesPowerupJson = 0;

        if (bgName.Contains("powerup")) {
            for (int i = 0; i < cantPowerupsInJson; i++) {
                cantBotonesPowerupJson = Config.Instance.GetItem("items", -1)[jsonPosition][1][i]["cost"].Count;

                for (int j = 0; j < cantBotonesPowerupJson; j++) {
                    arrPowerup.Add("powerup_" + (i + 1).ToString() + "_pack_" + (j + 1).ToString());
                }
            }

            for (int i = 0; i < uiBtnGroup.GroupItemButtons.Count; i++) {
                UIButton uiBtn = uiBtnGroup.GroupItemButtons[i];
                uiBtn.MC.setSymbol(uiBtnGroup.mcInsideButtonName, arrPowerup[i]);
            }
        }
    }

    /// <summary>
    /// Sets the button's inner symbol to the item's first value, then plays
    /// "&lt;asset&gt;_&lt;id&gt;", such as "hair_7", on the GAF clips whose parent name contains
    /// mcInsideButtonName, which is the icon loaded by loadButtonsIcons.
    /// </summary>
    private void SetIcon(UIButtonGroup buttonGroup, int buttonIdx, int nroItem) {
        string bgName = getStringFromBgName(buttonGroup.buttonGroupName);
        string btnNro = itemsToShow[nroItem][0].ToString();
        UIButton uiBtn = buttonGroup.GroupItemButtons[buttonIdx];

        uiBtn.MC.setSymbol(buttonGroup.mcInsideButtonName, btnNro);

        GAFMovieClip[] gft_arr = uiBtn.GetComponentsInChildren<GAFMovieClip>();
        foreach (var gft in gft_arr) {
            if (gft.transform.parent.name.Contains(buttonGroup.mcInsideButtonName)) {
                gft.setSequence(bgName + "_" + btnNro, true);
            }
        }
    }

    /// <summary>
    /// Clones every template in textContainer whose name equals the GAF text object's name and
    /// hands the copy to crearTextfield.
    /// </summary>
    private void searchTextfieldInContainer(GameObject gafTextGameObject, UIButtonGroup uiBtnGroup, int nroItemToShow) {
        Text[] t = textContainer.GetComponentsInChildren<Text>();
        foreach(Text txt in t) {
            if (txt.name == gafTextGameObject.name) {
                GameObject textFieldGenerado = GameObject.Instantiate(txt.gameObject);
                textFieldGenerado.name = txt.name;
                crearTextfield(textFieldGenerado.GetComponentInChildren<Text>(), gafTextGameObject, uiBtnGroup, nroItemToShow);
            }
        }
    }

    /// <summary>
    /// Places the Unity Text copy over the GAF text. Its size is the GAF atlas rect times the GAF
    /// object's scale, so 120 wide at scale 1.5 gives 180. It takes the GAF text's parent, x and y,
    /// keeps its own z, and the GAF text is hidden. Prices take the first element when cost is an
    /// array, as it is for power-ups; setCantPack later overwrites them per pack. Names prefer a
    /// body-type text key with a generic fallback.
    /// </summary>
    private void crearTextfield(Text text, GameObject textGameObject, UIButtonGroup uiBtnGroup, int nroItemToShow) {
        float posZ = text.transform.localPosition.z;
        float posY = textGameObject.transform.localPosition.y;
        float posX = textGameObject.transform.localPosition.x;
        float width = 100f;
        float height = 50f;

        if (textGameObject != null) {
            // ABAJO TIENE "LOCALSCALE" PORQUE HAY QUE SACAR EL OVERRIDE QUE TIRA UNITY AL VALOR ORIGINAL DEL OBJETO
            // ESTO UNITY LO HACE PORQUE TIENE UN COMPONENT QUE AUTOESCALA STRINGS.

            width = textGameObject.GetComponent<GAFObject>().serializedProperties.atlasTextureRect.width * textGameObject.transform.localScale.x;
            height = textGameObject.GetComponent<GAFObject>().serializedProperties.atlasTextureRect.height * textGameObject.transform.localScale.y;
        }

        // El posX es igual al de su parent, porque siempre van a tener el mismo.
        // Lo unico que varia el grupo desde el que se inicializan estos textos.

        text.rectTransform.sizeDelta = new Vector2(width, height);

        text.transform.SetParent(textGameObject.transform.parent);
        text.rectTransform.pivot = new Vector2(0, 1);
        text.transform.localPosition = new Vector3(posX, posY, posZ);
        text.transform.localScale = new Vector3(1, 1, 1);
        textGameObject.SetActive(false);

        if (nroItemToShow < itemsToShow.Count) {
            if (text.name.Contains("precio")) {
                if ((itemsToShow[nroItemToShow][1]).IsArray) {
                    text.text = (itemsToShow[nroItemToShow][1][0]).ToString();
                } else {
                    text.text = (itemsToShow[nroItemToShow][1]).ToString();
                }
            } else if (text.name.Contains("itemName")) {
                string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
                if (bgName != "powerup") {
                    string itemName = Texts.Instance.GetText("item_" + bgName + "_" + itemsToShow[nroItemToShow][0] + "_" + bodyType + "_name");
                    if (itemName == string.Empty) {
                        itemName = Texts.Instance.GetText("item_" + bgName + "_" + itemsToShow[nroItemToShow][0] + "_generic_name");
                    }
                    text.text = itemName;
                } else {
                    text.text = Texts.Instance.GetText("shop_powerup_" + itemsToShow[nroItemToShow][0]);
                }
            }
        }

        // Ajustar tamaño de textos si tiene el asset "TextScript".
        TextScript txtScript = text.gameObject.GetComponent<TextScript>();
        // A TextScript on the copy is given the hidden GAF text's MeshRenderer as its referencia.
        if (txtScript != null) {
            MeshRenderer containerRenderer = textGameObject.GetComponent<MeshRenderer>();
            if (containerRenderer != null) {
                txtScript.referencia = containerRenderer;
            }
        }
    }

    /// <summary>
    /// Returns what follows the first underscore: "bg_powerup" gives "powerup". With no underscore
    /// it returns an empty string.
    /// </summary>
    private string getStringFromBgName(string nombre) {
        string s = string.Empty;
        if (nombre.IndexOf("_") != -1) {
            s = nombre.Substring(nombre.IndexOf("_") + 1, nombre.Length - nombre.IndexOf("_") - 1);
        }
        return s;
    }

    /// <summary>
    /// Walks config "items" group by group. A customization item with a nonzero cost is shown when
    /// it has no "bodytypes" key, or once for each "bodytypes" entry equal to bodyType. Power-ups
    /// are shown once per entry of their cost array. Every shown entry is also offered to
    /// addToItemsToWin, and each group then gets createButton for its items beyond the three
    /// authored buttons.
    /// </summary>
    private void getAllButtons() {
        itemsToShow = new List<JsonData>();
        itemsToWin = new List<ItemToWinData>();

        int cantItemToShow = 0;
        int cantGroups = (Config.Instance.GetItem("items", -1)).Count;
        string bgName = string.Empty;
        for (int i = 0; i < cantGroups; i++) {
            bgName = (Config.Instance.GetItem("items", -1))[i][0].ToString();
            int cantItemsInJson = (Config.Instance.GetItem("items", -1)[i][1].Count);
            int cantButtons = getShopItemsAmount(getPositionInJson(bgName));

            for (int j = 0; j < cantItemsInJson; j++) {
                if (bgName != "powerup") {
                    if (int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["cost"].ToString()) != 0) {

                        string nroInJson = getTextFromJson(j, bgName, "bodytypes");

                        System.Collections.ArrayList bodyTypeitemArr = new System.Collections.ArrayList();

                        if (nroInJson != "not_found") {
                            // The "bodytypes" array is read from the group index returned by
                            // getTextFromJson, which is group i when group names are unique.
                            for (int cantArrayBodyType = 0; cantArrayBodyType < Config.Instance.GetItem("items", -1)[int.Parse(nroInJson)][1][j]["bodytypes"].Count; cantArrayBodyType++) {
                                bodyTypeitemArr.Add(Config.Instance.GetItem("items", -1)[int.Parse(nroInJson)][1][j]["bodytypes"][cantArrayBodyType].ToString());
                            }

                            foreach (var b in bodyTypeitemArr) {
                                // An item that lists bodyType twice is added twice.
                                if ((string)b == bodyType) {
                                    itemsToShow.Add(Config.Instance.GetItem("items", -1)[i][1][j]);
                                    cantItemToShow++;

                                    addToItemsToWin(j, i, bgName, int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["id"].ToString()));
                                }
                            }
                        } else {
                            itemsToShow.Add(Config.Instance.GetItem("items", -1)[i][1][j]);
                            cantItemToShow++;

                            addToItemsToWin(j, i, bgName, int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["id"].ToString()));
                        }
                    }
                } else {
                    for (int k = 0; k < Config.Instance.GetItem("items", -1)[i][1][j]["cost"].Count; k++) {
                        itemsToShow.Add(Config.Instance.GetItem("items", -1)[i][1][j]);
                        cantItemToShow++;
                        addToItemsToWin(j, i, bgName, int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["id"].ToString()));
                    }
                }
            }

            // Only three buttons per group are authored. 7 shown items produce 4 clones, named
            // buttonShop_4 to buttonShop_7; 3 shown items produce none but still measure the spacing.
            int cantBotonesADuplicar = cantButtons - cantBotonesEnFlash;

            if (cantBotonesADuplicar >= 0) {
                createButton(cantBotonesADuplicar, getButtonGroupFromName(bgName));
            }

            cantItemToShow = 0;
        }
    }

    /// <summary>
    /// Only items with a positive probabilityAdPrize that are not owned when the screen starts can
    /// be won from an ad; comprarItem and comprarPowerup take out one bought later.
    /// </summary>
    private void addToItemsToWin(int j, int i, string groupName, int id) {
        // Called once per shown entry, so a power-up with three pack costs adds three entries with
        // the same id, and its probability counts three times in selectRandomItem. A won
        // power-up's cost is stored as 0, while items keep their config cost.
        string nroInJson = getTextFromJson(j, groupName, "probabilityAdPrize");

        if (nroInJson != "not_found" && int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["probabilityAdPrize"].ToString()) > 0) {
            ItemToWinData item = new ItemToWinData(groupName, id, float.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["probabilityAdPrize"].ToString()), groupName == "powerup" ? 0 : int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["cost"].ToString()));

            if (Persistence.Instance.GetIntInSlot("levelowned_" + groupName + "_" + id, -1, 0) == 0) {
                itemsToWin.Add(item);
            }
        }
    }

    /// <summary>
    /// Counts the buttons a group needs. Customization items count when they have a nonzero cost
    /// and either lack "bodytypes" or list bodyType in it. For power-ups, each nonzero entry of the
    /// cost array counts, so costs [50, 0, 200] count as 2.
    /// </summary>
    private int getShopItemsAmount(int posInJson) {
        int cantShopItems = 0;
        bool contieneBodyTypes;

        for (int j = 0; j < Config.Instance.GetItem("items", -1)[posInJson][1].Count; ++j) {
            contieneBodyTypes = false;

            if (Config.Instance.GetItem("items", -1)[posInJson][0].ToString() != "powerup") {
                if (int.Parse(Config.Instance.GetItem("items", -1)[posInJson][1][j]["cost"].ToString()) != 0) {
                    foreach ( var key in (Config.Instance.GetItem("items", -1)[posInJson][1][j].Keys)) {
                        if (key.Contains("bodytypes")) {
                            contieneBodyTypes = true;
                            break;
                        }
                    }

                    if (contieneBodyTypes) {
                        for (int k = 0; k < Config.Instance.GetItem("items", -1)[posInJson][1][j]["bodytypes"].Count; ++k) {
                            if (Config.Instance.GetItem("items", -1)[posInJson][1][j]["bodytypes"][k].ToString() == bodyType) {
                                cantShopItems++;
                                break;
                            }
                        }
                    } else {
                        cantShopItems++;
                    }
                }
            } else {
                for (int l = 0; l < Config.Instance.GetItem("items", -1)[posInJson][1][j]["cost"].Count; l++) {
                    if (int.Parse(Config.Instance.GetItem("items", -1)[posInJson][1][j]["cost"][l].ToString()) != 0) {
                        cantShopItems++;
                    }
                }
            }
        }

        return cantShopItems;
    }

    /// <summary>
    /// Finds the index of the last group whose "group" value equals bgName, or 0 when none does. It
    /// returns that index as a string when that group's item nroBoton has searchedKey, and
    /// "not_found" otherwise.
    /// </summary>
    private string getTextFromJson(int nroBoton, string bgName, string searchedKey) {
        int jsonPosition = 0;

        for (int i = 0; i < Config.Instance.GetItem("items", -1).Count; i++) {
            if (bgName == Config.Instance.GetItem("items", -1)[i]["group"].ToString())
            {
                jsonPosition = i;
            }
        }

        foreach (var key in (Config.Instance.GetItem("items", -1)[jsonPosition][1][nroBoton].Keys)) {
            if (key == searchedKey) {
                return jsonPosition.ToString();
            }
        }

        return "not_found";
    }

    /// <summary>
    /// Returns the first item group whose buttonGroupName contains groupName, or null.
    /// </summary>
    private UIButtonGroup getButtonGroupFromName(string groupName) {
        for (int i = 0; i < tabList.Count; i++) {
            for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                UIButtonGroup uiBtnGroup = tabList[i].elementosTab[j].GetComponent<UIButtonGroup>();
                if (uiBtnGroup.buttonGroupName.Contains(groupName)) {
                    return uiBtnGroup;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The spacing is the absolute x difference between the parents of the first two buttons, so
    /// the group needs at least two buttons.
    /// </summary>
    private float getDistanceBetweenButtons(UIButtonGroup uiBtnGroup) {
        GameObject btn1 = uiBtnGroup.GroupItemButtons[0].gameObject;
        GameObject btn2 = uiBtnGroup.GroupItemButtons[1].gameObject;

        return Mathf.Abs (btn1.transform.parent.localPosition.x - btn2.transform.parent.localPosition.x);
    }

    private float getPosXFirstbutton(UIButtonGroup uiBtnGroup) {
        GameObject btn1 = uiBtnGroup.GroupItemButtons[0].gameObject;

        return btn1.transform.parent.localPosition.x;
    }

    private float getPosYBotones(GameObject buttonParent, string buttonName) {
        float posY = 0;

        Transform[] tarr = buttonParent.GetComponentsInChildren<Transform>();
        foreach(Transform t in tarr) {
            if (t.name.Contains(buttonName)) {
                posY = t.transform.localPosition.y;
                break;
            }
        }

        return posY;
    }

    /// <summary>
    /// Clones cant buttons from the template matching the group's kind: buttonShopContainer 0 for
    /// earth, 1 for uniform, hair and weapon, 2 for power-ups. They go under the parent of the
    /// group's last GAF object named like its buttons. Clones continue the row at the measured
    /// spacing after the three authored ones, at y 0, and each is registered with the group through
    /// its buttonMask clip.
    /// </summary>
    private void createButton(int cant, UIButtonGroup uiBtnGroup) {
        Transform parentTransform = null;
        GameObject boton = null;

        string buttonName = uiBtnGroup.GetComponent<UIButtonGroup>().buttonsName;
        string mcInsideButtonName = uiBtnGroup.GetComponent<UIButtonGroup>().mcInsideButtonName;

        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);

        if (bgName == "earth") {
            boton = buttonShopContainer[0].GetComponentInChildren<MovieClip>().gameObject;
        } else if (bgName == "uniform" || bgName == "hair" || bgName == "weapon") {
            boton = buttonShopContainer[1].GetComponentInChildren<MovieClip>().gameObject;
        } else if (bgName == "powerup") {
            boton = buttonShopContainer[2].GetComponentInChildren<MovieClip>().gameObject;
        }

        GAFObject[] gafs = uiBtnGroup.GetComponentsInChildren<GAFObject>();
        foreach (var gaf in gafs) {
            if (gaf.name.Contains(buttonName)) {
                parentTransform = gaf.transform.parent;
            }
        }

        // distance, distanceEarth and distancePowerUp are set only here, so a kind whose groups
        // all have fewer than three items keeps 0. uniform, hair and weapon share distance, and
        // the last group measured sets it.
        if(!bgName.Contains("powerup") && !bgName.Contains("earth")) {
            distance = getDistanceBetweenButtons(uiBtnGroup);
        }else if(!bgName.Contains("powerup")) {
            distanceEarth = getDistanceBetweenButtons(uiBtnGroup);
        } else {
            distancePowerUp = getDistanceBetweenButtons(uiBtnGroup);
        }
        float posYBotones = 0;
        float posXPrimerBoton = getPosXFirstbutton(uiBtnGroup);

        if (boton != null) {
            for (int i = 0; i < cant; ++i) {
                GameObject btn = GameObject.Instantiate<GameObject>(boton);
                btn.transform.SetParent(parentTransform);
                btn.name = buttonName + "_" + (i + 1 + cantBotonesEnFlash);
                GameObject btnClip = btn.transform.GetChild(0).gameObject;
                btnClip.gameObject.name = buttonName + "_" + (i + 1 + cantBotonesEnFlash) + "_clip";

                if (MovieClip.IsMultiresFromObject(btn))
                {
                    btn.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                }
                else
                {
                    btn.transform.localScale = new Vector3(1, 1, 1);
                }
        
                if(!bgName.Contains("powerup") && !bgName.Contains("earth")) {
                    // With the first button at x 100 and a spacing of 250, the first clone (i = 0)
                    // goes to 100 + 250 × 3 = 850. Power-up clones start from 0 instead of the
                    // first button's x.
                    btn.transform.localPosition = new Vector3(posXPrimerBoton + distance * (cantBotonesEnFlash + i), posYBotones, 0);
                }else if(!bgName.Contains("powerup")) {
                    btn.transform.localPosition = new Vector3(posXPrimerBoton + distanceEarth * (cantBotonesEnFlash + i), posYBotones, 0);
                } else {
                    btn.transform.localPosition = new Vector3(distancePowerUp * (cantBotonesEnFlash + i), posYBotones, 0);
                }

                Transform[] t_arr = btnClip.GetComponentsInChildren<Transform>();
                foreach (Transform t in t_arr) {
                    if (t.name.Contains(buttonMaskName) && t.name.Contains("_clip")) {
                        btnClip = t.gameObject;
                        break;
                    }
                }
                
                // If no buttonMask "_clip" node is found, the clone's first child is registered
                // instead.
                uiBtnGroup.AddAndInitializeItemGroupButton(btnClip);
            }
        }
    }

    /// <summary>
    /// Customization buttons with a nonzero "levelowned_" key show "owned_idle" at the end of the
    /// frame. The power-up group is handed to checkOwnedPowerup.
    /// </summary>
    private void setButtonsOwned(UIButtonGroup uiBtnGroup) {
        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
        if(bgName == "powerup") {
            checkOwnedPowerup(uiBtnGroup);
        } else {
            foreach (UIButton uiBtn in uiBtnGroup.GroupItemButtons) {
                int btnId = int.Parse(uiBtn.Id);
                int nroValue = Persistence.Instance.GetIntInSlot("levelowned_" + bgName + "_" + btnId.ToString(), -1, 0);
                if (nroValue > 0) {
                    uiBtn.playAutomatically = false;
                    StartCoroutine(WaitAndSetButtonState(uiBtn, "owned_idle"));
                }
            }
        }
    }

    /// <summary>
    /// A power-up button shows owned once the stock for its Id reaches config "powerup_max_amount".
    /// All pack buttons of one power-up share the Id, because they come from the same item object,
    /// so they change together.
    /// </summary>
    private void checkOwnedPowerup(UIButtonGroup buttonGroup) {
        int maxValue = int.Parse(Config.Instance.GetItem("powerup_max_amount", -1).ToString());
        foreach (UIButton uiBtn in buttonGroup.GroupItemButtons) {
            int btnId = int.Parse(uiBtn.Id);
            int nroValue = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + btnId.ToString(), -1, 0);
            if (nroValue >= maxValue) {
                uiBtn.playAutomatically = false;
                uiBtn.MC.setSequence("owned_idle", true, true);
            }
        }
    }

    /// <summary>
    /// Powerup prices are read from each button's precio_txt. Owned buttons keep their owned look;
    /// a not-enough-money button that is affordable again goes back to init_idle.
    /// </summary>
    private void checkEnoughMoneyPowerup(UIButtonGroup buttonGroup) {
        foreach (UIButton uiBtn in buttonGroup.GroupItemButtons) {
            int btnId = int.Parse(uiBtn.Id);
            int nroValue = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + btnId.ToString(), -1, 0);
            
            int precio = 0;

            Text[] t_arr = uiBtn.GetComponentsInChildren<Text>();
            foreach (Text t in t_arr) {
                if (t.name.Contains("precio_txt")) {
                    precio = int.Parse(t.text);
                    break;
                }
            }

            // With 40 money a price of 50 shows notenoughmoney_idle; at 60 money the button goes
            // back to init_idle.
            if (precio > userMoney) {            
                uiBtn.playAutomatically = false;

                if (!uiBtn.MC.CurrentSequence.Contains("owned")) {
                    uiBtn.MC.setSequence("notenoughmoney_idle", true, true);
                }
            } else if (uiBtn.MC.CurrentSequence.Contains("notenoughmoney")) {
                uiBtn.MC.setSequence("init_idle", true, true);
            }
        }
    }

    /// <summary>
    /// For customization groups only, sets each not-yet-owned button to "notenoughmoney_idle" when
    /// its config price exceeds userMoney, and to "init_idle" otherwise, at the end of the frame.
    /// Owned buttons keep their owned state. An item priced 150 with 100 money is unaffordable.
    /// </summary>
    private void setEnoughMoney(UIButtonGroup uiBtnGroup) {
        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
        int nroValue = 0;
        if (bgName != "powerup") {
            foreach (UIButton uiBtn in uiBtnGroup.GroupItemButtons) {
                int btnId = int.Parse(uiBtn.Id);
                nroValue = getPriceByItemNumber(btnId, bgName);
                int levelOwned = Persistence.Instance.GetIntInSlot("levelowned_" + bgName + "_" + btnId.ToString(), -1, 0);
                if (levelOwned == 0) {
                    if (nroValue > userMoney) {
                        StartCoroutine( WaitAndSetButtonState(uiBtn, "notenoughmoney_idle"));
                    } else {
                        StartCoroutine( WaitAndSetButtonState(uiBtn, "init_idle"));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the sequence only after the current frame ends.
    /// </summary>
    private IEnumerator WaitAndSetButtonState(UIButton button, string sequenceName) {
        yield return new WaitForEndOfFrame();
        button.MC.setSequence(sequenceName);
    }

    /// <summary>
    /// Returns the config cost of the item whose "id" equals itemNumber in group bgName, or 0 when
    /// none matches.
    /// </summary>
    private int getPriceByItemNumber(int itemNumber, string bgName) {
        int itemCantToShop = (Config.Instance.GetItem("items", -1)).Count;
        int itemCost = 0;

        for (int i = 0; i < itemCantToShop; i++) {
            if ((Config.Instance.GetItem("items", -1))[i][0].ToString() == bgName) {
                int cantChilds = (Config.Instance.GetItem("items", -1)[i][1].Count);
                for (int j = 0; j < cantChilds; j++) {
                    if (int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["id"].ToString()) == itemNumber) {
                        itemCost = int.Parse(Config.Instance.GetItem("items", -1)[i][1][j]["cost"].ToString());
                        break;
                    }
                }
            }
        }
        return itemCost;
    }

    private GAFMovieClip getPowerupMovieClip(GameObject boton) {
        GAFMovieClip powerupMovieClip = null;

        GAFMovieClip[] mcArr = boton.GetComponentsInChildren<GAFMovieClip>();
        foreach(GAFMovieClip mc in mcArr) {
            if (mc.name.Contains(powerupMcName) && mc.name.Contains("_clip")) {
                powerupMovieClip = mc.GetComponent<GAFMovieClip>();
                break;
            }
        }

        return powerupMovieClip;
    }

    /// <summary>
    /// Adds OnBtnNavClickedScroll to the navigation arrows of each item group.
    /// </summary>
    private void setListenerNavegacion() {
        GameObject uiMCBg;
        ArrayList botonesNavegacion;
        for (int i = 0; i < tabList.Count; i++) {
            for (int j = 0; j < tabList[i].elementosTab.Length; j++) {
                uiMCBg = tabList[i].elementosTab[j];
                if (uiMCBg.GetComponent<UIButtonGroup>() != null) {
                    botonesNavegacion = uiMCBg.GetComponent<UIButtonGroup>().getBotonesNavegacionFromShop();
                    for (int k = 0; k < botonesNavegacion.Count; k++) {
                        GameObject botonNavegacion = (GameObject)botonesNavegacion[k];
                        botonNavegacion.GetComponent<UIButton>().AddOnClickCallback(OnBtnNavClickedScroll);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the group's ScrollRect by whole buttons. "next" moves by the smaller of three and the
    /// buttons right of the window; "prev" moves by the smaller of three and the window start. With
    /// 8 buttons (tamMask of 5 spacings), next from 0 gives 0.6, next from a window start of 3
    /// moves 2/5 to 1.0, and prev from 1.0 moves 3/5. The button count is the content width, which
    /// includes ajusteScroll, divided by the spacing and rounded.
    /// </summary>
    private void OnBtnNavClickedScroll(UIButton uiBtn) {
        UIButtonGroup uiBtnGroup = uiBtn.GetComponentInParent<UIButtonGroup>();
        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);

        if(!bgName.Contains("powerup") && !bgName.Contains("earth")) {
            uiBtnGroupDistance = distance;
        }else if(!bgName.Contains("powerup")) {
            uiBtnGroupDistance = distanceEarth;
        } else {
            uiBtnGroupDistance = distancePowerUp;
        }

        if(uiBtnGroup.ScrollRect != null) {
            float actualScroll = uiBtnGroup.ScrollRect.horizontalNormalizedPosition;
            float cantBotonesTotales = Mathf.Round(uiBtnGroup.ScrollRect.content.sizeDelta.x / uiBtnGroupDistance);
            float tamMask = (cantBotonesTotales - cantBotonesEnFlash) * uiBtnGroupDistance;
            // Estos son los 3 iconos que se ven en pantalla.
            float posInicialMask = Mathf.Round(uiBtnGroup.ScrollRect.horizontalNormalizedPosition * tamMask / uiBtnGroupDistance);

            soundManager.playSound(soundManager.shopArrows);

            if (uiBtn.name.Contains("next")) { // Si tocan next
                if (actualScroll < 1) {
                    uiBtnGroup.setPosPrimerBoton((int)posInicialMask);


                    float posIzquierdaDerecha = cantBotonesEnFlash + uiBtnGroup.PosPrimerBoton;
                    float posIzquierdaIzquierda =  0 + uiBtnGroup.PosPrimerBoton;
                    float distanciaIzquierda = posIzquierdaDerecha - posIzquierdaIzquierda;

                    int posDerechaDerecha = (uiBtnGroup.GroupItemButtons.Count - 1);
                    int posDerechaIzquierda = (cantBotonesEnFlash - 1) + uiBtnGroup.PosPrimerBoton;
                    float distanciaDerecha = posDerechaDerecha - posDerechaIzquierda;
                    float minHorMov = Mathf.Min(distanciaIzquierda, distanciaDerecha);
                    float scrollPerButton = uiBtnGroupDistance / tamMask;
                    uiBtnGroup.ScrollRect.horizontalNormalizedPosition = (uiBtnGroup.ScrollRect.horizontalNormalizedPosition + (scrollPerButton * minHorMov) * ajusteMask);
                }
            } else if (uiBtn.name.Contains("prev") && actualScroll > 0) { // Si tocan prev

                uiBtnGroup.setPosPrimerBoton((int)posInicialMask);

                int posIzquierdaDerecha = 0;
                int posIzquierdaIzquierda =  uiBtnGroup.PosPrimerBoton;
                float distanciaIzquierda = posIzquierdaIzquierda - posIzquierdaDerecha;

				int posDerechaDerecha = uiBtnGroup.PosPrimerBoton - 1;
                int posDerechaIzquierda = posDerechaDerecha + cantBotonesEnFlash;
                float distanciaDerecha = posDerechaIzquierda - posDerechaDerecha;
                float minHorMov = Mathf.Min(distanciaIzquierda, distanciaDerecha);
                float scrollPerButton = uiBtnGroupDistance / tamMask;
                uiBtnGroup.ScrollRect.horizontalNormalizedPosition = (uiBtnGroup.ScrollRect.horizontalNormalizedPosition - (scrollPerButton * minHorMov) * ajusteMask);
            }
        }
    }

    /// <summary>
    /// Records the x of the last node in the group named like buttonsGroupName without "_clip". A
    /// null group leaves posButtongroup unchanged.
    /// </summary>
    private void getButtonGroupPosition(UIButtonGroup buttonGroup) {
        if (buttonGroup != null) {
            Transform[] tArr = buttonGroup.GetComponentsInChildren<Transform>();
            foreach (Transform t in tArr) {
                if (t.name.Contains(buttonsGroupName)
                    && !t.name.Contains("_clip")) {
                    posButtongroup = t.transform.localPosition.x;
                }
            }
        }
    }

    /// <summary>
    /// Turns the item group of tab nroTab (0-based) into a horizontal ScrollRect, once;
    /// containsScrollRect marks it done even on an early exit. The clip holding the buttons becomes
    /// the content. Its parent gets an Image, Mask, ScrollRect with ScrollRectScript, drag
    /// triggers, and a viewport three buttons wide and alturaBoton high. Every call in this class
    /// passes usingFlashMasks 0, so the GAF mask branches stay off.
    /// </summary>
    private void setExtraButtonsMask(int nroTab, int usingFlashMasks) {
        GameObject uiMCBg;
        ArrayList botonesNavegacion;
        int cantBotonesFull = cantBotonesEnFlash;
        Transform botonParent = null;
        for (int i = 0; i < tabList[nroTab].elementosTab.Length; i++) {
            uiMCBg = tabList[nroTab].elementosTab[i];
            if (uiMCBg.GetComponent<UIButtonGroup>() != null) {
                UIButtonGroup uiBtnGroup = uiMCBg.GetComponent<UIButtonGroup>();
                if (!uiBtnGroup.containsScrollRect) {
                    GameObject mascaraExtra;
                    GAFObject mascarita = null;
                    if (usingFlashMasks == 1) {
                        var gafs = uiBtnGroup.GetComponentsInChildren<GAFObject>();
                        foreach (var gaf in gafs) {
                            if (gaf.name.Contains("mask")) {
                                mascarita = gaf;
                                break;
                            }
                        }
                    }
                    uiBtnGroup.containsScrollRect = true;

                    // Hacemos tantos botones de mascara como haya de los otros dos lados del array.
                    int cantBotones = uiBtnGroup.GroupItemButtons.Count - cantBotonesFull;
                    // A group with exactly three buttons but fewer than three items hides its
                    // arrows and returns, leaving the tab's remaining elements unprocessed. With
                    // two items, 3 − 3 = 0 extra buttons and 2 < 3.
                    if (cantBotones == 0) {
                        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
                        int cant = getShopItemsAmount(getPositionInJson(bgName));

                        if (cant < cantBotonesEnFlash) {
                            apagarBotonesNavegacion(uiBtnGroup.getBotonesNavegacionFromShop());
                            return;
                        }
                    }
                    for (int j = cantBotonesFull; j < (cantBotonesFull + cantBotones); j++) {
                        GameObject boton = uiBtnGroup.GroupItemButtons[j].gameObject;
                        if (botonParent == null) {
                            botonParent = getParentBotonInParent(boton).transform;
                        }
                        if (usingFlashMasks == 1) {
                            mascaraExtra = getMaskInGameObject(boton.transform.parent.gameObject);
                            mascaraExtra.transform.SetParent(botonParent.parent);
                            mascaraExtra.transform.localPosition = Vector2.zero;
                            mascaraExtra.transform.localPosition += new Vector3(0, 0, 18);
                        }
                    }

                    GameObject btnGroupClip = getBtnGroupClip(uiBtnGroup);
                    GameObject btnGroupParent = btnGroupClip.transform.parent.gameObject;
                    RectTransform contentScrollRect = btnGroupClip.AddComponent<RectTransform>();
                    string groupBgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
                    if(!groupBgName.Contains("powerup") && !groupBgName.Contains("earth")) {
                        uiBtnGroupDistance = distance;
                    }else if(!groupBgName.Contains("powerup")) {
                        uiBtnGroupDistance = distanceEarth;
                    } else {
                        uiBtnGroupDistance = distancePowerUp;
                    }
                    // Seven buttons spaced 200 apart make content 7 × 203 = 1421 wide, while the
                    // viewport below is 3 × 200 = 600 wide.
                    contentScrollRect.sizeDelta = new Vector2(uiBtnGroup.GroupItemButtons.Count * (uiBtnGroupDistance + ajusteScroll), 100);
                    contentScrollRect.pivot = new Vector2(0, 1);

                    btnGroupParent.AddComponent<Image>();
                    RectTransform srRT = btnGroupParent.GetComponent<RectTransform>();
                    ScrollRect sr = btnGroupParent.AddComponent<ScrollRect>();
                    ScrollRectScript suavizado = sr.gameObject.AddComponent<ScrollRectScript>();
                    suavizado.cantBotonesEnFlash = cantBotonesFull;
                    suavizado.cantBotones = uiBtnGroup.GroupItemButtons.Count;
                    suavizado.distance = uiBtnGroupDistance;

                    Mask mask = btnGroupParent.AddComponent<Mask>();
                    mask.showMaskGraphic = false;

                    // setMyEventTrigger must run before AddEventTrigger, which adds its entries to
                    // the group's MyEventTrigger.
                    EventTrigger evtrig = btnGroupParent.AddComponent<EventTrigger>();
                    uiBtnGroup.setMyEventTrigger(evtrig);
                    AddEventTrigger(OnEndDrag, EventTriggerType.EndDrag, uiBtnGroup, sr);
                    AddEventTrigger(OnBeginDrag, EventTriggerType.BeginDrag, uiBtnGroup, sr);
                    AddEventTrigger(OnDrag, EventTriggerType.Drag, uiBtnGroup, sr);

                    uiBtnGroup.setScrollRect(sr);
                    sr.vertical = false;
                    sr.content = contentScrollRect;
                    srRT.pivot = new Vector2(0, 1);

                    float widthMascarita = 0;
                    if (usingFlashMasks == 1) {
                        Rect r = mascarita.serializedProperties.atlasTextureRect;
                        widthMascarita = r.width;
                    }
                    srRT.sizeDelta = new Vector2(cantBotonesFull * uiBtnGroupDistance * ajusteMask, alturaBoton);
                    contentScrollRect.anchorMax = new Vector2(0, 1);
                    contentScrollRect.anchorMin = new Vector2(0, 1);
                    contentScrollRect.transform.localPosition = Vector2.zero;
                    contentScrollRect.transform.localPosition += new Vector3(0, -5, 0);

                    botonesNavegacion = uiBtnGroup.getBotonesNavegacionFromShop();
                    for (int k = 0; k < botonesNavegacion.Count; k++) {
                        GameObject botonNavegacion = (GameObject)botonesNavegacion[k];
                        // The arrows are pushed 100 units along z.
                        botonNavegacion.transform.localPosition += new Vector3(0, 0, 100);
                    }

                    if (usingFlashMasks == 1) {
                        float heigthMascarita = mascarita.serializedProperties.atlasTextureRect.height;
                        widthMascarita = mascarita.serializedProperties.atlasTextureRect.width;
                        btnGroupParent.GetComponent<RectTransform>().sizeDelta = new Vector2(widthMascarita, heigthMascarita);
                    }
                }
            }
        }
    }

    private void apagarBotonesNavegacion(ArrayList botonesNav) {
        foreach (GameObject boton in botonesNav) {
            boton.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first GAF clip in the group whose name contains both buttonsGroupName and
    /// "_clip", or null.
    /// </summary>
    private GameObject getBtnGroupClip(UIButtonGroup uiBtnGroup) {
        GameObject gm = null;
        GAFMovieClip[] gafMCs = uiBtnGroup.GetComponentsInChildren<GAFMovieClip>();
        foreach(GAFMovieClip gft in gafMCs) {
            if (gft.name.Contains(buttonsGroupName)
                && gft.name.Contains("_clip")) {
                gm = gft.gameObject;
                break;
            }
        }
        return gm;
    }

    /// <summary>
    /// Searches the children of the given object's parent for a "_mask" node that is not a
    /// "_reseter".
    /// </summary>
    private GameObject getMaskInGameObject(GameObject btnGameObj) {
        GameObject mask = null;

        Transform[] tArr = btnGameObj.transform.parent.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in tArr) {
            if (t.name.Contains("_mask") && !t.name.Contains("_reseter")) {
                mask = t.gameObject;
                break;
            }
        }

        return mask;
    }
    
    /// <summary>
    /// Tells the ScrollRectScript on the scroll object that a drag ended.
    /// </summary>
    public void OnEndDrag(ScrollRect sr) {
        sr.GetComponent<ScrollRectScript>().checkEndDrag = true;
    }

    void AddEventTrigger(UnityEngine.Events.UnityAction<ScrollRect> action, EventTriggerType triggerType, UIButtonGroup btnGroup, ScrollRect sr) {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();

        // The listener ignores the event data and always passes the ScrollRect captured here.
        trigger.AddListener((scrollRect) => { action(sr); });
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };

        btnGroup.MyEventTrigger.triggers.Add(entry);
    }

    /// <summary>
    /// Reactivates any hidden buttons of the group when a drag starts.
    /// </summary>
    public void OnBeginDrag(ScrollRect sr) {
        UIButtonGroup uiBtnGroup = sr.GetComponentInParent<UIButtonGroup>();
        for (int i = 0; i < uiBtnGroup.GroupItemButtons.Count; i++) {
            GameObject boton = uiBtnGroup.GroupItemButtons[i].gameObject;
            if (!boton.activeSelf) {
                boton.SetActive(true);
            }
        }
    }

    /// <summary>
    /// During a drag, any shown button still in a "down" sequence is recorded as
    /// BotonPressedForDrag, so OnBtnClicked ignores its release. It is then reset to the idle
    /// sequence with the same prefix, so "init_down" becomes "init_idle".
    /// </summary>
    public void OnDrag(ScrollRect sr) {
        UIButtonGroup uiBtnGroup = sr.GetComponentInParent<UIButtonGroup>();
        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
        int cant = getShopItemsAmount(getPositionInJson(bgName));

        float tamMask = (uiBtnGroup.GroupItemButtons.Count - cantBotonesEnFlash) * distance;
        // Estos son los 3 iconos que se ven en pantalla.
        int posInicialMask = (int)Mathf.Round(sr.horizontalNormalizedPosition * tamMask / distance);
        int posFinalMask = posInicialMask + cantBotonesEnFlash;

        // Only the first getShopItemsAmount buttons are checked.
        for (int j = 0; j < cant; j++) {
            UIButton btn = uiBtnGroup.GroupItemButtons[j];
            if (btn.MC.CurrentSequence.Contains("down")) {
                uiBtnGroup.setBotonPressedForDrag(int.Parse(btn.Id));

                string btnCurrentSequence = btn.MC.CurrentSequence;
                string btnFirstSequenceString = btnCurrentSequence.Substring(0, btnCurrentSequence.IndexOf("_"));
                btn.MC.setSequence(btnFirstSequenceString + "_idle", false, true);
            }
        }
    }

    /// <summary>
    /// A stock equal to powerup_max_amount shows the button as owned.
    /// </summary>
    private void setPowerUpLevel(UIButtonGroup uiBtnGroup, UIButton uiBtn, int nroBoton) {
        nroBoton++;

        GAFMovieClip[] gafs = uiBtn.GetComponentsInChildren<GAFMovieClip>();
        foreach (GAFMovieClip gaf in gafs) {
            // Buttons of other groups get their level clip stopped on frame 1 and hidden. A
            // power-up with no stock stops on frame 1.
            if (gaf.name.Contains(powerupMcName)
                && gaf.name.Contains("_clip")) {
                gaf.gameObject.AddComponent<MovieClip>();
                gaf.transform.localPosition = new Vector3(gaf.transform.localPosition.x, gaf.transform.localPosition.y, 25);

                if (uiBtnGroup.buttonGroupName.Contains("powerup")) {
                    string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
                    int nroValue = Persistence.Instance.GetIntInSlot("levelowned_" + bgName + "_" + uiBtn.Id, -1, 0);
                    float maxValuePowerup = int.Parse(Config.Instance.GetItem("powerup_max_amount", -1).ToString());

                    if (nroValue == 0) {
                        gaf.settings.playAutomatically = false;
                        gaf.settings.wrapMode = GAFWrapMode.Once;
                        gaf.gotoAndStop(1);
                    } else if (nroValue == maxValuePowerup) {
                        uiBtn.GetComponentInChildren<UIButton>().playAutomatically = false;
                        uiBtn.GetComponentInChildren<GAFMovieClip>().setSequence("owned_idle", true);
                    }
                } else {
                    gaf.settings.playAutomatically = false;
                    gaf.settings.wrapMode = GAFWrapMode.Once;
                    gaf.gotoAndStop(1);
                    gaf.transform.localPosition = new Vector3(gaf.transform.localPosition.x, gaf.transform.localPosition.y, 25);
                    gaf.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// For customization groups, hides the packCant text of every button. For power-ups it creates
    /// the two slots and records each power-up with stock in powerupOwned. It writes pack size and
    /// price from config into the buttons in config order, overwriting the first-cost price
    /// crearTextfield wrote. The power-up number is its position plus one, and the group needs one
    /// button per cost entry.
    /// </summary>
    private void setCantPack(UIButtonGroup uiBtnGroup) {
        string bgName = getStringFromBgName(uiBtnGroup.buttonGroupName);
        if (bgName != "powerup") {
            for (int i = 0; i < uiBtnGroup.GroupItemButtons.Count; i++) {
                GameObject boton = uiBtnGroup.GroupItemButtons[i].gameObject;
                Text cantPackTxt = getTextInChildren("packCant", boton);
                if (cantPackTxt != null) {
                    cantPackTxt.gameObject.SetActive(false);    
                }
            }
        } else {
            createSlots();

            int jsonPosition = getPositionInJson("powerup");

            int cantPowerupsInJson = (Config.Instance.GetItem("items", -1)[jsonPosition][1].Count);
            int cantBotonesPowerupJson = 0;
            int nroBoton = 0;
            for (int i = 0; i < cantPowerupsInJson; i++) {
                cantBotonesPowerupJson = Config.Instance.GetItem("items", -1)[jsonPosition][1][i]["cost"].Count;
                string powerupPersistenciaStr = "levelowned_" + bgName + "_" + (i + 1).ToString();
                // powerupOwned is seeded here before any purchase, so comprarPowerup's new-slot
                // check counts power-ups owned from earlier visits.
                if (Persistence.Instance.GetIntInSlot(powerupPersistenciaStr, -1, 0) > 0) {
                    powerupOwned.Add(powerupPersistenciaStr);
                }
                for (int j = 0; j < cantBotonesPowerupJson; j++) {
                    GameObject boton = uiBtnGroup.GroupItemButtons[nroBoton].gameObject;
                    Text cantPackTxt = getTextInChildren("packCant", boton);
                    cantPackTxt.text = Config.Instance.GetItem("items", -1)[jsonPosition][1][i]["cantPack"][j].ToString();
                    Text cantPrecio = getTextInChildren("precio", boton);
                    cantPrecio.text = Config.Instance.GetItem("items", -1)[jsonPosition][1][i]["cost"][j].ToString();
                    nroBoton++;
                }
            }
        }
    }

    /// <summary>
    /// Saves the slot's power-up as "powerupSlot_&lt;nroSlot+1&gt;", shows its icon and writes
    /// cantToSet into the slot text, resized by rescaleText. setPowerupSlots passes no count, so
    /// the text shows 0 until refreshPowerupSlotText writes the real stock.
    /// </summary>
    private void placeInSlot(int nroSlot, string nroItem, int cantToSet = 0) {
        Persistence.Instance.SetIntInSlot("powerupSlot_" + (nroSlot + 1).ToString(), int.Parse(nroItem), -1);
        GameObject gm = powerupSlotsList[nroSlot];
        GAFMovieClip[] gafMCs = gm.GetComponentsInChildren<GAFMovieClip>();
        foreach(GAFMovieClip gft in gafMCs) {
            if (gft.name.Contains("powerupSlot_clip")) {
                gft.setSequence("slot_showIcon", true);
                setPowerupSlotIcon(gft, nroItem);
                powerupSlotsTextList[nroSlot].GetComponent<Text>().text = cantToSet.ToString();
                rescaleText(powerupSlotsTextList[nroSlot].GetComponent<Text>().transform.parent, powerupSlotsTextList[nroSlot].GetComponent<Text>());
            }
        }
    }

    /// <summary>
    /// Returns the first Text whose name contains both nombreText and "_txt", or null.
    /// </summary>
    private Text getTextInChildren(string nombreText, GameObject target) {
        Text txt = null;

        Text[] t_arr = target.GetComponentsInChildren<Text>();
        foreach(Text t in t_arr) {
            if (t.name.Contains(nombreText) && t.name.Contains("_txt")) {
                txt = t;
                break;
            }
        }

        return txt;
    }

    /// <summary>
    /// Shows or hides the first child of each prevPage or nextPage node inside a slot, skipping the
    /// nodes whose names contain "clip".
    /// </summary>
    private void turnPowerupNavegation(GameObject powerupSlot, bool valor) {
        if (powerupSlot != null) {
            Transform[] t_arr = powerupSlot.GetComponentsInChildren<Transform>();
            foreach (Transform t in t_arr) {
                if (t.name.Contains("prevPage") || t.name.Contains("nextPage")) {
                    if (!t.name.Contains("clip")) {
                        GameObject obj = t.GetChild(0).gameObject;
                        obj.SetActive(valor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds two placeholder objects so indices 0 and 1 exist, then replaces them with the slot
    /// clips. A "slot" clip without "_mc" whose name contains "1" becomes index 0, and any other
    /// becomes index 1. Its text entry is the object holding its TextScript.
    /// </summary>
    private void createSlots() {
        for (int i = 0; i < 2; i++) {
            GameObject gm = new GameObject();
            powerupSlotsList.Add(gm);
            powerupSlotsTextList.Add(gm);
        }

        GAFMovieClip[] gafMCs = powerUpSlots.GetComponentsInChildren<GAFMovieClip>();
        foreach (GAFMovieClip gft in gafMCs) {
            if (gft.name.Contains("slot")
                && !gft.name.Contains("_mc")) {
                // Aca cargá el primero y despues el otro.
                if (gft.name.Contains("1")) {
                    Destroy(powerupSlotsList[0]);
                    powerupSlotsList[0] = gft.gameObject;
                    powerupSlotsTextList[0] = gft.gameObject.GetComponentInChildren<TextScript>().gameObject;
                } else {
                    Destroy(powerupSlotsList[1]);
                    powerupSlotsList[1] = gft.gameObject;
                    powerupSlotsTextList[1] = gft.gameObject.GetComponentInChildren<TextScript>().gameObject;
                }
            }
        }
    }

    /// <summary>
    /// Writes the stock of power-up nroPowerupInSlot into the first Text under the slot.
    /// </summary>
    private void refreshPowerupSlotText(GameObject powerupSlot, int nroPowerupInSlot) {
        int nroTotalCantPowerups = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + nroPowerupInSlot.ToString(), -1, 0);

        Text t = powerupSlot.GetComponentInChildren<Text>();
        if (t != null) {
            t.text = nroTotalCantPowerups.ToString();
        }
    }

    /// <summary>
    /// "levelowned_powerup_3" gives 3.
    /// </summary>
    private int getNroFromPersistenceName(string persistenceName) {
        string nroComprado = persistenceName.Substring(persistenceName.LastIndexOf("_") + 1, persistenceName.Length - persistenceName.LastIndexOf("_") - 1);
        return int.Parse(nroComprado);
    }

    /// <summary>
    /// Sets the text to its starting size times each FlashTextfield's scale and moves it to that
    /// FlashTextfield. With several, the last one wins, because each uses the starting size.
    /// </summary>
    private void rescaleText(Transform textParent, Text textToScale) {
        RectTransform rtText = textToScale.GetComponent<RectTransform>();

        float originalWidth = rtText.sizeDelta.x;
        float originalHeight = rtText.sizeDelta.y;

        FlashTextfield[] tscriptArr = textParent.gameObject.GetComponentsInChildren<FlashTextfield>();
        foreach(FlashTextfield tscript in tscriptArr) {
            textToScale.GetComponent<RectTransform>().sizeDelta = new Vector2(originalWidth * tscript.transform.localScale.x, originalHeight * tscript.transform.localScale.y);
            textToScale.transform.localPosition = tscript.transform.localPosition;
        }
    }

    /// <summary>
    /// Both slots' arrows are shown only when more power-ups are owned than config
    /// "cant_powerup_slots".
    /// </summary>
    private void checkBotonesNavegacionSlotsPowerup() {
        for (int i = 0; i < powerupSlotsList.Count; i++) {
            GameObject powerupSlot = powerupSlotsList[i];
            if (powerupOwned.Count > int.Parse(Config.Instance.GetItem("cant_powerup_slots", -1).ToString())) {
                turnPowerupNavegation(powerupSlot, true);
            } else {
                turnPowerupNavegation(powerupSlot, false);
            }
        }
    }

    /// <summary>
    /// Repairs the saved slot choices for power-up ids 1 to 5. A slot 2 equal to slot 1 is cleared.
    /// A slot whose power-up has no stock takes the first other id that has some. If slot 1 is
    /// still empty while slot 2 has stock, slot 2 moves to slot 1. With slot 1 = 2 (stock 0), slot
    /// 2 = 4 (stock 3), power-up 1 at 0 and power-up 3 in stock, slot 1 becomes 3.
    /// </summary>
    private void ReorganizeOwnedPowerupsIfNecessary() {
        int nroPowerup1 = Persistence.Instance.GetIntInSlot("powerupSlot_" + 1, -1, 0);
        int nroPowerup2 = Persistence.Instance.GetIntInSlot("powerupSlot_" + 2, -1, 0);

        int nroCantpowerup1 = 0;
        int nroCantpowerup2 = 0;

        string[] powerupIds = new string[5] {"1", "2", "3", "4", "5"};

        //por si nroPowerup1 está igualado con nroPowerup2 (habia pasado que el persitente de nroPowerup2 estaba seteado en nroPowerup1 igual)
        if(nroPowerup2 == nroPowerup1) {
            nroPowerup2 = 0;
            Persistence.Instance.DeleteKeyInSlot("powerupSlot_" + 2, -1);
        }

        if (nroPowerup2 > 0) {
            nroCantpowerup2 = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + nroPowerup2.ToString(), -1, 0);
        }

        if (nroPowerup1 > 0) {
            nroCantpowerup1 = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + nroPowerup1.ToString(), -1, 0);
        }

        if (nroPowerup2 > 0 && nroCantpowerup2 <= 0) {
            // Ids already held by either slot are skipped, so the replacement never duplicates the
            // other slot.
            foreach (string nroPowerupStr in powerupIds) {
                int nroPowerup = int.Parse(nroPowerupStr);
                if (nroPowerup != nroPowerup1 && nroPowerup != nroPowerup2) {
                    int cantOwned = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + nroPowerupStr, -1, 0);
                    if (cantOwned > 0) {
                        nroPowerup2 = nroPowerup;
                        nroCantpowerup2 = cantOwned;
                        Persistence.Instance.SetIntInSlot("powerupSlot_" + 2, nroPowerup);
                        break;
                    }
                }
            }
        }

        if (nroPowerup1 > 0 && nroCantpowerup1 <= 0) {
            foreach (string nroPowerupStr in powerupIds) {
                int nroPowerup = int.Parse(nroPowerupStr);
                if (nroPowerup != nroPowerup1 && nroPowerup != nroPowerup2) {
                    int cantOwned = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + nroPowerupStr, -1, 0);
                    if (cantOwned > 0) {
                        nroPowerup1 = nroPowerup;
                        nroCantpowerup1 = cantOwned;
                        Persistence.Instance.SetIntInSlot("powerupSlot_" + 1, nroPowerup);
                        break;
                    }
                }
            }
        }

        if (nroCantpowerup2 > 0 && nroCantpowerup1 <= 0) {
            Persistence.Instance.SetIntInSlot("powerupSlot_" + 1, nroPowerup2);
            Persistence.Instance.DeleteKeyInSlot("powerupSlot_" + 2);
        }
    }

    /// <summary>
    /// After repairing the saved choices, shows each slot's icon and stock when its power-up has
    /// stock, and hides the icon otherwise. The slot number is parsed from the slot's name. The
    /// slot's prev and next clips become buttons wired to BotonNavegacionClick.
    /// </summary>
    private void setPowerupSlots() {
        ReorganizeOwnedPowerupsIfNecessary();

        for (int i = 0; i < powerupSlotsList.Count; i++) {
            GameObject powerupSlot = powerupSlotsList[i];

            int nroSlot = int.Parse(getNroFromString(powerupSlot.name));

            GAFMovieClip[] gafMCs = powerupSlot.GetComponentsInChildren<GAFMovieClip>();
            foreach (GAFMovieClip gft in gafMCs) {
                if (gft.name.Contains("powerupSlot_clip")) {
                    int nroPowerupInSlot = Persistence.Instance.GetIntInSlot("powerupSlot_" + (nroSlot), -1, 0);
                    int nroCantComprados = Persistence.Instance.GetIntInSlot("levelowned_" + "powerup" + "_" + nroPowerupInSlot.ToString(), -1, 0);
                    if (nroPowerupInSlot != 0 && nroCantComprados > 0) {
                        gft.setSequence("slot_showIcon", true);
                        placeInSlot((nroSlot - 1), nroPowerupInSlot.ToString());
                        refreshPowerupSlotText(gft.gameObject, nroPowerupInSlot);
                    } else {
                        gft.setSequence("slot_hideIcon", true);
                    }
                }

                    // This check runs on every GAF clip of the slot, independently of the
                    // powerupSlot_clip branch above.
                    if (gft.name.Contains("prev") || gft.name.Contains("next")) {
                        gft.gameObject.AddComponent<MovieClip>();
                        UIButton btn = gft.gameObject.AddComponent<UIButton>();
                        btn.playAutomatically = false;
                        gft.transform.parent.gameObject.AddComponent<MCButtonManager>();
                        btn.AddOnClickCallback(BotonNavegacionClick);
                        gft.setSequence("idle", true);
                    }
            }
        }
    }

    /// <summary>
    /// Cycles the clicked slot through powerupOwned, starting at the slot's current power-up: prev
    /// searches backwards and next forwards, both wrapping around. The first power-up held by
    /// neither slot is shown and saved. With powerupOwned [1, 3, 4, 5] and slots holding 3 and 4,
    /// next on the slot with 3 picks 5. If every owned power-up is already in a slot, nothing
    /// changes.
    /// </summary>
    private void BotonNavegacionClick(UIButton uiBtn) {
        int nroSlot = 0;
        GAFMovieClip gaftSlot = null;
        soundManager.playSound(soundManager.shopArrows);
        print("uiBtn: " + uiBtn);
        GAFMovieClip[] gafMCs = uiBtn.GetComponentsInParent<GAFMovieClip>();
        foreach (GAFMovieClip gft in gafMCs) {
            if (gft.name.Contains("slot")
                && gft.name.Contains("_clip")) {
                print("padre: " + gft.name);
                gaftSlot = gft;
                nroSlot = int.Parse(getNroFromString(gft.name));
                break;
            }
        }
        int nroSlot1 = Persistence.Instance.GetIntInSlot("powerupSlot_1", -1, 0);
        int nroSlot2 = Persistence.Instance.GetIntInSlot("powerupSlot_2", -1, 0);
        int nroStart = 0;

        if (nroSlot == 1) {
            nroStart = nroSlot1;
        } else if (nroSlot == 2) {
            nroStart = nroSlot2;
        }
        nroStart = nroStartPosInArray(nroStart);

        if (uiBtn.name.Contains("prev")) {
            // The search starts at the current power-up's own index; it is skipped because it is
            // in a slot.
            for (int i = (nroStart - 1); i >= 0; i--) {
                if (checkSetInPowerupSlot(i, gaftSlot, nroSlot1, nroSlot2, nroSlot)) {
                    return;
                }
            }

            for (int i = powerupOwned.Count - 1; i > nroStart - 1; i--) {
                if (checkSetInPowerupSlot(i, gaftSlot, nroSlot1, nroSlot2, nroSlot)) {
                    return;
                }
            }
        } else {
            // Forward search from the current index to the end, then from the start.
            for (int i = (nroStart - 1); i < powerupOwned.Count; i++) {
                if (checkSetInPowerupSlot(i, gaftSlot, nroSlot1, nroSlot2, nroSlot)) {
                    return;
                }
            }

            for (int i = 0; i < (nroStart - 1); i++) {
                if (checkSetInPowerupSlot(i, gaftSlot, nroSlot1, nroSlot2, nroSlot)) {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Places powerupOwned[i] in the clicked slot when neither slot holds it. It refreshes the icon
    /// and count and saves "powerupSlot_&lt;clickedSlot&gt;".
    /// </summary>
    private bool checkSetInPowerupSlot(int i, GAFMovieClip gafMCSlot, int nroSlot1, int nroSlot2, int clickedSlot) {
        string persistence = powerupOwned[i];
        int comprado = getNroFromPersistenceName(persistence);
        if (comprado != nroSlot1 && comprado != nroSlot2) {
            setPowerupSlotIcon(gafMCSlot, comprado.ToString());
            refreshPowerupSlotText(gafMCSlot.gameObject, comprado);
            Persistence.Instance.SetIntInSlot("powerupSlot_" + (clickedSlot).ToString(), comprado);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns the 1-based position of power-up nroStart in powerupOwned, or 1 when it is absent.
    /// </summary>
    private int nroStartPosInArray(int nroStart) {
        int pos = 0;
        for (int i = 0; i < powerupOwned.Count; i++) {
            if (nroStart == getNroFromPersistenceName(powerupOwned[i])) {
                pos = i;
                break;
            }
        }

        return pos + 1;
    }

    private void setAds() {
        if (AdsUtils.CheckForInternetConnection()) {
            print("Internet connection... OK");
            checkInternetConnectionListener(true);
        } else {
            print("Internet connection... NOT");
            checkInternetConnectionListener(false);
        }
    }

    /// <summary>
    /// With a connection, the ads button appears only on the first check or once AdsUtils' wait has
    /// finished, and MessageListener is then registered with the ad controller. Without a
    /// connection the button is hidden. hasInternet keeps the result for later popups.
    /// </summary>
    private void checkInternetConnectionListener(bool result) {
        hasInternet = result;
        if (result) {
            if (AdsUtils.firstTime || AdsUtils.checkWaitComplete()) {
                if (AdsUtils.firstTime) {
                    AdsUtils.firstTime = false;
                }
                showAds_btn.SetActive(true);
                Debug.Log("FreeWheelController.instance: " + FreeWheelController.instance);
                if (FreeWheelController.instance != null) {
                    FreeWheelController.instance.AddOnStringCallback(MessageListener);
                }
            }
        } else {
            showAds_btn.SetActive(false);
        }
    }

    /// <summary>
    /// SLOT_LOADED mutes the screen audio and starts the minAdTime clock. SHOW_ENDED ends the ad
    /// and restarts the wait timer. REQUEST_FAILED unmutes and hides the ads button.
    /// </summary>
    void MessageListener(string msg) {
        Debug.Log("FreeWheel MessageListener - msg: " + msg);
        switch (msg) {
            case "SLOT_LOADED":
                print("SLOT LOADED - TIME: " + Time.realtimeSinceStartup);
                screenAudio.mute = true;
                slotLoadedTime = Time.realtimeSinceStartup;
                break;
            case "SHOW_STARTED":
                print("SHOWING AD - TIME: " + Time.realtimeSinceStartup);
                break;
            case "SHOW_ENDED":
                endShowingAd();
                AdsUtils.startTimerToShowAdsAgain();
                break;
            case "REQUEST_FAILED":
                screenAudio.mute = false;
                showAds_btn.gameObject.SetActive(false);
                break;
            default:
                Debug.LogError("Unknown FreeWheel callback: " + msg);
                break;
        }
    }

    /// <summary>
    /// The wait timer restarts at request time. Without an ad controller instance, the ad is
    /// treated as ended at once.
    /// </summary>
    private void RequestLoadingAd() {
        AdsUtils.startTimerToShowAdsAgain();
        if (FreeWheelController.instance != null) {
            FreeWheelController.instance.RequestLoadingAd();
        } else {
            endShowingAd();
        }
    }

    /// <summary>
    /// Unmutes, and grants the reward only when more than minAdTime seconds have passed since
    /// slotLoadedTime.
    /// </summary>
    private void endShowingAd() {
        screenAudio.mute = false;
        print("END AD - TIME: " + Time.realtimeSinceStartup);
        if ((Time.realtimeSinceStartup - slotLoadedTime) > minAdTime) {
            selectRandomItem();
        }
    }

    /// <summary>
    /// Draws the ad reward by walking a roll in 0..100 against the running sum of itemsToWin
    /// probabilities. With 10, 0 and 30, a roll of 25 passes 10 and 10 and wins the third. A won
    /// customization item not yet owned is equipped through comprarItem, a won power-up is bought
    /// free as its first pack, and the matching tab opens. With no win, config
    /// "coins_rewarded_on_shop_after_ads" coins are paid. The reward popup opens either way.
    /// </summary>
    private void selectRandomItem() {
        float probVar = 0;
        // A roll of 0 becomes 0.0001, so a leading entry with probability 0 cannot win on 0 <= 0.
        float randomPercent = UnityEngine.Random.value*100;
        if(randomPercent == 0)
            randomPercent = 0.0001f;
        bool wonItem = false;

        for (int i=0; i < itemsToWin.Count; ++i) {
            probVar += itemsToWin[i].probability;
            if (randomPercent <= probVar) {
                assetIdCompra = itemsToWin[i].groupName;
                strNumeroCompra = itemsToWin[i].id.ToString();
                precioCompra = itemsToWin[i].cost;

                // The drawn entry cannot be drawn again while this screen lives.
                itemsToWin[i].probability = 0;
                wonItem = true;
                print ("won: " + strNumeroCompra + " group: " + assetIdCompra);
                break;
            }
        }

        UIMovieClip uiMC = postAdsPopup.GetComponentInChildren<UIMovieClip>();
        showAds_btn.gameObject.SetActive(false);
        popupAdsCollider.enabled = true;
        uiMC.callEnter();
        panelSobreGemsona.SetActive(true);

        Text[] tArr = uiMC.gameObject.GetComponentsInChildren<Text>();
        foreach(Text t in tArr) {
            if (t.name == "itemWonAds_txt") {
                string itemWon = string.Empty;
                if (wonItem) {
                    itemWon = Texts.Instance.GetText("item_" + assetIdCompra + "_" + strNumeroCompra + "_" + bodyType + "_name");
                    if (itemWon == string.Empty) {
                        itemWon = Texts.Instance.GetText("item_" + assetIdCompra + "_" + strNumeroCompra + "_generic_name");
                    }
                } else {
                    int coinsReward = int.Parse((Config.Instance.GetItem("coins_rewarded_on_shop_after_ads", -1)).ToString());
                    itemWon = coinsReward.ToString() + " Crystal Coins!";
                }
                t.text = itemWon;
            }
        }

        if (wonItem) {
            GameObjectUtils.FindChild(uiMC.gameObject, "shopRewardIcon").GetComponent<MovieClip>().setSequence(assetIdCompra + "_" + strNumeroCompra, false, true);
            soundManager.playSound(soundManager.popupReward);
        } else {
            GameObjectUtils.FindChild(uiMC.gameObject, "shopRewardIcon").GetComponent<MovieClip>().setSequence("coins", false, true);
            soundManager.playSound(soundManager.coinsLoop);
        }

        if (wonItem) {
            // Power-ups are always granted, because stock adds up; an already owned item only
            // logs.
            if (assetIdCompra == "powerup" || Persistence.Instance.GetIntInSlot("levelowned_" + assetIdCompra + "_" + strNumeroCompra, -1, 0) == 0) {
                if (assetIdCompra != "powerup") {
                    comprarItem();
                }

                int itemWonTabNbr = 0;

                // Tabs are numbered from 1 in InitializeButtons order. Any other group is taken as
                // power-ups, tab 5.
                switch (assetIdCompra)
                {
                    case "uniform":
                        itemWonTabNbr = 1;
                        break;
                    case "hair":
                        itemWonTabNbr = 2;
                        break;
                    case "weapon":
                        itemWonTabNbr = 3;
                        break;
                    case "earth":
                        itemWonTabNbr = 4;
                        break;
                    default:
                        itemWonTabNbr = 5;
                        break;
                }
                Debug.Log("WON " + assetIdCompra + " - itemWonTabNbr: " + itemWonTabNbr);

                // The tab is opened the same way as in WaitAndSetShopTutorial, building its
                // ScrollRect if needed.
                UIButton uiBtn = tabButtonGroup.GroupItemButtons[itemWonTabNbr-1];
                if (tabButtonGroup.isTabController) {
                    currentTab = itemWonTabNbr;
                    tabEnter(int.Parse(uiBtn.Id));
                    setExtraButtonsMask(int.Parse(uiBtn.Id) - 1, 0);

                    // Para asegurarnos de que comience el loop de selected
                    tabButtonGroup.deselectButton();

                    tabButtonGroup.nroButtonSelected = int.Parse(uiBtn.Id);
                    tabButtonGroup.setSelectedButton();
                }
                if (assetIdCompra == "powerup") {
                    // A won powerup is given as its first pack, free (its cost here is 0).
                    uiBtnCompra = getButtonGroupFromName("powerup").GroupItemButtons.Find(b => b.Id == strNumeroCompra);
                    // packCant holds the plain number written by setCantPack, and Find returns the
                    // first button with the Id, which is the first pack.
                    cantPowerUpCompra = int.Parse(getTextInChildren("packCant", uiBtnCompra.gameObject).text);
                    comprarPowerup();
                }
            } else {
                print("You already own this item");
            }
        } else {
            int coinsReward = int.Parse((Config.Instance.GetItem("coins_rewarded_on_shop_after_ads", -1)).ToString());
            userMoney += coinsReward;
            Persistence.Instance.SetFloatInSlot("money", userMoney, -1);
            getUserMoney();

            // Re-enters the current tab so button affordability reflects the new money.
            tabEnter(currentTab);
        }

        // Reportando achievements
        AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_ADS_SHOP, 100); // always 100%
    }
}
