/*
 * Flight state: jump rises into StateFlyUp, attack and slide switch to the flying attacks, and
 * fly_down loops meanwhile.
 */
using UnityEngine;

public class StateFlyDown : PlayerState
{
	private Rigidbody rigidBody;
	public float gravityFactor = 1;
	
	public override void Awake() {
		base.Awake();
		
		rigidBody = player.GetComponent<Rigidbody>();
	}
	
	void Update() {
			if(inputController.JumpActionPressed) {
					player.SetState<StateFlyUp>();
			} else if(inputController.AttackActionPressed) {
					player.SetState<StateFlyingAttack>();
			} else if(inputController.SlideActionPressed) {
					player.SetState<StateFlyingAttackDown>();
			}
			
			inputController.Reset();
	}
	
	public override void Enter (FSMData data = null) {
		base.Enter(data);

		player.MovieClip.setSequence("fly_down", true, false);
	}
	
	void FixedUpdate() {
		// Same scaling as the double jump: the total custom gravity becomes gravity ×
		// gravityFactor.
		if(gravityFactor != 1)
			rigidBody.AddForce(-player.gravity * (1-gravityFactor));
	}
}
