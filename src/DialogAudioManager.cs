/*
 * Holds the skip button sound for dialogs.
 */
using UnityEngine;

public class DialogAudioManager: EspecificAudioManager {

	public volAudio skipButton;

}
