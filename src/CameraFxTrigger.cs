/*
 * Plays, fades to or resets a named animation on the game camera's Animated component, which it
 * finds once in Start.
 */
using UnityEngine;

public class CameraFxTrigger : MonoBehaviour
{
    private Animated cameraAnimated;

    public string animationId = "psicodelia";
    // Use this for initialization
    void Start()
    {
        cameraAnimated = LevelController.Instance.GameCamera.NativeCamera.GetComponent<Animated>();
    }

    public void PlayAnimation()
    {
        // If the camera has no Animated component, each method does nothing instead of throwing.
        if (cameraAnimated != null)
        {
            cameraAnimated.PlayAnimation(animationId);
        }
    }

    public void FadeToAnimation()
    {
        if (cameraAnimated != null)
        {
            cameraAnimated.FadeToAnimation(animationId);
        }
    }

    public void Reset()
    {
        if (cameraAnimated != null)
        {
            cameraAnimated.Reset(string.Empty);
        }
    }
}
