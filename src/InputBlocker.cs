using UnityEngine;

/// <summary>
/// Full-screen layer that swallows touches while its object is active. Callers only toggle the
/// object.
/// </summary>
public class InputBlocker : MonoBehaviour {
}
