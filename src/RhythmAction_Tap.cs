/*
 * Tap action that is graded when a touch goes down, taking timing from the current time rather
 * than from the touch. After a Wrong press it stays settled as Wrong until its right window
 * closes, then reports Finished.
 */
using UnityEngine;

public class RhythmAction_Tap : RhythmAction_SingleAction
{
	public RhythmAction_Tap (float startTime, float endTime, ActionType type, Side side, CoinValue coinValue, RhythmGameConfig rhythmGameConfig) : base(startTime, endTime, type, side, coinValue, rhythmGameConfig)
	{ 
		// Sets the meter change for this action from the tap value in the config.
		this.baseMeterDeltaPct = rhythmGameConfig.baseMeterDeltaPctTap;
	}

	protected override RhythmActionView GetActionAnimation ()
	{
		return RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.TAP);
	}

	public override void Initialize (SideRhythmController sideRhythmController)
	{
		base.Initialize (sideRhythmController);
	}

	/// <summary>
	/// Every branch sets Regular, so taps get the "_regular" suffix.
	/// </summary>
	public override void DetermineSpecialType()
	{
		if (this.coinValue == CoinValue.Coin) {
			specialType = SpecialType.Regular;
		} else {
			float rand = Random.value;

			specialType = SpecialType.Regular;
		}
	}

	/// <summary>
	/// The suffix is added to the idle sequence name on initialization, for example
	/// "idle_coin_regular".
	/// </summary>
	public override string GetSpecialTypeSuffix()
	{
		switch (specialType) {
		case SpecialType.Large:
			return "_large";
		case SpecialType.Special:
			return "_yellow";
		case SpecialType.Regular:
		default:
			return "_regular";
		}
	}

	public override Result EvaluateInput (IndividualTouchAction touchAction, IndividualTouchAction prevTouchAction, float currentTimeMs, RhythmGameConfig rhythmGameConfig, bool forceInput = false)
	{
		// The early return keeps lastResult as Wrong, so extra presses inside the window give
		// Wrong again and are not regraded.
		if (lastResult == Result.Wrong) {
			if (currentTimeMs > startTime + rhythmGameConfig.actionRightToleranceAfterMs) {
				return Result.Finished;
			} else if (forceInput || (touchAction.Active && touchAction.CurrentPhase == IndividualTouchAction.Phase.Down)) {
				return Result.Wrong;
			} else {
				// Don't do anything, this was early, let it run again
				return Result.Inconclusive;
			}
		}

		// First check for end time from current touch event
		lastResult = Result.Inconclusive;

		// With the default config values and startTime 5000, a press at 4920 is Perfect, 4750 is
		// Right and 4600 is Wrong. With no press, any time after 5300 gives Missed.
		if (forceInput || (touchAction.Active && touchAction.CurrentPhase == IndividualTouchAction.Phase.Down)) {

			// End time found, compute half window and add/subtract, compare floats
			if (currentTimeMs >= startTime - rhythmGameConfig.actionPerfectToleranceBeforeMs && currentTimeMs <= startTime + rhythmGameConfig.actionPerfectToleranceAfterMs) {
				lastResult = Result.Perfect;
			} else if (currentTimeMs >= startTime - rhythmGameConfig.actionRightToleranceBeforeMs && currentTimeMs <= startTime + rhythmGameConfig.actionRightToleranceAfterMs) {
				lastResult = Result.Right;
			} else {
				lastResult = Result.Wrong;
			}
		} else if (currentTimeMs > startTime + rhythmGameConfig.actionRightToleranceAfterMs) {
			lastResult = Result.Missed;
		}

		return lastResult;
	}
}
