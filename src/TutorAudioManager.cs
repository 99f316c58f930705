/*
 * Holds the skip button sound for the tutorial.
 */
using UnityEngine;

public class TutorAudioManager : EspecificAudioManager {

	public volAudio skipButton;

}
