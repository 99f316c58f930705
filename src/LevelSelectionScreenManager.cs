/*
 * Builds the level-selection screen for one world and starts the chosen level. Start picks the
 * world from persistence or from an inspector test value. The StartScreen coroutine then spreads
 * setup over several frames, raising sceneLoadProgress and finally setting isScreenReady. Setup
 * collects the star icons and level buttons under iconsParent into lists indexed by zero-based
 * level, applies stars, labels and played or locked looks, and builds the scroll content, drag
 * tracking, parallax layers, header texts and one looping preview track per level. A click on an
 * unlocked level records it, then loads Gameplay in debug mode, plays a dialog first for an
 * unplayed level that has one, or loads the level's scene from the levelsData config.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GAF.Core;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// isScreenReady, sceneLoadProgress, firstTimePlaying, onBackButtonPressed, fullScreenBlocker and
/// LoadLevelAsync are not declared here, so they come from UIScreenManager.
/// </summary>
public class LevelSelectionScreenManager : UIScreenManager
{

    
    /// <summary>
    /// Leave at FromSlot, as this is used for testing world levels
    /// besides what is defined on the slot
    /// </summary>
    public WorldNumber testWorldNumber = WorldNumber.FromSlot; 
    /// <summary>
    /// The W names must stay as W followed by one digit, because Start reads only the second
    /// character: W3 gives world 3.
    /// </summary>
    public enum WorldNumber
    {
        W1,
        W2,
        W3,
        W4,
        W5,
        W6,
        FromSlot
    }

    public GameObject homeBtnGObj;

    public TextScript starsTexts;
    public TextScript coinsTexts;

    public GameObject iconsParent;
    public GameObject textObjectsToDisplayContainer;
    /// <summary>
    /// Set by getIconsCount, and used as the length of both iconosStars and buttons.
    /// </summary>
    private int numIcons = 0;
    /// <summary>
    /// Star icon movie clips, where index 0 is level 1, filled by placeIconsInArrayList.
    /// </summary>
    private ArrayList iconosStars;
    /// <summary>
    /// Level button movie clips, where index 0 is level 1, filled by placeButtonsInArrayList and
    /// used for looks, labels, locking and audio parenting.
    /// </summary>
    private ArrayList buttons;
    private string iconName = "iconStars";
    private string buttonName = "level";
    private string levelNroTxtName="levelNro_txt";
    private string levelNameTxtName = "levelName_txt";
    private int userStars = 0;


    /// <summary>
    /// True only between a Drag event and the next BeginDrag or EndDrag; while true, OnLevelClicked
    /// ignores clicks.
    /// </summary>
    private bool dragging = false;
    /// <summary>
    /// Highest one-based level that checkStarsLevels found unlocked; it decides where the scroll
    /// content starts.
    /// </summary>
    private int lastLevelUnlocked;
    private bool snapTime = false;


    private RectTransform content;

    /// <summary>
    /// One-based world number, used in every persistence key and resource path built here.
    /// </summary>
    private int currentWorld= 1;
	/// <summary>
	/// Halved when it becomes the width of the scroll content, so 7100 gives 3550.
	/// </summary>
	public float widthScroll= 7100;

    /// <summary>
    /// Reset to FromSlot in Start unless debug mode is on and the serialized value is a defined
    /// enum member.
    /// </summary>
    private CustomizationInfo.GemsonaId gemsonaId = CustomizationInfo.GemsonaId.FromSlot;

    private ScrollRect scrollRect;
    public GameObject backToMap;

    private RectTransform rtContent;


    public Toggle debugLevel;

    public Toggle enableChromatica;

    public TextScript worldNameTextScript;

    private GameObject parallaxLayersGObj;

    /// <summary>
    /// Polled every frame by CheckDialogStarted and CheckDialogComplete.
    /// </summary>
    private DialogFromAnimation currentDialog;

    /// <summary>
    /// Blocks a second click from starting another load or dialog once a level has been chosen.
    /// </summary>
    private bool alreadyClickedLevelBtn = false;

    private string bodyType;

    public GameObject audioSourceGameObject;

    /// <summary>
    /// One source per level; they are stopped when a dialog starts.
    /// </summary>
    private List<AudioSource> previewTracks;

    /// <summary>
    /// Horizontal distance between level buttons in content units, used to scroll to a given level.
    /// </summary>
    public float distanciaEntreBotones= 754;

    public float offsetInicial = 300;


    /// <summary>
    /// Levels per world; the default is overwritten from config in Start, and it sizes the star
    /// check, the audio loop and the scene index maths.
    /// </summary>
    private int cantLevels = 7;

	/// <summary>
	/// Keeps the screen marked not ready until StartScreen finishes its last step.
	/// </summary>
	void Awake()
	{				
		isScreenReady = false;
	}

    public override void Start()
    {
        base.Start();
        if (!Config.Instance.DebugMode || !System.Enum.IsDefined(typeof(CustomizationInfo.GemsonaId), gemsonaId))
        {
            //somehow, it is possible that a serialized value in the inspector will not be valid
            //so if we are not in Config.Instance.debugMode, we backup and set default value
            gemsonaId = CustomizationInfo.GemsonaId.FromSlot;
        }

        // GetItem's result is turned into text and parsed, so the config value must be a plain
        // integer.
        cantLevels = int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString());

        if (testWorldNumber == WorldNumber.FromSlot)
        {
            currentWorld = Persistence.Instance.GetCurrentWorld();
        }
        else
        {
            // Only reached for W1 to W6; the digit is also stored as the current world, so other
            // screens read the same world.
            currentWorld = int.Parse(testWorldNumber.ToString().Substring(1, 1));
            Persistence.Instance.SetCurrentWorld(currentWorld);
        }

        Debug.Log("currentWorld: " + currentWorld);
        StartCoroutine(StartScreen());

    }

    /// <summary>
    /// Runs the setup steps in a fixed order with a yield between groups. The lists must be sized
    /// and filled before stars, labels and lock states use them, and setScroll must run before
    /// parallax and scrolling use its content RectTransform.
    /// </summary>
    IEnumerator StartScreen()
    {
        // Waits one frame after Start before building anything.
        yield return null;

        createArrays();
        getIconsCount();
        // Both lists are sized by the icon count, so every button number must fall within the
        // number of star icons.
        initializeVector(iconosStars, numIcons);
        initializeVector(buttons, numIcons);	
		
        placeIconsInArrayList();
        placeButtonsInArrayList();

        sceneLoadProgress = .15f;
        yield return null;

        
        setAllLevelsStars();
        setLevelTextfields(levelNroTxtName);
        setLevelTextfields(levelNameTxtName);
        textObjectsToDisplayContainer.SetActive(false);

        sceneLoadProgress = .45f;
        yield return null;

        // Sets played or not-played looks first, so that checkStarsLevels can then replace them
        // with the locked look where needed.
        getPlayedLevels();
        checkStarsLevels();
        setScroll();

        sceneLoadProgress = .65f;
        yield return null;

        InitializeButtons();
        sceneLoadProgress = .8f;
        yield return null;

        //Android对应后退键操作
        if (firstTimePlaying)
        {
            // On a first play the map and home buttons are hidden and no back action is
            // registered.
            backToMap.SetActive(false);
            homeBtnGObj.SetActive(false);
        } else
        {
            onBackButtonPressed = GoToMap;
        }
        initializeParallaxLayers();
        alreadyClickedLevelBtn = false;

        sceneLoadProgress = .9f;
        yield return null;

        setHeaderTexts();
        // Runs after checkStarsLevels and setScroll, which supply lastLevelUnlocked and content.
        scrollToLastLevelUnlocked();
        setAudioClips();

        debugLevel.gameObject.SetActive(Config.Instance.DebugMode);
        if (enableChromatica != null)
        {
            enableChromatica.gameObject.SetActive(Config.Instance.DebugMode);
        }

        sceneLoadProgress = 1;
        // Marks the screen ready only after the frame with all setup has finished.
        yield return new WaitForEndOfFrame();
        isScreenReady = true;        
    }

    void GoToMap()
    {
        LoadLevelAsync("Map");
    }

    /// <summary>
    /// Moves content left so the last unlocked button is in view: with lastLevelUnlocked 4, spacing
    /// 754 and offset 300, x becomes 3 * -754 + 300 = -1962. Level 1 keeps the zero position from
    /// setScroll.
    /// </summary>
    void scrollToLastLevelUnlocked()
    {
        if (lastLevelUnlocked > 1)
        { //si no es el primer nodo que cuento
            content.localPosition = new Vector3(((lastLevelUnlocked - 1) * -distanciaEntreBotones) + offsetInicial, content.localPosition.y, content.localPosition.z);
        }
    }

    /// <summary>
    /// The world title comes from the text key world_N_name, and the coin count from the money
    /// value in slot -1, which falls back to the config's moneyStart and is rounded to a whole
    /// number.
    /// </summary>
    private void setHeaderTexts()
    {        
        string worldName = Texts.Instance.GetText("world_" + currentWorld.ToString() + "_name");
        worldNameTextScript.TextComponent.text = worldName;

        float userCoins = Persistence.Instance.GetFloatInSlot("money", -1, float.Parse(Config.Instance.GetItem("moneyStart", -1).ToString()));
        coinsTexts.TextComponent.text = Mathf.RoundToInt(userCoins).ToString();

        showStars();
    }

    /// <summary>
    /// Sets the audio clips as well as position of the audio sources
    /// </summary>
    private void setAudioClips()
    {
        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
        float cameraY = mainCamera.transform.position.y;
        float cameraZ = mainCamera.transform.position.z;

        previewTracks = new List<AudioSource>();

        for (int i = 0; i < cantLevels; i++)
        {
            // Instantiate sound source object of preview track for this particular level
            GameObject track = Instantiate(audioSourceGameObject);
            AudioSource previewMusicAS = track.GetComponent<AudioSource>();
            previewTracks.Add(previewMusicAS);

            // Load track
            int roadNumber = i + 1;
            // R defaults to the level number. For scenes named like RunnerLevel_2-5, the text
            // after the 14-character RunnerLevel_X- prefix is used, giving 5.
            string levelName = GetLevelSceneName(currentWorld, i + 1);

            if (levelName.StartsWith("RunnerLevel_"))
            {                
                roadNumber = int.Parse(levelName.Substring("RunnerLevel_X-".Length));
            }                

            previewMusicAS.clip = Resources.Load<AudioClip>("Sounds/Level Preview/Preview "
                                                        + currentWorld.ToString()
                                                        + "."
                                                        + roadNumber.ToString());
            previewMusicAS.loop = true;
            previewMusicAS.playOnAwake = true;
            previewMusicAS.Play();

            // Bind parent object to particular button
            MovieClip mc = buttons[i] as MovieClip;

            // After parenting, the source follows the button's horizontal position while its world
            // y and z are then set to the camera's.
            track.transform.SetParent(mc.transform);

            // Update object's scale
            track.transform.localScale = new Vector3(
                1,
                1,
                1);

            // Update object's position
            track.transform.localPosition = new Vector3(
                1,
                1,
                1);

            // Reset y and z axis for sound source object
            track.transform.position = new Vector3(
                track.transform.position.x,
                cameraY,
                cameraZ);
        }
    }

    /// <summary>
    /// The total comes from LevelsDataUtils, not from the per-world sum that setAllLevelsStars
    /// saves.
    /// </summary>
    private void showStars()
    {
        starsTexts.TextComponent.text = LevelsDataUtils.GetTotalStars().ToString();
    }

    private void InitializeButtons()
    {
        // homeBtnGObj must have a child named home_btn.
        UIButton.Create(GameObjectUtils.FindChild(homeBtnGObj, "home_btn")).AddOnClickCallback(OnHomeBtnClicked);
    }

    private void OnHomeBtnClicked(UIButton uiBtn)
    {
        LoadLevelAsync("Map");
    }

    private void initializeParallaxLayers()
    {
        // Loads the prefab ParallaxLayers_W plus the world number, so each world needs its own
        // prefab.
        parallaxLayersGObj = Instantiate(Resources.Load("LevelSelectionParallaxLayers/ParallaxLayers_W" + currentWorld.ToString(), typeof(GameObject))) as GameObject;

        SpriteRenderer[] sprites = parallaxLayersGObj.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer sprite in sprites)
        {
            // Each SpriteRenderer in the prefab must also carry a LayerParallax, which is given
            // the scroll content and its starting position as a reference.
            LayerParallax lp = sprite.gameObject.GetComponent<LayerParallax>();
            lp.setReferenciaRT(rtContent);
            lp.setPosReferenciaInicial(rtContent.localPosition);
        }
    }

    /// <summary>
    /// Turns the first GAFMovieClip under iconsParent into the ScrollRect content. It gets a
    /// RectTransform and a fully transparent Image so it has a graphic, while iconsParent's own
    /// Image is turned off.
    /// </summary>
    private void setScroll()
    {

        scrollRect = iconsParent.GetComponent<ScrollRect>();

        GameObject scrollable = iconsParent.GetComponentInChildren<GAFMovieClip>().gameObject;
        RectTransform scrollablerct = scrollable.AddComponent<RectTransform>();
        UnityEngine.UI.Image scrollableImage = scrollable.AddComponent<UnityEngine.UI.Image>();
        scrollableImage.color = new Color(0, 0, 0, 0);

        scrollRect.content= scrollablerct;
        rtContent = scrollRect.content;
        iconsParent.GetComponent<Image>().enabled = false;

        // The anchors and pivot are set to the top-left, so a local x of 0 shows the first button
        // and negative x scrolls right.
        scrollablerct.anchorMax = new Vector2(0, 1);
        scrollablerct.anchorMin = new Vector2(0, 1);
        scrollablerct.pivot = new Vector2(0, 1);

        scrollablerct.localPosition = new Vector2(0, 0);

        content = scrollablerct;
        // The height is fixed at 450, and the width is half of widthScroll.
        scrollablerct.sizeDelta = new Vector2(widthScroll / 2, 450);

        // The EventTrigger is handed to the UIMovieClip before AddEventTrigger adds entries
        // through its MyEventTrigger.
        EventTrigger evtr = iconsParent.AddComponent<EventTrigger>();
        iconsParent.GetComponent<UIMovieClip>().setMyEventTrigger(evtr);
        ScrollRect sr = iconsParent.GetComponent<ScrollRect>();
        UIMovieClip uiMC = iconsParent.GetComponent<UIMovieClip>();

        AddEventTrigger(OnEndDrag, EventTriggerType.EndDrag, uiMC, sr);
        AddEventTrigger(OnBeginDrag, EventTriggerType.BeginDrag, uiMC, sr);
        AddEventTrigger(OnDrag, EventTriggerType.Drag, uiMC, sr);

    }

    /// <summary>
    /// The listener ignores the event data passed by the trigger and calls action with the captured
    /// sr, which has the same signature as the drag handlers below.
    /// </summary>
    private void AddEventTrigger(UnityEngine.Events.UnityAction<ScrollRect> action, EventTriggerType triggerType, UIMovieClip uiMC, ScrollRect sr)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        trigger.AddListener((scrollRect) => { action(sr); });
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
        uiMC.MyEventTrigger.triggers.Add(entry);
    }

    public void OnEndDrag(ScrollRect sr)
    {        
        // Clears the flag when a drag ends.
        dragging = false;
    }

    public void OnBeginDrag(ScrollRect sr)
    {        
        // Clears the flag at the start of a drag; only Drag sets it.
        dragging = false;
    }

    public void OnDrag(ScrollRect sr)
    {
        dragging = true;
    }

    /// <summary>
    /// Reads Level_W_i_played for one-based i from slot -1, defaulting to 0. Only the value 1 gives
    /// the played look.
    /// </summary>
    private void getPlayedLevels()
    {
        int cantWorlds = int.Parse(Config.Instance.GetItem("cantWorlds", -1).ToString());
        int cantLevels = int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString());

        int played = 0;
        for (int i = 1; i < cantLevels + 1; i++)
        {
            string nombreLevel = "Level_" + currentWorld.ToString() + "_" + i.ToString() + "_played";
            played = Persistence.Instance.GetIntInSlot(nombreLevel, -1,0);
            // Button indices are zero-based, so level i maps to index i - 1.
            setButtonSequence(i - 1, played);
        }

    }

    private void setButtonSequence(int nroBtn, int played)
    {
        MovieClip btnMC = buttons[nroBtn] as MovieClip;
        if (played == 1)
        { //si es que ya lo jugo
            btnMC.setSequence("played_idle", false,true);
        }
        else
        { //si es que no lo jugo todavia
            btnMC.setSequence("notplayed_idle", false, true);
        }


    }



    /// <summary>
    /// Button i, for level i+1, is unlocked when the key for one-based level i has stars, meaning
    /// when the previous level has stars. For example, i = 2 checks Level_W_2_Stars to decide level
    /// 3. The first button is always unlocked.
    /// </summary>
    private void checkStarsLevels()
    {
        string variableName;
        int stars;

        for (int i = 0; i < cantLevels; i++)
        {
            variableName = ("Level_" + currentWorld.ToString() + "_" + i.ToString() + "_Stars");
            stars = Persistence.Instance.GetIntInSlot(variableName, -1, 0);

            if (i == 0)
            { //si es que es el primer nivel lo cuento como unlocked
                print("enable level " + i.ToString());
                // Because the loop goes upward, lastLevelUnlocked ends as the highest unlocked
                // level, even if a locked level comes before it.
                lastLevelUnlocked = i + 1;
            }
            else if ((stars > 0))
            { //si tiene estrellas, lo cuento como desbloqueado
                print("enable level " + i.ToString());
                lastLevelUnlocked = i + 1;
            }
            else
            {
                print("lock level " + i.ToString());
                lockLevel(i);
            }
        }
    }

    /// <summary>
    /// Resets the count and lists so that a rerun starts empty.
    /// </summary>
    private void createArrays()
    {
        numIcons = 0;
        iconosStars = new ArrayList();
        buttons = new ArrayList();
    }

    private void getIconsCount()
    {
        // Counts every active descendant named iconStars at any depth, and iconsParent itself too,
        // since GetComponentsInChildren includes it.
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        Debug.Log("iconsParent: " + iconsParent.name);
        foreach (Transform child in allChildren)
        {
            if (child.name == iconName)
            {
                numIcons++;
            }
        }
        Debug.Log("numIcons: " + numIcons);
    }



    /// <summary>
    /// Fills the list with zero placeholders, because the ArrayList indexer used later throws for
    /// an index at or beyond Count.
    /// </summary>
    private void initializeVector(ArrayList vector, int count)
    {
        for (int i = 0; i < count; i++)
        {
            vector.Add(0);
        }
    }



    /// <summary>
    /// Returns the text between the first and last underscore, as "3" from level_3_clip, or, with
    /// one underscore, the text after it, as "4" from stars_4. With no underscore the whole name is
    /// returned.
    /// </summary>
    private string getNroFromString(string objectName)
    {
        string ret;
        if (objectName.IndexOf("_") != objectName.LastIndexOf("_"))
        {
            ret = objectName.Substring(objectName.IndexOf("_") + 1, objectName.LastIndexOf("_") - objectName.IndexOf("_") - 1);
        }
        else
        {
            ret = objectName.Substring(objectName.IndexOf("_") + 1, objectName.Length - objectName.IndexOf("_") - 1);
        }
        return ret;
    }

    private void placeIconsInArrayList()
    {

        MovieClip mc;
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {

            if (child.name == iconName)
            {
                mc = child.gameObject.AddComponent<UIMovieClip>().movieClip;
                // The level number is taken from the icon's parent's name, not the icon's own
                // name; number 1 goes to index 0.
                iconosStars[int.Parse(getNroFromString(child.transform.parent.name)) - 1] = mc;
                // Frame 1 shows the zero-star state until setAllLevelsStars runs.
                mc.gotoAndStop(1);
            }
        }
    }

    private void placeButtonsInArrayList()
    {
        MovieClip movieClip;
        UIButton levelBtn;
        GAFMovieClip[] gafMovieClips = iconsParent.GetComponentsInChildren<GAFMovieClip>();


        foreach (GAFMovieClip child in gafMovieClips)
        {
            if ((child.name.Contains(buttonName)) && (child.name.Contains("_clip")))
            { //tiene que tener botton_level_X y level_X_clip
                movieClip = child.transform.gameObject.AddComponent<UIMovieClip>().movieClip;
                levelBtn = child.gameObject.AddComponent<UIButton>();

                levelBtn.playAutomatically = false;
                levelBtn.AddOnClickCallback(OnLevelClicked);
                // The button Id stores the zero-based index as text, which is also its slot in
                // buttons; OnLevelClicked adds 1 back.
                int nroLevel = int.Parse(getNroFromString(movieClip.transform.name)) - 1;
                levelBtn.setId(nroLevel.ToString());
                buttons[int.Parse(levelBtn.Id)] = movieClip;
                // Every button starts as played; getPlayedLevels and checkStarsLevels replace this
                // later.
                movieClip.setSequence("played_idle",false, true);
            }
        }
    }



    /// <summary>
    /// Both bounds are one-based and inclusive: (2, 4) locks indices 1, 2 and 3.
    /// </summary>
    private void setLockedLevels(int desde, int hasta)
    {
        desde--;

        MovieClip movieClip;
        for (int i = desde; i < hasta; i++)
        {
            movieClip = buttons[i] as MovieClip;
            movieClip.GetComponent<UIButton>().callLocked();
            movieClip.setSequence("locked_idle",false, true);
        }
    }

    /// <summary>
    /// Takes a zero-based index. The locked_idle look is what OnLevelClicked checks in order to
    /// ignore the button.
    /// </summary>
    private void lockLevel(int nroLevel)
    {
        MovieClip movieClip = buttons[nroLevel] as MovieClip;
        movieClip.GetComponent<UIButton>().callLocked();
        movieClip.setSequence("locked_idle",false, true);
    }

    private void setStars(int nroBoton, int stars)
    {
        MovieClip movieClipStars = iconosStars[nroBoton] as MovieClip;
        // The frame is the star count plus one, so 0 stars shows frame 1 and 3 stars shows frame
        // 4.
        movieClipStars.gotoAndStop((uint)(stars + 1));
    }

    /// <summary>
    /// Fills only the level-number labels.
    /// </summary>
    private void setTextos()
    {
        setLevelTextfields(levelNroTxtName);
    }

    /// <summary>
    /// Searches every descendant of each button whose name contains textToSearch and fills it with
    /// LEVEL n or Name n. The level icon symbol is reset to world_N each time this runs.
    /// </summary>
    private void setLevelTextfields(string textToSearch)
    {
        MovieClip movieClip;
        for (var i = 0; i < buttons.Count; i++)
        {
            movieClip = buttons[i] as MovieClip; //busco el movieclip que tiene dentro del mismo el nro del boton y setearle la imagen respectiva

            Transform[] allChildren = movieClip.gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in allChildren)
            {

                if (child.name.Contains(textToSearch))
                {
                    Text childText = child.gameObject.GetComponent<Text>();
                    if (childText != null)
                    {
                        if (textToSearch == levelNroTxtName)
                        {
                            childText.text = "LEVEL " + (i + 1).ToString();//nro de nivel hardcodeado
                        }
                        else if (textToSearch == levelNameTxtName)
                        {
                            childText.text = "Name " + (i + 1).ToString();
                        }

                    }
                }
            }
            movieClip.setSymbol("iconoNivel", "world_" + currentWorld.ToString());
        }
    }

    private void setAllLevelsStars()
    {
        string variableName;
        int stars;
        int worldStarsCount = 0;

        // Uses one-based keys Level_W_n_Stars; with 3, 2 and 0 stars the world total saved is 5.
        for (int i = 0; i < buttons.Count; i++)
        {
            variableName = ("Level_" + currentWorld.ToString() + "_" + (i + 1).ToString() + "_Stars");
            stars = Persistence.Instance.GetIntInSlot(variableName, -1,0);
            setStars(i, stars);
            worldStarsCount = worldStarsCount + stars;
        }

        variableName = ("World_" + currentWorld.ToString() + "_TotalStars");
        // always save it on last slot no matter which one we loaded, so we can access it from the map screen
        Persistence.Instance.SetIntInSlot(variableName, worldStarsCount, -1);
    }

    /// <summary>
    /// Does nothing for a button with a locked look or while dragging. Otherwise it sets the
    /// current level, marks it played and picks the load path.
    /// </summary>
    private void OnLevelClicked(UIButton clickedButton)
    {

        int currentLevelNumber = int.Parse(clickedButton.Id) + 1;
        if ((clickedButton.returnSequence().Contains("locked")) || (dragging))
        {
            return;
        }

        // Cleared so the back button cannot navigate away while the level loads or its dialog
        // plays.
        onBackButtonPressed = null;
        if (!alreadyClickedLevelBtn)
        {

            Persistence.Instance.SetCurrentLevel(currentLevelNumber);
            // get the complete path, and check if it was played. before saving
            string levelJugadoCompletoPath = "Level_" + currentWorld.ToString() + "_" + currentLevelNumber.ToString() + "_played";
            // Read before the played flag is written below, so the dialog choice depends on
            // whether the level had been played before this click.
            bool jugado = Persistence.Instance.GetIntInSlot(levelJugadoCompletoPath, -1, 0) > 0;
            // we store this information on last slot no matter which one we actually are playing, because then this is passed
            // automatically to map screen
            Persistence.Instance.SetIntInSlot(levelJugadoCompletoPath, 1, -1);


            // if debugLevel is on, always load gameplay straight away
            if (debugLevel != null && debugLevel.isOn)
            {
                // This path does not go through DoLoadLevel, so firstTimePlaying stays unchanged.
                LoadLevelAsync("Gameplay");
            }
            // else check for dialog
            else if (!jugado && LevelsDataUtils.HasDialog(currentWorld, currentLevelNumber))
            {
                ShowDialog(currentWorld, currentLevelNumber);
            }
            // else load straight away
            else
            {
                DoLoadLevel(currentWorld, currentLevelNumber);
            }

            alreadyClickedLevelBtn = true;
        }

    }

    /// <summary>
    /// Turns on the full-screen blocker if one exists, then starts two polling coroutines: one
    /// stops the preview audio when the dialog starts, and the other loads the level when it
    /// completes.
    /// </summary>
    private void ShowDialog(int world, int level)
    {
        if (fullScreenBlocker != null)
        {
            fullScreenBlocker.gameObject.SetActive(true);
        }

        // instantiate the dialog prefab and bring it to the screen
        GameObject dialogGo = Instantiate(Resources.Load<GameObject>("DialogFromAnimation"));
        dialogGo.SetActive(true);
        currentDialog = dialogGo.GetComponent<DialogFromAnimation>();

        StartCoroutine(CheckDialogStarted());
        StartCoroutine(CheckDialogComplete(currentWorld, level));
    }

    /// <summary>
    /// previewTracks stays null until setAudioClips runs near the end of StartScreen.
    /// </summary>
    private void StopPreviewAudios()
    {
        if (previewTracks != null)
        {
            foreach (AudioSource source in previewTracks)
            {
                source.Stop();
            }
        }
    }

    /// <summary>
    /// Skips one frame, then waits until the dialog reports that it has started.
    /// </summary>
    IEnumerator CheckDialogStarted()
    {
        yield return null;

        while (!currentDialog.IsStarted())
        {
            yield return null;
        }

        StopPreviewAudios();
    }

    /// <summary>
    /// After the dialog reports completion, calls its OnComplete before loading the level.
    /// </summary>
    IEnumerator CheckDialogComplete(int world, int level)
    {
        yield return null;

        while (!currentDialog.IsComplete())
        {
            yield return null;
        }

        Debug.Log("COMPLETE!");

        currentDialog.OnComplete();
        // load the gameplay after the dialog is complete
        DoLoadLevel(world, level);
    }

    private void DoLoadLevel(int world, int nroLevel)
    {
        // The scene is looked up with currentWorld, not the world argument.
        string levelSceneName = GetLevelSceneName(currentWorld, nroLevel);

        Debug.Log("levelSceneName: " + levelSceneName);

        LoadLevelAsync(levelSceneName);

        // set after first time playing
        if (firstTimePlaying)
        {
            firstTimePlaying = false;
        }
    }

    /// <summary>
    /// Converts world and level into a flat index into levelsData: world 2, level 3 and 7 levels
    /// per world give (2 - 1) * 7 + 3 - 1 = 9.
    /// </summary>
    private string GetLevelSceneName(int world, int level)
    {
        int levelIdx = (currentWorld - 1) * cantLevels + level - 1;

        return Config.Instance.GetItem("levelsData", -1)[levelIdx]["runnerSceneName"].ToString();
    }

    /// <summary>
    /// Only forwards to the base class update.
    /// </summary>
    public override void Update()
    {
        base.Update();
    }

}
