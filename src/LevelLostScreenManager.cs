/*
 * A full-screen lose view. Awake caches the sound manager so Start can play the entry sound. Start
 * reads world and level from Persistence, wires the buttons, and then plays the enter clip on the
 * next frame. Replay resolves the level's runner scene from config and loads it; Back goes to
 * LevelSelection. The watch-ad button only logs.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;

public class LevelLostScreenManager : UIScreenManager
{
	private int currentLevel;
	private int currentWorld;
	
    public GameObject mainScreenGObj;

    private ResultScreenAudioManager soundManager;

    /// <summary>
    /// The sound manager is cached in Awake so it exists before Start plays through it.
    /// </summary>
    void Awake()
    {
        soundManager = gameObject.GetComponent<ResultScreenAudioManager>();
    }

    public override void Start()
    {
		base.Start();
    	
        soundManager.playSound(soundManager.screenIncoming);

        CharacterCustomizationManager.ResetPrevColorId(string.Empty);

        currentLevel = Persistence.Instance.GetCurrentLevel();
        currentWorld = Persistence.Instance.GetCurrentWorld();

        InitializeButtons();

        StartCoroutine(EnterScreen());
    }

    private IEnumerator EnterScreen()
    {
        yield return null;

		UIMovieClip mcScreen = mainScreenGObj.GetComponent<UIMovieClip>();
		
		mcScreen.callEnter();
    }

    private void InitializeButtons()
    {
        // Set UI buttons
        UIButton btnPlayAgain = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "playagain_btn"));
        btnPlayAgain.AddOnClickCallback(OnPlayAgainBtnClicked);

		UIButton btnBack = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "back_btn"));
        btnBack.AddOnClickCallback(OnBackBtnClicked);

        UIButton btnWatchAd = UIButton.Create(GameObjectUtils.FindChild(mainScreenGObj, "watchad_btn"));
        btnWatchAd.AddOnClickCallback(OnWatchAdBtnClicked);
    }

    private void OnContinueBtnClicked(UIButton uiBtn)
    {
        LoadLevelAsync("LevelSelection");
    }

    private void OnWatchAdBtnClicked(UIButton uiBtn)
    {
        Debug.Log("Watch Ad");
    }

    private void OnPlayAgainBtnClicked(UIButton uiBtn)
    {
        Debug.Log("Play Again");

        // These starting values are always replaced, because out parameters must be assigned by
        // the call.
        var world = 1;
        var currLevel = 1;
        LevelsDataUtils.GetCurrentWorldAndLevel(out world, out currLevel);
        
        string levelSceneName = GetLevelSceneName(world, currLevel);
        Debug.Log("levelSceneName: " + levelSceneName);

        LoadLevelAsync(levelSceneName);
    }

    private void OnBackBtnClicked(UIButton uiBtn)
    {
        LoadLevelAsync("LevelSelection");
    }

    /// <summary>
    /// Example: with cantLevels 12, currentWorld 3 and level 4, the index is 2 * 12 + 4 - 1 = 27.
    /// </summary>
    private string GetLevelSceneName(int world, int level)
    {
        // Same layout as the popup: (world - 1) * cantLevels + level - 1 indexes levelsData, using the
        // currentWorld field.
        int index = (currentWorld - 1)  * int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString()) + level - 1;

        return Config.Instance.GetItem("levelsData")[index]["runnerSceneName"].ToString();
    }
}
