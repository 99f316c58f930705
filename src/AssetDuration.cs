/*
 * Grows an object from 0.2 to full scale in step with the audio. Once startScale is set, each
 * frame t is the audio milliseconds elapsed since startFrameInMs divided by difFramesInMs. With a
 * start of 1000, a span of 500 and audio at 1250, t is 0.5 and the scale is 0.6. Updates stop once
 * t reaches 1.
 */
using UnityEngine;

public class AssetDuration : MonoBehaviour {

	Vector3 initialScale = new Vector3(0.2f, 0.2f, 0.2f);
	Vector3 targetScale = new Vector3(1f, 1f, 1f);

	private bool startScale = false;
	
	private float t = 0f;

	private float startFrameInMs;
	private float difFramesInMs;

	public bool StartScale {
		get {
			return startScale;
		}

	}

	public float StartFrameInMs {
		get {
			return startFrameInMs;
		}

	}

	public float DifFramesInMs {
		get {
			return difFramesInMs;
		}

	}

	public void setStartScale(bool startScale) {
		this.startScale = startScale;
	}

	public void setStartFrameInMs(float startFrameInMs) {
		this.startFrameInMs = startFrameInMs;
	}

	public void setDifFramesInMs(float difFramesInMs) {
		this.difFramesInMs = difFramesInMs;
	}

	void Update() {
		if (startScale) {
			if (t < 1f) {
				t = (FusionVideoManager.currentAudioPositionMs - startFrameInMs) / difFramesInMs;

				transform.localScale = Vector3.Lerp(initialScale, targetScale, t);
			}
		}
	}
}
