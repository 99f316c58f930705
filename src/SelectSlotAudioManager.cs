/*
 * Holds the sounds for erasing a save and selecting a character.
 */
using UnityEngine;

public class SelectSlotAudioManager : EspecificAudioManager {

	public volAudio eraseSave;
	public volAudio selectCharacter;
}
