// Stand-in for the Upsight analytics SDK: each call is only logged.
using System.Collections.Generic;
using UnityEngine;

public static class Upsight
{
	public static void init()
	{
		Debug.Log("Upsight: init");
	}

	public static void prepareBillboard(string scope)
	{
		Debug.Log("Upsight: prepareBillboard " + scope);
	}

	public static void recordMilestoneEvent(string scope, Dictionary<string, object> properties)
	{
		Debug.Log("Upsight: recordMilestoneEvent " + scope + (properties != null ? " (" + properties.Count + " properties)" : ""));
	}
}
