/*
 * Swipe action whose pool view and indicator rotation depend on the side. A valid swipe runs
 * horizontally toward the middle: left to right on the left side and right to left on the right
 * side.
 */
using UnityEngine;

public class RhythmAction_SwipeHorizontal : RhythmAction_Swipe
{
	public RhythmAction_SwipeHorizontal (float startTime, float endTime, ActionType type, Side side, CoinValue coinValue, RhythmGameConfig rhythmGameConfig) : base(startTime, endTime, type, side, coinValue, rhythmGameConfig)
	{ }

	#region implemented abstract members of RhythmAction

	protected override RhythmActionView GetActionAnimation ()
	{
		if (side == Side.Left) {
            return RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.SWIPE_L);
		} else {
            return RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.SWIPE_R);
		}
	}

	protected override bool IsValidSwipe (IndividualTouchAction touchAction)
	{
		// For example, on the left side a touch from x 100 to x 180 with a minimum of 50 px moves
		// 80 px and is valid. The same touch on the right side gives -80 and fails.
		return (side == Side.Left && (touchAction.EndPos.x - touchAction.StartPos.x) >= touchAction.MinSwipeDistPx) || 
				(side == Side.Right && (touchAction.StartPos.x - touchAction.EndPos.x) >= touchAction.MinSwipeDistPx);
	}

	protected override Vector3 GetIndicatorRotation ()
	{
		// Left
		if (side == Side.Left) {
			// Turns the indicator a quarter turn about z, in opposite directions for the two
			// sides.
			return new Vector3 (0, 0, -90f);
		} else { // Right
			return new Vector3 (0, 0, 90f);
		}
	}

	#endregion
}
