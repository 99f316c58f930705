using UnityEngine;

/// <summary>
/// Attack in the air: the "jump_attack" temporary animation, then Player.OnAttackComplete.
/// </summary>
public class StateJumpAttack : PlayerState
{
	void Update() {
		if(inputController.JumpActionPressed) {
			player.SetState<StateDoubleJump>();
		} else if(inputController.AttackActionPressed) {
			player.SetTemporaryAnimation("jump_attack");
		} else if(inputController.SlideActionPressed) {
			player.SetState<StateSlide>();
		} else if(!player.IsPlayingTemporaryAnimation()) {
			player.OnAttackComplete();
		}

		// Clearing input each frame means presses made while none applies are dropped.
		inputController.Reset();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);
		// Restarts the attack unless another temporary animation, such as a hit, is playing.
		if(!player.IsPlayingTemporaryAnimation() || player.IsPlayingAttackTemporaryAnimation()) {
			player.SetTemporaryAnimation("jump_attack");
		}
	}

	public override void OnActionMiss() {
		// Not restartable, so repeated hits don't restart it.
		player.SetTemporaryAnimation("HitOnAir", false, false);
	}

	public override void OnActionWrong() {
		player.SetTemporaryAnimation("HitOnAir", false, false);
	}
}
