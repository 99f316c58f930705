/*
 * Holds the map screen's sounds for buttons, unlocks, popups and world selection.
 */
using UnityEngine;

public class MapAudioManager : EspecificAudioManager {

	public volAudio button;
	public volAudio unlockWorld;
	public volAudio unlockLevel;
	public volAudio popup;
	public volAudio selectWorld;
}
