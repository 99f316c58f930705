/*
 * Runs the level-won result popup. Start reads the current world, level, saved star count and
 * in-game coins, and tints the main and canvas cameras toward a lookup texture. It then starts two
 * coroutines: one wires the buttons, sets up the ad offer and reports achievements, and the other
 * plays the star animations and sounds before releasing the full-screen input blocker. An optional
 * rewarded ad runs through RequestLoadingAd, the FreeWheel string callbacks in MessageListener and
 * endShowingAd, and pays doubled coins only when more than minAdTime passed after the slot loaded.
 * Navigation buttons hand a result event to the base class.
 */
using System.Collections;
using System.Collections.Generic;
using GAF;
using GAF.Core;
using UnityEngine;
using LitJson;
using UnityEngine.UI;

public class LevelWonPopupManager : ResultPopupManager 
{
    /// <summary>
    /// Inspector override for the star count. S1 to S3 are turned into a count by parsing the digit
    /// in their name, not from their enum value, so S1, whose value is 0, gives 1 star.
    /// </summary>
    public enum NumStars { S1 = 0, S2, S3, FromSlot};
    /// <summary>
    /// Left at FromSlot, the saved value under keyLastStars is used.
    /// </summary>
    public NumStars testNumStars = NumStars.FromSlot;
    /// <summary>
    /// The same lookup texture is applied to both the main camera and the canvas camera in Start.
    /// </summary>
    public Texture chromaticaLUT;
    private ChromaticaStudio chromaticaMainCamera;
    private ChromaticaStudio chromaticaCanvasCamera;

    private int currentLevel;
    private int currentWorld;
    public GameObject postAdsPopup;
    /// <summary>
    /// Disabled in Start and enabled only while the ad reward popup is showing.
    /// </summary>
    private BoxCollider popupAdsCollider;
    public GameObject mainScreenGObj;
    private string keyLastStars = "lastStars";
    private int lastStars = 0;
    private UIButton watchAdsBtn;
    private GameObject adsTooltip;
    public Text levelNameText;
    /// <summary>
    /// The 10 is replaced in Start by the saved "lastCoins" value. Zero suppresses the ad offer in
    /// setAds, and ShowAdRewardPopup doubles this amount.
    /// </summary>
    private int coinsEarnedIngame = 10;
    public TextScript adRewardCoinsEarnedText;
    public TextScript coinsEarnedIngameText;
    /// <summary>
    /// Set on SLOT_LOADED. If that message never arrives it stays 0, so endShowingAd measures the
    /// whole time since startup.
    /// </summary>
    private float slotLoadedTime;
    /// <summary>
    /// Seconds that must pass between SLOT_LOADED and the end of the ad for the reward to be
    /// granted.
    /// </summary>
    private float minAdTime = 2;
    /// <summary>
    /// Each star waits for the gap to the previous star's time plus
    /// timeBetweenStarAnimationAndSound, so the delays add up. With the defaults, star 1 shows at
    /// 1.0 s, star 2 at 2.1 s and star 3 at 3.2 s, each sound following 0.1 s later.
    /// </summary>
    public float timeToShowStar1 = 1;
    public float timeToShowStar2 = 2;
    public float timeToShowStar3 = 3;
    public float timeBetweenStarAnimationAndSound = 0.1f;
    private ResultScreenAudioManager soundManager;
    private AudioSource screenAudio;
    /// <summary>
    /// Optional. It is switched on here and by the navigation buttons, and only ShowStars switches
    /// it off again.
    /// </summary>
    public InputBlocker fullScreenBlocker;


