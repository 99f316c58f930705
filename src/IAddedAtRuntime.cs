/*
 * Serializable pairs of an audio clip and volume, one with a frame, plus an added-callback
 * interface.
 */
using UnityEngine;

[System.Serializable]
public struct framedAudio {
	public uint frame;
	public float vol;
	public AudioClip clip;
}

[System.Serializable]
public struct volAudio {
	public float vol;
	public AudioClip clip;
}

public interface IAddedAtRuntime
{
	void OnAdded();
}
