/*
 * Runs one side, left or right, of a rhythm game. It loads that side's actions from a level XML
 * and reads touches in its screen area and keyboard keys each frame. It judges the action at
 * currentActionToEvaluateIdx against the audio position and reports each result to the
 * RhythmGameController. A separate window starting at firstActionToConsiderIdx updates every
 * action whose approach has begun and destroys finished ones. The constructor finds this side's
 * marks by tag and name and fits a guide circle through three of them; CreateLevelData fills the
 * list that Update walks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class SideRhythmController {
	private RhythmAction.Side side;
	private List<RhythmAction> rhythmActionsData;
	/// <summary>
	/// Lowest index still updated on screen; every action before it has been destroyed or skipped.
	/// </summary>
	private int firstActionToConsiderIdx;
	/// <summary>
	/// Index of the action that input is judged against. It only moves forward: after a single
	/// action scores, or after any action is missed, wrong or finished.
	/// </summary>
	private int currentActionToEvaluateIdx;
	private int numActions;

	private RhythmGameConfig rhythmGameConfig;

	private GameObject startMark;
	private GameObject targetMark;
	private MovieClip targetMarkMC;

	private GameObject targetFrontMark;
	private MovieClip targetFrontMarkMC;

	private GameObject middleMark;

	/// <summary>
	/// Audio position from the previous Update, used to spot the frame in which an action's
	/// startTime is crossed.
	/// </summary>
	private float prevAudioPositionMs;

	RhythmGameController rhythmGameController;
	/// <summary>
	/// Holds the last finished gesture, copied from individualTouchAction when that one is
	/// released, so the evaluator can compare both.
	/// </summary>
	IndividualTouchAction prevIndividualTouchAction;
	IndividualTouchAction individualTouchAction;
	RhythmActionView_SingleMC holdIndicatorView;
	/// <summary>
	/// Set during evaluation and cleared in the same Update by UpdateHoldIndicator. The indicator
	/// therefore stays visible only while a hold keeps scoring frame after frame.
	/// </summary>
	bool hasToShowHoldIndicator;

	Camera canvasNativeCamera;
	/// <summary>
	/// Screen-pixel area whose touches belong to this side. It starts as this side's half of the
	/// width over the lower half of the height, since touch y counts up from the bottom.
	/// </summary>
	Rect hitArea;
	float guideRadius = 10f;
	/// <summary>
	/// Overwritten by the FindCircle call in the constructor.
	/// </summary>
	Vector2 guideCenter = new Vector2(1000f,1000f);
	public SideRhythmController(RhythmAction.Side side, RhythmGameConfig rhythmGameConfig, RhythmGameController rhythmGameController){
		this.side = side;
		this.rhythmGameConfig = rhythmGameConfig;
		this.rhythmGameController = rhythmGameController;

		//marks
		foreach(GameObject go in GameObject.FindGameObjectsWithTag ("RhythmActionMark")){
			string goName = go.name.ToLower();
			if((side == RhythmAction.Side.Left && goName.Contains("left")) || (side == RhythmAction.Side.Right && goName.Contains("right"))){
				if(goName.Contains("start")){
					startMark = go;
				}else if(goName.Contains("front")){
					targetFrontMark = go;
				}else if(goName.Contains("middle")){
					middleMark = go;
				}else{
					targetMark = go;
				}
			}
		}

		// Requires all four marks of this side to exist. Start and middle are reset to frame 1 and
		// hidden, and both target marks begin in "idle".
		startMark.GetComponent<MovieClip>().gotoAndStop(1);
		startMark.SetActive(false);
		middleMark.GetComponent<MovieClip>().gotoAndStop(1);
		middleMark.SetActive(false);
		targetMarkMC=targetMark.GetComponent<MovieClip>();
		targetFrontMarkMC=targetFrontMark.GetComponent<MovieClip>();
		targetMarkMC.setSequence("idle",false,true);
		targetFrontMarkMC.setSequence("idle",false,true);

		individualTouchAction =  new IndividualTouchAction(rhythmGameConfig.minSwipeDistInches, rhythmGameController);
		prevIndividualTouchAction =  new IndividualTouchAction(rhythmGameConfig.minSwipeDistInches, rhythmGameController);

		// On a 1920-pixel-wide screen the right area starts at x 960, and each area is 960 wide.
		float posMinX = side == RhythmAction.Side.Left ? 0 : (Screen.width*0.5f);

		hitArea = new Rect(posMinX, 0, Screen.width*0.5f, Screen.height*0.5f);

		canvasNativeCamera = LevelController.Instance.CanvasCamera.NativeCamera;

		// retrieve hold indicator anim
		holdIndicatorView = (RhythmActionView_SingleMC)rhythmGameController.GetNextAnimation(RhythmActionView.ActionViewType.HOLD_INDICATOR);
		hasToShowHoldIndicator = false;

		// Fits the guide circle from the x and y of the start, middle and target marks; z is
		// dropped.
		MathUtils.FindCircle( new Vector2(startMark.transform.position.x, startMark.transform.position.y),
		                      new Vector2(middleMark.transform.position.x, middleMark.transform.position.y),
		                      new Vector2(targetMark.transform.position.x, targetMark.transform.position.y),
		                     out guideCenter, out guideRadius);
		Debug.Log("GUIDE CIRCLE " + side + ": Center(" + guideCenter + ") - Radius: " + guideRadius);
	}

	public GameObject StartMark{
		get{
			return startMark;
		}
	}

	public GameObject TargetMark{
		get{
			return targetMark;
		}
	}

	public GameObject MiddleMark{
		get{
			return middleMark;
		}
	}

	public float GuideRadius{
		get{
			return guideRadius;
		}
	}
	public Vector2 GuideCenter{
		get{
			return guideCenter;
		}
	}


	public void Update(float currentAudioPositionMs){
		// Nothing runs until the audio position passes 0.1 ms, so input before playback is
		// ignored.
		if (currentAudioPositionMs > 0.1f) { 

			bool isTouchOnThisSide = false;
			int numInputTouches = Input.touchCount;
			if(numInputTouches > 0){
				// Every touch inside hitArea feeds the same tracker, so two fingers on one side
				// update it twice in one frame.
				for(short i=0;i<numInputTouches;i++){
					Touch t = Input.GetTouch(i);
					if(IsTouchOnThisSide(t)){
						isTouchOnThisSide = true;
						individualTouchAction.Update(t, currentAudioPositionMs);
					}
				}
			}

			// When the tracker is active but no touch lies on this side, a gesture not yet Up is
			// told the touches are gone. A gesture already Up is saved as the previous one and
			// then cleared.
			if(individualTouchAction.Active && isTouchOnThisSide==false){
				if(individualTouchAction.CurrentPhase != IndividualTouchAction.Phase.Up){
					individualTouchAction.OnNoTouches(currentAudioPositionMs);
				}else{
					prevIndividualTouchAction.Copy(individualTouchAction);
					individualTouchAction.Reset();
				}
			}

			//-- evaluate current action

			if (currentActionToEvaluateIdx < numActions) {
				RhythmAction rhythmActionData = rhythmActionsData[currentActionToEvaluateIdx];

				// Z and X count only in the frame they go down, while A and S count for as long as
				// they are held.
				bool keyPressed = ( (side == RhythmAction.Side.Left  
				                           && (Input.GetKeyDown(KeyCode.Z) 
				                               || Input.GetKey(KeyCode.A)) ) 
				                         || (side == RhythmAction.Side.Right 
				                             && (Input.GetKeyDown(KeyCode.X) 
				                                 || Input.GetKey(KeyCode.S)) ) );

				if (rhythmActionData.Initialized()) {
					RhythmAction.Result result = rhythmActionData.EvaluateInput(individualTouchAction, prevIndividualTouchAction, currentAudioPositionMs, rhythmGameConfig, keyPressed);
					// Right and Perfect advance a single action but keep a hold under evaluation
					// and show the hold indicator at the touch. Missed, Finished and Wrong always
					// advance.
					switch (result) {
						case RhythmAction.Result.Right:
							rhythmActionData.OnEvaluated(result);
							if (rhythmActionData is RhythmAction_SingleAction) {
								currentActionToEvaluateIdx++;
							} else if (rhythmActionData is RhythmAction_Hold) {
								SetHoldIndicatorInfoForThisFrame(individualTouchAction, result);
							}
							break;
						case RhythmAction.Result.Perfect:
							rhythmActionData.OnEvaluated(result);
							if (rhythmActionData is RhythmAction_SingleAction) {
								currentActionToEvaluateIdx++;
							} else if (rhythmActionData is RhythmAction_Hold) {
								SetHoldIndicatorInfoForThisFrame(individualTouchAction, result);
							}
							break;
						case RhythmAction.Result.Missed:
							rhythmActionData.OnEvaluated(result);
							currentActionToEvaluateIdx++;
							break;
						case RhythmAction.Result.Finished:
							rhythmActionData.OnEvaluated(result);
							currentActionToEvaluateIdx++;
							break;
						case RhythmAction.Result.Wrong:
							rhythmActionData.OnEvaluated(result);
							currentActionToEvaluateIdx++;
							break;
					}
					// The controller is told every result, including values the switch does not
					// handle, which leave the index unchanged.
					rhythmGameController.OnActionResult(rhythmActionData, result, individualTouchAction, side);

					// retrieve mark animation
					if (prevAudioPositionMs < rhythmActionData.startTime && currentAudioPositionMs >= rhythmActionData.startTime) {
						targetMarkMC.setSequence("single_action",false,true);
						targetFrontMarkMC.setSequence("single_action",false,true);
					}
				
				} else if (keyPressed || individualTouchAction.CurrentPhase == IndividualTouchAction.Phase.None) {//If there are no active actions at this time and the kb controls are being used, notify errors.
					rhythmGameController.OnActionResult(null, RhythmAction.Result.Wrong, individualTouchAction, side);
				}
			}

			//-- update actions to show
			if(firstActionToConsiderIdx < numActions){
				for(int i=firstActionToConsiderIdx; i<numActions; i++){
					if(currentAudioPositionMs >= rhythmActionsData[i].startTime - rhythmGameConfig.timeToReachTargetMs){
						RhythmAction rhythmActionData = rhythmActionsData[i];

						rhythmActionData.Update(currentAudioPositionMs, rhythmGameConfig, this);
						// Actions are kept 2000 ms past their end, and until every action before
						// them is gone, then destroyed, and the window skips them from then on.
						if(i == firstActionToConsiderIdx && currentAudioPositionMs >= (rhythmActionData.endTime + 2000)){
							rhythmActionData.Destroy();
							firstActionToConsiderIdx = i+1;
						}
					}else{
						break;
					}
				}
			}

			//-- update hold indicator (one frame delay to optimize spawning)
			UpdateHoldIndicator();
			// Saved last so the next frame's start-crossing test compares against this frame.
			prevAudioPositionMs = currentAudioPositionMs;
		}
	}

	/// <summary>
	/// Edges count as inside. With the default areas, a touch exactly on the middle x matches both
	/// sides, and touches above half the screen height match neither.
	/// </summary>
	bool IsTouchOnThisSide(Touch touch){
		if(	(touch.position.y <= (hitArea.y + hitArea.height)) &&
			(touch.position.y >= hitArea.y) &&
			(touch.position.x <= (hitArea.x + hitArea.width)) &&
			(touch.position.x >= hitArea.x) ){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Moves the indicator to the touch point, converted through the canvas camera, then sets local
	/// z to -30. It loops "perfect" or "right" and raises both this side's flag and the
	/// controller's.
	/// </summary>
	void SetHoldIndicatorInfoForThisFrame(IndividualTouchAction touchAction, RhythmAction.Result result){

		holdIndicatorView.transform.position = canvasNativeCamera.ScreenToWorldPoint (touchAction.CurrentPos);
		holdIndicatorView.transform.localPosition = new Vector3(holdIndicatorView.transform.localPosition.x,holdIndicatorView.transform.localPosition.y, -30);
		string sequenceName = (result == RhythmAction.Result.Perfect) ? "perfect" : "right";
		holdIndicatorView.MC.setSequence(sequenceName, true, false);

		hasToShowHoldIndicator = true;
		rhythmGameController.SetHoldIndicatorInfoForThisFrame (result);
	}

	/// <summary>
	/// Runs after evaluation in every Update. It shows the indicator if the flag was raised this
	/// frame and clears the flag; a frame without a scoring hold hides it.
	/// </summary>
	void UpdateHoldIndicator(){
		if (hasToShowHoldIndicator) { //activate
			if (!holdIndicatorView.IsActive ()) {
				holdIndicatorView.Activate ();
			}
			hasToShowHoldIndicator = false;
		} else { //deactivate
			if (holdIndicatorView.IsActive ()) {
				holdIndicatorView.Deactivate ();
			}
		}
	}

	///-- create level

	public void CreateLevelData(XmlDocument root){
		rhythmActionsData = new List<RhythmAction>();
		foreach(XmlElement actionNode in root.SelectNodes ("level/actions/action")){
			string actionName = actionNode.GetAttribute ("name").ToLower();
			
		
			bool isVertical = true; 
			RhythmAction.ActionType actionType;
			if(!isVertical && actionName.Contains("swipevertical")){
				actionType = RhythmAction.ActionType.SwipeVertical;
			}else if(actionName.Contains("swipe")){
				actionType = RhythmAction.ActionType.SwipeHorizontal;
			}else if(actionName.Contains("hold")){
				actionType = RhythmAction.ActionType.Hold;
			}else if(actionName.Contains("tap")){
				actionType = RhythmAction.ActionType.Tap;
			}else{
				continue;
			}

			RhythmAction.Side actionSide;
			// Any name without "left" goes to the right side.
			if(actionName.Contains("left")){
				actionSide = RhythmAction.Side.Left;
			}else{
				actionSide = RhythmAction.Side.Right;
			}

			if(actionSide == side){
				// A missing or non-numeric start or end attribute makes int.Parse throw.
				int startTime = int.Parse(actionNode.GetAttribute("start"));
				int endTime = int.Parse(actionNode.GetAttribute("end"));

				RhythmAction.CoinValue coinValue = RhythmAction.CoinValue.None;

				// A tap is worth a coin if its name says so, or if LevelController reports a coin
				// action at the same start time.
				if(actionType == RhythmAction.ActionType.Tap){
					if(actionName.Contains("coin") || 
						LevelController.Instance.CoinActionExistsAtTimeMs(startTime)){

						coinValue = RhythmAction.CoinValue.Coin;
					}
				}

				// Only holds keep their end time; every other action is a single moment.
				if(actionType != RhythmAction.ActionType.Hold){
					endTime = startTime;
				}

				RhythmAction rhythmActionData;
				switch (actionType) {
					case RhythmAction.ActionType.SwipeVertical:
						rhythmActionData = new RhythmAction_SwipeVertical(startTime, endTime, actionType, actionSide, coinValue, rhythmGameConfig);
						break;
					case RhythmAction.ActionType.SwipeHorizontal:
						rhythmActionData = new RhythmAction_SwipeHorizontal(startTime, endTime, actionType, actionSide, coinValue, rhythmGameConfig);
						break;
					case RhythmAction.ActionType.Hold:
						rhythmActionData = new RhythmAction_Hold(startTime, endTime, actionType, actionSide, coinValue, rhythmGameConfig);
						break;
					default:
						rhythmActionData = new RhythmAction_Tap(startTime, endTime, actionType, actionSide, coinValue, rhythmGameConfig);
						break;
				}
				// idx records the order read from the XML, before sorting, so it can differ from
				// the action's final list position.
				rhythmActionData.idx = rhythmActionsData.Count;
				rhythmActionsData.Add(rhythmActionData);
			}
		}

		// Update's window and SeekMusicPosition both stop at the first action not yet due, which
		// relies on this ascending order. List.Sort is not stable, so actions with equal start
		// times may end up in either order.
		rhythmActionsData.Sort ((RhythmAction a, RhythmAction b) => a.startTime.CompareTo (b.startTime));

		firstActionToConsiderIdx = 0;
		numActions = rhythmActionsData.Count;
	}

	/// <summary>
	/// Resets only the display window; the evaluation index is left as it is.
	/// </summary>
	public void DoStartLevel(){
		firstActionToConsiderIdx = 0;
	}

	/// <summary>
	/// Moves the window past every action already due at the new position. With timeToReachTargetMs
	/// 1500, a seek to 10000 skips every action starting at or before 11500.
	/// </summary>
	public void SeekMusicPosition(float newAudioPositionMs){
		firstActionToConsiderIdx = 0;
		while(firstActionToConsiderIdx < numActions && 
		      newAudioPositionMs >= rhythmActionsData [firstActionToConsiderIdx].startTime - rhythmGameConfig.timeToReachTargetMs
			) {
			firstActionToConsiderIdx++;
		}
	}

	/*-- auto configuration --*/
	public void SetLeftActionXLimit(float worldX){
		if (side == RhythmAction.Side.Left) {
						
			float screenX = canvasNativeCamera.WorldToScreenPoint (new Vector3 (worldX, 0, 0)).x;
		
			hitArea = new Rect (0, 0, screenX, Screen.height * 0.5f);

			Debug.Log("new hitArea Left: " + hitArea);

		}
	}

	/// <summary>
	/// Right-side counterpart: the area runs from the screen x of worldX to the right edge. For
	/// example, screen x 1200 on a 1920 screen gives a width of 720, with the height still half the
	/// screen.
	/// </summary>
	public void SetRightActionXLimit(float worldX){
		if (side == RhythmAction.Side.Right) {
			
			float screenX = canvasNativeCamera.WorldToScreenPoint (new Vector3 (worldX, 0, 0)).x;
			
			hitArea = new Rect (screenX, 0, Screen.width-screenX, Screen.height * 0.5f);

			Debug.Log("new hitArea Right: " + hitArea);
		}
	}
}
