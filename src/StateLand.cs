using UnityEngine;

/// <summary>
/// Touching down after a fall, glide or attack down; goes on to StateRun once the landing has
/// played.
/// </summary>
public class StateLand : PlayerState
{
	void Update() {
		if(inputController.JumpActionPressed) {
			player.SetState<StateJump>();
		} else if(inputController.AttackActionPressed) {
			player.SetState<StateAttack>();
		} else if(inputController.SlideActionPressed) {
			player.SetState<StateSlide>();
		} else if(player.MovieClip.CurrentSequence != "land" || player.MovieClip.isSequenceComplete("land")) {
			// A temporary animation that kept the landing from showing also ends it; the run
			// state lets that animation finish.
			player.SetState<StateRun>();
		}

		inputController.Reset();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);
		player.StickToFloorIfClose();

		if(!player.IsPlayingTemporaryAnimation()) {
			player.MovieClip.setSequence("land", false, true);
		}
	}

	public override void OnActionMiss() {
		// Not restartable, so repeated misses don't restart the trip from its first frame.
		player.SetTemporaryAnimation("trip", false, false);
	}

	public override void OnActionWrong() {
		player.SetTemporaryAnimation("trip", false, false);
	}
}
