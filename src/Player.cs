/*
 * Drives the runner character. It builds the character's animation on wake-up and owns a state
 * machine of PlayerState components. Each physics step it pushes the rigidbody toward an x target
 * that UpdatePosition derives from the audio position. States call back into it to change state,
 * queue jumps, swap colliders, freeze or teleport the body and play one-off animations, which
 * Update clears once the clip has finished or moved off them. Horizontal following is off after
 * Start and only resumes through StartLevel or the FollowMusic setter.
 */
using UnityEngine;
using System.Collections.Generic;
using BeldeNor;
using GemsLibrary;

public class Player : MonoBehaviour
{
	/// <summary>
	/// Selects how FixedUpdate closes the gap to the audio-driven x target: snap the position, set
	/// a gap-corrected velocity, push with a gap-proportional force, or run at a fixed speed.
	/// </summary>
	public enum MovementType {Velocity, Position, Acceleration, Test};
	public MovementType movementType = MovementType.Velocity;
	
	public float VelocityFactor { 
		get { return velocityFactor; }
		set { velocityFactor = value; }  
	}

	public float baseVelocity = 4.5f;
	/// <summary>
	/// Multiplies baseVelocity in the Velocity and Test modes; 1 keeps the base speed.
	/// </summary>
	private float velocityFactor = 1f;
	
	/// <summary>
	/// Target point whose x follows the audio; its y and z keep the values from Start, and y is the
	/// fallback height of the teleport floor search.
	/// </summary>
	private Vector3 positionInLevel;
	/// <summary>
	/// Name of the one-off animation being played, or empty when none; states check it so they do
	/// not override that animation.
	/// </summary>
	private string temporaryAnimation = string.Empty;
	
	private Vector3 startingPositionInLevel;

	public Vector3 StartingPositionInLevel {
        get {
            return startingPositionInLevel;
        }
	}

	private StandingChecker standingChecker;
	private Rigidbody rigidBody;
	
	/// <summary>
	/// Set by a deferred TeleportToLevelPosition and consumed by the next FixedUpdate.
	/// </summary>
	private bool teleportToLevelPosition = false;

	private FiniteStateMachine<PlayerState> stateMachine;
	private InputController inputController;
	private GameObject collidersContainer;
	public MovieClip movieClip;

	private float singleJumpSpeed = 7.5f;
	private float doubleJumpSpeed = 7.8f;
	private bool followMusic = true;
	
	void Awake() {
		CharacterCustomizationManager.ResetPrevColorId("");

		InitializeAnimation();
		
		stateMachine = new FiniteStateMachine<PlayerState>(gameObject);
		standingChecker = GetComponent<StandingChecker>();
		rigidBody = GetComponent<Rigidbody>();
		inputController = GetComponent<InputController>();

		// Gathers every object tagged PlayerCollider in the whole scene so SwitchColliders can
		// switch them per state.
		GameObject[] colliderObjs = GameObject.FindGameObjectsWithTag("PlayerCollider");
		
		foreach(GameObject colliderObj in colliderObjs) {
		    colliders.Add(colliderObj.GetComponent<Collider>());
		}

		collidersContainer = gameObject.transform.Find("Colliders").gameObject;

		// Constraints are captured before X is frozen, so Unfreeze later restores them without the
		// X lock.
		rbConstraints = rigidBody.constraints;
		rigidBody.constraints = rigidBody.constraints | RigidbodyConstraints.FreezePositionX;
		temporaryAnimation = string.Empty;
		flying = false;
		numJumpsToApply = 0;
		timeSinceLastJumpApplied = 0;
    }
    

