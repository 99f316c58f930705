/*
 * An empty class with no members; only the namespace imports are present.
 */
using UnityEngine;
using GAF;
using GAF.Core;

public class ColoredTexture
{
}
