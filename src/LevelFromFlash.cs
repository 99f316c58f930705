/*
 * Plays a GAF fusion video and overlays copies of the aft2 prefab at marked moments. Start reads
 * the timeline's sequences as markers. For each marker other than Default, the name minus its
 * first character is matched against child clip names. Each matching "ft2" child is hidden and
 * replaced by an aft2 copy at its parent's position, paired with a trigger frame. Update then
 * enables each copy once the video passes that trigger frame.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections.Generic;
using GAF.Core;
using GAF.Objects;
using GAFInternal.Data;
using System;

public class LevelFromFlash : MonoBehaviour {
	public GameObject fusionVideo;
	private MovieClip mcFusionVideo;
	private bool startFusionVideo;
	private GAFMovieClip gafMC;

	//movieclips a instanciar
	public GameObject aft1;
	public GameObject aft2;

	/// <summary>
	/// startFramesAFT2 and aft2UIMovieClips are parallel lists: index i pairs a trigger frame with
	/// its copy, so entries must be added and removed together.
	/// </summary>
	private List<uint> startFramesAFT2;

	private List<UIMovieClip> aft2UIMovieClips;

	void Start () {
		setMovieClip();
		getAllActions();
		mcFusionVideo.gotoAndPlay (1);
		startFusionVideo = true;
	}

	private void setMovieClip(){
		mcFusionVideo = fusionVideo.GetComponent<UIMovieClip> ().movieClip;
		gafMC = mcFusionVideo.GetComponent<GAFMovieClip> ();
	}

	private void getAllActions(){
		startFramesAFT2 = new List<uint> ();
		aft2UIMovieClips = new List<UIMovieClip> ();
		GAFObject[] gafObjs = gafMC.GetComponentsInChildren<GAFObject> ();
		GAFObject firstGafObject = gafMC.GetComponentInChildren<GAFObject> ();
		List<GAFSequenceData> sequences = firstGafObject.serializedProperties.clip.asset.getTimeline (gafMC.timelineID).sequences;

		foreach (GAFSequenceData sData in sequences) {
			// Drops the first character of the sequence name, so a sequence named "xft2a" is
			// matched as "ft2a".
			string childName = sData.name.Substring (1, sData.name.Length - 1);
			if (sData.name != "Default") {
				buscarChild (childName, sData.startFrame, gafMC);
			}
		}
	}

	private void buscarChild(string nombreMC, uint startFrame, GAFMovieClip gafMC){
		GAFMovieClip[] gafMCs = gafMC.GetComponentsInChildren<GAFMovieClip>();

		foreach (GAFMovieClip gMC in gafMCs) {
			// A lowercase substring test, so one marker can match several children, and each
			// matching "ft2" child gets its own copy.
			if (gMC.name.Contains (nombreMC.ToLower())) {
				//acá lo crea y busca en la posicion del audio
				gMC.transform.parent.parent.GetComponent<GAFMovieClip> ().gotoAndPlay (startFrame);
		
				
				//nuevo local position
				Vector3 localPositionMC = gMC.gameObject.transform.parent.localPosition;


				Debug.Log ("FOUND: " + gMC.name + " - empieza en: " + (startFrame - 29).ToString() + " - beat exacto en: " + startFrame.ToString() 
					+ " - posicion: " + localPositionMC);

				//si es ft2
				if (gMC.name.Contains ("ft2")) {
					print ("instanciar una copia de: " + aft2.name);
					instanciar(aft2, localPositionMC);
					// Trigger frame is 29 frames before the beat, or the first frame for an earlier beat.
					startFramesAFT2.Add (startFrame > 29 ? startFrame - 29 : 0);

					//ACA TAMBIEN ESCONDER la animacion
					gMC.gameObject.SetActive (false);
				}
			}
		}
	}

	/// <summary>
	/// Parents the copy under the video, resets its scale, sets a top-left pivot and gives it the
	/// found clip's parent local position, so the copy sits where the hidden clip was. The prefab
	/// needs a RectTransform and a UIMovieClip.
	/// </summary>
	private void instanciar(GameObject aft, Vector3 posicion){
		GameObject oInstanciado = GameObject.Instantiate(aft);
		oInstanciado.transform.SetParent(fusionVideo.transform);
		oInstanciado.transform.localScale = new Vector3 (1, 1, 1);
		oInstanciado.GetComponent<RectTransform> ().pivot = new Vector2 (0, 1);
		oInstanciado.transform.localPosition = posicion;

		aft2UIMovieClips.Add(oInstanciado.GetComponent<UIMovieClip>());
	}
		
	void Update () {
		if (startFusionVideo) {

			for (int i = 0; i < startFramesAFT2.Count; i++) {

				// Enables one passed trigger a frame; a started clip leaves the lists, and checking
				// stops once none is left.
				if (gafMC.currentFrameNumber > startFramesAFT2 [i]) {
					print (aft2UIMovieClips [i].gameObject.name);
					aft2UIMovieClips [i].enableMovieClip();
					startFramesAFT2.RemoveAt (i);
					aft2UIMovieClips.RemoveAt (i);
					startFusionVideo = startFramesAFT2.Count > 0;
					break;
				}
						
			}
		}
	}
}
