/*
 * Replaces each placeholder whose name contains "_txt" with a UI Text. The Text is taken from
 * textObjectsToDisplayContainer by a key drawn from the placeholder's own name or an ancestor's
 * name. If nothing matches, a fallback Text prefab marked "Text missing" is used. Placeholders are
 * deactivated, each Text gets a UIText, and the container is hidden afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GAF.Objects;

public class UITextsContainer : MonoBehaviour {
	public GameObject textObjectsToDisplayContainer;

	void Awake() {
		getTextfields ();
	}

	void getTextfields () {
		// The transform list is taken before any reparenting, so Texts moved in later are not
		// scanned.
		Transform[] gos = GetComponentsInChildren<Transform> ();
		foreach (Transform go in gos) {			
			if (go.name.Contains("_txt")) {
				searchText(go.gameObject);
			}
		}

		if (textObjectsToDisplayContainer != null) {
			textObjectsToDisplayContainer.SetActive(false);
		}
	}

	void searchText(GameObject textGameObject){
		bool encontrado = false;

		GameObject parentGO = textGameObject;
		while(!encontrado && parentGO != null){
			string objectName = parentGO.name;
			// The key drops the part after the last underscore, e.g. "score_txt" becomes "score".
			// A name without an underscore is used whole. The loop climbs one ancestor at a time
			// until some Text matches.
			string stringAbuscar = objectName.IndexOf("_") < 0 ? objectName : objectName.Substring (0, objectName.LastIndexOf("_"));
			if(recorrerTextos(textGameObject, stringAbuscar)){
				encontrado = true;
				break;
			} 
			parentGO = (parentGO.transform != null && parentGO.transform.parent != null) ? parentGO.transform.parent.gameObject : null;
		}
		//Entra en encontrado cuando no encuentra el textfield original en el padre sin componentes adjuntos
		if (!encontrado) {
			createTextfieldFromResources(textGameObject);
		}
	}

	bool recorrerTextos(GameObject textGameObject,string nameToFind){
		if (textObjectsToDisplayContainer != null) {
			Text[] texts = textObjectsToDisplayContainer.GetComponentsInChildren<Text> ();
			foreach (Text text in texts) {			
				// Matching is by Contains, so the first Text in GetComponentsInChildren order
				// whose name includes the key wins. A TextScript with duplicate set gets a copy,
				// so the original stays available for other placeholders.
				if (text.name.Contains(nameToFind)) {
					if(text.GetComponent<TextScript>() != null){
						if(text.GetComponent<TextScript>().duplicate){
							GameObject copia = Instantiate(text.gameObject);
							copia.name = text.name;
							crearTextfield(copia.GetComponent<Text>(), textGameObject);
							return true;
						}else{
							crearTextfield(text, textGameObject);
							return true;
						}
					}
					else{
						crearTextfield(text, textGameObject);
						return true;
					}
				}
			}
		} else {
			print("assign textObjectsToDisplayContainer");
		}
		return false;
	}

	/// <summary>
	/// The Text keeps its own depth but takes the placeholder's x and y with a top-left pivot. When
	/// the placeholder is a GAFObject, its size is the atlas rect times the scale, e.g. 200 by 50
	/// at scale 0.5 gives 100 by 25.
	/// </summary>
	void crearTextfield(Text text, GameObject textGameObject){
		float profundidad = text.transform.localPosition.z;
		float posy = textGameObject.transform.localPosition.y;
		float posx = textGameObject.transform.localPosition.x;

		text.transform.SetParent(textGameObject.transform.parent);
		text.rectTransform.pivot = new Vector2 (0, 1);
		text.transform.localPosition = new Vector3 (posx, posy, profundidad);
		text.transform.localScale = new Vector3 (1f, 1f, 1f);
		
		GAFObject textGAFGameObject = textGameObject.GetComponent<GAFObject> ();
		if (textGAFGameObject != null) {
			float sd_x = textGAFGameObject.serializedProperties.atlasTextureRect.width * textGAFGameObject.transform.localScale.x;
			float sd_y = textGAFGameObject.serializedProperties.atlasTextureRect.height * textGAFGameObject.transform.localScale.y;
			text.rectTransform.sizeDelta = new Vector2 (sd_x, sd_y);
		}
		if (text.GetComponent<TextScript> () != null) {
			text.GetComponent<TextScript> ().referencia = textGameObject.GetComponent<MeshRenderer> ();
		}
		textGameObject.SetActive(false);
		AddUITextComponent (text);
	}

	/// <summary>
	/// The fallback needs a "Text" prefab under Resources. It gets a fixed 360 by 120 size and sits
	/// at the local origin of the placeholder's parent, not at the placeholder's position.
	/// </summary>
	void createTextfieldFromResources (GameObject textGameObject) {
		var textGO = Instantiate(Resources.Load("Text", typeof(GameObject)), new Vector3(0,0,0), Quaternion.identity) as GameObject;
		textGO.name = "texto" + textGameObject.name;

		var textRect = textGO.GetComponent<RectTransform> ();
		float profundidad = textRect.transform.localPosition.z;
		textGO.transform.SetParent(textGameObject.transform.parent);
		textRect.pivot = new Vector2 (0,1);
		textRect.sizeDelta = new Vector2 (360f, 120f);

		Text txtLabel = textGO.GetComponent<Text>();
		txtLabel.fontSize = 40;
		txtLabel.color = new Color (1, 1, 1);
		txtLabel.text = "Text missing";
		txtLabel.alignment = TextAnchor.MiddleCenter;
		textGameObject.SetActive(false);
		textGO.transform.localScale = new Vector3 (1f, 1f, 1f);
		textRect.transform.localPosition = new Vector3(0f, 0f, profundidad);
		AddUITextComponent (txtLabel);
	}

	void AddUITextComponent (Text text) {
		if (text != null && text.gameObject.GetComponent<UIText>() == null) {
			text.gameObject.AddComponent<UIText>();
		}
	}
	
}
