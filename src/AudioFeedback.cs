/*
 * Plays the attached AudioSource on request, tagged with the player action it belongs to.
 */
using UnityEngine;

// Expected components:
//	AudioSource
//
public class AudioFeedback : MonoBehaviour {

	public enum Action {
		Tap,
		Swipe,
		HoldStart,
		HoldHold,
		HoldEnd,
		Wrong,
		Coin
	}

	public AudioFeedback.Action action;
	protected AudioSource audioSource;

	void Start() {
		audioSource = GetComponent<AudioSource> ();
	}

	/// <summary>
	/// Subclasses may override this to play differently.
	/// </summary>
	public virtual void PlayAudio() {
		audioSource.Play ();
	}
}
