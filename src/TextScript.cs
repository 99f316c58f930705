using UnityEngine;
using UnityEngine.UI;

public class TextScript : MonoBehaviour {

	public bool duplicate = false;
	public bool keepZSetInScene = true;

	private UnityEngine.UI.Text textComponent;
	private bool referenceInitialized = false;
	[HideInInspector]
	public MeshRenderer referencia;
	[HideInInspector]
	public Vector2 sizeDelta;
	private float posZLocal;
	private float posZGlobal;

	public UnityEngine.UI.Text TextComponent
	{
		get
		{
			if (textComponent == null)
			{
				textComponent = this.GetComponent<UnityEngine.UI.Text>();
			}

			return textComponent;
		}
	}

	private RectTransform textRT;
	private Vector2 referenciaSize;

	public bool halfScale;
	public bool sizeReferencia = false;

	// Use this for initialization
	void Start () {
		referenceInitialized = false;
		if (referencia != null)
		{
			InitializeReference();
		}
		posZLocal = this.transform.localPosition.z;
		posZGlobal = this.transform.position.z;
		textRT = TextComponent.transform.GetComponent<RectTransform>();
		if(referencia != null)
			referenciaSize = referencia.GetComponent<GAF.Objects.GAFObject>().serializedProperties.atlasTextureRect.size;
		
		if(halfScale)
			textRT.localScale = new Vector3(textRT.localScale.x * 0.5f, textRT.localScale.y * 0.5f, 1f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (referencia != null)
		{
			if (!referenceInitialized)
			{
				InitializeReference();
			}

			// sync the enable states so we can disable in the inspector for editing, but also parent the text to disguise
			textComponent.enabled = referencia.enabled;
			// Follows the artwork in x and y but keeps the z captured in Start so the text stays
			// in front.
			textComponent.transform.position = new Vector3(referencia.transform.position.x, referencia.transform.position.y, posZGlobal); //mantenemos las posiciones en x e y, pero seteamos z
			if(sizeReferencia){
				// Scales the GAF atlas rect by the artwork's scale, e.g. a 200x50 rect at scale
				// 0.5 gives 100x25.
				Vector2 deltaAjustado = new Vector2(referencia.transform.localScale.x * referenciaSize.x, referencia.transform.localScale.y * referenciaSize.y);
				this.GetComponent<RectTransform>().sizeDelta = deltaAjustado;
			}
			if(!keepZSetInScene)
				textComponent.transform.localPosition = new Vector3(referencia.transform.localPosition.x, referencia.transform.localPosition.y, 0f); //mantenemos las posiciones en x e y, pero seteamos z
			// Pushes the artwork far along z every frame so only the text stays visible in its
			// place.
			referencia.transform.position = new Vector3(referencia.transform.position.x, referencia.transform.position.y, 9999f);//seteamos z a dentro de la camara
		}
		// A zero width means no override; any other value is forced onto the text every frame.
		if(sizeDelta.x != 0)
			textRT.sizeDelta = sizeDelta;
	}
	
	private void InitializeReference()
	{
		//ESTO HACE QUE FUNCIONE CUANDO LE SETEAMOS UN TEXTO CHICO
		//ANTES, SIN ESTO SE VEIA CORTADO
		bool wasActive = referencia.gameObject.activeSelf;

		// Toggling the object active and back restores its original state but forces a layout
		// refresh so short texts are not clipped.
		referencia.gameObject.SetActive(true);
		referencia.gameObject.SetActive(wasActive);

		referenceInitialized = true;

		if (!keepZSetInScene)
		{
			posZLocal = referencia.transform.localPosition.z;
		}
	}
}
