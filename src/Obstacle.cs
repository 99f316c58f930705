/*
 * Reacts when a player collider enters this obstacle's trigger. A hit from the collider named
 * "AttackCollider" replaces the obstacle with its destroyed version; any other player collider
 * reports a hit to the level controller. Reset brings a smashed obstacle back.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
	public GameObject destroyedObstacle;
	public float explosionForce = 1f;
	public float explosionRadius = 1f;

	void Start ()
	{
	}
	
	void Update ()
	{
	
	}

	void OnTriggerEnter ( Collider other ) {
        if (other.CompareTag("PlayerCollider")) {
            Player player = other.transform.root.GetComponentInChildren<Player>();
            if (player != null) {
                if (other.name == "AttackCollider") {
                    GameObject destroyedObstacleGameObject = Instantiate(destroyedObstacle, this.transform.position, this.transform.rotation);
                    destroyedObstacleGameObject.transform.localScale = gameObject.transform.localScale;
                    // Each piece gets an impulse pushing it away from the player's position,
                    // weaker with distance and none beyond explosionRadius.
                    foreach (Rigidbody rigidbody in destroyedObstacleGameObject.GetComponentsInChildren<Rigidbody>()) {
                        rigidbody.AddExplosionForce(explosionForce, player.transform.position, explosionRadius, 0, ForceMode.Impulse);
                    }
                    gameObject.SetActive(false);
                }
                else {
                    LevelController.Instance.OnPlayerHitByObstacle(this);
                }
            }
        }

        // Logs every trigger entry, including ones from non-player colliders.
        Debug.Log("OBST COLLIDE WITH " + other.name);

        if (other.CompareTag("PlayerCollider")) {
            Debug.Log("HIT PLAYER");
        }


	}

    public void Reset() {
        gameObject.SetActive(true);
    }
}
