/*
 * Captures a frame from a chosen camera into a sprite. CallScreenShot starts a coroutine that
 * waits for the end of the frame, renders the camera into a screen-sized render texture, copies
 * that into a new texture and builds a sprite from it. The sprite goes on targetGameObject's
 * Image, or on a new object's Image when no target is set. progressDone is set once this finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class ScreenshotCapture : MonoBehaviour {

	public Camera cameraScreenshot;
	private Texture2D screenShot;
	//el objeto que guarda la imagen
	public GameObject targetGameObject;

	private Sprite tempSprite;

	public bool progressDone = false;

	public void CallScreenShot(){
		StartCoroutine(TakeScreenShot ());
	}

	IEnumerator TakeScreenShot(){
		yield return new WaitForEndOfFrame ();

		int anchoScreen = Screen.width;
		int altoScreen = Screen.height;

		RenderTexture rt = new RenderTexture (anchoScreen, altoScreen, 24);
		cameraScreenshot.targetTexture = rt;

		// A previous shot on the target is replaced below, so its texture and sprite are freed; one
		// put on an object of its own stays shown there.
		if (tempSprite != null && targetGameObject != null) {
			Destroy (tempSprite);
			Destroy (screenShot);
		}

		print ("PRE new Texture2D");
		screenShot = new Texture2D (anchoScreen, altoScreen, TextureFormat.ARGB32, true);
		
		
		print ("PRE CAMERA RENDER");
		cameraScreenshot.Render ();
		print ("post CAMERA RENDER");
		// ReadPixels copies from the active render texture, so rt is made active after Render, and
		// both bindings are cleared once the copy is done.
		RenderTexture.active = rt;

		screenShot.ReadPixels (new Rect (0, 0, anchoScreen, altoScreen), 0, 0);
		print ("post read pixels");

		screenShot.Apply();
		print ("post apply");

		cameraScreenshot.targetTexture = null;
		RenderTexture.active = null; 

		Destroy (rt);

		tempSprite = Sprite.Create (screenShot, new Rect (0, 0, anchoScreen, altoScreen), new Vector2 (0, 0));

		if (targetGameObject == null) {
			GameObject spriteObject = new GameObject ();
			Image image = spriteObject.AddComponent<Image> ();
			image.sprite = tempSprite;
		} else {
			if (targetGameObject.GetComponent<Image> () != null) {
				targetGameObject.GetComponent<Image> ().sprite = tempSprite;
				targetGameObject.GetComponent<Image> ().enabled = true;
			} else {
				// A target without an Image only gets a log line, and the sprite is not shown.
				print (targetGameObject + " -> Add SpriteRenderer");
			}
		}

		progressDone = true;

	}



}
