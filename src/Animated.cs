/*
 * Wraps the sibling Animator so callers can jump or cross-fade to a named state; Awake caches the
 * Animator before use.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Animated : MonoBehaviour {

    public string CurrentAnimation {
        get { return string.Empty; }
    }

    public const string ANIMATION_IDLE = "idle";
    public const string ANIMATION_ACTION = "action";

    Animator animator;

    void Awake ()
    {
        animator = GetComponent<Animator>();
    }

    public void PlayAnimation (string animationId)
    {
        Debug.Log("PlayAnimation " + animationId);
        // Layer -1 plays the first state with this name on any layer, and time 0 restarts it even
        // if already playing.
        animator.Play(animationId, -1, 0f);
    }

    public void Reset(string animationId = "")
    {
        // A null or empty id, including the default, falls back to idle.
        if(string.IsNullOrEmpty(animationId))
        {
            animationId = ANIMATION_IDLE;
        }
        Debug.Log("RESET - PlayAnimation " + animationId);
        animator.Play(animationId, -1, 0f);
    }

    public void FadeToAnimationInTime(string animationId, float time)
    {
        animator.CrossFade(animationId, time, -1, 0f);
    }

    public void FadeToAnimation(string animationId)
    {
        animator.CrossFade(animationId, 10, -1, 0f);
    }

}
