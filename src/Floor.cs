/*
 * Logs a message when a collider tagged PlayerCollider enters this trigger. Awake fetches the
 * LevelController from the object tagged GameController.
 */
using UnityEngine;

public class Floor : MonoBehaviour 
{
	private LevelController levelController;

	void Awake()
	{
		levelController = GameObject.FindGameObjectWithTag("GameController").GetComponent<LevelController>();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag ("PlayerCollider")) {
			Debug.Log ("PLAYER DIES!");
		}
	}
}
