/*
 * Saves and restores the world position; the hidden serialized field keeps the saved value.
 */
using UnityEngine;

public class ParallaxOption : MonoBehaviour
{
    public bool moveParallax = false;

    [HideInInspector]
    [SerializeField]
	private Vector3 storedPosition;

	public void SavePosition()
	{
		storedPosition = transform.position;
	}

	public void RestorePosition()
	{
		transform.position = storedPosition;
	}
}
