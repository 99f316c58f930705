/*
 * Moves objects to the layer named by layerTarget. setLayer applies it to every descendant of each
 * CanvasMovieClipContainer below this object, and setLayerForGameObject sets only this object.
 */
using UnityEngine;



public class SetLayersAction : MonoBehaviour {

	public string layerTarget;
	private int nroLayer;

	public void setLayer(){
		nroLayer = LayerMask.NameToLayer (layerTarget);

		CanvasMovieClipContainer[] cMCArray = GetComponentsInChildren<CanvasMovieClipContainer> ();

		foreach (CanvasMovieClipContainer cMC in cMCArray) {
			setLayerForChildren(cMC.gameObject);
		}
	}

	/// <summary>
	/// Uses nroLayer as last looked up, so setLayer or setLayerForGameObject must run first; until
	/// then it is 0.
	/// </summary>
	public void setLayerForChildren(GameObject mc){
		Transform[] transforms = mc.GetComponentsInChildren<Transform> ();

		foreach (Transform tChild in transforms) {
			tChild.gameObject.layer = nroLayer;
		}
	}

	public void setLayerForGameObject(GameObject mc){
		nroLayer = LayerMask.NameToLayer (layerTarget);
		gameObject.layer = nroLayer;
	}
}
