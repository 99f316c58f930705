using UnityEngine;

/// <summary>
/// Running on the ground: the initial state and the one every ground action returns to.
/// </summary>
public class StateRun : PlayerState
{
	void Update() {
		if(inputController.JumpActionPressed) {
			player.SetState<StateJump>();
		} else if(inputController.AttackActionPressed) {
			player.SetState<StateAttack>();
		} else if(inputController.SlideActionPressed) {
			player.SetState<StateSlide>();
		} else if(!player.Standing) {
			player.SetState<StateFall>();
		} else if(player.MovieClip.CurrentSequence != "run" && !player.IsPlayingTemporaryAnimation()) {
			// Back to the run loop once a temporary animation such as a trip is over.
			player.MovieClip.setSequence("run", true, false);
		}

		inputController.Reset();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);
		// The extra reach keeps small dips and slopes from counting as a fall while running.
		player.GetStandingChecker().SetRunning(true);

		if(!player.IsPlayingTemporaryAnimation()) {
			player.MovieClip.setSequence("run", true, false);
		}
	}

	public override void Exit () {
		base.Exit();
		player.GetStandingChecker().SetRunning(false);
	}

	public override void OnActionMiss() {
		// Not restartable, so repeated misses don't restart the trip from its first frame.
		player.SetTemporaryAnimation("trip", false, false);
	}

	public override void OnActionWrong() {
		player.SetTemporaryAnimation("trip", false, false);
	}
}
