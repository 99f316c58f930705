/*
 * Destroys a feedback popup's UIMovieClip object once its sequence completes; FeedbackCreator
 * attaches this component and sets both fields.
 */
using UnityEngine;

public class FeedbackManager : MonoBehaviour
{
    public bool isPlaying;
    public UIMovieClip uiMovieClip;

    // Update is called once per frame
    void Update()
    {
        if (isPlaying && uiMovieClip.movieClip.isCurrentSequenceComplete)
        {
            isPlaying = false;
            Destroy(uiMovieClip.gameObject);
        }
    }
}
