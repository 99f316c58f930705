using UnityEngine;

/// <summary>
/// Plain geometry helpers.
/// </summary>
public class MathUtils
{
	/// <summary>
	/// The circle through a, b and c. Collinear (or coincident) points have no circle: the radius
	/// is then 0 and the centre lies at y = -infinity, so the guide-circle code in the rhythm
	/// actions never snaps a note onto it and the notes keep their straight path.
	/// </summary>
	public static void FindCircle(Vector2 a, Vector2 b, Vector2 c, out Vector2 center, out float radius)
	{
		// Work relative to a, which keeps the products small for far-away world positions.
		float bx = b.x - a.x;
		float by = b.y - a.y;
		float cx = c.x - a.x;
		float cy = c.y - a.y;

		float d = 2f * (bx * cy - by * cx);
		if (d == 0f) {
			center = new Vector2(a.x, float.NegativeInfinity);
			radius = 0f;
			return;
		}

		float bSqr = bx * bx + by * by;
		float cSqr = cx * cx + cy * cy;
		float ux = (cy * bSqr - by * cSqr) / d;
		float uy = (bx * cSqr - cx * bSqr) / d;

		center = new Vector2(a.x + ux, a.y + uy);
		radius = Mathf.Sqrt(ux * ux + uy * uy);
	}
}