    /// <summary>
    /// Returns early when a movie clip is already assigned; otherwise it loads the body-type
    /// prefab, parents it under the animation container and applies the stored customization.
    /// </summary>
    private void InitializeAnimation() {
		if(movieClip != null){
			return;
		}
		GameObject movieClipContainer = GameObject.FindGameObjectWithTag("PlayerAnimationContainer");
		CustomizationInfo cInfo = CharacterCustomizationManager.getFromPersistenceOrJson(LevelController.Instance.BodyType);
		Debug.Log("Final CInfo: "+cInfo);

		GameObject tempCharacter = GameObject.Instantiate(Resources.Load("RunnerGemsona" + cInfo.bodyType, typeof(GameObject))) as GameObject;
		Vector3 localPosition = tempCharacter.transform.localPosition;
		Vector3 localScale = tempCharacter.transform.localScale;
		// SetParent keeps the world pose by default, which changes the local values, so the
		// prefab's own local position and scale are written back afterwards.
		tempCharacter.transform.SetParent(movieClipContainer.transform);
		tempCharacter.transform.localPosition = localPosition;
		tempCharacter.transform.localScale = localScale;
		
		movieClip = movieClipContainer.GetComponentInChildren<MovieClip>();
		CharacterCustomizationManager.CustomizeFromCustomizationInfo(cInfo, movieClip, true, null, true);
	}
	public MovieClip MovieClip {
		get {
			if(movieClip == null){
				InitializeAnimation();
			}
            return movieClip;
        }
	}

	public bool Standing {
	    get { return standingChecker.Standing; }
	}

	/// <summary>
	/// Clears queued jumps, turns on music following and restores the Awake constraints, which
	/// releases the X lock and any Freeze.
	/// </summary>
	public void StartLevel() {
		numJumpsToApply = 0;
		timeSinceLastJumpApplied = 0;
		followMusic = true;
		
		Unfreeze();
	}

	public StandingChecker GetStandingChecker() {
	    return standingChecker;
	}

	public bool IsAttacking {
	    get { return stateMachine.CurrentState != null && (stateMachine.CurrentState is StateAttack || stateMachine.CurrentState is StateAttackDown); }
	}

	/// <summary>
	/// Every state change goes through here, so LevelController is told after the machine has
	/// switched.
	/// </summary>
	public void SetState<T>(FSMData data = null) {
		stateMachine.SetState<T>(data);
		LevelController.Instance.OnPlayerStateChanged();
	}

	public PlayerState CurrentState {
		get { return (PlayerState)stateMachine.CurrentState; }
	}

	public PlayerState PreviousState {
		get { return (PlayerState)stateMachine.PreviousState; }
	}

	public InputController InputController {
		get { return inputController; }
	}

	public Vector3 RigidBodyVelocity {
		get { return rigidBody.velocity; }
	}

	/// <summary>
	/// All PlayerState components on this object are disabled before the first state, StateRun, is
	/// set.
	/// </summary>
	void Start() {
		foreach(PlayerState state in GetComponents<PlayerState>()) {
			state.enabled = false;
		}
		
		startingPositionInLevel = transform.position;

		positionInLevel = transform.position;
		
		SetState<StateRun>();

		// With following off and X frozen, the runner stays in place horizontally until
		// StartLevel.
		followMusic = false;
		teleportToLevelPosition = false;
		
		rigidBody.constraints = rigidBody.constraints | RigidbodyConstraints.FreezePositionX;
	}

	private int numJumpsToApply;
	private float timeSinceLastJumpApplied;
	public float TimeSinceLastJumpApplied {
	    get { return timeSinceLastJumpApplied; }
	}

	private bool flying = false;

	public bool Flying {
		get { return flying; }
	}

	public void SetFlying(bool value) {
	    flying = value;
		
		if(value)
		    SetState<StateFlyDown>();
		else
		    SetState<StateFall>();
	}

	void Update () {
		
        // Clears the one-off animation once it is done or no longer showing; StateAttack waits for
        // this to end the attack.
        if(IsPlayingTemporaryAnimation() && IsTemporaryAnimationComplete()) {
            ResetTemporaryAnimation();
        }
		
		// While flying, a run, fall or jump state is turned into StateFlyDown each frame.
		if(flying) {
			if(CurrentState is StateRun || CurrentState is StateFall || CurrentState is StateJump) {
				SetState<StateFlyDown>();
			}
		}
	}

	/********************/
	/* TELEPORT TO LEVEL POSITION */
	/********************/

	private void DoTeleportToLevelPosition() {
		Unfreeze();
		float newY = standingChecker.GetHighestFloorYAt(positionInLevel);
		// Puts the body's origin one collider half height above the highest floor at the target x
		// and keeps the current z; e.g. floor y 2 and half height 0.5 give y 2.5.
		rigidBody.position = new Vector3(positionInLevel.x, newY + standingChecker.GetExtentsY(), rigidBody.position.z);
		transform.position = rigidBody.position;
		Debug.Log("* PLAYER DO TELEPORT TO "+transform.position);
	}
	
