/*
 * A plain holder pairing an RGB colour with a hue offset and saturation and lightness adjustments;
 * the constructor only copies its four arguments into the fields.
 */
using UnityEngine;

public class TransformedColor
{
	public Color transformedColorRGB;
	public float hueOffset;
	public float saturationAdjustment;
	public float lightnessAdjustment;

	public TransformedColor (float hueOffset, float saturationAdjustment, float lightnessAdjustment, Color transformedColorRGB)
	{
		this.hueOffset = hueOffset;
		this.transformedColorRGB = transformedColorRGB;
		this.saturationAdjustment = saturationAdjustment;
		this.lightnessAdjustment = lightnessAdjustment;
	}
}
