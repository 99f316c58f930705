/*
 * Plays the idle sequence on entry and switches to the grabbed state on player contact.
 */
using UnityEngine;

public class CoinStateIdle : CoinState
{
    public override void Enter(FSMData data = null)
    {
        base.Enter(data);

        coin.MovieClip.setSequence("idle", true, true);

    }

    public override void OnPlayerTriggerEnter(Collider other)
    {
        base.OnPlayerTriggerEnter(other);
        coin.SetState<CoinStateGrabbed>();
    }
}
