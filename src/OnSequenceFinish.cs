/*
 * Fires OnFinish once, on the first Update where the sibling UIMovieClip's clip is no longer on
 * sequenceName, then stops checking.
 */
using UnityEngine;
using GAF.Events;


public class OnSequenceFinish : MonoBehaviour {

	[System.Serializable]
	public class MyEventType : UnityEngine.Events.UnityEvent { };
	MovieClip mc;
    public string sequenceName;
	public MyEventType OnFinish;

	bool playing=false;

	void Start () {
		mc = GetComponent<UIMovieClip>().movieClip;

        playing=true;

	}

	void Update () {

		if(playing){
			if(mc){
				// Fires at once if the clip is not on that sequence at the first check.
				if(mc.CurrentSequence != sequenceName && playing){
					OnFinish.Invoke();
					playing=false;

				}
			
			}else{
				print(transform+": + mc required, insert UIMovieClip");
			}
		}

	}
}
