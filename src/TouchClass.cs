using UnityEngine;

/// <summary>
/// Per-finger swipe state; thresholds are in seconds and pixels.
/// </summary>
public class TouchClass {
	public int nroTouch;

	public float startTime;
	public Vector2 startPos;
	public bool couldBeSwipe;
	//maxTimeToSwipe seconds to register a swipe
	public float maxTimeToSwipe = 0.1f;

	//Minimum movement on the screen (regardless of direction) to register as a swipe. Depends on screen resolution, should maybe be in inches.
	public float minSwipeDist = 60;

	//maximum possible movement on the screen (regardless of direction) to register as a swipe.
	public float maxSwipeDistance = 9999;

	//if you hold a finger down without moving, this is the max time after which you can no longer swipe.
	public float maxStationaryTimeToSwipe = 0.1f;

	/// <summary>
	/// Private and never read here.
	/// </summary>
	private bool active = true;

	public bool touchActive;
	public bool isSwipe;
	public bool isDown;
	public bool swipeRight;
	public bool swipeDown;
	public bool swipeUp;
	public bool swipeLeft;
	public float distancia;
	public Vector2 direction;
	public Vector2 currentPos;
	public string orientacion;

	//IsPress
	public bool isPress;
	public float stationaryTimeToSwipeLeft;

	/// <summary>
	/// Leaves isDown, positions, times and orientation untouched.
	/// </summary>
	public void ResetFlags(){
		touchActive = isSwipe = isPress = 
			swipeDown =swipeRight= swipeLeft= swipeUp= 
				false;
	}
}
