/*
 * Runs in edit mode and holds inspector settings: alsPath with a Browse... context menu item,
 * toggles for guides, refs and coins, and the plane's size and color.
 */
using UnityEngine;
using UnityEditor;

using GAF.Core;
using BrataTia.AGF.Extensions;

using LitJson;

[ExecuteInEditMode]
public class LevelEditor : MonoBehaviour
{
	static int numDrawCalls;
	GUIStyle timeLabelStyle;
	static LevelEditor instance;

	[ContextMenuItem("Browse...", "BrowseAlsFile")]
	public string alsPath;

	public bool showGuides;

	public bool showPlane;
	public float planeWidth = 1000;
	public float planeHeight = 100;
	public Color planeColor = Color.gray;
	
	public bool showRefs;

	public bool showCoins;

	LevelController levelController;
}
