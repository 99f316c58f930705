/*
 * Draws a circle of the given radius around the world origin in the XY plane with a LineRenderer.
 * It places one vertex per segment, plus a closing vertex back at the start.
 */
using UnityEngine;

public class Circle : MonoBehaviour {
	
	public int segments;
	public float radius;
	private LineRenderer line;
	
	void Start () {
		line = gameObject.GetComponent<LineRenderer>();
		
		line.SetVertexCount (segments + 1);
		line.useWorldSpace = true;
		CreatePoints ();
	}
	void CreatePoints () {
		float x;
		float y;
		float z = 0f;
		
		float angle = 0f;
		
		for (int i = 0; i < (segments + 1); i++)
		{
			x = Mathf.Sin (Mathf.Deg2Rad * angle);
			y = Mathf.Cos (Mathf.Deg2Rad * angle);

			line.SetPosition (i,new Vector3(x,y,z) * radius);
			
			angle += (360f / segments);
		}
	}
}
