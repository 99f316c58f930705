/*
 * Holds the sounds played when loading starts and when it ends.
 */
using UnityEngine;

public class LoaderAudioManager : EspecificAudioManager {
	public volAudio start;
	public volAudio finnish;
}
