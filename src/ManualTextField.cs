/*
 * Replaces a text drawn by a GAF movie clip with a Unity UI Text placed over it. On Awake it finds
 * the first child whose name contains "_txt" and records that child's transform and size. It then
 * marks the child with a FlashTextfield set to stay disabled and hides its MeshRenderer. On Start
 * it moves UITextfield under the same parent and matches position and size. Clearing executeAwake
 * skips both automatic steps, and setText then does the same work for a child matched by another
 * GameObject's name.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManualTextfield : MonoBehaviour {

	public Text UITextfield;

	/// <summary>
	/// Height and width in the clip's local units: atlas rect size times the object's local scale,
	/// so a 200-wide rect at scale 0.5 gives 100.
	/// </summary>
	private float altoTextfield;
	private float anchoTextfield;
	/// <summary>
	/// Set only when a matching child is found; setTextField needs it.
	/// </summary>
	private Transform textTransform;

	public bool saveZPosition = false;
	bool executeAwake = true;

	// Use this for initialization
	void Awake () {

		if (executeAwake) {
			disableMovieclipText ();
		}
	}

	public bool ExecuteAwake
	{
		get { return executeAwake; }
	}

	/// <summary>
	/// Must be called before Awake and Start run to stop the automatic pass.
	/// </summary>
	public void setExecuteAwake(bool executeAwake){
		this.executeAwake = executeAwake;
	}

	void Start () {
		if (executeAwake) {
			setTextField ();
		}
	}

	public void setTextField(){
		if (UITextfield) {
			Text utext = UITextfield;
			utext.transform.SetParent (textTransform.transform.parent);
			utext.transform.localScale = new Vector3 (1, 1, 1);
			// The top-left pivot puts the Text's top-left corner at the copied position.
			utext.rectTransform.pivot = new Vector2 (0, 1);
			// saveZPosition keeps the Text's own local z and copies only local x and y; otherwise
			// the full world position is copied.
			if (saveZPosition) {
				utext.transform.localPosition = new Vector3 (textTransform.transform.localPosition.x, textTransform.transform.localPosition.y, utext.transform.localPosition.z);
			} else {
				utext.transform.position = textTransform.transform.position;
			}
			utext.rectTransform.sizeDelta = new Vector2 (anchoTextfield , altoTextfield );
		} else {
			print ("Textfield missing");

		}
	}

	void disableMovieclipText(){
		Transform[] trs = GetComponentsInChildren<Transform>();
		foreach(Transform tr in trs){
			if(tr.name.Contains("_txt")){

				GAF.Objects.GAFObject textGAFObject = tr.GetComponent<GAF.Objects.GAFObject> ();
				textTransform = tr.transform;
				if(textGAFObject != null){
					anchoTextfield = textGAFObject.serializedProperties.atlasTextureRect.width * textGAFObject.transform.localScale.x;
					altoTextfield = textGAFObject.serializedProperties.atlasTextureRect.height * textGAFObject.transform.localScale.y;
				}
				print("Disabling MCText " + tr.gameObject.name);
				tr.gameObject.AddComponent<FlashTextfield> ();
				tr.gameObject.GetComponent<FlashTextfield> ().keepDisabled = true;

				// Desabilitamos el traze de los text problemáticos
				if (tr.GetComponent<MeshRenderer> ()) {
					tr.GetComponent<MeshRenderer> ().enabled = false;
				}
				// Only the first matching child is handled.
				break;
			}
		}
	}

	public void setText(GameObject textGo){
		Transform[] trs = GetComponentsInChildren<Transform>();
		foreach(Transform tr in trs){
			// Substring match, so the first child whose name contains textGo.name wins.
			if(tr.name.Contains(textGo.name)){

				GAF.Objects.GAFObject textGAFObject = tr.GetComponent<GAF.Objects.GAFObject> ();
				textTransform = tr.transform;
				if(textGAFObject != null){
					anchoTextfield = textGAFObject.serializedProperties.atlasTextureRect.width * textGAFObject.transform.localScale.x;
					altoTextfield = textGAFObject.serializedProperties.atlasTextureRect.height * textGAFObject.transform.localScale.y;
				}
				print("Setting MCText " + name);
				tr.gameObject.AddComponent<FlashTextfield> ();
				tr.gameObject.GetComponent<FlashTextfield> ().keepDisabled = true;

				// Desabilitamos el traze de los text problemáticos
				if (tr.GetComponent<MeshRenderer> ()) {
					tr.GetComponent<MeshRenderer> ().enabled = false;
				}
				break;
			}
		}
		if (UITextfield) {
			Text utext = UITextfield;
			utext.transform.SetParent (textTransform.transform.parent);
			utext.transform.localScale = new Vector3 (1, 1, 1);
			utext.rectTransform.pivot = new Vector2 (0, 1);
			if (saveZPosition) {
				utext.transform.localPosition = new Vector3 (textTransform.transform.localPosition.x, textTransform.transform.localPosition.y, utext.transform.localPosition.z);
			} else {
				utext.transform.position = textTransform.transform.position;
			}
			utext.rectTransform.sizeDelta = new Vector2 (anchoTextfield , altoTextfield );
		} else {
			print ("Textfield missing");

		}

	}

}
