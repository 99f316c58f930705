/*
 * Decides whether the player stands on ground by casting a ray down from the standing collider's
 * center each physics step, and measures floor distances for other code.
 */
using UnityEngine;

public class StandingChecker : MonoBehaviour {

	public CapsuleCollider standingCollider;
    private float extraCastDistance;
	private Vector3 distFromColliderCenterToPlayerPos;
	private float standingColliderExtentsHeight;

	public bool Standing { get; set; }

    public string layerToStandOn = "ground";

	public float castDistance = 1f; //Raycast length
    public float extraCastDistanceWhenRunning = 0.2f;

	private float distToGround;
	private RaycastHit hitInfo;
	private int layerMask;

	void Awake() {
		distFromColliderCenterToPlayerPos = standingCollider.bounds.center - transform.position;
		standingColliderExtentsHeight = standingCollider.bounds.extents.y;
		distToGround = standingColliderExtentsHeight + castDistance;
        
		// Bit mask holding only the layer named by layerToStandOn.
		layerMask = 1 << LayerMask.NameToLayer(layerToStandOn);
	}

	void FixedUpdate() {
		// The ray reaches the collider bottom plus castDistance plus the running margin; e.g. half
		// height 0.5, cast 1 and running 0.2 give 1.7.
		distToGround = standingColliderExtentsHeight + castDistance + extraCastDistance;
    	Standing = Physics.Raycast(transform.position + distFromColliderCenterToPlayerPos, Vector3.down, distToGround, layerMask);
	}
	
	public void SetRunning(bool value) {
        extraCastDistance = value ? extraCastDistanceWhenRunning : 0;
	}
	
	public float GetDistanceToFloor() {
        RaycastHit hit;
        
        if(Physics.Raycast(transform.position + distFromColliderCenterToPlayerPos, Vector3.down, out hit, float.PositiveInfinity, layerMask)) {
            // Subtracting the half height gives the gap below the collider's bottom; with no floor
            // hit the result is infinite.
            return hit.distance - standingColliderExtentsHeight;
        }
        return float.PositiveInfinity;
	}
	
	public float GetHighestFloorYAt(Vector3 position) {
		RaycastHit hit;
		// Starts far above the point so the topmost floor at that x and z is hit first; with no
		// hit the given y is returned.
		Vector3 rayOrigin = new Vector3(position.x, position.y + 10000, position.z);
		
		if(Physics.Raycast(rayOrigin, Vector3.down, out hit, float.PositiveInfinity, layerMask)) {
			return hit.point.y;
	    }
		
		return position.y;
	}
	
	public float GetExtentsY() {
		return standingColliderExtentsHeight;
	}
}
