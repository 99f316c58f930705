/*
 * Plain data record pairing an action time and a player-relative x offset with an obstacle prefab.
 */
using UnityEngine;

public class LevelObstacleData
{
	public float actionTime;
	public float xOffsetFromPlayerOnAction;
	public GameObject obstaclePrefab;

	public LevelObstacleData(float actionTime, float xOffsetFromPlayerOnAction, GameObject obstaclePrefab)
	{
		this.actionTime = actionTime;
		this.xOffsetFromPlayerOnAction = xOffsetFromPlayerOnAction;
		this.obstaclePrefab = obstaclePrefab;
	}
}
