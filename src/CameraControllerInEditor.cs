/*
 * Runs in edit mode as well as play mode, so changes to sortMode in the inspector reach the game
 * camera right away.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraControllerInEditor : MonoBehaviour {
	
	private GameObject player;

	private Camera nativeCamera;

	public TransparencySortMode sortMode = TransparencySortMode.Orthographic;
	
	// Update is called once per frame
	void Update () {

		// The camera is fetched lazily here because the level controller may not be ready before
		// the first Update.
		if (nativeCamera == null) {
			nativeCamera = LevelController.Instance.GameCamera.NativeCamera;
		}

		nativeCamera.transparencySortMode = sortMode;
	}
}
