/*
 * Data record of a mark's time in milliseconds, position and speed factor.
 */
using UnityEngine;

public class PositionMarkData
{
	public int timeMs;
	public Vector3 position;
	public float speedFactor = 1f;

	public PositionMarkData(int timeMs, float speedFactor, Vector3 position)
	{
		this.timeMs = timeMs;
		this.speedFactor = speedFactor;
		this.position = position;
	}
}
