/*
 * Start hides the blocker, plays the entry sound, reads world and level from Persistence, and
 * blends the lookup texture onto the main camera and, if present, the canvas camera. EnterScreen
 * then waits one frame before wiring the buttons, deciding whether the ad button shows, writing
 * the level text and playing the enter clip. Each button reports an event type through
 * OnResultPopupButtonClicked, and the owning screen listens for these events. For the ad,
 * FreeWheel string messages drive the flow: SLOT_LOADED starts a clock, and SHOW_ENDED grants the
 * reward only if enough time passed. The reward removes the tint, waits, sends Revive and destroys
 * the popup.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lose popup: tints both cameras with a lookup texture, offers continue, replay and back, and offers a
/// rewarded ad that sends Revive.
/// </summary>
public class LevelLostPopupManager : ResultPopupManager
{
	/// <summary>
	/// Read from Persistence in Start and used for the level text and the scene index.
	/// </summary>
	private int currentLevel;
	private int currentWorld;

    /// <summary>
    /// Applied to both cameras in Start and cleared from them again before a revive.
    /// </summary>
    public Texture chromaticaLUT;
    /// <summary>
    /// Cached in Start and looked up again in RemoveChromaticaAndRevive.
    /// </summary>
    private ChromaticaStudio chromaticaMainCamera;
    private ChromaticaStudio chromaticaCanvasCamera;

    public GameObject mainScreenGObj;
    private ResultScreenAudioManager soundManager;

    /// <summary>
    /// Set from realtimeSinceStartup when SLOT_LOADED arrives; until then it is 0.
    /// </summary>
    private float slotLoadedTime;
    /// <summary>
    /// Example: with a slot loaded at 100.0, an end at 101.5 gives 1.5, which is not above 2.0, so
    /// there is no reward; an end at 102.5 rewards.
    /// </summary>
    private readonly float minAdTime = 2.0f;

	private UIButton watchAdsBtn;
	private GameObject adsTooltip;

	public Text levelNameText;

	private AudioSource screenAudio;

	public InputBlocker fullScreenBlocker;

    public override void Start()
    {
		base.Start();

		// The blocker starts hidden here and is turned back on by the replay and back handlers
		// before they report.
		if(fullScreenBlocker != null){
			fullScreenBlocker.gameObject.SetActive(false);
		}
    	
        // The ResultScreenAudioManager must sit on this same GameObject; otherwise the next line
        // throws.
        soundManager = gameObject.GetComponent<ResultScreenAudioManager>();
        soundManager.playSound(soundManager.screenIncoming);

        CharacterCustomizationManager.ResetPrevColorId(string.Empty);

        currentLevel = Persistence.Instance.GetCurrentLevel();
        currentWorld = Persistence.Instance.GetCurrentWorld();

        // The main camera tag is required, because a null result from FindGameObjectWithTag would
        // throw. The canvas camera tag is optional and is checked before use.
        StartCoroutine(EnterScreen());

        GameObject mainCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponentInChildren<Camera>().gameObject;
        chromaticaMainCamera = mainCamera.GetComponent<ChromaticaStudio>();
        if (chromaticaMainCamera == null)
        {
            chromaticaMainCamera = mainCamera.AddComponent<ChromaticaStudio>();
        }
        if (chromaticaMainCamera != null)
        {
            chromaticaMainCamera.LookupTexture = chromaticaLUT;
            // Both cameras get the same texture, the main camera with 1.5F and the canvas camera
            // with 0F.
            chromaticaMainCamera.BlendTo(chromaticaLUT, null, null, 1.5F);
        }

        GameObject canvasCameraContainer = GameObject.FindGameObjectWithTag("CanvasCamera");
		if (canvasCameraContainer != null)
        {
            GameObject canvasCamera = canvasCameraContainer.GetComponentInChildren<Camera>().gameObject;

	        if (canvasCamera != null)
	        {
	            chromaticaCanvasCamera = canvasCamera.GetComponent<ChromaticaStudio>();
	            if (chromaticaCanvasCamera == null)
	            {
	                chromaticaCanvasCamera = canvasCamera.AddComponent<ChromaticaStudio>();
	            }
	            if (chromaticaCanvasCamera != null)
	            {
	                chromaticaCanvasCamera.LookupTexture = chromaticaLUT;
	                chromaticaCanvasCamera.BlendTo(chromaticaLUT, null, null, 0F);
	            }
	        }
		}

		// Muted while an ad slot is loaded and unmuted when the ad ends or the request fails.
		screenAudio = GetComponent<AudioSource>();
    }

    private IEnumerator EnterScreen()
    {
        yield return null;

        InitializeButtons();        
       
        // setAds uses watchAdsBtn, so InitializeButtons must run first.
        setAds();
        
        SetLevelText();

		UIMovieClip mcScreen = mainScreenGObj.GetComponent<UIMovieClip>();
		
		// The enter clip plays only after buttons, ads and text are set up.
		mcScreen.callEnter();
    }

    private void SetLevelText(){
    	string levelName = Texts.Instance.GetText("world_"+currentWorld+"_name");
    	// Example: world 2, level 5 shows the "world_2_name" text followed by " · level 5".
    	levelNameText.text = levelName + " · level " + currentLevel;
    }

    private void InitializeButtons()
    {
        // Set UI buttons
        UIButton btnContinue = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "continue_btn"));
        btnContinue.AddOnClickCallback(OnContinueBtnClicked);

        UIButton btnPlayAgain = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "playagain_btn"));
        btnPlayAgain.AddOnClickCallback(OnPlayAgainBtnClicked);

		UIButton btnBack = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "back_btn"));
        btnBack.AddOnClickCallback(OnBackBtnClicked);

        watchAdsBtn = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "watchad_btn"));
        watchAdsBtn.AddOnClickCallback(OnWatchAdBtnClicked);
    }

    private void OnContinueBtnClicked(UIButton uiBtn)
    {
        OnResultPopupButtonClicked(ResultPopupEventType.Continue);
    }

    private void setAds()
    {
		adsTooltip = GameObjectUtils.FindChild(mainScreenGObj, "ads_tooltip");

		// Both ad controls start hidden and appear only if the connection check and the wait both
		// pass.
		watchAdsBtn.gameObject.SetActive(false);
		adsTooltip.SetActive(false);
        
		if(AdsUtils.CheckForInternetConnection())
		{
			print("INTERNET :)");
			checkInternetConnectionListener(true);
		}
		else
		{
			print("NO HAY INTERNET : (");
			checkInternetConnectionListener(false);
		}
    }

    private void checkInternetConnectionListener(bool result)
    {
        print("RESULTADO: " + result);
        if (result)
        {
            // The first time, the button appears at once and the flag is cleared; after that, the
            // wait started by startTimerToShowAdsAgain must be complete.
            if(AdsUtils.firstTime || AdsUtils.checkWaitComplete())
            {
                if(AdsUtils.firstTime)
                {
                    AdsUtils.firstTime = false;
                }

                watchAdsBtn.gameObject.SetActive(true);
				adsTooltip.SetActive(true);

                Debug.Log("FreeWheelController.instance: " + FreeWheelController.instance);
                if (FreeWheelController.instance != null)
                {
                    // If no controller exists, the button still shows, and a click goes straight
                    // to endShowingAd through RequestLoadingAd.
                    FreeWheelController.instance.AddOnStringCallback(MessageListener);
                }
            }
            else{
                watchAdsBtn.gameObject.SetActive(false);
				adsTooltip.SetActive(false);
            }
        } else
        {
            watchAdsBtn.gameObject.SetActive(false);
            adsTooltip.SetActive(false);
        }
    }

    private void MessageListener(string msg)
    {
        Debug.Log("FreeWheel MessageListener - msg: " + msg);
        switch (msg)
        {
            case "SLOT_LOADED":
            {
                print("SLOT LOADED - TIME: " + Time.realtimeSinceStartup);
                // Starts the reward clock, silences the screen during the ad and hides the button
                // so it cannot be pressed again.
                slotLoadedTime = Time.realtimeSinceStartup;

                screenAudio.mute = true;
				
				watchAdsBtn.gameObject.SetActive(false);
				adsTooltip.SetActive(false);
				
                break;
            }
            case "SHOW_STARTED":
            {
                print("SHOWING AD - TIME: " + Time.realtimeSinceStartup);
                break;
            }
            case "SHOW_ENDED":
            {
                // The reward decision is made before the wait timer restarts.
                endShowingAd();
                AdsUtils.startTimerToShowAdsAgain();
                break;
            }
            case "REQUEST_FAILED":
            {
				// A failed request hides the button and unmutes, with no reward.
				watchAdsBtn.gameObject.SetActive(false);
				adsTooltip.SetActive(false);

                screenAudio.mute = false;
				
                break;
            }
            default:
            {
                UnityEngine.Debug.LogError("Unknown FreeWheel callback: " + msg);
                break;
            }
        }
    }

    private void OnWatchAdBtnClicked(UIButton uiBtn)
    {
        Debug.Log("Watch Ad");
        RequestLoadingAd();
    }

    private void RequestLoadingAd()
    {
        // The wait before ads can show again starts as soon as the ad is requested.
        AdsUtils.startTimerToShowAdsAgain();
        if (FreeWheelController.instance != null)
        {
            FreeWheelController.instance.RequestLoadingAd();
        }
        else
		{
			// Without a controller, endShowingAd runs at once against the last slotLoadedTime; if
			// no slot ever loaded that is 0, so the check compares against total time since
			// startup.
			endShowingAd();
		}
    }

    private void endShowingAd()
    {
        print("END AD - TIME: " + Time.realtimeSinceStartup);
        screenAudio.mute = false;
		
        // The test is strictly greater than minAdTime.
        if (Time.realtimeSinceStartup - slotLoadedTime > minAdTime) // watched ad fully
        {
            EarnAdReward();
        }
    }

    private void EarnAdReward()
    {
		// set revive mode!
		Debug.Log("REVIVE!");
		// A coroutine is used so the revive can wait for the tint to fade.
		StartCoroutine(RemoveChromaticaAndRevive());
    }

    private IEnumerator RemoveChromaticaAndRevive()
    {
        LevelController.Instance.RhythmGController.HideAlmostDie();

        // Only the visible popup is hidden; this object must stay alive until the coroutine
        // finishes.
        mainScreenGObj.SetActive(false);
		
        // The texture is cleared on both cameras with BlendTo(null, ..., 1.0F); the canvas camera
        // is again optional.
        GameObject mainCameraGObj = GameObject.FindGameObjectWithTag("MainCamera").GetComponentInChildren<Camera>().gameObject;
        chromaticaMainCamera = mainCameraGObj.GetComponent<ChromaticaStudio>();
        if (chromaticaMainCamera != null)
        {
            chromaticaMainCamera.LookupTexture = null;
            chromaticaMainCamera.BlendTo(null, null, null, 1.0F);
        }

        GameObject canvasCameraContainer = GameObject.FindGameObjectWithTag("CanvasCamera");
		if (canvasCameraContainer != null)
        {
            GameObject canvasCameraGObj = canvasCameraContainer.GetComponentInChildren<Camera>().gameObject;
			
            if (canvasCameraGObj != null)
            {
                chromaticaCanvasCamera = canvasCameraGObj.GetComponent<ChromaticaStudio>();
                if (chromaticaCanvasCamera != null)
                {
                    chromaticaCanvasCamera.LookupTexture = null;
                    chromaticaCanvasCamera.BlendTo(null, null, null, 1.0F);
                }
            }
		}

        // Revive is sent only after a 1.2 second wait.
        yield return new WaitForSeconds(1.2f);

        // The listener receives Revive; in GameplayScreenManager this calls
        // LevelController.ReviveAfterAd.
        OnResultPopupButtonClicked(ResultPopupEventType.Revive);

        // Destroys the parent object, which removes this popup along with its siblings.
        Destroy(transform.parent.gameObject);
    }

    private void OnPlayAgainBtnClicked(UIButton uiBtn)
    {
        Debug.Log("Play Again");

		// The blocker is enabled before Replay is reported, matching the back handler.
		if(fullScreenBlocker != null){
			fullScreenBlocker.gameObject.SetActive(true);
		}

        OnResultPopupButtonClicked(ResultPopupEventType.Replay);
    }

    private void OnBackBtnClicked(UIButton uiBtn)
    {
		if(fullScreenBlocker != null){
			fullScreenBlocker.gameObject.SetActive(true);
		}

        OnResultPopupButtonClicked(ResultPopupEventType.Back);
    }

    /// <summary>
    /// Example: with cantLevels 10, currentWorld 2 and level 3, the index is 1 * 10 + 3 - 1 = 12.
    /// </summary>
    private string GetLevelSceneName(int world, int level)
    {
        // The world comes from the field, not the world argument.
        int index = (currentWorld - 1)  * int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString()) + level - 1;

        return Config.Instance.GetItem("levelsData")[index]["runnerSceneName"].ToString();
    }
}
