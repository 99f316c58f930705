/*
 * Air jump state. A further jump press restarts double_jump_up and its timer, while attack and
 * slide presses move to their states. The state falls once the body descends after a minimum time.
 */
using UnityEngine;

public class StateDoubleJump : PlayerState {
		
		public float jumpSpeed = 1000;
		public float gravityFactor = 1;
		
		private Rigidbody rigidBody;
		public bool allowGlideAfterDoubleJump;
		
		private float lastEnterTime;
		
		public float minTimeSinceLastJumpToAllowFall = 0.18f;
		
		public override void Awake() {
			base.Awake();
			
			rigidBody = player.GetComponent<Rigidbody>();
		}

		void Update() {
				if(inputController.JumpActionPressed) {
					lastEnterTime = Time.time;
					player.MovieClip.setSequence("double_jump_up", false, true);
				} else if(inputController.AttackActionPressed) {
						player.SetState<StateJumpAttack>();
				} else if(inputController.SlideActionPressed) {
						player.SetState<StateSlide>();
				} else if(player.MovieClip.CurrentSequence == "double_jump_up") {
					// Falls only when moving down and more than the minimum time after the last
					// entry or press; e.g. pressed at 1.00 s with defaults, it stays at 1.10 s and
					// falls at 1.20 s.
					if(rigidBody.velocity.y < 0) {
						var deltaJumpTime = Time.time - lastEnterTime;
						if(deltaJumpTime > minTimeSinceLastJumpToAllowFall) {
							player.SetState<StateFall>();
						}
					}
				}
				
				inputController.Reset();
		}
		private void ToRun(UnityEngine.Object obj) {
			player.SetState<StateRun>();
		}

		public override void Enter(FSMData data = null) {
				base.Enter(data);
				lastEnterTime = Time.time;
			player.MovieClip.setSequence("double_jump_up", false, true);
		}
		
		void FixedUpdate() {
			// Adds back part of gravity so the custom gravity totals gravity × gravityFactor; e.g.
			// 0.5 with the default gravity leaves -4.9.
			if(gravityFactor != 1)
				rigidBody.AddForce(-player.gravity * (1-gravityFactor));
		}
}
