using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Receives the clicks of a clip (OnMouseDown) and invokes OnClick.
/// </summary>
public class MCButtonManager : MonoBehaviour {

	/// <summary>
	/// Null until createOnClick, so a caller can tell whether listeners were already added.
	/// </summary>
	[System.NonSerialized]
	public UnityEvent OnClick;

	string movieClipName;

	public void SetMovieClipName(string movieClipName) {
		this.movieClipName = movieClipName;
	}

	public void InvokeCallbacks() {
		if (OnClick != null)
			OnClick.Invoke();
	}

	public void createOnClick() {
		if (OnClick == null)
			OnClick = new UnityEvent();
	}

	void OnMouseDown() {
		createOnClick();
		InvokeCallbacks();
	}
}
