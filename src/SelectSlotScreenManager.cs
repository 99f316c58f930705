using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the save-slot screen. Every per-slot element under iconsParent takes its slot from its
/// parent's name, which carries a 1-based number that is turned into a 0-based index.
/// </summary>
public class SelectSlotScreenManager : UIScreenManager {

	//Object references
	public GameObject iconsParent;
    private ArrayList iconos; //aca guardo los mcs de los iconos, porque cada elem en la jerarquia es un transform y luego lo busco
    private int numButtons; //cuantos slots hay, voy a guardar en el arreglo iconos (arriba) el nro de slots
    private ArrayList eraseButtons;

    public GameObject gemsonasContainer;

	public GameObject confirmPopup;
	private MovieClip confirmPopupMC;
	SelectSlotAudioManager soundManager;

    private GameObject buttonToDisable;
	public GameObject blockScreen;

    private List<MovieClip> gemsonasMCs;

    void Awake() {
        soundManager = GetComponent<SelectSlotAudioManager>();
    }

	public override void Start () {
		base.Start();

		//de la cantidad de items, busco los mc de cada item, los selecciono y los pongo en el arreglo
		CharacterCustomizationManager.ResetPrevColorId();
		// Only counts the children named iconName. The two lists must be padded to that count
		// before anything writes into them by index.
		getIcons();
		// ArrayList has no preset size, so it is filled with placeholder zeros. Without them,
		// iconos[intNro] = x would throw for an index past the end.
		initializeVector(iconos, numButtons);
        initializeVector(eraseButtons, numButtons);

		//segun esto para cada item busco el mc de cada icono                                                                                                                                                             
		setIcons();
		// setInfo, setTypeNames and setIcons all write into the same iconos entries. Whichever
		// runs last wins, and checkSlots then reads the entry left by setTypeNames.
		setInfo();
        setTypeNames();
		setEraseButtons ();
		// checkSlots relies on iconos and eraseButtons having real MovieClip and GameObject
		// entries for indexes 0..cantSlots-1. A leftover placeholder zero gives null and then a
		// NullReferenceException.
		checkSlots();
		setListeners();
        setUnityTextfields();

		setConfirmPopup();

        // While the erase popup is open the back button is switched to cancelling the popup. Every
        // path that closes the popup puts it back to GoToSplash.
        onBackButtonPressed = GoToSplash;
	}
	void GoToSplash () {
		LoadLevelAsync("Splash");
	}

    void setConfirmPopup() {
		blockScreen.gameObject.SetActive(false);
        confirmPopupMC = confirmPopup.GetComponentInChildren<MovieClip>();
        UIButton[] buttons = confirmPopup.GetComponentsInChildren<UIButton>();
		foreach (UIButton b in buttons) {
			if (b.name.Contains("accept")) {
				b.AddOnClickCallback(OnConfirmEraseClicked);
			} else if (b.name.Contains("cancel")) {
				b.AddOnClickCallback(OnCancelEraseClicked);
			}
		}
		confirmPopup.SetActive(false);
    }

