using UnityEngine;

/// <summary>
/// Rising state. A jump press counts as a jump, attack and slide switch to air attacks, and a
/// jump press holds off the fall until the next physics step.
/// </summary>
public class StateFlyUp : PlayerState 
{
    private Rigidbody rigidBody;
    private bool hasJumped;

    public float jumpSpeed = 6f;
    public float gravityFactor = 1f;

    public override void Awake()
    {
        base.Awake();
        rigidBody = player.GetComponent<Rigidbody>();
        hasJumped = false;
    }

    void Update()
    {
        if (inputController.JumpActionPressed )
        {
            // Cleared at the next physics step, once the jump has been applied.
            hasJumped = true;
        }
        else if (inputController.AttackActionPressed)
        {
            player.SetState<StateFlyingAttack>();
        }
        else if(inputController.SlideActionPressed)
        {
            player.SetState<StateFlyingAttackDown>();
        }
        else if(!hasJumped && player.MovieClip.CurrentSequence == "fly_up")
        {
            if(rigidBody.velocity.y < 0)
            {
                player.SetState<StateFlyDown>();
            }
        }
        
        // Clears this frame's presses so they are not handled twice.
        inputController.Reset();
    }

    public override void Enter(FSMData data = null)
    {
        base.Enter(data);

        player.MovieClip.setSequence("fly_up", true, false);

        //if data is null, default to jump
        if(data != null && data.StringData ==  "donotmoveup")
        {
            hasJumped = false;
        }
        else
        {
            hasJumped = true;
        }
    }

    void FixedUpdate()
    {
        // Factor 1 means normal gravity, so no force is needed. Factor 0.5 with gravity (0,-10,0)
        // adds (0,5,0).
        if(gravityFactor != 1)
        {
            //override force of gravity
            rigidBody.AddForce(-player.gravity * (1 - gravityFactor));
        }
        hasJumped = false;
    }
}
