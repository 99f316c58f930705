/*
 * Plain data record pairing a level position with a PlayerState value.
 */
using UnityEngine;

public class PlayerStateChangeData
{
	public Vector2 levelPosition;
	public PlayerState state;

	public PlayerStateChangeData(Vector2 levelPosition, PlayerState state)
	{
		this.levelPosition = levelPosition;
		this.state = state;
	}
}
