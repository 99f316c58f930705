/*
 * Holds the result screen's sounds for its entry, for each of three stars and for the reward.
 */
using UnityEngine;

public class ResultScreenAudioManager : EspecificAudioManager {

	public volAudio screenIncoming;
	public volAudio star1;
	public volAudio star2;
	public volAudio star3;
	public volAudio reward;

}
