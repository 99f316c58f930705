using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tap area on a clip's hit-area object (needs a collider). A press calls the down callbacks,
/// then the click callbacks; the release calls the exit callbacks.
/// </summary>
public class HitAreaScript : MonoBehaviour {

	private UnityEvent onClick = new UnityEvent();
	private UnityEvent onExit = new UnityEvent();
	private UnityEvent onDown = new UnityEvent();

	public void AddOnClickCallback(UnityAction call){
		onClick.AddListener(call);
	}

	public void AddOnExitCallback(UnityAction call){
		onExit.AddListener(call);
	}

	public void AddOnDownCallback(UnityAction call){
		onDown.AddListener(call);
	}

	void OnMouseDown(){
		onDown.Invoke();
		onClick.Invoke();
	}

	void OnMouseUp(){
		onExit.Invoke();
	}
}
