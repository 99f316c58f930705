/*
 * Sets the first camera found to orthographic transparency sorting and logs the screen size at
 * start and each time it changes.
 */
using UnityEngine;

public class ScreenManagerDebug : MonoBehaviour {

	private Vector2 screenSize;
	private Camera nativeCamera;
	private Canvas canvas;
	// Use this for initialization
	void Awake () {
		nativeCamera = GameObject.FindObjectOfType<Camera>();
		canvas = GameObject.FindObjectOfType<Canvas>();
		Debug.Log("cameraE: "+nativeCamera+" - canvas: "+canvas);
	}

	void Start () {
		nativeCamera.transparencySortMode = TransparencySortMode.Orthographic;
		OnScreenSizeChanged();
	}

	void Update(){
		// Compares against the last recorded size, so a change is logged once.
		if(Screen.width != screenSize.x || Screen.height != screenSize.y){
			OnScreenSizeChanged();
		}
	}

	private void OnScreenSizeChanged(){
		this.screenSize = new Vector2(Screen.width, Screen.height);
		Debug.Log("NEW SCREEN SIZE: "+screenSize);
	}
}
