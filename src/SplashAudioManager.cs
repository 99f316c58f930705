/*
 * Holds the splash screen's sounds for its buttons, intro and popups.
 */
using UnityEngine;

public class SplashAudioManager : EspecificAudioManager {

	public volAudio optionButton;
	public volAudio playButton;
	public volAudio splashIntro;
	public volAudio popup;
}
