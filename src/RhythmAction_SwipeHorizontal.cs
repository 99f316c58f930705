using UnityEngine;

public class RhythmAction_SwipeHorizontal : RhythmAction_Swipe
{
	public RhythmAction_SwipeHorizontal (float startTime, float endTime, ActionType type, Side side, CoinValue specialType, RhythmGameConfig rhythmGameConfig) : base(startTime, endTime, type, side, specialType, rhythmGameConfig)
	{ }

	#region implemented abstract members of RhythmAction

	protected override RhythmActionView GetActionAnimation ()
	{
		if ((int)side == 0) {
            return RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.SWIPE_L);
		} else {
            return RhythmGameController.Instance.GetNextAnimation(RhythmActionView.ActionViewType.SWIPE_R);
		}
	}

	protected override bool IsValidSwipe (IndividualTouchAction touchAction)
	{
		// Left side needs a rightward drag and right side a leftward drag of at least
		// MinSwipeDistPx pixels.
		return ((int)side == 0 && (touchAction.EndPos.x - touchAction.StartPos.x) >= touchAction.MinSwipeDistPx) || 
				(side == Side.Right && (touchAction.StartPos.x - touchAction.EndPos.x) >= touchAction.MinSwipeDistPx);
	}

	protected override Vector3 GetIndicatorRotation ()
	{
		// Left
		if ((int)side == 0) {
			// Arrow turned to point along the swipe required for that side.
			return new Vector3 (0, 0, -90f);
		} else { // Right
			return new Vector3 (0, 0, 90f);
		}
	}

	#endregion
}
