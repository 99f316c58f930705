/*
 * Plays a feedback animation on this object's MovieClip. Show builds a sequence id from
 * animationId and a status and starts it, and AnimationComplete asks the clip whether that
 * sequence has finished.
 */
using UnityEngine;

public class ActionFeedbackAnimation : MonoBehaviour
{
	public string animationId = "jump";
	private string currentStatus = "excellent";
	private string currentAnimationIdFull;

	public bool AnimationComplete
	{
		get {
			return mc.isSequenceComplete (currentAnimationIdFull);
		}
	}

	private MovieClip mc;

	// Use this for initialization
	void Start () {
		mc = GetComponent<MovieClip>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Show(string status)
	{
		currentStatus = status;

		// With animationId "jump", the status "perfect" gives "jump_perfect"; a null or empty
		// status gives plain "jump".
		currentAnimationIdFull = string.IsNullOrEmpty (status) ? animationId : animationId + "_" + currentStatus;

		// Show can run before Start has cached the clip, so the clip is fetched here on demand.
		if (mc == null) {
			mc = GetComponent<MovieClip>();
		}

		mc.setSequence (currentAnimationIdFull, false, true);
	}
}
