using UnityEngine;

/// <summary>
/// Base for actions shown as one animated view that travels from the start mark to the target mark
/// along the side's guide circle.
/// </summary>
public class RhythmAction_SingleAction : RhythmAction
{
	protected GameObject targetMark;
	protected RhythmActionView_SingleMC actionView;
	private float lastXOnCurvedPath;

	public RhythmAction_SingleAction (float startTime, float endTime, ActionType type, Side side, CoinValue coinValue, RhythmGameConfig rhythmGameConfig) : base(startTime, endTime, type, side, coinValue, rhythmGameConfig)
	{ }

	#region implemented abstract members of RhythmAction

	/// <summary>
	/// Subclasses return the pooled view for their action kind; Initialize casts the result to
	/// RhythmActionView_SingleMC, so it must be that type.
	/// </summary>
	protected virtual RhythmActionView GetActionAnimation ()
	{
		// Override me
		return null;
	}

	public override bool Initialized ()
	{
		return actionView != null;
	}

	/// <summary>
	/// Runs again from Update whenever the view has been released, so it must tolerate repeated
	/// calls.
	/// </summary>
	public override void Initialize (SideRhythmController sideRhythmController)
	{
		base.Initialize (sideRhythmController);

		// Get target mark
		this.targetMark = sideRhythmController.TargetMark;

		// Get action GameObject from pool, subclass dependency inversion
		actionView = (RhythmActionView_SingleMC) GetActionAnimation ();
		actionView.Activate ();

		// The suffix is only used for the action view's idle sequence; result sequences use plain
		// names.
		string specialTypeSuffix = this.GetSpecialTypeSuffix ();

		// Set initial animation state
		string initIdleSeqName = coinValue == CoinValue.Coin ? "idle_coin" + specialTypeSuffix : "idle_nocoin" + specialTypeSuffix;
		actionView.MC.setSequence (initIdleSeqName);
		actionView.MC.Visible = true;
	}

	public override void Update (float currentAudioPositionMs, RhythmGameConfig rhythmGameConfig, SideRhythmController sideRhythmController)
	{
		// Once graded Right or Perfect the view stays put, faces its hit direction and is returned
		// to the pool when its one-shot sequence ends.
		base.Update (currentAudioPositionMs, rhythmGameConfig, sideRhythmController);

		// Reset rotation for left vs right
		if (lastResult == Result.Right || lastResult == Result.Perfect) {
			// Regular reset to unrotated, index 0 unless right hit (then rotate 180)
			actionView.transform.rotation = Quaternion.Euler (0f, 0f, 0f);
			// Horizontal swipes on the right side face the other way, so they are turned 180
			// degrees.
			if (type == ActionType.SwipeHorizontal && side == Side.Right) {
				actionView.transform.rotation = Quaternion.Euler (0f, 0f, 180f);
			}

			// If complete, reset
			string seqNamePrefix = lastResult == Result.Right ? "right" : "perfect";
			string seqName = coinValue == CoinValue.Coin ? seqNamePrefix + "_coin" : seqNamePrefix + "_nocoin";
			if (actionView.MC.isSequenceComplete (seqName)) {
				actionView.Reset ();
			}

			// Do nothing else
			return;
		}

		// Re-acquires views after Destroy released them, for actions not yet scored as a hit.
		if (!Initialized ()) {
			this.Initialize (sideRhythmController);
		}

		// Position relative to startMark.z and targetMark.z based on percent between that we are on currentAudio time between startTime and startTime+timeToReachTargetMs
		actionView.transform.position = Vector3.LerpUnclamped (
			sideRhythmController.StartMark.transform.position, 
			targetMark.transform.position, 
			1.0f - (startTime - currentAudioPositionMs) / rhythmGameConfig.timeToReachTargetMs);

		// Compute angle along path and pre-rotate if inside the circle
		float xDirModifier = side == Side.Left ? -1 : 1;
		// Progress runs from 0 at the start mark to 1 at the target; unclamped, so it keeps moving
		// past the target. Example: 3000 ms travel, 1500 ms before start time gives 0.5.
		float deltaY = actionView.transform.position.y - sideRhythmController.GuideCenter.y;
		float deltaYSquared = deltaY * deltaY;
		float guideRadiusSquared = sideRhythmController.GuideRadius * sideRhythmController.GuideRadius;
		// While the view's height is within the guide radius, X is snapped onto the circle: left
		// side takes the negative root, right side the positive.
		if (guideRadiusSquared > deltaYSquared) {
			// Inside circle, adjust X position, lock Y position and compute local rotation from center of circle 
			lastXOnCurvedPath = sideRhythmController.GuideCenter.x + (xDirModifier * Mathf.Sqrt (guideRadiusSquared - deltaYSquared));
			actionView.transform.position = new Vector3 (lastXOnCurvedPath, actionView.transform.position.y, actionView.transform.position.z);

			// Compute rotationZ in radians, convert to degrees
			float angleInRadians = Mathf.Atan2 (deltaY, lastXOnCurvedPath - sideRhythmController.GuideCenter.x);

			// If this is left side, need to add pi to the angle to get the correct result (since we are calculating to the left of centerDistX)
			if (side == Side.Left) {
				// On the left, X lies left of the centre, so adding pi turns the Atan2 angle to
				// match the right side's orientation.
				angleInRadians += Mathf.PI;
			}

			// Rotate z appropriately
			float angleInDeg = angleInRadians * Mathf.Rad2Deg;
			actionView.transform.rotation = Quaternion.Euler (0f, 0f, angleInDeg);
		} else if (deltaY < 0) {
			// Max out at zero degress of rotation, this prevents going down once out of the circle
			actionView.transform.position = new Vector3 (lastXOnCurvedPath, actionView.transform.position.y, actionView.transform.position.z);
			// Below the circle the last X on the path is kept and rotation is flattened, so the
			// note stops following the arc downward.
			actionView.transform.rotation = Quaternion.Euler (0f, 0f, 0f);
		}

		// Clamp action z to before target z - 1
		if (actionView.transform.position.z >= targetMark.transform.position.z) {
			// Keeps the view at least one unit in front of the target mark in depth so it is never
			// hidden behind it.
			actionView.transform.position = new Vector3 (actionView.transform.position.x, actionView.transform.position.y, targetMark.transform.position.z - 1);
		}
		// One more unit toward the camera each frame after the clamp, which the swipe direction
		// view then sits in front of.
		actionView.transform.position += Vector3.back;
	}

