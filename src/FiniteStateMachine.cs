using UnityEngine;

/// <summary>
/// Switches between the T state components found on the owner and its children. Only the current
/// state is enabled; setting the current state again exits and re-enters it.
/// </summary>
public class FiniteStateMachine<T> where T : State
{
	private GameObject owner;
	private T currentState;
	private T previousState;

	public FiniteStateMachine(GameObject owner) {
		this.owner = owner;
	}

	public T CurrentState {
		get { return currentState; }
	}

	public T PreviousState {
		get { return previousState; }
	}

	public void SetState<U>(FSMData data = null) {
		T newState = owner.GetComponentInChildren(typeof(U), true) as T;

		if(currentState == null) {
			// First state: every other state starts disabled.
			foreach(T state in owner.GetComponentsInChildren<T>(true)) {
				state.enabled = false;
			}
		} else {
			currentState.Exit();
			currentState.enabled = false;
		}

		previousState = currentState;
		currentState = newState;

		currentState.enabled = true;
		currentState.Enter(data);
	}
}