    public override void Start () 
    {
        // Base setup runs before the blocker goes up and the incoming sound plays.
        base.Start();
        if (fullScreenBlocker != null)
        {
            fullScreenBlocker.gameObject.SetActive(true);
        }

        soundManager = GetComponent<ResultScreenAudioManager>();
        // Needs a ResultScreenAudioManager on the same GameObject, because this field is also used
        // by ShowStars and ShowAdRewardPopup.
        soundManager.playSound(soundManager.screenIncoming);
        CharacterCustomizationManager.ResetPrevColorId();
        
        
        currentLevel = Persistence.Instance.GetCurrentLevel();
        currentWorld = Persistence.Instance.GetCurrentWorld();
        // Slot -1 with a default of 0 stars when nothing was saved.
        lastStars = Persistence.Instance.GetIntInSlot(keyLastStars, -1, 0);
        
        // Esto es por si desde la consola de Unity quis√©ramos simular alguna cosa
        if (testNumStars != NumStars.FromSlot)
        {
            // For S3, "S3".Substring(1,1) gives "3", which parses to 3.
            lastStars = int.Parse(testNumStars.ToString().Substring(1,1));
        }

        // Falls back to 10 coins when the slot has no "lastCoins" value.
        coinsEarnedIngame = Persistence.Instance.GetIntInSlot("lastCoins", -1, 10);
        coinsEarnedIngameText.TextComponent.text = coinsEarnedIngame.ToString();
        // Both coroutines wait one frame before touching the UI, so they start after this method
        // has returned.
        StartCoroutine(EnterScreen());
        StartCoroutine(ShowStars());

        // postAdsPopup must carry a BoxCollider, which stays disabled until the reward popup
        // opens.
        popupAdsCollider = postAdsPopup.GetComponent<BoxCollider>();
        popupAdsCollider.enabled = false;


        // Set some color feedback when entering postlevel:
        GameObject mainCameraObj = GameObject.FindGameObjectWithTag("MainCamera").GetComponentInChildren<Camera>().gameObject;
        // A ChromaticaStudio is added to the main camera when it has none, so the null check below
        // only guards a failed add.
        chromaticaMainCamera = mainCameraObj.GetComponent<ChromaticaStudio>();
        if (chromaticaMainCamera == null)
        {
            chromaticaMainCamera = mainCameraObj.AddComponent<ChromaticaStudio>();
        }

        if (chromaticaMainCamera != null)
        {
            chromaticaMainCamera.LookupTexture = chromaticaLUT;
            // The main camera blends to the texture over 1.5, while the canvas camera below is
            // given a duration of 0.
            chromaticaMainCamera.BlendTo(chromaticaLUT, null, null, 1.5f);
        }


        // The canvas camera is optional, and the tint is skipped when no object carries the
        // "CanvasCamera" tag.
        GameObject canvasCamera = GameObject.FindGameObjectWithTag("CanvasCamera");
        if(canvasCamera != null)
        {
            GameObject canvasCameraObj = canvasCamera.GetComponentInChildren<Camera>().gameObject;
            if(canvasCameraObj != null)
            {
                chromaticaCanvasCamera = canvasCameraObj.GetComponent<ChromaticaStudio>();
                if (chromaticaCanvasCamera == null)
                {
                    chromaticaCanvasCamera = canvasCameraObj.AddComponent<ChromaticaStudio>();
                }

                if (chromaticaCanvasCamera != null)
                {
                    chromaticaCanvasCamera.LookupTexture = chromaticaLUT;
                    chromaticaCanvasCamera.BlendTo(chromaticaLUT, null, null, 0f);
                    
                }
            }
        }
        
        // This AudioSource is muted while an ad slot is loaded and unmuted when the ad ends or its
        // request fails.
        screenAudio = GetComponent<AudioSource>();
    }

