/*
 * Ground attack state. Each frame a jump or slide press leaves the state, and another attack press
 * restarts the animation. With no input, the state ends once Player has cleared the one-off
 * animation.
 */
using UnityEngine;

public class StateAttack : PlayerState {
		void Update() {
				if(inputController.JumpActionPressed) {
						player.SetState<StateJump>();
				} else if(inputController.AttackActionPressed) {
						player.SetTemporaryAnimation("attack");
				} else if(inputController.SlideActionPressed) {
						player.SetState<StateSlide>();
				} else if(!player.IsPlayingTemporaryAnimation()) {
						player.OnAttackComplete();
				}

				inputController.Reset();
		}

		public override void Enter(FSMData data = null) {
				base.Enter(data);
				// Starts the attack unless a different one-off animation, such as a trip, is still
				// playing.
				if(!player.IsPlayingTemporaryAnimation() || player.IsPlayingAttackTemporaryAnimation()) {
					player.SetTemporaryAnimation("attack");
				}
		}
		
		public override void OnActionMiss() {
			player.SetTemporaryAnimation("trip", false, false);
		}
		
		public override void OnActionWrong() {
			player.SetTemporaryAnimation("trip", false, false);
		}
}
