/*
 * Contract for objects receiving Unity trigger-enter events through a Collider argument.
 */
using UnityEngine;

public interface IDelegateColliderTarget
{
	void OnTriggerEnter(Collider other);
}
