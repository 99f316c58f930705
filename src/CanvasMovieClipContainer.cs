using UnityEngine;

/// <summary>
/// Marks a clip holder whose hierarchy SetLayersAction moves to its target layer.
/// </summary>
public class CanvasMovieClipContainer : MonoBehaviour {
}
