/*
 * Drives the in-game pause menu: it wires each UI button to a handler, shows or hides the menu and
 * the pause button, and reports every action through one UnityEvent carrying a PauseMenuEventType.
 * Pausing can come from a pause-button click, the Escape key, losing application focus or the
 * application being paused. All of these except the click are ignored while pauseButtonBlocked is
 * set by BlockPauseButton and cleared by UnblockPauseButton. The muted and unmuted buttons are
 * shown or hidden from AudioManager.Mute, so one is visible and the other hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class IngamePauseButtons : MonoBehaviour {

	public Button pauseButton;
    public Button playAgainButton;
    public Button homeButton;
    public Button audioMutedButton;
    public Button audioUnmutedButton;
    public Button exitMenuButton;
    public Button resumeButton;

    /// <summary>
    /// While true, focus loss, application pause and Escape do nothing, but a direct click on the
    /// pause button still opens the menu.
    /// </summary>
    private bool pauseButtonBlocked;

    public GameObject pauseMenu;

    [System.Serializable]
    public class PauseMenuEvent : UnityEvent<PauseMenuEventType>
    {
    }

    public enum PauseMenuEventType
    {
        Pause,
        Unpause,
        PlayAgain,
        Home,
        AudioMuted,
        AudioUnmuted
    }

    /// <summary>
    /// Created in Awake, so listeners added by other components in their Start methods are attached
    /// before any button can fire it.
    /// </summary>
    [HideInInspector]
    public PauseMenuEvent OnPauseMenuEvent;



    void Awake()
    {
        OnPauseMenuEvent = new PauseMenuEvent();
        pauseButtonBlocked = false;
    }

    void Start () {

        InitializeButtons();
        pauseMenu.SetActive(false);
       
    }

    void InitializeButtons()
    {
        Debug.Log("pauseButton.onClick: " + pauseButton.onClick);
        pauseButton.onClick.AddListener(OnPauseButtonClicked);
        playAgainButton.onClick.AddListener(OnPlayAgainButtonClicked);
        homeButton.onClick.AddListener(OnHomeButtonClicked);
        audioMutedButton.onClick.AddListener(OnAudioMutedButtonClicked);
        audioUnmutedButton.onClick.AddListener(OnAudioUnmutedButtonClicked);
        exitMenuButton.onClick.AddListener(OnExitMenuButtonClicked);
        resumeButton.onClick.AddListener(OnResumeButtonClicked);

        // When AudioManager.Mute is true the muted button is shown and the unmuted one hidden;
        // when false it is the reverse.
        audioMutedButton.gameObject.SetActive(AudioManager.Mute);
        audioUnmutedButton.gameObject.SetActive(!AudioManager.Mute);
    }

    void OnPauseButtonClicked()
    {
        Debug.Log("Pause");
        // This check means repeated triggers, such as focus loss followed by application pause,
        // raise Pause only once while the menu is open.
        if (pauseMenu.activeSelf == false)
        {
            pauseMenu.SetActive(true);
            pauseButton.gameObject.SetActive(false);
            OnPauseMenuEvent.Invoke(PauseMenuEventType.Pause);
        }
    }

    void OnApplicationFocus(bool focusStatus)
    {
        // Only losing focus pauses; regaining focus does not resume, so the player must close the
        // menu.
        if (!pauseButtonBlocked && !focusStatus)
        {
            OnPauseButtonClicked();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseButtonBlocked && pauseStatus)
        {
            OnPauseButtonClicked();
        }
    }

    void OnExitMenuButtonClicked()
    {
        Debug.Log("OnExitMenuButtonClicked");
        // Same effect as resume: hides the menu, restores the pause button and raises Unpause.
        pauseMenu.SetActive(false);
        pauseButton.gameObject.SetActive(true);
        OnPauseMenuEvent.Invoke(PauseMenuEventType.Unpause);
    }

    void OnResumeButtonClicked()
    {
        Debug.Log("OnResumeButtonClicked");
        pauseMenu.SetActive(false);
        pauseButton.gameObject.SetActive(true);
        OnPauseMenuEvent.Invoke(PauseMenuEventType.Unpause);
    }

    void OnPlayAgainButtonClicked()
    {
        Debug.Log("OnPlayAgainButtonClicked");
        OnPauseMenuEvent.Invoke(PauseMenuEventType.PlayAgain);
    }

    void OnHomeButtonClicked()
    {
        Debug.Log("OnHomeButtonClicked");
        OnPauseMenuEvent.Invoke(PauseMenuEventType.Home);
    }

    void OnAudioMutedButtonClicked()
    {
        Debug.Log("OnAudioMutedButtonClicked");
        // Both buttons are then set again from AudioManager.Mute rather than simply swapped, so
        // their visibility follows whatever state AudioManager reports.
        AudioManager.ToggleMute(false);
        audioMutedButton.gameObject.SetActive(AudioManager.Mute);
        audioUnmutedButton.gameObject.SetActive(!AudioManager.Mute);

        OnPauseMenuEvent.Invoke(PauseMenuEventType.AudioMuted);
    }

    void OnAudioUnmutedButtonClicked()
    {
        Debug.Log("OnAudioUnmutedButtonClicked");
        AudioManager.ToggleMute(true);
        audioMutedButton.gameObject.SetActive(AudioManager.Mute);
        audioUnmutedButton.gameObject.SetActive(!AudioManager.Mute);

        OnPauseMenuEvent.Invoke(PauseMenuEventType.AudioUnmuted);
    }

    void Update()
    {
        // Escape, as focus and app pause, respects pauseButtonBlocked.
        if (!pauseButtonBlocked && Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles: with the menu open it resumes, otherwise it pauses.
            if (pauseMenu.activeSelf)
            {
                OnResumeButtonClicked();
            }
            else
            {
                OnPauseButtonClicked();
            }
        }
    }

    public void BlockPauseButton()
    {
        Debug.Log("BLOCK PAUSE BUTTON");
        pauseButtonBlocked = true;
    }

    public void UnblockPauseButton()
    {
        Debug.Log("UNBLOCK PAUSE BUTTON");
        pauseButtonBlocked = false;
    }
}
