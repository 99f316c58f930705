/*
 * Debug controls for level playback. Each frame the slider mirrors the LevelController's playback
 * percentage and the slider's child text shows the audio position in milliseconds. With loop set,
 * playback is forced back into the loopFromMs–loopToMs range. Dragging the slider seeks the music
 * by percentage.
 */
using UnityEngine;
using UnityEngine.UI;

using BrataTia.AGF.Extensions;

using LitJson;

public class LevelDebug : MonoBehaviour
{
	public Slider musicSeeker;
	Text timeText;
	public bool loop;
	public int loopFromMs;
	public int loopToMs;

	bool ignoreNextSeekValueChange;
	LevelController levelController;

	void Awake() 
	{
		levelController = GetComponent<LevelController>();

		if (musicSeeker != null)
		{
			timeText = musicSeeker.GetComponentInChildren<Text>();
		}
	}

	void Start() 
	{
		if (musicSeeker != null)
		{
			musicSeeker.onValueChanged.AddListener(OnSeekerChanged);
		}
	}

	void Update() 
	{
		// Setting the slider value fires onValueChanged, and this flag makes OnSeekerChanged
		// ignore that change instead of seeking back to it.
		ignoreNextSeekValueChange = true;
		if (musicSeeker != null)
		{
			musicSeeker.value = levelController.GetPercentage();
		}
		ignoreNextSeekValueChange = false;

		if (loop)
		{
			if (levelController.CurrentAudioPositionMs > loopToMs ||
			    levelController.CurrentAudioPositionMs < loopFromMs)
			{
				levelController.SeekMusicMs(loopFromMs, true);
			}
		}

		if (timeText != null)
		{
			timeText.text = Mathf.RoundToInt(levelController.CurrentAudioPositionMs).ToString();
		}
	}

	public void OnSeekerChanged(float value)
	{
		if (!ignoreNextSeekValueChange)
		{
			if (levelController == null)
			{
				levelController = GetComponent<LevelController>();
			}

			levelController.SeekMusicPct(musicSeeker.value, true);
		}
	}

	public static void OnFlyingToggleChanged(bool value)
	{
		LevelController.Instance.Player.SetFlying(value);
	}
}
