/*
 * Turns this object every frame so that it faces the game camera, then adds a fixed rotation
 * offset.
 */
using UnityEngine;

public class FaceCameraBillboard : MonoBehaviour {
	private Camera mainCamera;

	public float xRotation = 0.0f;
	public float zRotation = 0.0f;
	public float yRotation = 180.0f;
	
	// Use this for initialization
	void Start ()
	{
		mainCamera = LevelController.Instance.GameCamera.NativeCamera;

		Debug.Log("* FaceCameraBillboard * mainCamera: "+ mainCamera);
		Debug.Log("LevelController.Instance.GameCamera.NativeCamera: "+ LevelController.Instance.GameCamera.NativeCamera);
	}

	void Update() {
			UpdateRotation();
	}

	/// <summary>
	/// A camera passed as cameraToUse overrides the cached game camera for this one call only.
	/// </summary>
	public void UpdateRotation(Camera cameraToUse = null) {
		if (mainCamera == null) {
			mainCamera = LevelController.Instance.GameCamera.NativeCamera;
		}

		Vector3 fromPoint = transform.position;
		Vector3 toPoint = (cameraToUse != null ? cameraToUse : mainCamera).transform.position;
		Vector3 lookVector = toPoint - fromPoint;
		// LookRotation points the local forward axis at the camera, and the Euler offset is
		// applied after it in local space. With the defaults (0, 180, 0) the object turns half a
		// circle about its own up axis, so its forward axis points away from the camera.
		transform.rotation = Quaternion.LookRotation(lookVector) * Quaternion.Euler(xRotation, yRotation, zRotation);
	}
}
