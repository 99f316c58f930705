using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A screen element over the MovieClip on the same object, with the "enter", "idle" and "exit"
/// sequences: callEnter shows it and plays "enter", callExit plays "exit" and then deactivates it.
/// With playAutomatically the element plays its start sequence when it starts and goes on to a
/// looping "idle" once "enter" completes.
/// </summary>
public class UIMovieClip : MonoBehaviour {

	public bool playAutomatically = true;
	/// <summary>
	/// Deactivates the object when it wakes; setting it after that changes nothing.
	/// </summary>
	public bool disableOnAwake;

	MovieClip mc;
	string startSequence = "enter";
	bool called;
	bool exiting;
	EventTrigger myEventTrigger;

	/// <summary>
	/// The MovieClip on the same object, added when missing; ready right after AddComponent.
	/// </summary>
	public MovieClip movieClip {
		get {
			if (mc == null) {
				mc = MovieClip.Create(gameObject);
			}
			return mc;
		}
	}

	public EventTrigger MyEventTrigger {
		get { return myEventTrigger; }
	}

	public static UIMovieClip Create(GameObject go) {
		UIMovieClip uiMovieClip = go.GetComponent<UIMovieClip>();
		if (uiMovieClip == null) {
			uiMovieClip = go.AddComponent<UIMovieClip>();
		}
		return uiMovieClip;
	}

	void Awake() {
		mc = MovieClip.Create(gameObject);
		if (disableOnAwake) {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Skipped when callEnter or callExit came first.
	/// </summary>
	void Start() {
		if (playAutomatically && !called && movieClip.hasSequence(startSequence)) {
			movieClip.setSequence(startSequence, startSequence == "idle", false);
		}
	}

	void Update() {
		if (!movieClip.isCurrentSequenceComplete) {
			return;
		}
		if (exiting && movieClip.CurrentSequence == "exit") {
			exiting = false;
			gameObject.SetActive(false);
		} else if (playAutomatically && movieClip.CurrentSequence == "enter" && movieClip.hasSequence("idle")) {
			movieClip.setSequence("idle", true);
		}
	}

	public void setStartSequence(string sequenceName) {
		startSequence = sequenceName;
	}

	public void callEnter() {
		called = true;
		exiting = false;
		gameObject.SetActive(true);
		if (movieClip.hasSequence("enter")) {
			movieClip.setSequence("enter");
		} else if (movieClip.hasSequence("idle")) {
			movieClip.setSequence("idle", true);
		}
	}

	public void callExit() {
		called = true;
		if (movieClip.hasSequence("exit")) {
			exiting = true;
			movieClip.setSequence("exit");
		} else {
			gameObject.SetActive(false);
		}
	}

	public void playCurrentSequence() {
		movieClip.gotoAndPlay(movieClip.currentFrame());
	}

	public void enableMovieClip() {
		movieClip.enableMovieClip();
	}

	public void setMyEventTrigger(EventTrigger myEventTrigger) {
		this.myEventTrigger = myEventTrigger;
	}
}
