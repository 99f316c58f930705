/*
 * Holds the timing, meter and spacing values that the rhythm actions read. Times are in
 * milliseconds and meter values are percentages.
 */
using UnityEngine;

public class RhythmGameConfig : MonoBehaviour {

	#region Implementation

	// Configuration
	public AnimationCurve meterGainOnRight;
	public AnimationCurve meterGainOnPerfect;
	public AnimationCurve meterDrainOnWrong;

	public bool hideActions = false; // Used for testing

	/// <summary>
	/// The right window is wider than the perfect window, so an input inside the perfect window is
	/// graded Perfect first.
	/// </summary>
	public float actionRightToleranceBeforeMs = 300f;
	public float actionRightToleranceAfterMs = 300f;

	public float actionPerfectToleranceBeforeMs = 100f;
	public float actionPerfectToleranceAfterMs = 100f;
	/// <summary>
	/// This is the divisor of the position lerp, so an action is at the start mark this long before
	/// its start time and reaches the target at its start time.
	/// </summary>
	public float timeToReachTargetMs = 3000f;

	public float minSwipeDistInches = 0.3f;

	public float startingRhythmMeterPct = 50f;

	/// <summary>
	/// Tap and swipe actions copy their own value into baseMeterDeltaPct in the constructor.
	/// </summary>
	public float baseMeterDeltaPctTap = 1f;
	public float baseMeterDeltaPctSwipe = 1f;
	public float baseMeterDeltaPctHoldStart = 1f;
	public float baseMeterDeltaPctHoldHold = 1f;
	public float baseMeterDeltaPctHoldEnd = 1f;
	public float baseMeterDeltaPctWrongAction = 1f;

	public bool showTrailWithSpacebar = true;

	public float timeBetweenCoinsOnHoldMs = 100f;

	public float timeBetweenComboOnHoldMs = 100f;
	#endregion

	private void OnDestroy()
	{
		print ("DESTROYING RhythmGameConfig");
	}
}
