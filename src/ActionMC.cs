/*
 * Drives one rhythm cue on screen. It holds the cue's timing in video frames, plays its MovieClip
 * sequences, grades the player's touch against tolerance windows and moves the shared rhythm
 * meter. Setters fill in the frames, position, rotation and clip, then calculateStartFrame,
 * calculateEnd or calculateStartEndHold derive the windows from them. Each Update reads the static
 * FusionVideoManager.frameActual, and for hold cues asks the manager whether this cue is touched.
 * Tap cues instead move from enter to miss or right, and the clip is destroyed once its sequence
 * and tolerance window end.
 */
using UnityEngine;

public class ActionMC : MonoBehaviour {
 	private uint startFrame;
    private uint beatFrame;
    /// <summary>
    /// Frames between the cue's first animation frame and its beat. calculateStartFrame and
    /// calculateEnd subtract it in uint arithmetic, so the frame it is subtracted from must be at
    /// least this large.
    /// </summary>
    public uint distanceToBeat = 45;

	private uint holdAnimationStart;
	private uint holdAnimationEnd;
	
	private uint animEnd;
	private uint endTolerance;
	
	public uint distanceToBeatHold = 45;
	private uint holdExitFrames = 6;
	
	private Vector3 posicion;
    private Vector3 posicionWorld;
    private Vector3 rotacion;

	private MovieClip mc;
	
	private bool checkingEnd = false;
	private bool checkingTolerance;
	
	private bool clicked = false;

	private bool isSwipe = false;
	private uint holdStart;

	private uint holdEnd;
	private string orientacion;
	
	/// <summary>
	/// A touch or release within these frames before or after the target frame still counts as
	/// right. The Perfect pair below is the narrower window that counts as perfect.
	/// </summary>
	public uint toleranciaBefore = 10;
	public uint toleranciaAfter = 10;
	
	public uint toleranciaPerfectBefore = 5;
	public uint toleranciaPerfectAfter = 5;

	private bool isHoldAction;
	private bool checkingHoldEnd;
	private bool isShowing;
	private FusionVideoManager fusionVideoManager;
	private bool feedbackHold = true;
	
	private bool correct;
	
	private float porcentajeFeedback = 0.1f;
	private uint duracionHold;
	private float duracionHoldInMs;
	private float feedbackRate = 0.2f;
	private float holdStartInMs;

	public float BaseMeterDeltaPct {
		get {
			return baseMeterDeltaPct;
		}
	}

	private float baseMeterDeltaPct = 1f;

	private uint enterFrameEnd;
	/// <summary>
	/// Exit frame at which a hold cue is finally judged. It is 89 until setHoldStart replaces it
	/// with the clip's frame count.
	/// </summary>
	private uint exitFrameEnd = 89;

	public bool IsShowing {
		get {
			return isShowing;
		}

	}

	public bool CheckingHoldEnd {
		get {
			return checkingHoldEnd;
		}

	}

	public bool IsHoldAction {
		get {
			return isHoldAction;
		}

	}

	public uint HoldAnimationEnd {
		get {
			return holdAnimationEnd;
		}
	}

	public uint HoldAnimationStart {
		get {
			return holdAnimationStart;
		}
	}

	public uint HoldEnd {
		get {
			return holdEnd;
		}
	}

	public uint HoldStart {
		get {
			return holdStart;
		}
	}

	public Vector3 PosicionWorld {
		get {
			return posicionWorld;
		}
	}

	public MovieClip Mc {
		get {
			return mc;
		}
	}

	public string Orientacion {
		get {
			return orientacion;
		}
	}
	public bool IsSwipe {
		get {
			return isSwipe;
		}
	}

    public bool CheckingTolerance {
        get {
            return checkingTolerance;
        }
    }

	public bool Clicked {
		get {
			return clicked;
		}
	}

	public uint AnimEnd {
		get {
			return animEnd;
		}
	}

	public uint EndTolerance {
		get {
			return endTolerance;
		}
	}

    public uint BeatFrame {
        get {
            return beatFrame;
        }
    }

	public uint StartFrame {
		get {
			return startFrame;
		}
	}

	public Vector3 Posicion {
		get {
			return posicion;
		}
	}

	public Vector3 Rotacion {
		get {
			return rotacion;
		}
	}

    public void setBeatFrame(uint beatFrame) {
        this.beatFrame = beatFrame;
    }

	public void setCheckingMissEnd(bool checkingMissEnd) {
		this.checkingMissEnd = checkingMissEnd;
	}
	
	public void setCheckingHoldEnd(bool checkingHoldEnd) {

		this.checkingHoldEnd = checkingHoldEnd;
	}
	
