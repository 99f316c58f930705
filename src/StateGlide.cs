/*
 * Slows the fall while jump is held by cancelling part of player.gravity each physics step.
 * Landing ends it once the glide sequence is playing, and slide starts a down attack. Releasing
 * jump falls unless the level's AutoAction is on.
 */
using UnityEngine;

public class StateGlide : PlayerState 
{
    private Rigidbody rigidBody;

    public float gravityFactor = 0.5f;

    public override void Awake()
    {
        base.Awake();
        rigidBody = player.GetComponent<Rigidbody>();
    }

    void Update()
    {
        if(player.MovieClip.CurrentSequence == "glide" && player.Standing)
        {
            player.SetState<StateLand>();
        }
        else if(inputController.SlideActionPressed )
        {
            player.SetState<StateAttackDown>();
        }
        else if (!inputController.JumpActionDown && !levelController.AutoAction)
        {
            player.SetState<StateFall>();
        }
        
        inputController.Reset();
    }

    public override void Enter(FSMData data = null)
    {
        base.Enter(data);
        player.MovieClip.setSequence("glide", false, true);
    }

    void FixedUpdate()
    {
        // With the default 0.5, half of player.gravity is pushed back each step.
        rigidBody.AddForce(-player.gravity * (1 - gravityFactor));
    }
}
