using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A clickable UIMovieClip. Its look is the clip's sequence: "init_idle", "selected_idle",
/// "owned_idle", "notenoughmoney_idle", "locked_idle" (or "locked"), and "&lt;state&gt;_down" while
/// pressed. A click (OnMouseDown) plays the pressed sequence and calls every callback with the
/// button; a Locked button ignores clicks.
/// </summary>
public class UIButton : UIMovieClip {

	[System.Serializable]
	public class OnClickEvent : UnityEvent<UIButton> { }

	/// <summary>
	/// A click on a button with a select state leaves it selected, unless it shows locked or
	/// notenoughmoney.
	/// </summary>
	public bool hasSelectState;

	string id;
	bool locked;
	OnClickEvent onClick;

	public string Id {
		get { return id; }
	}

	public void setId(string id) {
		this.id = id;
	}

	public MovieClip MC {
		get { return movieClip; }
	}

	/// <summary>
	/// Setting it shows the locked look; clearing it goes back to "init_idle".
	/// </summary>
	public bool Locked {
		get { return locked; }
		set {
			if (value == locked) {
				return;
			}
			if (value) {
				callLocked();
			} else {
				callIdle();
			}
		}
	}

	/// <summary>
	/// Shows "selected_idle" or "init_idle" on a button with a select state.
	/// </summary>
	public bool Selected {
		set {
			if (hasSelectState) {
				MC.setSequence(value ? "selected_idle" : "init_idle");
			}
		}
	}

	public static new UIButton Create(GameObject go) {
		UIButton uiButton = go.GetComponent<UIButton>();
		if (uiButton == null) {
			uiButton = go.AddComponent<UIButton>();
		}
		return uiButton;
	}

	public void AddOnClickCallback(UnityAction<UIButton> call) {
		if (onClick == null) {
			onClick = new OnClickEvent();
		}
		onClick.AddListener(call);
	}

	public string returnSequence() {
		return MC.CurrentSequence;
	}

	public void callIdle() {
		locked = false;
		MC.setSequence("init_idle");
	}

	public void callLocked() {
		locked = true;
		MC.setSequence(MC.hasSequence("locked_idle") ? "locked_idle" : "locked");
	}

	public void callOwned() {
		MC.setSequence("owned_idle");
	}

	void OnMouseDown() {
		if (locked) {
			return;
		}
		string sequence = returnSequence();
		string state = sequence.Contains("_") ? sequence.Substring(0, sequence.IndexOf("_")) : sequence;
		if (hasSelectState && !sequence.Contains("notenoughmoney") && !sequence.Contains("locked")) {
			state = "selected";
			Selected = true;
		}
		if (MC.hasSequence(state + "_down")) {
			MC.setSequence(state + "_down");
		}
		if (onClick != null) {
			onClick.Invoke(this);
		}
	}
}
