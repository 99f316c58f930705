using UnityEngine;

/// <summary>
/// A state of a FiniteStateMachine: a component on the machine's owner (or its children) that is
/// enabled only while it is the current state, so its Update/FixedUpdate run only then.
/// </summary>
public class State : MonoBehaviour
{
	public virtual void Enter(FSMData data = null) {
	}

	public virtual void Exit() {
	}
}