    /// <summary>
    /// InitializeButtons has to run before setAds, because setAds toggles the watchAdsBtn field
    /// that InitializeButtons assigns.
    /// </summary>
    private IEnumerator EnterScreen ()
	{
		// Espero un frame, para que se inicialicen las cosas
		yield return null;

        InitializeButtons();
        setAds();
        SetLevelText();

		// Y despuÈs, se activa el movie clip
		UIMovieClip mcScreen = mainScreenGObj.GetComponent<UIMovieClip>();
        mcScreen.callEnter();

        // One more frame passes before the achievement checks.
        yield return null;

        // Both counts are read from config as strings and parsed, so a missing or non-numeric item
        // throws here.
        int cantLevels = int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString());
        int cantWorlds = int.Parse(Config.Instance.GetItem("cantWorlds", -1).ToString());
        // This is an else-if chain, so at most one achievement is reported. When world 1 is also
        // the last world, its final level hits the world-1 branch and never reaches the
        // game-completion branch.
        if (currentWorld == 1 && currentLevel == 1)
        {
            AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_WIN_FIRSTLEVEL, 100);
        }
        else if (currentWorld == 1 && currentLevel == cantLevels)
        {
            AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_WIN_WORLD1, 100);
        }
        else if (currentWorld == 3 && currentLevel == 6)
        {
            AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_WIN_MRGREGLEVEL, 100);
        }
        else if (currentWorld == cantWorlds && currentLevel == cantLevels)
        {
            // The saved body type is compared with the enum names, and any other type reports
            // nothing.
            string playerBodyType = LevelsDataUtils.GetPlayerBodyType(CustomizationInfo.GemsonaId.FromSlot);
            if (playerBodyType == CustomizationInfo.GemsonaId.Pearl.ToString())
            {
                AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_WIN_GAME_PEARL, 100);
            }
            else if (playerBodyType == CustomizationInfo.GemsonaId.Quartz.ToString())
            {
                AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_WIN_GAME_QUARTZ, 100);
            }
            else if (playerBodyType == CustomizationInfo.GemsonaId.Ruby.ToString())
            {
                AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_WIN_GAME_RUBY, 100);
            }
        }
        

    }

    /// <summary>
    /// Builds the title from the localized "world_N_name" key. World 2, level 4 gives that name
    /// followed by " · level 4".
    /// </summary>
    void SetLevelText()
    {
        // Title text
        string worldTypeName = Texts.Instance.GetText("world_" + currentWorld + "_name");
        levelNameText.text = worldTypeName + " · level " + currentLevel;
    }

    /// <summary>
    /// Three navigation buttons live on the main screen and two on the ad popup. The watch-ad
    /// button is kept in a field because setAds, MessageListener and ExitPostAdsPopUp show and hide
    /// it.
    /// </summary>
    void InitializeButtons()
    {
        UIButton continueBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "continue_btn"));
        continueBtn.AddOnClickCallback(OnContinueBtnClicked);

        UIButton playAgainBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "playagain_btn"));
        playAgainBtn.AddOnClickCallback(OnPlayAgainBtnClicked);

        UIButton backBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "back_btn"));
        backBtn.AddOnClickCallback(OnBackBtnClicked);



        UIButton shopBtn = UIButton.Create(GameObjectUtils.FindChild(postAdsPopup, "adreward_shop_btn"));
        shopBtn.AddOnClickCallback(OnShopBtnClicked);

        UIButton adsRewardOkBtn = UIButton.Create(GameObjectUtils.FindChild(postAdsPopup, "adreward_accept_btn"));
        adsRewardOkBtn.AddOnClickCallback(OnAdRewardOkBtnClicked);

        watchAdsBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "watchad_btn"));
        watchAdsBtn.AddOnClickCallback(OnWatchAdBtnClicked);
    }

    /// <summary>
    /// Raising the blocker before raising the event stops further clicks while the base class
    /// handles Continue.
    /// </summary>
    private void OnContinueBtnClicked(UIButton uiBtn)
    {
        if (fullScreenBlocker != null)
        {
            fullScreenBlocker.gameObject.SetActive(true);
        }
        OnResultPopupButtonClicked(ResultPopupEventType.Continue);
    }

    /// <summary>
    /// With cantLevels 10, currentWorld 2 and level 3, the index is (2-1)*10+3-1 = 12 in the
    /// "levelsData" array.
    /// </summary>
    private string GetLevelSceneName(int world, int level)
    {
        // The world is taken from currentWorld, not from the parameter.
        int index = ((currentWorld - 1) * int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString())) + level - 1;
        return Config.Instance.GetItem("levelsData", -1)[index]["runnerSceneName"].ToString();
    }

    private void OnWatchAdBtnClicked(UIButton uiBtn)
    {
        Debug.Log("Watch Ad");

        RequestLoadingAd();
    }

    /// <summary>
    /// Plays the popup's exit animation, disables its collider and leaves the watch-ad button and
    /// tooltip hidden for the rest of this screen. The popup's OK button calls it.
    /// </summary>
    public void ExitPostAdsPopUp()
    {
        UIMovieClip mcPopUp = postAdsPopup.GetComponentInChildren<UIMovieClip>();
        popupAdsCollider.enabled = false;
        mcPopUp.callExit();

        watchAdsBtn.gameObject.SetActive(false);
        adsTooltip.SetActive(false);
    }

    private void OnPlayAgainBtnClicked(UIButton uiBtn)
    {
        Debug.Log("Play Again");

        if (fullScreenBlocker != null)
        {
            fullScreenBlocker.gameObject.SetActive(true);
        }
        OnResultPopupButtonClicked(ResultPopupEventType.Replay);
        
    }

    private void OnBackBtnClicked(UIButton uiBtn)
    {
        if (fullScreenBlocker != null)
        {
            fullScreenBlocker.gameObject.SetActive(true);
        }
        OnResultPopupButtonClicked(ResultPopupEventType.Back);
    }

    /// <summary>
    /// Unlike the other navigation handlers, this one does not raise the blocker.
    /// </summary>
    private void OnShopBtnClicked(UIButton uiBtn)
    {
        OnResultPopupButtonClicked(ResultPopupEventType.Shop);
    }

    private void OnAdRewardOkBtnClicked(UIButton uiBtn)
    {
        ExitPostAdsPopUp();
    }

    /// <summary>
    /// All three stars are first reset to "empty" and then revealed up to lastStars. A count of 0
    /// reveals none but still releases the blocker.
    /// </summary>
    private IEnumerator ShowStars()
    {
        yield return null;

        GameObject starsContainer = GameObjectUtils.FindChild(mainScreenGObj, "stars_mc");
        MovieClip star1MC = MovieClip.Create(GameObjectUtils.FindChild(starsContainer, "star1_mc"));
        MovieClip star2MC = MovieClip.Create(GameObjectUtils.FindChild(starsContainer, "star2_mc"));
        MovieClip star3MC = MovieClip.Create(GameObjectUtils.FindChild(starsContainer, "star3_mc"));

        star1MC.setSequence("empty", true, true);
        star2MC.setSequence("empty", true, true);
        star3MC.setSequence("empty", true, true);

        float timeToWaitAfterLastStarAnimation = 0.5f;

        if (lastStars >= 1)
        {
            yield return new WaitForSeconds(timeToShowStar1);
            star1MC.setSequence("won", false, true);


            yield return new WaitForSeconds(timeBetweenStarAnimationAndSound);
            soundManager.playSound(soundManager.star1);
            timeToWaitAfterLastStarAnimation = 0.5f;
        }
        if (lastStars >= 2)
        {
            // The wait is the gap from star 1, not an absolute time.
            yield return new WaitForSeconds(timeToShowStar2 - timeToShowStar1);
            star2MC.setSequence("won", false, true);

            yield return new WaitForSeconds(timeBetweenStarAnimationAndSound);
            soundManager.playSound(soundManager.star2);

            timeToWaitAfterLastStarAnimation = 1.1f;
        }
        if (lastStars >= 3)
        {
            yield return new WaitForSeconds(timeToShowStar3 - timeToShowStar2);
            star3MC.setSequence("won", false, true);

            yield return new WaitForSeconds(timeBetweenStarAnimationAndSound);
            soundManager.playSound(soundManager.star3);


            timeToWaitAfterLastStarAnimation = 1.8f;
        }

        // The blocker is released 0.5, 1.1 or 1.8 seconds after the last star reached (0.5 with
        // none), so the final star animation can finish first.
        if(fullScreenBlocker != null)
        {
            yield return new WaitForSeconds(timeToWaitAfterLastStarAnimation);
            fullScreenBlocker.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// The offer starts hidden and is shown only when the shop tutorial flag is non-zero, the level
    /// earned coins and an internet connection is found.
    /// </summary>
    private void setAds()
    {
        adsTooltip = GameObjectUtils.FindChild(mainScreenGObj, "ads_tooltip");
        watchAdsBtn.gameObject.SetActive(false);
        adsTooltip.SetActive(false);

        if(Persistence.Instance.GetInt("tutorial_shop", 0) == 0)
        {
            Debug.Log("Shop tutorial not seen");
            return;
        }

        if (coinsEarnedIngame == 0)
        {
            return;
        }

        if (AdsUtils.CheckForInternetConnection())
        {
            print("INTERNET :)");
            checkInternetConnectionListener(true);

        }else{
            print("NO HAY INTERNET : (");
            checkInternetConnectionListener(false);
        }
    }

    /// <summary>
    /// With a connection, the offer appears on the first check of the session or once the AdsUtils
    /// wait has finished. The first-time flag is cleared so later screens depend on the timer, and
    /// MessageListener is registered only when a FreeWheelController exists.
    /// </summary>
    private void checkInternetConnectionListener(bool result)
    {
        
        print("RESULTADO: " + result);
        if (result)
        {
            if (AdsUtils.firstTime || AdsUtils.checkWaitComplete()){
                
                if(AdsUtils.firstTime)
                {
                    AdsUtils.firstTime = false;
                }

                watchAdsBtn.gameObject.SetActive(true);
                adsTooltip.SetActive(true);

                Debug.Log("FreeWheelController.instance: " + FreeWheelController.instance);
                if (FreeWheelController.instance != null)
                {
                    FreeWheelController.instance.AddOnStringCallback(MessageListener);
                }
            }


            
        }
        else
        {
            watchAdsBtn.gameObject.SetActive(false);
            adsTooltip.SetActive(false);

        }
    }

    /// <summary>
    /// Handles the ad lifecycle strings. SLOT_LOADED records the time, mutes the screen and hides
    /// the offer. SHOW_ENDED settles the reward and restarts the cooldown. REQUEST_FAILED hides the
    /// offer and unmutes.
    /// </summary>
    private void MessageListener(string msg)
    {
        Debug.Log("FreeWheel MessageListener - msg: " + msg);
        switch (msg)
        {
            case "SLOT_LOADED":
                print("SLOT LOADED - TIME: " + Time.realtimeSinceStartup);
                slotLoadedTime = Time.realtimeSinceStartup;
                screenAudio.mute = true;
                watchAdsBtn.gameObject.SetActive(false);
                adsTooltip.SetActive(false);
                break;
            case "SHOW_STARTED":
                print("SHOWING AD - TIME: " + Time.realtimeSinceStartup);
                break;
            case "SHOW_ENDED":
                endShowingAd();
                AdsUtils.startTimerToShowAdsAgain();
                break;
            case "REQUEST_FAILED":
                watchAdsBtn.gameObject.SetActive(false);
                adsTooltip.SetActive(false);
                screenAudio.mute = false;
                break;
            default:
                Debug.LogError("Unknown FreeWheel callback: " + msg);
                break;
        }

    }

    /// <summary>
    /// The cooldown timer starts as soon as an ad is requested. Without a controller, the code goes
    /// straight to endShowingAd, which then measures against the unset slotLoadedTime.
    /// </summary>
    private void RequestLoadingAd()
    {
        AdsUtils.startTimerToShowAdsAgain();
        if (FreeWheelController.instance != null)
        {
            FreeWheelController.instance.RequestLoadingAd();
        }else{
            endShowingAd();
        }
    }

    /// <summary>
    /// Audio is unmuted whether or not a reward follows. A slot loaded at 40.0 s that ends at 41.5
    /// s gives 1.5, so no reward; one ending at 43.0 s gives 3.0, so the reward popup opens.
    /// </summary>
    private void endShowingAd()
    {
        screenAudio.mute = false;
        print("END AD - TIME: " + Time.realtimeSinceStartup);
        float timeElapsedSinceSlotLoadedUntilSlotCompleted = Time.realtimeSinceStartup - slotLoadedTime;
        if (timeElapsedSinceSlotLoadedUntilSlotCompleted > minAdTime)
        {
            ShowAdRewardPopup();
        }
    }

    private void ShowAdRewardPopup()
    {
        soundManager.playSound(soundManager.reward);
        // The popup object is activated before its child movie clip is looked up and entered.
        postAdsPopup.gameObject.SetActive(true);
        UIMovieClip mcPopUp = postAdsPopup.GetComponentInChildren<UIMovieClip>();
        popupAdsCollider.enabled = true;
        mcPopUp.callEnter();

        Debug.Log("adRewardCoinsEarnedText: " + adRewardCoinsEarnedText);
        Debug.Log("adRewardCoinsEarnedText.TextComponent: " + adRewardCoinsEarnedText.TextComponent);
        Debug.Log("adRewardCoinsEarnedText.TextComponent.text: " + adRewardCoinsEarnedText.TextComponent.text);
        Debug.Log("coinsEarnedIngame: " + coinsEarnedIngame);

        // The reward is twice the in-game coins, shown and saved: 15 coins add 30.
        int coinsReward = coinsEarnedIngame * 2;
        adRewardCoinsEarnedText.TextComponent.text = coinsReward.ToString();

        // Money is stored as a float in slot -1. When nothing is saved yet, the parsed
        // "moneyStart" config value is used.
        float coinsMoney = Persistence.Instance.GetFloatInSlot("money", -1, float.Parse(Config.Instance.GetItem("moneyStart", -1).ToString()));
        coinsMoney = coinsMoney + coinsReward;
        Persistence.Instance.SetFloatInSlot("money", coinsMoney, -1);

        // The ad achievement is reported only when a reward is actually paid.
        AchievementsManager.ReportAchievementProgress(AchievementsManager.ID_ADS_LEVELWON, 100);
    }
}