	/********************/
	/* FIXED UPDATE */
	/********************/
	
	public bool FixedUpdateCalled {get;set;}
	public float maxVelocity = 9f;
	public float deltaDistToDeltaVelocityFactor = 0.45f;
	public float distToAccelerationFactor = 1f;

	public Vector3 gravity = new Vector3(0, -9.8f, 0);
	
	void FixedUpdate() {
		// Custom gravity is added as a force on every step, including the teleport step.
		rigidBody.AddForce(gravity);
		
		// A pending teleport takes the whole step, so movement and queued jumps wait until the
		// next step.
		if(teleportToLevelPosition) {
			teleportToLevelPosition = false;
			DoTeleportToLevelPosition();
			return;
		} else if(followMusic) {
			float deltaDistToPos = positionInLevel.x - transform.position.x;
			
			switch(movementType) {
			case MovementType.Position: {
				rigidBody.position = new Vector3(positionInLevel.x, rigidBody.position.y, rigidBody.position.z);
				break;
			} case MovementType.Velocity: {
				// Base speed plus a tenth of base speed per unit of gap; e.g. base 4.5, factor 1
				// and a gap of 2 give 5.4, a gap of 10 gives 9, which meets maxVelocity, and a gap
				// of -20 gives -4.5.
				var velocity = baseVelocity * velocityFactor + deltaDistToPos * baseVelocity * velocityFactor * 0.1f;
				if(velocity > 0f && velocity > maxVelocity)
					velocity = maxVelocity;
				else if(velocity < 0f && velocity < -maxVelocity)
					velocity = -maxVelocity;

				rigidBody.velocity = new Vector3(velocity, rigidBody.velocity.y, rigidBody.velocity.z);
				break;
			} case MovementType.Acceleration: {
				// Speed beyond ±maxVelocity is clamped; only inside that range is a force
				// proportional to the gap added, e.g. a gap of 2 with factor 1 gives a force of 2.
				if(rigidBody.velocity.x > maxVelocity)
					rigidBody.velocity = new Vector3(maxVelocity, rigidBody.velocity.y, rigidBody.velocity.z);
				else if(rigidBody.velocity.x < -maxVelocity)
					rigidBody.velocity = new Vector3(-maxVelocity, rigidBody.velocity.y, rigidBody.velocity.z);
				else
					rigidBody.AddForce(new Vector3(deltaDistToPos * distToAccelerationFactor, 0, 0));
				break;
			} case MovementType.Test: {
				rigidBody.velocity = new Vector3(baseVelocity * VelocityFactor, rigidBody.velocity.y, rigidBody.velocity.z);
				break;
			}
			}
		}

		// Queued jumps are applied one per step and replace the vertical speed, 7.5 when standing
		// or 7.8 in the air by default, so two queued jumps take two steps.
		if(numJumpsToApply > 0) {
			var jumpSpeed = Standing ? singleJumpSpeed : doubleJumpSpeed;
			rigidBody.velocity = new Vector3(rigidBody.velocity.x, jumpSpeed, rigidBody.velocity.z);
			numJumpsToApply--;
			timeSinceLastJumpApplied = 0;
		} else {
			timeSinceLastJumpApplied += Time.fixedDeltaTime;
		}
		
		FixedUpdateCalled = true;
	}
	
	/********************/
	/* POSITION CONTROL */
	/********************/

    public void UpdatePosition(float audioPosition) {
        positionInLevel.x = LevelController.Instance.GetWorldXAtAudioPosition(audioPosition);
    }

	/// <summary>
	/// Without immediately, the teleport waits for the next physics step while the player falls and
	/// music following is switched on.
	/// </summary>
	public void TeleportToLevelPosition(bool immediately = false) {
		if(immediately) {
			DoTeleportToLevelPosition();
		} else {
			teleportToLevelPosition = true;
			ToFall();
			FollowMusic = true;
		}
	}
	
	/********************/
	/* EVENT HANDLING */
	/********************/
	