	/// <summary>
	/// Maps the z rotation, rounded to whole degrees, to a direction: 89.6 rounds to 90 and gives
	/// left. Any other angle, including -90, leaves orientacion as it was.
	/// </summary>
	public void setRotacion(Vector3 rotacion) {
		this.rotacion = rotacion;
		
		if((int) Mathf.Round(rotacion.z) == 0) 
			orientacion = "up";
		else if((int)Mathf.Round(rotacion.z) == 90) 
			orientacion = "left";
		else if((int)Mathf.Round(rotacion.z) == 180)
			orientacion = "down";
		else if((int)Mathf.Round(rotacion.z) == 270)
			orientacion = "right";
	}
	
	public void setIsHoldAction(bool isHoldAction) {
		this.isHoldAction = isHoldAction;

	}
	
	public void setIsShowing(bool isShowing) {
        this.isShowing = isShowing;
        
	}
	
	/// <summary>
	/// Only the tap branch of Update watches checkingRightEnd, and it destroys the clip once this
	/// sequence completes at rightFrameEnd.
	/// </summary>
	public void showRightAnimation() {
		mc.setSequence("right", false, true);
		checkingRightEnd = true;
	}
	
	public void showMissAnimation() {
		mc.setSequence("miss",false, true);

	}
	
	/// <summary>
	/// Converts to milliseconds at 30 frames per second with integer division, so 45 gives 1500 and
	/// 31 gives 1033. setMC must run first, because the clip's frame count becomes the exit
	/// judgement frame.
	/// </summary>
	public void setHoldStart(uint holdStart) {
		this.holdStart = holdStart;
        holdStartInMs = (holdStart * 1000) / 30;
		exitFrameEnd = mc.GetNumFrames();
	}
	
	public void setHoldEnd(uint holdEnd) {
		this.holdEnd = holdEnd;
	}
	
	/// <summary>
	/// With holdStart 300 and holdEnd 390, the animation runs from 255 to 396 and tolerance ends at
	/// 400. The 90-frame duration (3000 ms) is not under 50, so the 0.1 and 0.2 feedback values are
	/// chosen.
	/// </summary>
	public void calculateStartEndHold() {
		holdAnimationStart = holdStart - distanceToBeatHold;
		holdAnimationEnd = holdEnd + holdExitFrames;
		endTolerance = holdEnd + toleranciaAfter;
		
		duracionHold = holdEnd - holdStart;
		duracionHoldInMs = (duracionHold * 1000) / 30;
		if (duracionHold < 50) {
			porcentajeFeedback = 0.5f;
			feedbackRate = 0.5f;
		} else {
			porcentajeFeedback = 0.1f;
			feedbackRate = 0.2f;
		}
	}
			
	public void setPosition(Vector3 posicion) {
		this.posicion = posicion;
	}
	
	/// <summary>
	/// Needs setBeatFrame first; a beat at 300 gives startFrame 255.
	/// </summary>
	public void calculateStartFrame() {
		startFrame = beatFrame - distanceToBeat;	
	}
	
	public void setIsSwipe(bool isSwipe) {
		this.isSwipe = isSwipe;
	}

	public void setCheckingEnd (bool checkingEnd) {
		this.checkingEnd = checkingEnd;
	}

	public void setCheckingTolerance (bool checkingTolerance) {
		this.checkingTolerance = checkingTolerance;
	}
	
	public void setClicked(bool clicked) {
		this.clicked = clicked;
	}
	
	public void setMC(MovieClip mc) {
		this.mc = mc;
	}

	/// <summary>
	/// With nroFrame 300, a 60-frame clip and distanceToBeat 45, animEnd is 315 and endTolerance is
	/// 310, so the cue is removed as soon as its miss sequence completes.
	/// </summary>
	public void calculateEnd(uint nroFrame) {
        animEnd =  nroFrame + mc.CantFrames() - distanceToBeat;
		endTolerance = nroFrame + toleranciaAfter;
	}
	
	public void setPosicionWorld(Vector3 posicionWorld) {
		this.posicionWorld = posicionWorld;
	}

	public void setFusionVideoManager(FusionVideoManager fusionVideoManager) {
		this.fusionVideoManager = fusionVideoManager;
	}

	public void setEnterFrameEnd(uint nroFrameEnd) {
		enterFrameEnd = nroFrameEnd;
	}

	public void setRightFrameEnd(uint nroFrameEnd) {
		rightFrameEnd = nroFrameEnd;
	}

