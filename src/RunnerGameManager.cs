/*
 * Relays the end of the fusion video. Start registers with the FusionGameManager, and when that
 * callback fires, OnFusionEnd's listeners are invoked. AddOnFusionEventCallback creates the event
 * if it is missing before adding a listener.
 */
using UnityEngine;
using UnityEngine.Events;

public class RunnerGameManager : MonoBehaviour {

	[System.Serializable]
	public class OnFusionEvent : UnityEvent{}
	public OnFusionEvent OnFusionEnd;

	public FusionGameManager fgMgr;
	// Use this for initialization
	void Start () {
		fgMgr.AddOnFusionEndCallback(OnFusionVideoEnded);
	}

	void AddOnFusionEventCallback(UnityAction call){
		if (OnFusionEnd == null)
			OnFusionEnd = new OnFusionEvent ();

		OnFusionEnd.AddListener(call);
	}

	void OnFusionVideoEnded(){
		if (OnFusionEnd != null)
			OnFusionEnd.Invoke();

		print ("Sigue el runner");
	}
}
