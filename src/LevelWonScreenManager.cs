/*
 * Level-won screen that loads the next scene itself instead of raising a result event. Start reads
 * the saved star count and coins, wires the buttons, starts the enter and star coroutines and sets
 * up the ad offer right away. Continue chooses the story end, the map, level selection or the next
 * level. The rewarded-ad flow matches the popup version but does not mute audio, check the shop
 * tutorial or report an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using GAF;
using GAF.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using LitJson;

public class LevelWonScreenManager : UIScreenManager 
{
    /// <summary>
    /// S1 to S3 become a count through the digit in their name, so S1 gives 1 star even though its
    /// value is 0.
    /// </summary>
    public enum NumStars { S1 = 0, S2, S3, FromSlot};
    public NumStars testNumStars = NumStars.FromSlot;

    private int currentLevel;
    private int currentWorld;
    public GameObject postAdsPopup;
    private BoxCollider popupAdsCollider;
    public GameObject mainScreenGObj;
    private string keyLastStars = "lastStars";
    private int lastStars = 0;
    private UIButton watchAdsBtn;
    private GameObject adsTooltip;
    /// <summary>
    /// Replaced in Start by the saved "lastCoins" value. Zero suppresses the ad offer, and the
    /// reward is twice this amount.
    /// </summary>
    private int coinsEarnedIngame = 10;
    public TextScript adRewardCoinsEarnedText;
    public TextScript coinsEarnedIngameText;
    /// <summary>
    /// Only SLOT_LOADED sets this. If it is never set, endShowingAd compares against the whole time
    /// since startup.
    /// </summary>
    private float slotLoadedTime;
    private float minAdTime = 2;
    public float timeToShowStar1 = 1;
    public float timeToShowStar2 = 2;
    public float timeToShowStar3 = 3;
    public float timeBetweenStarAnimationAndSound = 0.1f;
    private ResultScreenAudioManager soundManager;

    /// <summary>
    /// Fetching the audio manager in Awake makes it ready before Start plays the incoming sound.
    /// </summary>
    private void Awake() 
    {
        soundManager = GetComponent<ResultScreenAudioManager>();
    }

    /// <summary>
    /// Unlike the popup, buttons and ads are set up synchronously here. InitializeButtons must come
    /// before setAds, which hides watchAdsBtn.
    /// </summary>
    public override void Start () 
    {
        base.Start();
        soundManager.playSound(soundManager.screenIncoming);
        CharacterCustomizationManager.ResetPrevColorId();
        
        
        currentLevel = Persistence.Instance.GetCurrentLevel();
        currentWorld = Persistence.Instance.GetCurrentWorld();

        lastStars = Persistence.Instance.GetIntInSlot(keyLastStars, -1, 0);

        // Esto es por si desde la consola de Unity quisÈramos simular alguna cosa
        if (testNumStars != NumStars.FromSlot)
        {
            // For S2, "S2".Substring(1,1) gives "2", which parses to 2.
            lastStars = int.Parse(testNumStars.ToString().Substring(1,1));
        }
        

        // Falls back to 10 coins when the slot has no "lastCoins" value.
        coinsEarnedIngame = Persistence.Instance.GetIntInSlot("lastCoins", -1, 10);
        coinsEarnedIngameText.TextComponent.text = coinsEarnedIngame.ToString();
        InitializeButtons();
        StartCoroutine(EnterScreen());
        
        StartCoroutine(ShowStars());

        // postAdsPopup must carry a BoxCollider, which stays disabled until the reward popup
        // opens.
        popupAdsCollider = postAdsPopup.GetComponent<BoxCollider>();
        popupAdsCollider.enabled = false;

        setAds();
    }

    /// <summary>
    /// The enter animation starts one frame after Start.
    /// </summary>
    private IEnumerator EnterScreen ()
	{
		// Espero un frame, para que se inicialicen las cosas
		yield return null;

		UIMovieClip mcScreen = mainScreenGObj.GetComponent<UIMovieClip>();
        mcScreen.callEnter();
	}

    private void InitializeButtons()
    {
        UIButton continueBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "continue_btn"));
        continueBtn.AddOnClickCallback(OnContinueBtnClicked);

        UIButton playAgainBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "playagain_btn"));
        playAgainBtn.AddOnClickCallback(OnPlayAgainBtnClicked);

        UIButton backBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "back_btn"));
        backBtn.AddOnClickCallback(OnBackBtnClicked);
        
        watchAdsBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "watchad_btn"));
        watchAdsBtn.AddOnClickCallback(OnWatchAdBtnClicked);
    }

    /// <summary>
    /// World 6 level 10 goes to "StoryEnd", and any other level 10 goes to "Map". When the next
    /// level has a dialog the player is sent to "LevelSelection". Otherwise, for example from world
    /// 2 level 4, DoLoadLevel(2, 5) runs.
    /// </summary>
    private void OnContinueBtnClicked(UIButton uiBtn)
    {
        Debug.Log("OnContinueBtnClicked");
        Debug.Log("currentWorld: " + currentWorld + " - currentLevel: " + currentLevel);
        Debug.Log("LevelsDataUtils.HasDialog(currentWorld, currentLevel + 1): " + LevelsDataUtils.HasDialog(currentWorld, currentLevel + 1));
        if(currentWorld == 6 && currentLevel == 10)
        {
            LoadLevelAsync("StoryEnd");
        }else if (currentLevel == 10)
        {
            LoadLevelAsync("Map");
        }else if (LevelsDataUtils.HasDialog(currentWorld, currentLevel + 1))
        {
            LoadLevelAsync("LevelSelection");
        }else{
            DoLoadLevel(currentWorld, currentLevel + 1);
        }
    }

    /// <summary>
    /// World and level are saved before loading, so the loaded scene reads the new current level.
    /// </summary>
    private void DoLoadLevel(int world, int nroLevel)
    {
        Persistence.Instance.SetCurrentWorld(world);
        Persistence.Instance.SetCurrentLevel(nroLevel);

        string levelSceneName = GetLevelSceneName(world, nroLevel);
        Debug.Log("levelSceneName: " + levelSceneName);

        LoadLevelAsync(levelSceneName);
    }

    /// <summary>
    /// With cantLevels 10, currentWorld 3 and level 5, the index is (3-1)*10+5-1 = 24.
    /// </summary>
    private string GetLevelSceneName(int world, int level)
    {
        // currentWorld is used rather than world.
        int index = ((currentWorld - 1) * int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString())) + level - 1;
        return Config.Instance.GetItem("levelsData", -1)[index]["runnerSceneName"].ToString();
    }

    private void OnWatchAdBtnClicked(UIButton uiBtn)
    {
        Debug.Log("Watch Ad");
        RequestLoadingAd();
    }

    /// <summary>
    /// Closes the reward popup with its exit animation, disables its collider and leaves the
    /// watch-ad offer hidden.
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
        
    }

    private void OnBackBtnClicked(UIButton uiBtn)
    {
        LoadLevelAsync("LevelSelection");
    }

    /// <summary>
    /// The timing is the same as the popup version, with delays adding up from star to star, but no
    /// input blocker is involved.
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

        if (lastStars >= 1)
        {
            yield return new WaitForSeconds(timeToShowStar1);
            star1MC.setSequence("won", false, true);


            yield return new WaitForSeconds(timeBetweenStarAnimationAndSound);
            soundManager.playSound(soundManager.star1);
        }
        if (lastStars >= 2)
        {
            yield return new WaitForSeconds(timeToShowStar2 - timeToShowStar1);
            star2MC.setSequence("won", false, true);

            yield return new WaitForSeconds(timeBetweenStarAnimationAndSound);
            soundManager.playSound(soundManager.star2);
        }
        if (lastStars >= 3)
        {
            yield return new WaitForSeconds(timeToShowStar3 - timeToShowStar2);
            star3MC.setSequence("won", false, true);

            yield return new WaitForSeconds(timeBetweenStarAnimationAndSound);
            soundManager.playSound(soundManager.star3);
        }
    }

    /// <summary>
    /// The offer starts hidden and appears only when coins were earned and a connection is found.
    /// No shop tutorial flag is checked here.
    /// </summary>
    private void setAds()
    {
        adsTooltip = GameObjectUtils.FindChild(mainScreenGObj, "ads_tooltip");
        watchAdsBtn.gameObject.SetActive(false);
        adsTooltip.SetActive(false);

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
    /// The offer appears on the first check of the session or after the AdsUtils wait. The
    /// first-time flag is cleared, and MessageListener is registered only when a controller exists.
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
    /// SLOT_LOADED only records the time here and leaves the offer visible. REQUEST_FAILED hides
    /// it.
    /// </summary>
    private void MessageListener(string msg)
    {
        Debug.Log("FreeWheel MessageListener - msg: " + msg);
        switch (msg)
        {
            case "SLOT_LOADED":
                print("SLOT LOADED - TIME: " + Time.realtimeSinceStartup);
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
                watchAdsBtn.gameObject.SetActive(false);
                adsTooltip.SetActive(false);
                break;
            default:
                Debug.LogError("Unknown FreeWheel callback: " + msg);
                break;
        }

    }

    /// <summary>
    /// The cooldown timer restarts on every request. With no controller, endShowingAd runs at once
    /// against whatever slotLoadedTime holds.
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
    /// A reward is granted only when more than minAdTime seconds passed since SLOT_LOADED. For
    /// example, 2.5 s qualifies and 2.0 s does not.
    /// </summary>
    private void endShowingAd()
    {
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
        
        postAdsPopup.gameObject.SetActive(true);
        UIMovieClip mcPopUp = postAdsPopup.GetComponentInChildren<UIMovieClip>();
        popupAdsCollider.enabled = true;
        mcPopUp.callEnter();

        Debug.Log("adRewardCoinsEarnedText: " + adRewardCoinsEarnedText);
        Debug.Log("adRewardCoinsEarnedText.TextComponent: " + adRewardCoinsEarnedText.TextComponent);
        Debug.Log("adRewardCoinsEarnedText.TextComponent.text: " + adRewardCoinsEarnedText.TextComponent.text);
        Debug.Log("coinsEarnedIngame: " + coinsEarnedIngame);

        // The reward is twice the in-game coins: 10 coins pay 20.
        int coinsReward = coinsEarnedIngame * 2;
        adRewardCoinsEarnedText.TextComponent.text = coinsReward.ToString();

        // Money is a float in slot -1. It defaults to the parsed "moneyStart" config value, and
        // the reward is added and saved.
        float coinsMoney = Persistence.Instance.GetFloatInSlot("money", -1, float.Parse(Config.Instance.GetItem("moneyStart", -1).ToString()));
        coinsMoney = coinsMoney + coinsReward;
        Persistence.Instance.SetFloatInSlot("money", coinsMoney, -1);
    }
}
