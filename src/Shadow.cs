using UnityEngine;

[RequireComponent(typeof(StandingChecker))]
public class Shadow : MonoBehaviour
{
	public GameObject shadowPrefab;
	private float z;

	public float groundZ=840f;
	public float groundY=-306f;

	// Use this for initialization
	void Start ()
	{
		// The location is computed but never applied.
		Vector3 shadowLoc = new UnityEngine.Vector3(gameObject.transform.position.x, groundY, groundZ);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void OnDestroy() {
	}
}
