/// <summary>
/// On entry, plays the grab sound and the "grabbed" sequence, then deactivates the coin once both
/// have finished.
/// </summary>
public class CoinStateGrabbed : CoinState
{
    public override void Enter(FSMData data = null)
    {
        base.Enter(data);
        
        coin.SoundOnGrabbed.Play();
        coin.MovieClip.setSequence("grabbed", false, false);
    }

    void Update()
    {
        if (coin.MovieClip.isSequenceComplete("grabbed") && !coin.SoundOnGrabbed.isPlaying)
        {
            coin.gameObject.SetActive(false);
        }
    }
}
