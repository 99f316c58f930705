/*
 * Swipe action for an upward swipe, using the same pool view on both sides and the indicator's
 * default zero rotation.
 */
using UnityEngine;

public class RhythmAction_SwipeVertical : RhythmAction_Swipe
{
	public RhythmAction_SwipeVertical (float startTime, float endTime, ActionType type, Side side, CoinValue coinValue, RhythmGameConfig rhythmGameConfig) : base(startTime, endTime, type, side, coinValue, rhythmGameConfig)
	{ }

	#region implemented abstract members of RhythmAction

	protected override RhythmActionView GetActionAnimation ()
	{
		return RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.SWIPE_U);
	}

	protected override bool IsValidSwipe (IndividualTouchAction touchAction)
	{
		// Only an upward move counts: the y coordinate must rise by at least the minimum swipe
		// distance, and horizontal movement is ignored.
		return (touchAction.EndPos.y - touchAction.StartPos.y) >= touchAction.MinSwipeDistPx;
	}

	#endregion
}
