/*
 * Scrolls a credits container upward every frame, starting from its original position each time
 * Show is called, and hides the credits when it passes maxScrollY or the screen blocker is
 * clicked.
 */
using UnityEngine;

public class Credits : MonoBehaviour {

	public GameObject scrollableContainer;
	RectTransform scrollableTransform;
	Vector2 startingPos;
	public float scrollSpeed = 1f;
	float canvasScaleFactor = 1f;
	public HitAreaScript screenBlocker;
	public float maxScrollY = 5856;
	void Awake () {
		scrollableTransform = scrollableContainer.GetComponent<RectTransform>();
		// Saved so that Show can rewind the scroll on each showing.
		startingPos = scrollableTransform.anchoredPosition;

		if (screenBlocker != null) screenBlocker.AddOnClickCallback(Exit);
	}

	public void Show () {
		Canvas canvas = GameObject.FindObjectOfType<Canvas>();
		canvasScaleFactor = canvas.scaleFactor;
		scrollableTransform.anchoredPosition = startingPos;
	}

	// Update is called once per frame
	void Update () {
		if (scrollableTransform != null) {
			// The step is per frame, not per second; with scrollSpeed 1 and a scale factor of 2 it
			// moves 0.5 units a frame.
			scrollableTransform.anchoredPosition = new Vector2 (scrollableTransform.anchoredPosition.x, scrollableTransform.anchoredPosition.y + scrollSpeed/canvasScaleFactor);
			if (scrollableTransform.anchoredPosition.y >= maxScrollY)
				Exit ();
		}
	}

	public void Exit () {
		gameObject.SetActive (false);
	}
}
