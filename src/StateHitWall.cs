/*
 * Plays the hitWall sequence with music following off and freezes the player on the first physics
 * step after entry. When the sequence completes, it unfreezes, resumes music following and calls
 * OnSlideComplete.
 */
using UnityEngine;

public class StateHitWall : PlayerState 
{
    bool hasHitWall;

    public override void Awake()
    {
        base.Awake();
        hasHitWall = false;
    }

    void Update()
    {
        if(player.MovieClip.isSequenceComplete("hitWall"))
        {
            // The hit is over: the run goes on with the music.
            player.Unfreeze();
            player.FollowMusic = true;
            player.OnSlideComplete();
        }

        inputController.Reset();
    }

    public override void Enter(FSMData data = null)
    {
        base.Enter(data);
        player.MovieClip.setSequence("hitWall", false, true);

        player.FollowMusic = false;
        hasHitWall = true;
    }

    void FixedUpdate()
    {
        // Enter sets the flag, so Freeze runs once per entry, at the next physics step.
        if (hasHitWall)
        {
            hasHitWall = false;
            player.Freeze();
        }
    }

}
