/*
 * Moves the assigned UITextfield, or a copy of it when its TextScript has duplicate set, onto each
 * descendant whose name contains that Text's name. The Text takes the descendant's parent,
 * position and GAF size. The descendant's mesh then stays hidden while keepDisabledFlash is true
 * and it gets a FlashTextfield.
 */
using UnityEngine;
using UnityEngine.UI;
using GAF.Objects;

public class UserManualTextfield : MonoBehaviour {
	public UnityEngine.UI.Text UITextfield;
	float altoTextfield;
	float anchoTextfield;

	private Text textDuplicado;

	public bool keepDisabledFlash = true;

	void Awake() {
		getAllTexts ();
	}

	void getAllTexts () {
		Transform[] gos = GetComponentsInChildren<Transform> ();
		foreach (Transform go in gos) {			
			if (go.name.Contains(UITextfield.name)) {

				GAFObject textGAFGameObject = go.GetComponent<GAFObject> ();
				if (textGAFGameObject != null) {
					// The size is the atlas rect times the scale. Without a GAFObject, the size
					// from an earlier match, or zero, is used.
					anchoTextfield = textGAFGameObject.serializedProperties.atlasTextureRect.width * textGAFGameObject.transform.localScale.x;
					altoTextfield = textGAFGameObject.serializedProperties.atlasTextureRect.height * textGAFGameObject.transform.localScale.y;
				}

				if (UITextfield) {
					// Without duplicate, the one Text is moved at each match in turn and ends at
					// the last one.
					Text text = UITextfield;
					if(UITextfield.GetComponent<TextScript> () != null){
						if(UITextfield.GetComponent<TextScript>().duplicate){
							GameObject copia = Instantiate(UITextfield.gameObject, Vector3.zero, Quaternion.identity);
							copia.name = UITextfield.name;
							textDuplicado = copia.GetComponent<Text>();
							text = copia.GetComponent<Text>();
						}
						if (text.GetComponent<TextScript> () != null) {
							text.GetComponent<TextScript> ().referencia = go.GetComponent<MeshRenderer> ();
							text.GetComponent<TextScript> ().sizeDelta = new Vector2(anchoTextfield, altoTextfield);
						}
					}

					var currentScale = text.transform.localScale;
					text.transform.SetParent(go.transform.parent);
					text.transform.localScale = currentScale;
					//Por alguna razon cambia la escala cuando le hacemos toParent asi que la guardamos y la ponemos despues.
					text.rectTransform.pivot = new Vector2 (0,1);
					text.transform.localPosition = go.transform.localPosition;
					text.rectTransform.sizeDelta = new Vector2 (anchoTextfield, altoTextfield);
				}

				if (go.GetComponent<MeshRenderer> ()) {
					// The original shape's renderer is hidden, and kept hidden, when keepDisabledFlash is true.
					go.GetComponent<MeshRenderer> ().enabled = !keepDisabledFlash;
					go.gameObject.AddComponent<FlashTextfield>().keepDisabled = keepDisabledFlash;
				}
								
			}
		}
	}

	void Update () {
	}
}
