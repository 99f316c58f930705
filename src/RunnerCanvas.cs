/*
 * Drives the runner's overlay UI. Start hides the ready-go clip, the feedback images, the input
 * blocker and the warning. ShowReadyGo restarts the ready-go clip's entry, and Update hides the
 * clip once that entry finishes. Update also shows the almost-die warning while the rhythm meter
 * is below a threshold.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunnerCanvas : MonoBehaviour {

	public MovieClip readyGoMC;
	private bool showingReadyGo;

	public RawImage leftFeedbackPosition;
	public RawImage rightFeedbackPosition;

	public InputBlocker fullScreenBlocker;

	public GameObject almostDieGObj;
	public MovieClip rhythmMeterMC;
	/// <summary>
	/// A rhythm meter percentage below 10 shows the warning.
	/// </summary>
	private float minMeterToShowAlmostDie = 10f;

	void Awake(){
		this.readyGoMC.Visible = false;
		this.showingReadyGo = false;

	}


	void Start(){
		Debug.Log("Setting readygo inactive");
		this.readyGoMC.gameObject.SetActive(false);
		this.leftFeedbackPosition.enabled = false;
		this.rightFeedbackPosition.enabled = false;
		this.fullScreenBlocker.gameObject.SetActive(false);
		this.almostDieGObj.SetActive(false);
	}

	public void ShowReadyGo(){
		Debug.Log("Setting readygo active");
		this.readyGoMC.gameObject.SetActive(true);
		// Setting "hidden" first makes "enter" play from the start each time.
		this.readyGoMC.setSequence("hidden", false, true);
		this.readyGoMC.setSequence("enter", false, true);
		this.readyGoMC.Visible = true;
		showingReadyGo = true;
	}

	private void Update(){
		if(showingReadyGo){
		
			if(this.readyGoMC.isSequenceComplete("enter")){
				Debug.Log("HIDING READYGO!");
				this.readyGoMC.gameObject.SetActive(false);
				showingReadyGo = false;
			}
		}

		// This check runs every frame, so HideAlmostDie lasts only until the next Update while the
		// meter stays low.
		if(LevelController.Instance.RhythmGController.RhythmMeterPct < minMeterToShowAlmostDie){
			this.almostDieGObj.SetActive(true);
		}else{
			this.almostDieGObj.SetActive(false);
		}
	}

	public void BlockInput(){
		this.fullScreenBlocker.gameObject.SetActive(true);
	}
	
	public void UnblockInput(){
		this.fullScreenBlocker.gameObject.SetActive(false);
	}

	public void HideAlmostDie(){
		this.almostDieGObj.SetActive(false);
	}

}
