/*
 * Turns arrow-key presses into jump, attack and slide flags that stay set until Reset clears them.
 * JumpActionDown reports live touch or key state instead. Disable stops new flags from being set.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
    public bool jumpActionPressed = false;
    public bool attackActionPressed = false;
    public bool slideActionPressed = false;

	// touch detection states
	private float startTime;
	private Vector2 startPos;
	private bool couldBeSwipe;
	private bool touchActive = false;
	private bool isSwipe;
	private bool swipeRight;
	private bool swipeDown;
	private bool isPress; // standstill touch
	public bool immediateJump = false;
	private float stationaryTimeToSwipeLeft;
	public float maxTimeToSwipe = 0.1f;
	public float maxTimeToSwipeOnJumpAhead = 0.06f;
	
	private float minSwipeDistPx = 60;

	public float minSwipeDistInches = 2.1f;
	public float maxSwipeDistance = 1000;
	public float maxStationaryTimeToSwipe = 0.1f;
	public float maxStationaryTimeToSwipeOnJumpAhead = 0.6f;

	private bool active = true;

	public InputController ()
	{
	}

    public bool JumpActionPressed {
        get { return jumpActionPressed; }
    }

    public bool AttackActionPressed {
        get { return attackActionPressed; }
    }

    public bool SlideActionPressed {
        get { return slideActionPressed; }
    }

	private void Start() {
		touchActive = false;
		Enable();

		// With the default 2.1 inches on a 160 dpi screen this gives 336 px.
		minSwipeDistPx = minSwipeDistInches * Screen.dpi;
	}

	public void Enable() {
		ResetFlags();
		active = true;
	}

	public void Disable() {
		ResetFlags();
		active = false;
	}

    /// <summary>
    /// Reads input directly, so it ignores Enable and Disable and is true while any finger touches
    /// or Up or W is held.
    /// </summary>
    public bool JumpActionDown {
        get {
		    return Input.touchCount > 0 ||
                Input.GetKey(KeyCode.UpArrow) ||
                Input.GetKey(KeyCode.W);
        }
    }

    private void Update() {
        if (!active) return;

        // GetKeyDown is true only on the press frame, so each flag latches here; holding a key
        // does not set it again after Reset.
        if( Input.GetKeyDown( KeyCode.UpArrow )) {
            jumpActionPressed = true;
        }

        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            attackActionPressed = true;
        }

        if (Input.GetKeyDown(KeyCode.DownArrow)) {
            slideActionPressed = true;
        }
    }

	// reset new detection 
	private void ResetFlags() {
		// Clears only touch detection state; the action flags are cleared by Reset.
		touchActive = isSwipe = isPress = swipeDown = swipeRight = false;
	}

    public void Reset() {
        jumpActionPressed = attackActionPressed = slideActionPressed = false;
    }
}
