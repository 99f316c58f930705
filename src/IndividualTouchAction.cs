/*
 * Tracks one finger across frames for a rhythm game. The caller passes each frame's Touch to
 * Update, which starts a fresh record on Began and moves the phase through Start, Hold and Up. It
 * also stores the start and end positions, along with the audio position in milliseconds at each
 * end. Update also moves an indicator view that follows the finger and plays "down", "hold" and
 * "up" sequences.
 */
using UnityEngine;


public class IndividualTouchAction {

    public enum Phase {

	    Down = Start, None = -1,	// Down is another name for Start; None is never set
	    Start, 	// this is the first frame a finger is touching the screen
	    Hold,	// the finger is touching the screen
	    Up	    // the finger is off the screen (just WAS touching the screen)
    }

	private float startTime;
	private RhythmAction assignedAction = null;
	private float startAudioPosMs;
	private float endAudioPosMs;
	private Vector2 startPos;
	private Vector2 currentPos;
	private Vector2 endPos;

	private bool couldBeSwipe;
	private bool isSwipe;
	private float swipeAngle;

	private bool isPress; // standstill touch
	private bool active;

	private float maxTimeToSwipe = 0.1f;

	private float minSwipeDistPx = 60;

	private RhythmActionView_SingleMC indicatorView;
	private Camera canvasNativeCamera;

    private Phase currentPhase = Phase.Up;

	/// <summary>
	/// The threshold converts inches to pixels, so 0.5 inches at 320 dpi gives 160 px. The
	/// indicator is fetched once and reused for every touch this object tracks.
	/// </summary>
	public IndividualTouchAction( float minSwipeDistInches, RhythmGameController rhythmGameController ) {
		minSwipeDistPx = minSwipeDistInches * Screen.dpi;

		active = false;
        currentPhase = Phase.Up;

		indicatorView = (RhythmActionView_SingleMC)rhythmGameController.GetNextAnimation( RhythmActionView.ActionViewType.PLAYER_ACTION_INDICATOR );
		canvasNativeCamera = LevelController.Instance.CanvasCamera.NativeCamera;
		currentPos = Vector2.zero;

        AssignedAction = null;
	}

    public RhythmAction AssignedAction
    {
        get { return assignedAction; }
        set { assignedAction = value; }
    }

    public float StartAudioPosMs {
        get { return startAudioPosMs; }
    }

    public float EndAudioPosMs {
        get { return endAudioPosMs; }
    }

    public Vector2 StartPos
    {
        get { return startPos; }
    }

    public Vector2 EndPos
    {
        get { return endPos; }
    }

    public float MinSwipeDistPx {
        get { return minSwipeDistPx; }
    }

    public Vector2 CurrentPos {
        get { return currentPos; }
    }

    public bool Active {
        get { return active; }
    }

    public Phase CurrentPhase
    {
        get { return currentPhase; }
    }


    /// <summary>
    /// Returns to idle without touching the indicator, the positions or the times.
    /// </summary>
    public void Reset() {
        ResetFlags();
        active = false;
        currentPhase = Phase.Up;
    }

    /// <summary>
    /// Marks the lift and stamps the end time, but leaves the indicator as it is.
    /// </summary>
    public void OnNoTouches( float currentAudioPositionMs ) {
        currentPhase = Phase.Up;
        endAudioPosMs = currentAudioPositionMs;
    }

    private void InitializeNewTouch( Touch touch, float currentAudioPositionMs ) {
        
        couldBeSwipe = true;
        isSwipe = isPress = false;

        startPos = touch.position;
        startTime = Time.time;
        startAudioPosMs = currentAudioPositionMs;

        currentPhase = Phase.Start;

        active = true;

        AssignedAction = null;
    }

    public void Update( Touch touch, float currentAudioPositionMs ) {

        // Set before the Began check, so on a touch's first frame the start, current and end
        // points are equal.
        currentPos = endPos = touch.position;

        if (touch.phase == TouchPhase.Began) {
            InitializeNewTouch( touch, currentAudioPositionMs );
        }

        // update according to new input 

        if (active) {
            // check end conditions 
            switch (touch.phase) {
                // Began has no case, so a new touch stays in Start for its first frame. Only
                // rightward travel counts as a swipe: from x 100 with a 60 px threshold, reaching
                // x 165 sets isSwipe, while moving left or straight up never does.
                case TouchPhase.Moved:
                    {
                        currentPhase = Phase.Hold;
                        if ((touch.position.x - startPos.x) >= minSwipeDistPx) {
                            isSwipe = true;
                        }
                    }
                    break;
                case TouchPhase.Stationary:
                    currentPhase = Phase.Hold;
                    break;

                // Ended and Canceled end the touch alike; active stays true, so later Update calls
                // keep feeding the indicator its Up phase.
                case TouchPhase.Ended:
                    currentPhase = Phase.Up;
                    endAudioPosMs = currentAudioPositionMs;
                    break;

                case TouchPhase.Canceled:
                    currentPhase = Phase.Up;
                    endAudioPosMs = currentAudioPositionMs;
                    break;
            }

	        UpdateIndicator( touch );
        }
    }

	/// <summary>
	/// Every branch places the indicator at the finger's world point from the canvas camera, then
	/// forces its local z to -10.
	/// </summary>
	private void UpdateIndicator( Touch touch ) {

		switch (currentPhase) {
		case Phase.Start:
			indicatorView.transform.position = canvasNativeCamera.ScreenToWorldPoint(touch.position);
			indicatorView.transform.localPosition = new Vector3( indicatorView.transform.localPosition.x, indicatorView.transform.localPosition.y, -10 );

			indicatorView.MC.setSequence( "down" );
			indicatorView.Activate();
			break;
		case Phase.Hold:
			// The looping "hold" sequence starts only once "down" has finished, and is set with
			// allowRestart false.
			if (indicatorView.MC.CurrentSequence != "hold" && indicatorView.MC.isSequenceComplete("down")) {
				indicatorView.MC.setSequence( "hold", true, false );
			}
			indicatorView.transform.position = canvasNativeCamera.ScreenToWorldPoint(touch.position);
			indicatorView.transform.localPosition = new Vector3( indicatorView.transform.localPosition.x, indicatorView.transform.localPosition.y, -10 );
			indicatorView.Activate();
			break;
		case Phase.Up:
			// The first Up frame starts "up"; later Up frames hide the indicator once "up" has
			// finished.
			if ( indicatorView.MC.CurrentSequence != "up") {
				indicatorView.MC.setSequence( "up" );
			}
			else if( indicatorView.MC.isSequenceComplete("up") ) {
				indicatorView.Deactivate();
			}
			indicatorView.transform.position = canvasNativeCamera.ScreenToWorldPoint(touch.position);
			indicatorView.transform.localPosition = new Vector3( indicatorView.transform.localPosition.x, indicatorView.transform.localPosition.y, -10 );
			break;
		}
	}

    /// <summary>
    /// Copies only the recorded positions, audio times and action; phase, active state and the
    /// indicator stay this object's own.
    /// </summary>
    public void Copy( IndividualTouchAction referenceAction ) {
        startPos = referenceAction.StartPos;
        startAudioPosMs = referenceAction.StartAudioPosMs;
        endPos = referenceAction.EndPos;
        endAudioPosMs = referenceAction.EndAudioPosMs;
        AssignedAction = referenceAction.AssignedAction;
    }


	private void ResetFlags() {
		isSwipe = isPress = false;
	}

	
}
