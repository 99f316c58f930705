/*
 * Keeps an obstacle instance and its live Transform; neither is a copy.
 */
using UnityEngine;

public class ObstacleData
{
    public GameObject prefab;
    public Transform originalTransform;

    public ObstacleData(GameObject obstacleInstance)
    {
        originalTransform = obstacleInstance.transform;
        prefab = obstacleInstance;
    }
}