	private uint rightFrameEnd;
	private bool checkingMissEnd;
	private bool checkingRightEnd;
	private bool checkingTouch;
	private bool perfectRelease;
	private uint releaseFrame;
	private bool goToExit = true;
	void Update() {		
		if (isHoldAction) {
			if (isShowing) {
				correct = fusionVideoManager.isTouchDownOnAction(this);

				// The touch window opens toleranciaBefore frames before holdStart and stays open
				// until the first touch clears goToExit or the clip reaches exit. With holdStart
				// 300, a touch at 290 to 294 grades right and adds meter case 1. Since no upper
				// bound is checked here, a touch from 295 on grades perfect and adds case 2.
				if (FusionVideoManager.frameActual >= holdStart - toleranciaBefore && goToExit && mc.CurrentSequence != "exit") {
					checkingTolerance = true;
					if (correct) {
						goToExit = false;

                        print("TAP en currentSequence: " + mc.CurrentSequence);
						if (FusionVideoManager.frameActual >= holdStart - toleranciaBefore && FusionVideoManager.frameActual < holdStart - toleranciaPerfectBefore) {
                            FeedbackCreator.Instance.CreateFeedback("right", transform.localPosition, transform.parent);
                            changeRhythmMeter(1);
                            mc.setSequence("idle_touched", false, false);
							goToExit = false;
						}
						else {
                            FeedbackCreator.Instance.CreateFeedback("perfect", transform.localPosition, transform.parent);
                            changeRhythmMeter(2);
                            mc.setSequence("idle_touched", false, false);
							goToExit = false;
						}

					    mc.setSequence("idle_touched", false, false);
						checkingTouch = true;
					}
				}

				// While idle_touched plays, every frame the cue is still held sets clicked and
				// adds meter case 1 again, so a longer hold gains more.
				if (mc.CurrentSequence == "idle_touched") {
                    if (checkingTouch) {
                        if (correct)
                        {
                            clicked = true;
                            changeRhythmMeter(1);
                        }
                        else
                        {
                            print("holdStart: " + holdStart.ToString());
                            print("FusionVideoManager.frameActual: " + FusionVideoManager.frameActual);

                            print("holdStart + (holdEnd - holdStart) - toleranciaAfter: " + (holdStart + (holdEnd - holdStart) - toleranciaAfter).ToString());
                            print("holdStart + (holdEnd - holdStart) - toleranciaPerfectAfter: " + (holdStart + (holdEnd - holdStart) - toleranciaPerfectAfter).ToString());
                            print("holdStart + (holdEnd - holdStart): " + (holdStart + (holdEnd - holdStart)).ToString());

                            // These reduce to holdEnd minus each tolerance and holdEnd itself.
                            // With holdEnd 390, a release at 385 to 395 is perfect, at 380 to 400
                            // it is right, and anything else clears clicked.
                            uint rightReleaseFrom = holdStart + (holdEnd - holdStart) - toleranciaAfter;
                            uint perfectReleaseFrom = holdStart + (holdEnd - holdStart) - toleranciaPerfectAfter;
                            uint hold_end = holdStart + (holdEnd - holdStart);

                            if (FusionVideoManager.frameActual >= perfectReleaseFrom && FusionVideoManager.frameActual <= (hold_end + toleranciaPerfectAfter))
                            {
                                perfectRelease = true;
                                clicked = true;
                            }
                            else if (FusionVideoManager.frameActual >= rightReleaseFrom && FusionVideoManager.frameActual <= (hold_end + toleranciaAfter))
                            {
                                perfectRelease = false;
                                clicked = true;
                            }
                            else
                            {
                                perfectRelease = false;
                                clicked = false;
                            }

                            releaseFrame = FusionVideoManager.frameActual;
                            checkingTouch = false;
                            mc.setSequence("exit", false, false);
                        }


                    }

                    // If the idle clip runs out while still held, the cue leaves without a release
                    // judgement, keeping whatever clicked already holds; it is judged at this frame.
                    if (mc.isCurrentSequenceComplete) {
						releaseFrame = FusionVideoManager.frameActual;
						checkingTouch = false;
						mc.setSequence("exit", false, false);
					}
				}
			}
			
			if(mc.isCurrentSequenceComplete) {
				// A cue not touched by the end of enter leaves through exit with clicked false,
				// which grades wrong below.
				if (mc.CurrentSequence == "enter" && goToExit) {
					mc.setSequence("exit", false, false);
				}

				// Final judgement for a hold happens once, at the last exit frame, by the frame it was
				// released on, and the cue's object is then destroyed.
				if (mc.CurrentSequence == "exit" && mc.currentFrame() >= exitFrameEnd ) {
                    print("end exit");
					if (!clicked) {
                        FeedbackCreator.Instance.CreateFeedback("wrong", transform.localPosition, transform.parent);
                        changeRhythmMeter(0);


					}

					else {
						if (perfectRelease) {
                            FeedbackCreator.Instance.CreateFeedback("perfect", transform.localPosition, transform.parent);
			                changeRhythmMeter(2);
                            print("perfect a");
                        }
						
						else if (releaseFrame >= holdStart + (holdEnd - holdStart) - toleranciaAfter && releaseFrame < holdStart + (holdEnd - holdStart) + toleranciaAfter) {
                            FeedbackCreator.Instance.CreateFeedback("right", transform.localPosition, transform.parent);
            		        changeRhythmMeter(1);
                            print("right a");
                        }
						else {
                            FeedbackCreator.Instance.CreateFeedback("wrong", transform.localPosition, transform.parent);
			                changeRhythmMeter(0);
                            print("wrong a");

                        }
					}

					Destroy(mc.gameObject);
				}
			}
		}

		if (isHoldAction == false) {

			// Once enter completes at enterFrameEnd and the sequence is still enter, the tap cue
			// switches to miss.
			if (checkingEnd && mc.isCurrentSequenceComplete && mc.currentFrame() >= enterFrameEnd) {
				checkingEnd = false;
				if (mc.CurrentSequence == "enter") {
					mc.setSequence("miss", false, false);
					checkingMissEnd = true;
				}
			}

			if(checkingMissEnd && mc.isCurrentSequenceComplete) {
			   // If tolerance closes no later than the animation end, the cue is removed as soon
			   // as miss completes. Otherwise it waits until the video reaches endTolerance, so a
			   // click set up to then is still seen by CheckIfNotClicked.
			   if (endTolerance <= animEnd) {
					if (mc.isCurrentSequenceComplete) {	
						checkingMissEnd = false;
						CheckIfNotClicked();
						Destroy(mc.gameObject);
					}
				}
				
				else if (FusionVideoManager.frameActual >= endTolerance) {
					checkingMissEnd = false;
					CheckIfNotClicked();
					Destroy(mc.gameObject);
				}
			}
			
			if(checkingRightEnd && mc.isCurrentSequenceComplete && mc.currentFrame() >= rightFrameEnd) {
				checkingRightEnd = false;
				Destroy(mc.gameObject);
			}
			
			
		}
	}
	
