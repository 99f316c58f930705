/*
 * Raises OnReachedEvt or OnUndoEvt with itself as the argument when other code calls OnReached or
 * OnUndo.
 */
using UnityEngine;

public class SceneryTrigger : MonoBehaviour {

	public bool usePlayerActualPosition;

	[System.Serializable]
	public class OnReachedEvent : UnityEngine.Events.UnityEvent<SceneryTrigger> {
	}
	public OnReachedEvent OnReachedEvt;

	public OnReachedEvent OnUndoEvt;

	private GameObject child;
	private TextMesh text;

	//
	// MonoBehaviour
	//

	public virtual void Awake() {
		// Needs at least one child. Start hides that child.
		child = transform.GetChild(0).gameObject;
	}

	public virtual void Start() {
		child.SetActive(false);
	}

	//
	// SceneryTrigger
	//

	public virtual void OnReached() {
		if (OnReachedEvt != null) {
			OnReachedEvt.Invoke(this);
		}
	}

	public virtual void OnUndo() {
		if (OnUndoEvt != null) {
			OnUndoEvt.Invoke(this);
		}
	}
}
