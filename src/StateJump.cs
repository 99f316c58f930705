using UnityEngine;

/// <summary>
/// First jump from the ground. The impulse itself is queued by LevelController (AddJumpToApply)
/// and applied in Player.FixedUpdate; this state only handles the animation and the transitions.
/// </summary>
public class StateJump : PlayerState
{
	private Rigidbody rigidBody;
	private float lastEnterTime;

	public float minTimeSinceLastJumpToAllowFall = 0.18f;

	public override void Awake() {
		base.Awake();

		rigidBody = player.GetComponent<Rigidbody>();
	}

	void Update() {
		if(inputController.JumpActionPressed) {
			player.SetState<StateDoubleJump>();
		} else if(inputController.AttackActionPressed) {
			player.SetState<StateJumpAttack>();
		} else if(inputController.SlideActionPressed) {
			player.SetState<StateSlide>();
		} else if(rigidBody.velocity.y <= 0) {
			// The delay leaves time for the queued impulse to be applied; a press with no impulse
			// (keyboard) still ends through the fall.
			var deltaJumpTime = Time.time - lastEnterTime;
			if(deltaJumpTime > minTimeSinceLastJumpToAllowFall) {
				// A held jump, or a level's jump-glide action, glides down instead of falling.
				LevelActionData action = levelController.CurrentActionData;
				if(inputController.JumpActionDown || (levelController.AutoAction && action != null && action.type == LevelActionData.ActionType.JumpGlide)) {
					player.SetState<StateGlide>();
				} else {
					player.SetState<StateFall>();
				}
			}
		}

		inputController.Reset();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);
		lastEnterTime = Time.time;
		player.MovieClip.setSequence("jump_up", false, true);
	}

	public override void OnActionMiss() {
		// Not restartable, so repeated hits don't restart it.
		player.SetTemporaryAnimation("HitOnAir", false, false);
	}

	public override void OnActionWrong() {
		player.SetTemporaryAnimation("HitOnAir", false, false);
	}
}