	public void ToFall() {
		if(flying) {
			SetState<StateFlyDown>();
		} else {
			SetState<StateFall>();
		}
	}
	
	public void AddJumpToApply() {
		numJumpsToApply++;
	}
	
	public void Trip() {
		SetState<StateTrip>();
	}
	
	public void OnAttackComplete() {
		if(Standing) {
			SetState<StateRun>();
		}
		else {
			SetState<StateFall>();
		}
	}
	
	public void OnSlideComplete() {
		if(Standing) {
			SetState<StateRun>();
		}
		else {
			SetState<StateFall>();
		}
	}
	
	public float maxDistanceToStickToFloor = 0.3f;
	/// <summary>
	/// Snaps down by the measured gap when the collider bottom is closer than the limit and marks
	/// the player standing; with no floor the distance is infinite and nothing moves.
	/// </summary>
	public void StickToFloorIfClose() {
		var dist = standingChecker.GetDistanceToFloor();
		if(dist < maxDistanceToStickToFloor) {
			rigidBody.MovePosition(new Vector3(rigidBody.position.x, rigidBody.position.y - dist, rigidBody.position.z));
		    standingChecker.Standing = true;
		}
	}
	
	private List<Collider> colliders = new List<Collider>();
	
	/// <summary>
	/// Activates each gathered collider that appears in activeColliders and deactivates the rest;
	/// an empty array switches them all off.
	/// </summary>
	public void SwitchColliders(Collider[] activeColliders) {
	    foreach(var col in colliders) {
			var active = false;
			foreach(var activeCol in activeColliders) {
				if(col == activeCol) {
					active = true;
				}
			}
			col.gameObject.SetActive(active);
	    }
	}
	
	public float DistanceToFloor {
	    get { return standingChecker.GetDistanceToFloor(); }
	}
	
	/// <summary>
	/// Stops the body and locks every axis until Unfreeze restores the Awake constraints.
	/// </summary>
	public void Freeze() {
		rigidBody.velocity = new Vector3(0,0,0);
		
		rigidBody.constraints = RigidbodyConstraints.FreezeAll;
	}
	
	private RigidbodyConstraints rbConstraints;
	
	public void Unfreeze() {
		rigidBody.constraints = rbConstraints;
	}
	
	public bool FollowMusic {
	    get { return followMusic; }
	    set { followMusic = value; }
	}

	public void DisableColliders() {
		collidersContainer.SetActive(false);
	}
	
	public void EnableColliders() {
		collidersContainer.SetActive(true);
	}
	
	public void OnActionMiss() {
		CurrentState.OnActionMiss();
	}
	public void OnActionWrong() {
		CurrentState.OnActionWrong();
	}
	
	public void Die() {
		SetState<StateDie>();
	}
	
	public Vector3 PositionInLevel {
		get { return positionInLevel; }
	}
	
	private bool IsTemporaryAnimationComplete() {
		
		// True when no one-off animation is set, when the clip shows another sequence, or when it
		// shows this one and reports it complete.
		return string.IsNullOrEmpty(temporaryAnimation) || this.MovieClip.CurrentSequence != temporaryAnimation || (this.MovieClip.CurrentSequence == temporaryAnimation && this.MovieClip.isSequenceComplete(temporaryAnimation));
	}
	
	public bool IsPlayingTemporaryAnimation() {
		return !string.IsNullOrEmpty(temporaryAnimation);
	}
	
	public bool IsPlayingAttackTemporaryAnimation() {
		return temporaryAnimation == "attack" || temporaryAnimation == "jump_attack";
	}
	
	public bool IsPlayingHitTemporaryAnimation() {
		return temporaryAnimation == "trip" || temporaryAnimation == "HitOnAir";
	}
	
	public void SetTemporaryAnimation(string temporaryAnimation, bool loop = false, bool allowRestart = true) {
		this.temporaryAnimation = temporaryAnimation;
		this.MovieClip.setSequence(temporaryAnimation, loop, allowRestart);
	}
	
	public void ResetTemporaryAnimation() {
		temporaryAnimation = string.Empty;
	}
	
	void OnDestroy() {
		print ("DESTROYING Player");
	}
}
