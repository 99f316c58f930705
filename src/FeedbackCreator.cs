/*
 * Creates on-screen judgement popups through a lazily created singleton, which makes its own
 * GameObject if none exists. CreateFeedback loads the Feedback prefab from Resources and parents
 * it at the given local position, pushed one unit back on z, with a top-left pivot. It then plays
 * the named sequence from frame 1. Every popup except clickFrame gets a FeedbackManager, which
 * destroys it when the sequence completes.
 */
using UnityEngine;

public class FeedbackCreator : MonoBehaviour
{
    private static FeedbackCreator instance;

    public static FeedbackCreator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("FeedbackCreator").AddComponent<FeedbackCreator>();
            }
            return instance;
        }
    }

    public void CreateFeedback(string fbName, Vector3 posicion, Transform fbParent)
    {
        GameObject fb = Instantiate(Resources.Load("Feedback", typeof(GameObject))) as GameObject;
        fb = fb.GetComponent<UIMovieClip>().gameObject;
        fb.transform.SetParent(fbParent);
        fb.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
        fb.transform.localScale = new Vector3(1, 1, 1);
        fb.transform.localPosition = posicion;
        fb.transform.localPosition -= new Vector3(0, 0, 1);

        fb.name = "Feedback_" + fbName;
        MovieClip mc = fb.GetComponentInChildren<MovieClip>();
        mc.setSequence(fbName, false, true);
        mc.gotoAndPlay(1);
        if (fbName != "clickFrame")
        {
            fb.AddComponent<FeedbackManager>().isPlaying = true;
            fb.GetComponent<FeedbackManager>().uiMovieClip = fb.GetComponent<UIMovieClip>();
        }
    }
}
