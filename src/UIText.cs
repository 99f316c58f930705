using UnityEngine;

/// <summary>
/// Marks a label that UITextsContainer has placed over a clip's text shape.
/// </summary>
public class UIText : MonoBehaviour {
}
