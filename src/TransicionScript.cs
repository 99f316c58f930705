/*
 * Starts a scene change behind an animated transition prefab loaded from Resources. The static
 * showingTransition and sceneName are what TransitionManager reads to play the transition and load
 * the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;

public class TransicionScript : MonoBehaviour {

	static float widthScreen = 1024;
	static float heightScreen = 768;
	public static bool showingTransition = false;
	public static string sceneName;

	[System.Serializable]
	public class MyEventType : UnityEvent {}

	public MyEventType OnFinish;

	
	public static void LoadLevelTransition(string scene, string transitionName)
	{
		// While a transition is showing, further requests are ignored, so the first scene asked
		// for wins.
		if (!showingTransition)
		{
			var loaderInstance = Instantiate(Resources.Load(transitionName, typeof(GameObject)), new Vector3(widthScreen * -0.5f, heightScreen * 0.5f, -18), Quaternion.identity) as GameObject;
			loaderInstance.AddComponent<TransitionManager>();
			loaderInstance.AddComponent<TransicionScript>();
			showingTransition = true;
			sceneName = scene;

			loaderInstance.transform.localPosition = new Vector3(10, 10, 10);
		}
	}

	public void CallMethods()
	{
		// On instances added by LoadLevelTransition, OnFinish is the empty event that the
		// serializer creates.
		OnFinish.Invoke();
	}
}
