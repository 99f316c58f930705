/*
 * Forwards flying on or off to the current level's player.
 */
using UnityEngine;

public class FlyingTrigger : MonoBehaviour
{
	public FlyingTrigger ()
	{
	}

	public void SetFlying (bool value)
	{
		LevelController.Instance.Player.SetFlying (value);
	}
}
