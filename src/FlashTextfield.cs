using UnityEngine;

/// <summary>
/// Sits on a clip's text shape. With keepDisabled the shape's renderer stays off even when the
/// clip's playback turns it back on.
/// </summary>
public class FlashTextfield : MonoBehaviour {

	public bool keepDisabled = false;

	void LateUpdate(){
		if(keepDisabled){
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			if(meshRenderer != null){
				meshRenderer.enabled = false;
			}
		}
	}
}
