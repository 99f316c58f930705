using UnityEngine;

/// <summary>
/// Start or end portal of a runner level (tag "Portal"). LevelController plays its animation and
/// waits on it; the end portal also tells LevelController when a player collider reaches it.
/// </summary>
public class Portal : MonoBehaviour
{
	public bool levelStart;
	/// <summary>
	/// Frame of the portal clip's timeline from which the portal hides the runner.
	/// </summary>
	public uint coveringFrame;

	private MovieClip movieClip;
	private bool animationStarted;
	private bool playerReached;

	void Awake() {
		movieClip = GetComponentInChildren<MovieClip>();
		animationStarted = false;
		playerReached = false;
	}

	public void PlayAnimation() {
		animationStarted = true;
		movieClip.setSequence("warp", false, true);
	}

	public bool AnimationCoveringPortal {
		get { return animationStarted && (movieClip.currentFrame() >= coveringFrame || AnimationComplete); }
	}

	public bool AnimationComplete {
		get { return animationStarted && movieClip.isSequenceComplete("warp"); }
	}

	/// <summary>
	/// Only the end portal reacts, and only once, although several player colliders may enter.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if(!levelStart && !playerReached && other.CompareTag("PlayerCollider")) {
			playerReached = true;
			LevelController.Instance.OnPlayerReachingFinalPortal();
		}
	}
}