	public override void Destroy ()
	{
		// Returns the view to the pool; a later Update can fetch a new one through Initialize.
		if (actionView != null) {
			actionView.Reset ();
			actionView = null;
		}
	}

	public override void OnEvaluated (Result result)
	{
		base.OnEvaluated (result);

		string animName;

		// A tap already graded Wrong plays the missed sequence without looping or restarting.
		if (lastResult == Result.Wrong) {
			animName = coinValue == CoinValue.Coin ? "missed_coin" : "missed_nocoin";
			actionView.MC.setSequence (animName, false, false);
		} else {
			switch (result) {
			case Result.Wrong: // Only occurs on hold actions
				animName = coinValue == CoinValue.Coin ? "missed_coin" : "missed_nocoin";
				actionView.MC.setSequence (animName, false);
				break;
			case Result.Right:
				animName = coinValue == CoinValue.Coin ? "right_coin" : "right_nocoin";
				actionView.MC.setSequence (animName, false);
				// Hit views are pulled forward in local depth so the result animation draws over
				// other notes.
				actionView.transform.localPosition = new Vector3 (actionView.transform.localPosition.x, actionView.transform.localPosition.y, -20);
				break;
			case Result.Perfect:
				animName = coinValue == CoinValue.Coin ? "perfect_coin" : "perfect_nocoin";
				actionView.MC.setSequence (animName, false);
				// Perfect snaps onto the target mark before the depth change so the hit plays
				// exactly on it.
				actionView.transform.position = new Vector3 (targetMark.transform.position.x, targetMark.transform.position.y, targetMark.transform.position.z);
				actionView.transform.localPosition = new Vector3 (actionView.transform.localPosition.x, actionView.transform.localPosition.y, -20);
				break;
			case Result.Missed:
				animName = coinValue == CoinValue.Coin ? "missed_coin" : "missed_nocoin";
				actionView.MC.setSequence (animName, false);
				break;
			}
		}
	}

	#endregion
}
