using UnityEngine;

public static class UtilsColor {

	/// <summary>
	/// Shifts the hue by hueOffset degrees and adds saturation and brightness to the colour's
	/// saturation and value (each kept within 0 to 1). Alpha is kept.
	/// </summary>
	public static Color AdjustColor(Color c, float hueOffset, float saturation, float brightness){
		float h, s, v;
		Color.RGBToHSV(c, out h, out s, out v);
		h += hueOffset / 360f;
		h -= (float)System.Math.Floor(h);
		s = Mathf.Clamp01(s + saturation);
		v = Mathf.Clamp01(v + brightness);
		Color adjusted = Color.HSVToRGB(h, s, v);
		adjusted.a = c.a;
		return adjusted;
	}
}
