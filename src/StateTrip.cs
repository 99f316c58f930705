using UnityEngine;

/// <summary>
/// Stumble: plays the "trip" temporary animation, ignoring input, then runs or falls.
/// </summary>
public class StateTrip : PlayerState
{
	void Update() {
		if(!player.IsPlayingTemporaryAnimation()) {
			if(player.Standing) {
				player.SetState<StateRun>();
			} else {
				player.SetState<StateFall>();
			}
		}

		inputController.Reset();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);
		player.SetTemporaryAnimation("trip");
	}
}
