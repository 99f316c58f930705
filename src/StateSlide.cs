using UnityEngine;

/// <summary>
/// Plays the slide once, then returns to running or falling through Player.OnSlideComplete.
/// </summary>
public class StateSlide : PlayerState
{
	void Update() {
		if(inputController.JumpActionPressed) {
			player.SetState<StateJump>();
		} else if(inputController.AttackActionPressed) {
			player.SetState<StateAttack>();
		} else if(inputController.SlideActionPressed) {
			// Another press restarts the slide without leaving the state.
			player.MovieClip.setSequence("slide", false, true);
		} else if(player.MovieClip.isSequenceComplete("slide")) {
			player.OnSlideComplete();
		}

		inputController.Reset();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);
		player.MovieClip.setSequence("slide", false, true);
	}
}
