/*
 * Moves this layer sideways in proportion to a reference RectTransform's local x, keeping its own
 * starting y and z. Layers with different movRate values therefore scroll at different speeds.
 */
using UnityEngine;

public class LayerParallax : MonoBehaviour {
	public float movRate = 0.0065f;
	
	private RectTransform referenciaRT;
	private float posXInicial;
	private Vector3 posInicial;
	private Vector3 posReferenciaInicial;

	// Use this for initialization
	void Start () {
		posInicial = transform.localPosition;
		posXInicial = transform.localPosition.x;
	}
	
	public void setPosReferenciaInicial(Vector3 posReferenciaInicial){
		this.posReferenciaInicial = posReferenciaInicial;
	}

	public void setReferenciaRT(RectTransform referenciaRT){
		this.referenciaRT = referenciaRT;
	}
		
	// Update is called once per frame
	void Update () {
		if(referenciaRT!=null){
			float posActualX=referenciaRT.localPosition.x;
			// With movRate 0.0065, a reference at x 1000 puts the layer 6.5 units right of its
			// start.
			Vector3 newPos = new Vector3(posXInicial+posActualX*movRate, posInicial.y, posInicial.z);
			transform.localPosition = newPos;
		}
	}
} //END of class
