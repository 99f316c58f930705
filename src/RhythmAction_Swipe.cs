/*
 * Grades a swipe action against touch input and keeps a second pooled view, the direction
 * indicator, next to the moving action view. Subclasses pick the pool entry, the swipe direction
 * test and the indicator rotation. Initialize takes the action view through the base class and
 * then the indicator. EvaluateInput sets lastResult, and each settled result hides the indicator.
 * Destroy hands both views back.
 */
using UnityEngine;

public class RhythmAction_Swipe : RhythmAction_SingleAction
{
	protected RhythmActionView_SingleMC directionView;

	public RhythmAction_Swipe (float startTime, float endTime, ActionType type, Side side, CoinValue coinValue, RhythmGameConfig rhythmGameConfig) : base(startTime, endTime, type, side, coinValue, rhythmGameConfig) 
	{ 
		// Sets the meter change for this action from the swipe value in the config.
		this.baseMeterDeltaPct = rhythmGameConfig.baseMeterDeltaPctSwipe;
	}

	#region implemented abstract members of RhythmAction

	public override Result EvaluateInput (IndividualTouchAction touchAction, IndividualTouchAction prevTouchAction, float currentTimeMs, RhythmGameConfig rhythmGameConfig, bool forceInput = false)
	{
		// A forced input is graded only by the current time against the perfect window and then
		// the wider right window. With the default config values and startTime 5000, time 5080 is
		// Perfect, 5250 is Right and 5400 is Wrong.
		if (forceInput) {
			if (currentTimeMs >= startTime - rhythmGameConfig.actionPerfectToleranceBeforeMs && currentTimeMs <= startTime + rhythmGameConfig.actionPerfectToleranceAfterMs) {
				directionView.Deactivate ();

				lastResult = Result.Perfect;
			} else if (currentTimeMs >= startTime - rhythmGameConfig.actionRightToleranceBeforeMs && currentTimeMs <= startTime + rhythmGameConfig.actionRightToleranceAfterMs) {
				directionView.Deactivate ();

				lastResult = Result.Right;
			} else {
				directionView.Deactivate ();

				lastResult = Result.Wrong;
			}
		} else if (IsWithinRightStartTolerance(prevTouchAction.EndAudioPosMs, rhythmGameConfig) && IsValidSwipe (prevTouchAction) && WasUsedForHoldWithMatchingEndTime (prevTouchAction, rhythmGameConfig)) {
			// Last time there was a hold with matching end time, this swipe is for that, which is garunteed to be a successful hold at that point.
			// Get a win for that and ignore the swipe in process
			if (IsWithinPerfectStartTolerance (prevTouchAction.EndAudioPosMs, rhythmGameConfig)) {
				// The swipe is credited through the previous touch only when that touch was a
				// valid swipe, it ended within the right window, and it was assigned to a hold
				// that ends within the perfect window. Its end time then picks Perfect or Right.
				directionView.Deactivate ();

				lastResult = Result.Perfect;
			} else {
				directionView.Deactivate ();

				lastResult = Result.Right;
			}
		} else if (touchAction.Active && touchAction.CurrentPhase == IndividualTouchAction.Phase.Up && IsValidSwipe (touchAction)) {
			// A swipe that has just lifted counts if either its start time or its end time falls
			// inside a window, so a slow swipe that starts early can still score.
			if (IsWithinPerfectStartTolerance (touchAction.StartAudioPosMs, rhythmGameConfig) || IsWithinPerfectStartTolerance (touchAction.EndAudioPosMs, rhythmGameConfig)) {
				directionView.Deactivate ();

				lastResult = Result.Perfect;
			} else if (IsWithinRightStartTolerance (touchAction.StartAudioPosMs, rhythmGameConfig) || IsWithinRightStartTolerance (touchAction.EndAudioPosMs, rhythmGameConfig)) {
				directionView.Deactivate ();

				lastResult = Result.Right;
			} else {
				// Don't do anything, this was early, let it run again
				lastResult = Result.Inconclusive;
			}
		} else if (currentTimeMs > startTime + rhythmGameConfig.actionRightToleranceAfterMs) {
			// Once the right window has passed with no valid swipe, the action is Missed.
			directionView.Deactivate ();

			lastResult = Result.Missed;
		} else {
			lastResult = Result.Inconclusive;
		}

		return lastResult;
	}
	#endregion

	private bool WasUsedForHoldWithMatchingEndTime (IndividualTouchAction touchAction, RhythmGameConfig rhythmGameConfig)
	{
		// Only a touch whose assigned action is a hold counts here, and that hold's end time must
		// fall inside the perfect window around this swipe's start.
		return touchAction.AssignedAction != null && touchAction.AssignedAction is RhythmAction_Hold && IsWithinPerfectStartTolerance (touchAction.AssignedAction.endTime, rhythmGameConfig);
	}

	protected virtual bool IsValidSwipe (IndividualTouchAction touchAction)
	{
		// Returns false unless a subclass overrides it, so without an override no touch counts as
		// a swipe and only forced input can grade the action.
		return false;
	}

	public override bool Initialized ()
	{
		// Both views must exist. Otherwise the base Update calls this override again and takes a
		// new indicator from the pool.
		return directionView != null && base.Initialized ();
	}

	public override void Initialize (SideRhythmController sideRhythmController)
	{
		base.Initialize (sideRhythmController);

		directionView = (RhythmActionView_SingleMC) RhythmGameController.Instance.GetNextAnimation (RhythmActionView.ActionViewType.SWIPE_DIRECTION);
		directionView.Activate ();

		string idleSeqName = coinValue == CoinValue.Coin ? "idle_coin" : "idle_nocoin";
		directionView.MC.setSequence (idleSeqName);
		// The subclass rotation is applied once here, and the indicator does not turn with the
		// action view on the curved path.
		directionView.transform.rotation = Quaternion.Euler (GetIndicatorRotation ());
	}

	public override void Update (float currentAudioPositionMs, RhythmGameConfig rhythmGameConfig, SideRhythmController sideRhythmController)
	{
		base.Update (currentAudioPositionMs, rhythmGameConfig, sideRhythmController);

		// The base Update has already moved the action view, so the indicator follows it one unit
		// further along negative z.
		directionView.transform.position = actionView.transform.position + Vector3.back;
	}

	protected virtual Vector3 GetIndicatorRotation()
	{
		// Override me
		return Vector3.zero;
	}

	public override void Destroy ()
	{
		base.Destroy ();

		// After the indicator is cleared, Initialized returns false.
		if (directionView != null) {
			directionView.Deactivate ();
			directionView = null;
		}
	}
}
