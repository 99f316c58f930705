using UnityEngine;

/// <summary>
/// An enemy in a runner level; LevelController.OnPlayerHitByEnemy takes one.
/// </summary>
public class Enemy : MonoBehaviour
{
}
