/*
 * Keeps a sound playing while PlayAudio is called every frame. Each call resets a two-frame
 * countdown, and Update stops the audio when the countdown runs out.
 */
using UnityEngine;

public class AudioFeedback_Hold : AudioFeedback {

	private int numFramesToStopPlayingSound;

	public override void PlayAudio()
	{
		numFramesToStopPlayingSound = 2;
		if (!audioSource.isPlaying) {
			audioSource.Play ();
		}
	}

	void Update()
	{
		if (numFramesToStopPlayingSound > 0) {
			numFramesToStopPlayingSound--;
			if (numFramesToStopPlayingSound <= 0) {
				audioSource.Stop ();
			}
		}
	}
}
