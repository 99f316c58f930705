/*
 * Places a feedback effect at the player's position, starts every child animation with a status
 * string, and hides the object again once all of them report completion.
 */
using UnityEngine;

public class ActionFeedback : MonoBehaviour {

	public LevelActionData.ActionType actionType;
	private ActionFeedbackAnimation[] ingameFxs;

	void Awake() {
		ingameFxs = GetComponentsInChildren<ActionFeedbackAnimation> ();
	}

	// Use this for initialization
	void Start () {
		gameObject.SetActive (false);
	}

	public void Show(string status) {
		transform.position = LevelController.Instance.Player.transform.position;
		gameObject.SetActive (true);

		foreach (ActionFeedbackAnimation fx in ingameFxs) {
			fx.Show (status);
		}
	}

	// Update is called once per frame
	void Update () {

		// With no child animations, done stays true and the object hides on its first update.
		bool done = true;

		foreach (ActionFeedbackAnimation fx in ingameFxs) {
			if (!fx.AnimationComplete) {
				done = false;
			}
		}

		if (done) {
			gameObject.SetActive (false);
		}
	}
}
