/*
 * Finds the first Camera on this object or its children and caches it on first access.
 */
using UnityEngine;

public class CanvasCameraController : MonoBehaviour {

	private Camera nativeCamera;

	public Camera NativeCamera {
		get {
			// The search runs again whenever the cached camera is null, for example after it was
			// destroyed.
			if (nativeCamera == null) {
				nativeCamera = this.GetComponentInChildren<Camera>();
			}
			return nativeCamera;
		}
	}
}
