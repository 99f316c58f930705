/*
 * Base behaviour for UI screens: keeps the device awake, routes the Escape key to an optional back
 * handler that subclasses set, and starts scene changes through either the animated transition or
 * a Resources loader prefab with a LoaderManager. Each loading path first records the current
 * scene in the static prevScene. DestroyScreen tears down the listed objects and callbacks, and
 * the Upsight helpers log their calls.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIScreenManager : MonoBehaviour
{
	protected delegate void OnBackButtonPressed();

	public InputBlocker fullScreenBlocker;
	public GameObject[] gameObjectsToDestroyOnDestroy;
	protected OnBackButtonPressed onBackButtonPressed;
	public float sceneLoadProgress;

	public static string prevScene = string.Empty;
	public static bool firstTimePlaying = true;
	public bool isScreenReady = true;

	// Use this for initialization
	public virtual void Start()
	{
		// make sure device does not go to sleep
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		if (fullScreenBlocker != null) {
			fullScreenBlocker.gameObject.SetActive(false);
		}

		// Subclasses calling base.Start should set their handler afterwards, since this line
		// clears it.
		onBackButtonPressed = null;
	}
	
	// Update is called once per frame
	public virtual void Update()
	{
		// On Android the hardware back button reports as KeyCode.Escape.
		if (onBackButtonPressed != null && Input.GetKeyDown(KeyCode.Escape))
		{
			Debug.Log("onBackButtonPressed: " + onBackButtonPressed);
			onBackButtonPressed();
		}
	}
	
	public void GoToScene(string scene)
	{
		// Stores the full scene name, while the async loaders store the base name without the
		// resolution suffix.
		UIScreenManager.prevScene = SceneManager.GetActiveScene().name;
		TransicionScript.LoadLevelTransition(scene, "Transicion");//transicion de que salen bombas
	}

	public void LoadLevelAsync( string scene )
	{
		// Clearing the back handler stops Escape from triggering screen actions during the load.
		onBackButtonPressed = null;

		// block input while the next scene loads
		if (fullScreenBlocker != null) {
			fullScreenBlocker.gameObject.SetActive(true);
		}

		UIScreenManager.prevScene = GetSceneBaseName( SceneManager.GetActiveScene().name );

		var loaderInstance = Instantiate(Resources.Load("Loader", typeof(GameObject)), new Vector3(0, 0, -10), Quaternion.identity) as GameObject;

		// append unique resolution-specific ending for the respective scenes
		if (scene == "GemsonaCreator" || scene == "LevelSelection" || scene == "Shop")
		{
			// For example, "Shop" becomes "Shop_" followed by the value of
			// Config.Instance.GetResolution(); other scenes keep their name.
			scene += "_" + Config.Instance.GetResolution();
		}

		// Passes the final scene name to the LoaderManager added to the loader prefab.
		loaderInstance.AddComponent<LoaderManager>().sceneTarget = scene;
	}

	/// <summary>
	/// Same steps as LoadLevelAsync, but with the LoaderSetupCreator prefab.
	/// </summary>
	public void LoadLevelAsyncSetupCreator( string scene ){
		onBackButtonPressed = null;
		
		// block input while the next scene loads
		if (fullScreenBlocker != null) {
			fullScreenBlocker.gameObject.SetActive(true);
		}
		
		UIScreenManager.prevScene = GetSceneBaseName( SceneManager.GetActiveScene().name );
		
		GameObject loaderInstance = Instantiate(Resources.Load("LoaderSetupCreator", typeof(GameObject)), new Vector3(0f, 0f, -10f), Quaternion.identity) as GameObject;
		
		// append unique resolution-specific ending for the respective scenes
		if (scene == "GemsonaCreator" || scene == "LevelSelection" || scene == "Shop")
		{
			scene += "_" + Config.Instance.GetResolution();
		}
		
		loaderInstance.AddComponent<LoaderManager>().sceneTarget = scene;
	}

	/// <summary>
	/// Returns the text before the first underscore: "LevelSelection_xyz" gives "LevelSelection",
	/// and a name without an underscore comes back unchanged.
	/// </summary>
	public static string GetSceneBaseName( string sceneName )
	{
		string baseName = sceneName;
		int extensionIndex = sceneName.IndexOf("_");
		
		if (extensionIndex > -1)
		{
			baseName = sceneName.Substring(0, extensionIndex);
		}

		return baseName;
	}


	/// <summary>
	/// Unlike the other loaders, this one neither shows the input blocker nor clears the back
	/// handler. It captures a screenshot and, when ScreenshotCapture has a targetGameObject, moves
	/// that object under the loader's Canvas at z 30 on the transition layer.
	/// </summary>
	public void LoadLevelAsyncSinFondo(string scene, GameObject screenshot = null){
		UIScreenManager.prevScene = SceneManager.GetActiveScene().name;

		//Load Screenshot
		ScreenshotCapture screenshot_script = GameObject.FindGameObjectWithTag("FusionVideoManager").GetComponent<ScreenshotCapture>();
		screenshot_script.CallScreenShot();

		var loaderInstance = Instantiate(Resources.Load("LoaderResultadoFusion", typeof(GameObject)), new Vector3(0, 0, -100), Quaternion.identity) as GameObject;

		if(screenshot_script.targetGameObject){
			screenshot_script.targetGameObject.transform.SetParent(loaderInstance.transform.GetComponentInChildren<Canvas>().gameObject.transform);
			screenshot_script.targetGameObject.transform.localPosition = new Vector3(0f, 0f, 30f);
			screenshot_script.targetGameObject.AddComponent<SetLayersAction>().layerTarget = "transition";
			screenshot_script.targetGameObject.GetComponent<SetLayersAction>().setLayerForGameObject(screenshot);
		}

		//Load 'Resultado' scene
		loaderInstance.AddComponent<LoaderManager>().sceneTarget = scene;
	}

	public void DestroyScreen()
	{		
		if (gameObjectsToDestroyOnDestroy != null)
		{
			// Entries left unassigned or already destroyed elsewhere are skipped.
			foreach (GameObject go in gameObjectsToDestroyOnDestroy)
			{
				if (go == null)
					continue;
				Debug.Log(" -- Destroying Game Object " + go.name);
				Destroy(go);
			}
		}

		// Clears the back handler and the FreeWheelController callbacks after the screen's objects
		// are destroyed.
		onBackButtonPressed = null;

		if (FreeWheelController.instance != null)
		{
			FreeWheelController.instance.RemoveAllCallbacks();
		}
	}
	
	public void StartUpsight()
	{
		Debug.Log("Upsight.init");
		Upsight.init();
	}
	
    public static void UpsightCallMilestone(string name, Dictionary<string,System.Object> properties = null)
	{
		Debug.Log("Upsight milestone: " + name);
		// Exceptions from Upsight are logged and swallowed, so a failed milestone never reaches
		// the caller.
		try
		{
            Upsight.prepareBillboard( name );
            Upsight.recordMilestoneEvent( name, properties );
		}
		catch (Exception e)
		{
			Debug.Log( "UpsightCallMilestone - Exception: " + e.ToString());
		}

	}

}
