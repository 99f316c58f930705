/*
 * Drives a loading screen that outlives the scene change. Once its clip reaches idle, a coroutine
 * tears down the current UIScreenManager, unloads unused assets, collects garbage, loads the
 * target scene in Single mode and shows a percentage. When the new scene's UIScreenManager reports
 * ready, the coroutine plays the exit sequence. Update watches the clip and uses the checkScene,
 * checkEnd and checkDelete flags to move through the start, exit and optional delete phases before
 * destroying the whole object.
 */
using System;
using UnityEngine.Events;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoaderManager : MonoBehaviour
{
	MovieClip loaderMC;
	public string sceneTarget;
	Text loader_txt;
	bool startChecking=false;
	bool checkEnd=false;
	bool checkDelete=false;
	bool checkScene = true;
	LoaderAudioManager soundManager;

	/// <summary>
	/// When true, the coroutine pauses before each teardown and load step until a key is pressed.
	/// </summary>
	bool debugStepBySTep = false;

	// Use this for initialization
	void Awake ()
	{
		soundManager = GetComponent<LoaderAudioManager> ();

	}

	// Use this for initialization
	void Start ()
	{
		soundManager.playSound (soundManager.start);
		loaderMC = GetComponentInChildren<MovieClip> ();
		loader_txt = GetComponentInChildren<Text> ();
		// Keeps the loader alive across the Single-mode load that replaces the other scene
		// objects.
		DontDestroyOnLoad (transform.gameObject);
		startChecking = true;
	}

	// Update is called once per frame
	void Update ()
	{
		if (startChecking && loaderMC != null && loaderMC.CurrentSequence == "idle" && checkScene) {
			// Cleared first so the load coroutine starts only once.
			checkScene = false;
			StartCoroutine (AsynchronousLoad (sceneTarget));
		}

		if (checkEnd && loaderMC != null && loaderMC.CurrentSequence == "exit" && loaderMC.isCurrentSequenceComplete) {
			checkEnd = false;
			if (loaderMC.hasSequence ("delete")) {
				loaderMC.setSequence ("delete", false, true);
				checkDelete = true;
				// Removes the first child Image while the delete sequence plays.
				Destroy (GetComponentInChildren<Image> ().gameObject);
			} else {
				Destroy (transform.gameObject);

			}

		}

		if (checkDelete && loaderMC.CurrentSequence == "delete" && loaderMC.isCurrentSequenceComplete) {
			Destroy (transform.gameObject);
		}
			
	}

	IEnumerator AsynchronousLoad (string scene)
	{
		yield return null;

		UIScreenManager currentScreenManager = FindObjectOfType<UIScreenManager> ();

		if (currentScreenManager != null) {
			if (debugStepBySTep) {
				Debug.Log ("Press any key to DestroyScreen " + currentScreenManager.name);
				while (!Input.anyKeyDown) {
					yield return null;
				}
			}
			currentScreenManager.DestroyScreen ();

			yield return null;

			if (debugStepBySTep) {
				Debug.Log ("Press any key to Destroy current screen manager");
				while (!Input.anyKeyDown) {
					yield return null;
				}
			}
			Destroy (currentScreenManager);
		}

		yield return null;
		if (debugStepBySTep) {
			Debug.Log ("Press any key to Unload Scene " + SceneUtils.GetActiveSceneName ());
			while (!Input.anyKeyDown) {
				yield return null;
			}
		}

		yield return null;

		if (debugStepBySTep) {
			Debug.Log ("Press any key to UnloadUnusedAssets");
			while (!Input.anyKeyDown) {
				yield return null;
			}
		}
		Resources.UnloadUnusedAssets ();

		yield return null;

		GC.Collect ();

		if (debugStepBySTep) {
			Debug.Log ("Press any key to start loading scene " + scene);
			while (!Input.anyKeyDown) {
				yield return null;
			}
		}
		AsyncOperation ao = SceneManager.LoadSceneAsync (scene, LoadSceneMode.Single);
		ao.allowSceneActivation = true;

		// Share of the bar held back for the new screen's own setup, read per scene base name; it
		// must parse as a float fraction.
		float progress_load_init = float.Parse(Config.Instance.GetItem("porcentaje_carga_escenas",-1)[UIScreenManager.GetSceneBaseName(scene)].ToString());

		UIScreenManager nextScreenManager = null;
		float progress = 0;
		float progressAsyncOp = 0;

		// Update progress bar while the scene is not fully loaded
		while (!ao.isDone) {
			// you can't go to 100% until the screen is ready
			progress = Mathf.Clamp01 (ao.progress / 0.9f);
			// Unity holds async progress at 0.9 until activation, hence the division. With a share
			// of 0.3 and ao.progress at 0.45, progress is 0.5 and the label shows 35%.
			float realProgress = progress * (1f - progress_load_init) * 100;
			loader_txt.text = Mathf.RoundToInt (realProgress) + "%";
			progressAsyncOp = progress * (1f - progress_load_init);

			yield return null;
		}

		// The first manager other than the one destroyed above is taken as the new scene's.
		UIScreenManager[] screenManagers = FindObjectsOfType<UIScreenManager> ();
		foreach (UIScreenManager screenMgr in screenManagers) {			
			if (screenMgr != currentScreenManager) {
				nextScreenManager = screenMgr;
				break;
			}
		}

		while (!nextScreenManager.isScreenReady) {
			// Continues from the load part: with 0.7 done and sceneLoadProgress at 0.5 under a 0.3
			// share, the label shows 85%.
			float realProgress = (progressAsyncOp +(nextScreenManager.sceneLoadProgress * progress_load_init)) * 100;
			loader_txt.text = Mathf.RoundToInt (realProgress) + "%";
			yield return null;
		}

		soundManager.playSound (soundManager.finnish);

		loaderMC.setSequence ("exit", false, true);
		startChecking = false;
		checkEnd = true;
	}
}