	public void ShowEnterAnimation() {
		mc.setSequence("enter", false, false);
		mc.gotoAndPlay(1);
	}
	
	/// <summary>
	/// Counts a tap cue as wrong only when clicked was never set: it drains the meter and
	/// increments the manager's static wrong count.
	/// </summary>
	private void CheckIfNotClicked () {
		if (!clicked) {
            changeRhythmMeter(0);
            FusionVideoManager.cantAccionesWrong++;
            checkingTolerance = false;

        }

    }

   	/// <summary>
   	/// Looks up the manager by tag on every call rather than using the stored field. Each curve is
   	/// sampled at the meter divided by 100, so at meter 50 the curve value at 0.5 scales the base
   	/// delta. Case 0 subtracts using the wrong-action base, cases 1 and 2 add using the hold-hold
   	/// base, and any other number changes nothing.
   	/// </summary>
   	private void changeRhythmMeter(int nroCase) 
	{
		FusionVideoManager fusionVideoManager = GameObject.FindGameObjectWithTag("FusionVideoManager").GetComponent<FusionVideoManager>();

		switch(nroCase) 
		{
			case 0:
				fusionVideoManager.RhythmMeterPct = fusionVideoManager.RhythmMeterPct - fusionVideoManager.fusionGameConfig.meterDrainOnWrong.Evaluate(fusionVideoManager.RhythmMeterPct * 0.01f) * fusionVideoManager.fusionGameConfig.baseMeterDeltaPctWrongAction;
				break;

			case 1:
				fusionVideoManager.RhythmMeterPct = fusionVideoManager.RhythmMeterPct + fusionVideoManager.fusionGameConfig.meterGainOnRight.Evaluate(fusionVideoManager.RhythmMeterPct * 0.01f) * fusionVideoManager.fusionGameConfig.baseMeterDeltaPctHoldHold;
				break;

			case 2:
				fusionVideoManager.RhythmMeterPct = fusionVideoManager.RhythmMeterPct + fusionVideoManager.fusionGameConfig.meterGainOnPerfect.Evaluate(fusionVideoManager.RhythmMeterPct * 0.01f) * fusionVideoManager.fusionGameConfig.baseMeterDeltaPctHoldHold;
				break;

		}
	}
}
