// Stand-in for the FreeWheel ad SDK bridge: no ad service here, so every ad request is answered "REQUEST_FAILED" through the callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FreeWheelController : MonoBehaviour
{
	public static FreeWheelController instance;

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
		SendToCallbacks("REQUEST_FAILED");
	}

	public void SendToCallbacks(string message)
	{
		foreach(Action<string> callback in callbacks.ToArray())
			callback(message);
	}
}
