/*
 * Falling state. Input can jump, attack or slide from the air, and standing switches to StateLand.
 * Otherwise jump_down is shown unless a one-off animation is playing.
 */
using UnityEngine;

public class StateFall : PlayerState
{
	private Rigidbody rigidBody;
	public float minDistanceToFloorToJumpAgain = 0.6f;
	public float minTimeSinceLastJumpAppliedToPreventRampEffect = 1f;
	
	public override void Awake() {
		base.Awake();
		
		rigidBody = player.GetComponent<Rigidbody>();
	}
	
	void Update() {
		if(inputController.JumpActionPressed) {
			var dist = player.DistanceToFloor;
			// Near the floor a press counts as a normal jump, otherwise as a double jump; with no
			// floor below the distance is infinite, so it is a double jump.
			if(dist < minDistanceToFloorToJumpAgain) {
				player.SetState<StateJump>();
			} else {
				player.SetState<StateDoubleJump>();
			}
			
		} else if(inputController.AttackActionPressed) {
			player.SetState<StateJumpAttack>();
		} else if(inputController.SlideActionPressed) {
			player.SetState<StateSlide>();
		} else if(player.Standing) {
		    player.SetState<StateLand>();
		} else if(player.MovieClip.CurrentSequence != "jump_down" && !player.IsPlayingTemporaryAnimation()) {
			Debug.Log("Playing jump_down");
				player.MovieClip.setSequence("jump_down", false, true);
		}
		
		inputController.Reset();
	}
	
	public override void Enter (FSMData data = null) {
		base.Enter(data);
		if(player.MovieClip.CurrentSequence != "jump_down" && !player.IsPlayingTemporaryAnimation()) {
			player.MovieClip.setSequence("jump_down", false, true);
		}
	}
	
	void FixedUpdate() {
		// Upward speed is cut to zero once more than the allowed time has passed since the last
		// jump was applied; e.g. rising at 0.5 with 1.2 s since the jump stops the rise.
		if(rigidBody.velocity.y > 0 && player.TimeSinceLastJumpApplied > minTimeSinceLastJumpAppliedToPreventRampEffect)
			rigidBody.velocity = new Vector3(rigidBody.velocity.x, 0, rigidBody.velocity.z);
	}
	
	/// <summary>
	/// Misses and wrong actions in the air play HitOnAir once, with allowRestart off.
	/// </summary>
	public override void OnActionMiss() {
		player.SetTemporaryAnimation("HitOnAir", false, false);
	}
	
	public override void OnActionWrong() {
		player.SetTemporaryAnimation("HitOnAir", false, false);
	}
}
