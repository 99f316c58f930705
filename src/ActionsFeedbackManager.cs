/*
 * Routes action results to the ActionFeedback children gathered in Awake. Perfect and good results
 * show every child whose type matches the nearest action's type, passing that status. Miss and
 * wrong results show the Miss or Wrong children with an empty status, so they play their bare
 * animation id.
 */
using UnityEngine;

public class ActionsFeedbackManager : MonoBehaviour {

	private ActionFeedback[] actionFeedbacks;

	void Awake()
	{
		// Collected once, so feedback children added after Awake are never shown.
		actionFeedbacks = GetComponentsInChildren<ActionFeedback> ();
	}

	public void OnActionPerfect()
	{
		// Jump is the fallback when no action is near.
		LevelActionData.ActionType actionType = LevelActionData.ActionType.Jump;
		// NearestActionData is read at the moment of the result, so the feedback shown follows
		// whichever action is nearest then.
		if (LevelController.Instance.NearestActionData != null) {
			actionType = LevelController.Instance.NearestActionData.type; 
		}
		foreach (ActionFeedback af in actionFeedbacks) {
			if (af.actionType == actionType) {
				af.Show ("perfect");
			}
		}
	}

	public void OnActionGood()
	{
		LevelActionData.ActionType actionType = LevelActionData.ActionType.Jump;
		if (LevelController.Instance.NearestActionData != null) {
			actionType = LevelController.Instance.NearestActionData.type; 
		}
		foreach (ActionFeedback af in actionFeedbacks) {
			if (af.actionType == actionType) {
				af.Show ("good");
			}
		}

	}

	public void OnActionMiss()
	{
		foreach (ActionFeedback af in actionFeedbacks) {
			if (af.actionType == LevelActionData.ActionType.Miss) {
				af.Show ("");
			}
		}
	}

	public void OnActionWrong()
	{
		foreach (ActionFeedback af in actionFeedbacks) {
			if (af.actionType == LevelActionData.ActionType.Wrong) {
				af.Show ("");
			}
		}
	}
}