	/// <summary>
	/// Holds -1 when no erase is pending; otherwise it is the 0-based slot waiting for
	/// confirmation.
	/// </summary>
	int slotToErase = -1; 
	void OnConfirmEraseClicked (UIButton clickedButton) {
        onBackButtonPressed = GoToSplash;
		soundManager.playSound(soundManager.eraseSave);
		// The slot is cleared before the visuals are refreshed, so setInfo, setIcons and
		// setUnityTextfields read it as not started.
		PersistenceUtils.ClearProgress(slotToErase);
		setInfo();
		// Passing the slot makes setIcons destroy the gemsona it had added. The loop runs over
		// every slot, so any slot that is not started loses its gemsona.
		setIcons(slotToErase);
		setUnityTextfields();
		confirmPopupMC.setSequence("exit", false, false);
        //desactivar slot de borrar culit
        buttonToDisable.SetActive(false);
        slotToErase = -1;
        buttonToDisable = null;
		blockScreen.gameObject.SetActive(false);
	}
    void OnCancelEraseClicked(UIButton clickedButton = null) {
        onBackButtonPressed = GoToSplash;
		confirmPopupMC.setSequence("exit", false, false);
        slotToErase = -1;
        buttonToDisable = null;

		blockScreen.gameObject.SetActive(false);
    }
    void getIcons()
    {
        numButtons = 0;
        iconos = new ArrayList();
        eraseButtons = new ArrayList();
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child.name == iconName) //si es un transform, voy a agarrar su contenido
            {
                numButtons++;
            }
        }
    }

    void initializeVector(ArrayList vector, int count)
    {
        for (int i = 0; i < count; i++)
        {
            vector.Add(0); //agrego un 0 a mi arreglo
        }
    }

    /// <summary>
    /// Adds a UIMovieClip on every call. When it runs again after an erase, the icon gets one more
    /// component each time.
    /// </summary>
    void setIcons(int slotToErase = -1)
    {
		MovieClip icono;
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child.name == iconName) //si es un transform, voy a agarrar su contenido
            {
                child.gameObject.AddComponent<UIMovieClip>();
				icono = child.gameObject.GetComponent<UIMovieClip>().movieClip;
				// For example a parent named "slot_2_clip" gives "2", which becomes index 1.
				string nro = getNroFromString(child.parent.name);
   				int intNro = Int32.Parse(nro);
   				intNro--;

   				iconos[ intNro ] = icono; //cada mc de personaje esta en su posicion correspondiente del slots y puedo modificar el mismo
				// Looks up the body type with the key "slot_" plus the 0-based index.
				// setTypeNames, OnSlotClicked and setUnityTextfields instead index the same config
				// item by number.
				string nameSlot = Config.Instance.GetItem("slots_bodytypes", -1)["slot_" + intNro.ToString()].ToString();

				string seqName = Persistence.Instance.GetIntInSlot(keyGameStarted, intNro, 0) == 0 ? "empty" : "playing";
				icono.setSequence(nameSlot.ToLower() + "_" + seqName, false, true);

				if (seqName == "playing") {
					// Agrego Gemsona y le aplico los colores
					GameObject gemsonaContainer = GameObjectUtils.FindChild(child.gameObject, "GemsonasContainer");
					// Builds the gemsona only when the slot has none yet. Calling this again does
					// not stack copies, but each build adds another clip to gemsonasMCs.
					if (gemsonaContainer == null) {
						GameObject gemsonaObject = Instantiate(Resources.Load("CustomizationGemsona" + nameSlot, 
							typeof(GameObject))) as GameObject;
						GameObject container = GameObjectUtils.FindChild(icono.gameObject, "gemsonaContainer_mc");

						GameObject gemsonasContainerInstance = Instantiate(gemsonasContainer);
						gemsonasContainerInstance.name = "GemsonasContainer";
						Transform[] correctBodyAreas = gemsonasContainerInstance.GetComponentsInChildren<Transform>();
						foreach (Transform bodyArea in correctBodyAreas) {
							if (bodyArea.name.Contains(nameSlot)) {
								gemsonaObject.transform.SetParent(bodyArea);
							}
						}
						gemsonasContainerInstance.transform.SetParent(container.transform);
						gemsonasContainerInstance.transform.localPosition = Vector3.zero;
						gemsonasContainerInstance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						// Hides the placeholder mesh in the icon so that only the customised
						// gemsona shows.
						container.GetComponentInChildren<MeshRenderer>().enabled = false;
                        if (MovieClip.IsMultiresFromObject(gemsonaObject)) {
                            // Multires assets are halved in scale, presumably to match the other
                            // assets.
                            gemsonaObject.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
                        } else {
                            gemsonaObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        }

						gemsonaObject.transform.localPosition = Vector3.zero;
						MovieClip gemsona = gemsonaObject.GetComponent<MovieClip>();
						// The previous colour id is reset before each customisation so that
						// colours from one slot do not carry into the next.
						CharacterCustomizationManager.ResetPrevColorId();
						CharacterCustomizationManager.CustomizeFromPersistence(nameSlot, gemsona, true, null, true, intNro);
						gemsona.setSequence("earth", true);
                        if (gemsonasMCs == null) {
                            gemsonasMCs = new List<MovieClip>();
                        }
                        gemsonasMCs.Add(gemsona);
					}
				} else {
                    if (slotToErase != -1) {
                        GameObject gemsonaContainer = GameObjectUtils.FindChild(child.gameObject, "GemsonasContainer");
                        if (gemsonaContainer != null) {
                            gemsonasMCs.RemoveAll(gemsona => gemsona.transform.IsChildOf(gemsonaContainer.transform));
                            Destroy(gemsonaContainer);
                        }
                    }
                }

				GameObject slotback = GameObjectUtils.FindChild(child.parent.gameObject, "slotback_clip");
				if (slotback != null) {
	   				MovieClip slotbackMc = MovieClip.Create(slotback);
					slotbackMc.setSequence("slotback_" + seqName, false, true);
				}
            }
        }
    }
	void setTypeNames() {
		MovieClip typeMc;
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child.name == typeName) //si es un transform, voy a agarrar su contenido
            {
                child.gameObject.AddComponent<UIMovieClip>();
				typeMc = child.gameObject.GetComponent<UIMovieClip>().movieClip;
				string nro = getNroFromString(child.parent.name);
   				int intNro = Int32.Parse(nro);
   				intNro--;

   				iconos[ intNro ] = typeMc; //cada mc de personaje esta en su posicion correspondiente del slots y puedo modificar el mismo
   				//hasta aca obtuve el mc del icono

				string nameSlot = Config.Instance.GetItem("slots_bodytypes", -1)[intNro].ToString();

				typeMc.setSequence(nameSlot.ToLower(), false, true);
            }
        }
	}
    void setInfo()
    {
		MovieClip infomc;
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            if (child.name == infoName) //si es un transform, voy a agarrar su contenido
            {
                child.gameObject.AddComponent<UIMovieClip>();
				infomc = child.gameObject.GetComponent<UIMovieClip>().movieClip;
				string nro = getNroFromString(child.parent.name);
   				int intNro = Int32.Parse(nro);
   				intNro--;

   				iconos[ intNro ] = infomc; //cada mc de personaje esta en su posicion correspondiente del slots y puedo modificar el mismo
   				//hasta aca obtuve el mc del icono

				//segun esto pongo la letra que corresponda
				string sequence = Persistence.Instance.GetIntInSlot(keyGameStarted, intNro, 0) == 0 ? "empty" : "playing";
				infomc.setSequence(sequence, false, true);
            }
        }
    }

    void setEraseButtons()
    {
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            // The match needs both "erase" and "_clip". The stored object is the parent of the
            // clip, not the clip itself.
            if (child.name.Contains(eraseButtonName) && child.name.Contains("_clip")) //si es un transform, voy a agarrar su contenido
            {
                string nro = getNroFromString(child.parent.name);
                int intNro = Int32.Parse(nro);
                intNro--;
                GameObject eraseButton = child.parent.gameObject;

                eraseButtons[intNro] = eraseButton; //cada mc de personaje esta en su posicion correspondiente del slots y puedo modificar el mismo
                //hasta aca obtuve el mc del icono
            }
        }
    }

    void checkSlots()
    {
        MovieClip icono;
        GameObject eraseButton;
        // Iterates over cantSlots and not numButtons, so the scene must have at least three slots
        // or the index goes out of range.
        for (int i = 0; i < cantSlots; i++)
        {
            icono = iconos[i] as MovieClip;
            eraseButton = eraseButtons[i] as GameObject;
            if (Persistence.Instance.GetIntInSlot(keyGameStarted, i, 0) == 0) //arranca vacio, ni siquiera empezo el juego
            {
                // Frame 1 shows the empty state and frame 2 the saved state.
                icono.gotoAndStop(1); //mando rapido a la posicion de gameScreenImage_mc con el codigo, para que me salga la imagen actualizada
                eraseButton.gameObject.SetActive(false);
            }
            else
            {//si hay algo ya guardado tengo que pasarlo a clickeado y mostrarlo
                icono.gotoAndStop(2);
                eraseButton.gameObject.SetActive(true);
            }
        }
    }
    //######################CALLBACKS#####################
	int cantSlots = 3;
	public int forzarSlot = 1;
	void OnSlotClicked (UIButton clickedButton) {
		fullScreenBlocker.gameObject.SetActive(true);

		soundManager.playSound(soundManager.selectCharacter);
		// Button ids are 0-based and are set by setButtonsID.
		int i = Int32.Parse(clickedButton.Id);
        // In debug mode forzarSlot overrides the clicked slot.
        if (Config.Instance.DebugMode && forzarSlot >= 0 && forzarSlot < cantSlots) {
            i = forzarSlot;
        }

		Persistence.Instance.SetSlot(i);
		Debug.Log ("nroSlot: " +i);
		int gameStarted = Persistence.Instance.GetIntInSlot(keyGameStarted, i, 0);
		string nameSlot = Config.Instance.GetItem("slots_bodytypes", -1)[ i ].ToString();

		//guardar el nombre del personaje clickeado para poder usar su instancia en la proxima escena!!

		Persistence.Instance.SetStringInSlot("bodyType", nameSlot, i);

		if (gameStarted == 0) {
			//voy a la siguiente pantalla => pantalla de eleccion de personaje

			// ***cuando seleccione el mapa => al principio de nada selecciono el personaje y el slot
			//luego paso por el mapa y ahi se guarda toda la persistencia basica y segun avanza de nivel se le resta dinero, etc etc

			Persistence.Instance.SetIntInSlot(keyGameStarted, 1, i); //seteo el juego empezado = 1 en el slot para guardar cosas en este slot nuevo
			// A new game starts with moneyStart coins and 0 stars.
			Persistence.Instance.SetFloatInSlot("money", float.Parse(Config.Instance.GetItem("moneyStart", -1).ToString()), i); //le doy la plata inicial
			Persistence.Instance.SetIntInSlot("stars", 0, i);
			firstTimePlaying = true;
			LoadLevelAsync("SetUp");
		} else {
			//voy al mapa
			firstTimePlaying = false;
			LoadLevelAsync("Map");
		}
		Persistence.Instance.SetInt("lastSlot", i);
		print ("last slot: " + i);
		
		// Refreshes the clicked slot's texts while the next scene loads in the background.
		setTextsForSlot(i);
		
	}

	public override void Update() {
		base.Update();
		if (gemsonasMCs != null) {
			foreach(MovieClip gemsonaMC in gemsonasMCs) {
				// Restarts the "uniform" sequence on every gemsona each frame.
				gemsonaMC.setSequence("uniform", true, false);
			}
		}
	}

    void OnEraseClicked(UIButton clickedButton)
    {
        int gameStarted = Persistence.Instance.GetIntInSlot(keyGameStarted, Int32.Parse(clickedButton.Id), 0);

        if (gameStarted == 1)
        {
            slotToErase = Int32.Parse(clickedButton.Id);
            buttonToDisable = clickedButton.gameObject;
            //mostrar pantallita que salga de abajo para preg si borra efectivamente el save
            confirmPopup.SetActive(true);
			confirmPopupMC.setSequence("enter", false, false);
			blockScreen.gameObject.SetActive(true);

            onBackButtonPressed = CancelEraseFromBackBtn;
        }
    }
    void CancelEraseFromBackBtn() {
        OnCancelEraseClicked();
    }

    private string getNroFromString(string objectName)
    {
        string nro;
        // With two underscores the number is the part between them ("slot_3_clip" gives "3"). With
        // one underscore it is everything after it ("slot_3" gives "3"). A name with no underscore
        // returns the whole string, and the parse that follows fails.
        if (objectName.IndexOf("_") != objectName.LastIndexOf("_"))
        {
            nro = objectName.Substring(objectName.IndexOf("_") + 1, objectName.LastIndexOf("_") - objectName.IndexOf("_") - 1);
        }
        else
        {
            nro = objectName.Substring(objectName.IndexOf("_") + 1, objectName.Length - objectName.IndexOf("_") - 1);
        }
        return nro;
    }

    void setListeners()
    {
        UIButton boton;
        Transform[] allChildren = iconsParent.GetComponentsInChildren<Transform>();
        foreach (Transform child in allChildren)
        {
            // A name that contains both "erase" and "slot" is treated as an erase button, because
            // that check comes first.
            if (child.name.Contains("_clip") && child.GetComponent<UIButton>() != null ) //si es un transform, voy a agarrar su contenido
            {
                if (child.name.Contains(eraseButtonName))
                {
                    boton = child.GetComponent<UIButton>();
                    boton.AddOnClickCallback(OnEraseClicked);
                    setButtonsID(boton); //le paso el boton para que asocie el id
                }
                else if (child.name.Contains(slotName))
                {
                    boton = child.GetComponent<UIButton>();
                    boton.AddOnClickCallback(OnSlotClicked);
                    setButtonsID(boton); //le paso el boton para que asocie el id
                }
            }
        }
    }

    void setButtonsID(UIButton boton)
    {
        string nro = getNroFromString(boton.name);
        int intNro = Int32.Parse(nro);
        intNro--;
        boton.setId(intNro.ToString());
    }

    void setUnityTextfields() {
        Text[] allChildren = iconsParent.GetComponentsInChildren<Text>();
		int slot = 0;
        foreach (Text child in allChildren)
        {
            if (child.name.Contains("gemTypeTitle_txt")) {
				// Returns the 0-based slot of the nearest enclosing MovieClip whose name contains
				// "slot_". If there is none it returns 0.
				slot = getSlotParent(child.gameObject);
				child.text = Config.Instance.GetItem("slots_bodytypes", -1)[ slot ].ToString();
			} else if (child.name.Contains("coinsSlot_txt")) {
				slot = getSlotParent(child.gameObject);
				if (Persistence.Instance.GetIntInSlot(keyGameStarted, slot, 0) == 1 ) {
					child.text = Persistence.Instance.GetFloatInSlot("money", slot, 0f).ToString();
				} else {
					child.text = string.Empty;
				}
			} else if (child.name.Contains("starsSlot_txt")) {
				slot = getSlotParent(child.gameObject);
				if (Persistence.Instance.GetIntInSlot(keyGameStarted, slot, 0) == 1 ) {
					child.text = getUserStars(slot).ToString();
				} else {
					child.text = string.Empty;
				}
			}
		}
	}

	/// <summary>
	/// Adds up stars over 6 worlds of 10 levels each, with keys from Level_1_1_Stars to
	/// Level_6_10_Stars. Each level is read from the given slot and counts as 0 when missing.
	/// </summary>
	int getUserStars(int nroSlot) {
		int stars = 0;
        int amount = 6;
		for (int i = 0; i < amount; i++) {
			stars += sumaStars(i + 1, nroSlot);
		}

		return stars;
	}

	int sumaStars(int nroWorld, int nroSlot) {
		int stars = 0;
		for (int i = 1; i < 11; i++) {
			string codeName = "Level_" + nroWorld + "_" + i + "_Stars";
			stars += Persistence.Instance.GetIntInSlot(codeName, nroSlot, 0);
		}
		return stars;
	}

	int getSlotParent(GameObject childText) {
		int slot = 0;
		MovieClip[] parenteMcs = childText.GetComponentsInParent<MovieClip>();
		foreach (MovieClip mc in parenteMcs) {
			if (mc.name.Contains("slot_")) { //el nro de slot ya vienen en base 1, no base 0
				// Expects a name shaped like "slot_N_..." with N starting at 1. Since the loop
				// does not stop, the last matching ancestor in the array decides the slot.
				slot = Int32.Parse(mc.name.Substring(mc.name.IndexOf("_") + 1, mc.name.LastIndexOf("_") - mc.name.IndexOf("_") - 1));
				slot--;
			}
		}
		return slot;
	}

	void setTextsForSlot(int clickedSlot) {
        Text[] allChildren = iconsParent.GetComponentsInChildren<Text>();
		int slot = 0;
        foreach (Text child in allChildren)
        {
			if (child.name.Contains("coinsSlot_txt")) {
				slot = getSlotParent(child.gameObject);
				if (clickedSlot == slot) {
					changeSequence(child.gameObject);
					if (Persistence.Instance.GetIntInSlot(keyGameStarted, slot, 0) == 1 ) {
						// Reads money with slot -1, which is not the explicit index used in
						// setUnityTextfields. This comes after SetSlot, so the current slot is
						// expected.
						child.text = Persistence.Instance.GetFloatInSlot("money", -1, 0f).ToString();
					}
				}
			} else if (child.name.Contains("starsSlot_txt")) {
				slot = getSlotParent(child.gameObject);
				if (clickedSlot == slot && Persistence.Instance.GetIntInSlot(keyGameStarted, slot, 0) == 1 ) {
					child.text = getUserStars(slot).ToString();
				}
			}
		}
	}

	void changeSequence(GameObject gameObj) {
		MovieClip infomc;
		Transform[] parents = gameObj.GetComponentsInParent<Transform>();
		foreach (Transform parent in parents) {
			if (parent.name == infoName) {
				parent.gameObject.AddComponent<UIMovieClip>();
				infomc = parent.gameObject.GetComponent<UIMovieClip>().movieClip;
				infomc.setSequence("playing", false, true);
			}
		}
	}

	string keyGameStarted = "gameStarted";
	string iconName = "characterImage";
	string typeName = "typeName";
	string infoName = "info";
	string eraseButtonName = "erase";
	string slotName = "slot";
}
