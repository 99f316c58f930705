/*
 * Plays volAudio clips one-shot through the sibling AudioSource at each clip's own volume, unless
 * global mute is on.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class EspecificAudioManager : MonoBehaviour {
    AudioSource source;

    // Use this for initialization
    void Awake () {
        source = GetComponent<AudioSource>();
    }
	
	public void playSound (volAudio audio) {
        // Null clips are skipped.
        if (audio.clip != null && !AudioManager.Mute) {
            source.PlayOneShot(audio.clip, audio.vol);
        }
	}
}
