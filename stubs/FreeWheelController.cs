// Stand-in for the FreeWheel ad SDK bridge: nothing is shown. A request plays a blank ad that sends SLOT_LOADED, SHOW_STARTED
// and, adSeconds of real time later, SHOW_ENDED through the callbacks over the following frames; while requestFails is set
// (a test sets it) the request is answered REQUEST_FAILED.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FreeWheelController : MonoBehaviour
{
	public static FreeWheelController instance;

	public float adSeconds = 3f;
	public bool requestFails;

	List<Action<string>> callbacks = new List<Action<string>>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if(instance == this)
			instance = null;
	}

	public void AddOnStringCallback(Action<string> callback)
	{
		callbacks.Add(callback);
	}

	public void RemoveAllCallbacks()
	{
		callbacks.Clear();
	}

	public void RequestLoadingAd()
	{
		if(requestFails)
			SendToCallbacks("REQUEST_FAILED");
		else
			StartCoroutine(BlankAd());
	}

	IEnumerator BlankAd()
	{
		yield return null;
		SendToCallbacks("SLOT_LOADED");
		yield return null;
		SendToCallbacks("SHOW_STARTED");
		for(float end = Time.realtimeSinceStartup + adSeconds; Time.realtimeSinceStartup < end; )
			yield return null;
		SendToCallbacks("SHOW_ENDED");
	}

	public void SendToCallbacks(string message)
	{
		foreach(Action<string> callback in callbacks.ToArray())
			callback(message);
	}
}
