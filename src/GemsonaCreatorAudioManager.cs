/*
 * Holds the sound effects used by the gemsona creator screen.
 */
using UnityEngine;

public class GemsonaCreatorAudioManager : EspecificAudioManager {

	public volAudio cam;
	public volAudio click;
	public volAudio equip;
	public volAudio randomButon;
	public volAudio arrows;
}
