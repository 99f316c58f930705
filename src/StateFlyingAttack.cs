/*
 * Runs a mid-air attack. Each attack press restarts the FlyAttack temporary animation, and slide
 * or jump presses switch states. Once the animation ends, the vertical velocity picks StateFlyDown
 * or StateFlyUp. Pressed flags are reset after each frame's checks.
 */
using UnityEngine;

public class StateFlyingAttack : PlayerState 
{
    private Rigidbody rigidBody;
    /// <summary>
    /// Reused for each handoff to StateFlyUp, whose Enter reads "donotmoveup" as no jump, so it may
    /// fall once velocity turns negative.
    /// </summary>
    private FSMData afterAttackToFlyingStateData;

    public float gravityFactor = 1f;

    public override void Awake()
    {
        base.Awake();
        rigidBody = player.GetComponent<Rigidbody>();
        afterAttackToFlyingStateData = new FSMData();
    }

    void Update()
    {
        if (inputController.AttackActionPressed)
        {
            player.SetTemporaryAnimation("FlyAttack", false, true);
        }
        else if(inputController.SlideActionPressed)
        {
            player.SetState<StateFlyingAttackDown>();
        }
        else if(inputController.JumpActionPressed)
        {
            player.SetState<StateFlyUp>();
        }
        else if(!player.IsPlayingTemporaryAnimation())
        {
            // Zero vertical speed counts as falling, so an attack that ends at the apex goes to
            // StateFlyDown.
            if(rigidBody.velocity.y <= 0)
            {
                player.SetState<StateFlyDown>();
            }
            else
            {
                //transition to the fly up state while still moving up
                afterAttackToFlyingStateData.StringData = "donotmoveup";
                player.SetState<StateFlyUp>(afterAttackToFlyingStateData);    
            }
        }
        
        inputController.Reset();
    }

    public override void Enter(FSMData data = null)
    {
        base.Enter(data);
        player.SetTemporaryAnimation("FlyAttack", false, true);
    }

    void FixedUpdate()
    {
        // A factor of 1 adds no force; 0.5 pushes against half of player.gravity each physics
        // step.
        if(gravityFactor != 1)
        {
            //override force of gravity
            rigidBody.AddForce(-player.gravity * (1 - gravityFactor));
        }
    }

}
