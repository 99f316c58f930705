/*
 * Keeps one global mute flag and pushes it onto audio sources when toggled.
 */
using UnityEngine;

public class AudioManager {

	private static bool  muted = false;

	public static bool Mute{ get { return muted; }}

	public static void ToggleMute(bool mute){

		muted = mute;

		// Only sources found at the moment of the call are muted here, so sources created
		// afterwards don't get the flag from this method.
		AudioSource[] audios = GameObject.FindObjectsOfType<AudioSource>();
		for (int i =0; i < audios.Length;i++){
			audios[i].mute = mute;
		}
	}



}
