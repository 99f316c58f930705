/*
 * Downward air attack. Entering plays attack_down, and the first physics step sets a fixed
 * downward speed. The state lands once that sequence shows while standing, or turns into a double
 * jump on a jump press.
 */
using UnityEngine;

public class StateAttackDown : PlayerState {
	private Rigidbody rigidBody;
	private bool hasAttacked;

	public float initialVelocityDown = 1.5f;
	
	public override void Awake() {
		base.Awake();
		
		rigidBody = player.GetComponent<Rigidbody>();
		hasAttacked = false;
	}
	
	void Update() {
		
		
		if(player.MovieClip.CurrentSequence == "attack_down" && player.Standing) {
		    player.SetState<StateLand>();
		} else if(inputController.JumpActionPressed) {
		    player.SetState<StateDoubleJump>();
		}
		
		inputController.Reset();
	}
	
	public override void Enter (FSMData data = null) {
		base.Enter(data);
		player.SetTemporaryAnimation("attack_down");
		hasAttacked = false;
	}
	
	void FixedUpdate () {
		// hasAttacked is cleared in Enter, so the push happens once per entry.
		if(!hasAttacked) {
			hasAttacked = true;
			rigidBody.velocity = new Vector3(rigidBody.velocity.x, -initialVelocityDown, rigidBody.velocity.z);
		}
	}
}
