/*
 * Snaps a horizontal ScrollRect so that it comes to rest on a whole button step. Once checkEndDrag
 * is set from outside and the drag speed falls below minVelocity, Update picks the nearest step.
 * It then pushes the ScrollRect's velocity toward that step each frame until the target is passed,
 * sets the exact position and notifies a parent UIButtonGroup.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class ScrollRectScript : MonoBehaviour {
	
	public bool checkEndDrag;

	private ScrollRect sr;
	public float distance;
	public int cantBotonesEnFlash;
	public int cantBotones;
	private float primerBoton;
	private float limiteScroll;
	private float minVelocity = 100;
	private float velocidadSnap = 300;
	private bool snapTime;
	private float targetPosition;
	private float startPos;
	private int direccionSnap;

	public bool SnapTime
	{
		get { return this.snapTime; }
	}
	
	// Use this for initialization
	void Start () {
		sr = this.GetComponent<ScrollRect>();
		// Width beyond the first visible page: with 10 buttons, 4 on screen and distance 100, it
		// is 600.
		limiteScroll = (cantBotones - cantBotonesEnFlash) * distance;
	}

	public void setLimite(){
		// Recomputes the range from Start, e.g. after cantBotones changed.
		limiteScroll = (cantBotones - cantBotonesEnFlash) * distance;
		print("LIMITE: " + limiteScroll);
	}

	// Update is called once per frame
	void Update () {
		if(checkEndDrag){
			if(Mathf.Abs(sr.velocity.x) < minVelocity){
				// Index of the nearest leftmost button: at position 0.37 with limit 600 and
				// distance 100, 0.37*6 = 2.22 rounds to 2, giving a target of 200/600 = 0.333.
				primerBoton = Mathf.Round(sr.horizontalNormalizedPosition * limiteScroll/distance);
				checkEndDrag = false;
				
				if(sr.horizontalNormalizedPosition < 0f)
					startPos = 0f;
				else if(sr.horizontalNormalizedPosition > 1f)
					startPos = 1f;
				else
					startPos = sr.horizontalNormalizedPosition;
				
				targetPosition = (primerBoton * distance)/limiteScroll;
				
				if(targetPosition < 0f)
					targetPosition = 0f;
				else if(targetPosition > 1f)
					targetPosition = 1f;
				
				// Direction 1 means moving toward a larger position and 2 toward a smaller one;
				// equal positions take 2 and finish on the next frame.
				if(startPos < targetPosition)
					direccionSnap = 1;
				else
					direccionSnap = 2;

				snapTime = true;
			}
		}

		if(snapTime){
			if(direccionSnap == 1){
				if(sr.horizontalNormalizedPosition < targetPosition){
					// A negative content velocity raises horizontalNormalizedPosition; once the
					// position reaches or passes the target, it is set exactly.
					sr.velocity = new Vector2(-velocidadSnap, 0);
				}else{
					sr.horizontalNormalizedPosition = targetPosition;
					snapTime = false;
					CallEndDragFunctions(sr);
				}
			}else if(direccionSnap == 2){
				if(sr.horizontalNormalizedPosition > targetPosition && targetPosition < 1f){
					sr.velocity = new Vector2(velocidadSnap, 0);
				}else{
					sr.horizontalNormalizedPosition = targetPosition;
					snapTime = false;
					CallEndDragFunctions(sr);
				}
			}
		}
	}

	private void CallEndDragFunctions(ScrollRect sr){
		if(sr.GetComponentInParent<UIButtonGroup>() != null){
			sr.GetComponentInParent<UIButtonGroup>().setBotonPressedForDrag(0);
		}
	}

	/// <summary>
	/// Activates only the cantBotonesEnFlash buttons in the window starting at the rounded index
	/// for posScroll, and deactivates the rest.
	/// </summary>
	private void getVisibleButtons(ArrayList botones, float posScroll, ScrollRect sr){
		float limiteScroll = (botones.Count - cantBotonesEnFlash) * distance;
		int idPrimerBoton = (int)Mathf.Round(posScroll * limiteScroll/distance);
		int idLastBoton = idPrimerBoton + cantBotonesEnFlash;
		
		for(int i = 0; i < botones.Count; i++){
			GameObject g = (GameObject)botones[i];
			if(i >= idPrimerBoton && i < idLastBoton)
				g.SetActive(true);
			else
				g.SetActive(false);
		}
	}
}
