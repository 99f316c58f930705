/*
 * Runs the fusion screen. On enable it loads the player's gemsona and a second gemsona from
 * Resources into their containers and works out the fused customization. It then picks which of
 * the two instances will later take the fused body: Quartz is preferred over Pearl, and the left
 * side wins a tie. When FusionVideoEnded is called, the OnFusionEnd event runs endGame, which
 * starts the bubble transition. Update polls that transition; once it completes, Update swaps in
 * the fused body, shows the result background and, after timeToWait seconds, loads the runner
 * scene. getRefPositions must run before loadGemsona, and loadGemsona before the customization and
 * animation calls, because each step reads fields the previous one sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GAF.Core;
using UnityEngine;
using UnityEngine.Events;

public class FusionGameManager
	: UIScreenManager
{
	public class MyEventType : UnityEvent {}

	private int contador;
	/// <summary>
	/// Created lazily in AddOnFusionEndCallback; FusionVideoEnded invokes it only when it exists,
	/// so a call before any subscription does nothing.
	/// </summary>
	private MyEventType OnFusionEnd;
	public FusionVideoManager fvmgr;
	
	private string bodyTypeLeft;
	private string bodyTypeRight;
	private GameObject posRefIzq;
	private GameObject posRefDer;
	private GameObject posRefCentro;
	private GameObject leftGemsona;
	/// <summary>
	/// Outside debug mode, or when the inspector holds a value not defined in the enum, Awake
	/// forces this back to FromSlot.
	/// </summary>
	public CustomizationInfo.GemsonaId gemsonaId = CustomizationInfo.GemsonaId.FromSlot;
	private GameObject rightGemsona;
	private GameObject fusionGemsona;
	private List<string> listaSequences;
	private bool gameEnded;
	public GameObject fusionAnimation;
	private MovieClip fusionAnimationMC;
	private bool checkEndTransition;
	private Vector3 posicionRefCentro;

	public GameObject leftGemsonaContainer;
	public GameObject rightGemsonaContainer;
	public GameObject fusionGemsonaContainer;

	public bool keepGemsonaScalesFromPrefabs = true;
	private Vector3 leftGemsonaScaleAtStart;
	private Vector3 rightGemsonaScaleAtStart;
	private Vector3 fusionGemsonaScaleAtStart;

	public GameObject fondoResultadoAnimation;
	private bool once = true;
	/// <summary>
	/// Both stay at -1 until SetDance rolls them for the left gemsona; nextMove can also be
	/// overwritten through setNextMove.
	/// </summary>
	private int nroMove = -1;
	private int nextMove = -1;
	/// <summary>
	/// Substring filter used by getSequences to pick dance sequences out of a clip's sequence IDs.
	/// </summary>
	private string seqName = "move";
	private List<string> itemsCustomizables = new List<string>( new string[] { "uniform", "hair", "weapon", "earth"} );
	private int nivelPos = 0;

	private int currentWorld = 1;
	private int currentLevel = 1;

	public int NextMove
	{
		get { return this.nextMove; }
	}
	public int NroMove
	{
		get { return this.nroMove; }
	}

	private void Awake()
	{
		if (!Config.Instance.DebugMode || !Enum.IsDefined(typeof(CustomizationInfo.GemsonaId), gemsonaId))
			gemsonaId = CustomizationInfo.GemsonaId.FromSlot;

		// The result background stays hidden until Update finishes the bubble transition.
		fondoResultadoAnimation.SetActive(false);
	}

	public override void Start()
	{
		base.Start();
	}

	private CustomizationInfo cInfoLeft;
	private CustomizationInfo cInfoRight;
	private CustomizationInfo cInfoFusion;

	private void OnEnable()
	{
		// Borro cualquier posible persistencia del color seleccionado
		CharacterCustomizationManager.ResetPrevColorId(string.Empty);

		// Obtengo los puntos de referencia para los 2 cuerpos
		getRefPositions();

		// Obtengo el body type del player
		bodyTypeLeft = LevelsDataUtils.GetPlayerBodyType(gemsonaId);
		cInfoLeft = CharacterCustomizationManager.getFromPersistenceOrJson(bodyTypeLeft); 

		// Obtengo el body type de la otra gemsona
		cInfoRight = LevelsDataUtils.GetSecondGemsonaCustomizationInfo(bodyTypeLeft);

		// Calculo la fusion
		cInfoFusion = CustomizationInfo.solveFusion(cInfoLeft, cInfoRight);

		// Scales are captured before loadGemsona reparents the containers, so that loadGemsona and
		// setFusionBody can restore them afterwards.
		leftGemsonaScaleAtStart = leftGemsonaContainer.GetComponent<RectTransform>().localScale;
		rightGemsonaScaleAtStart = rightGemsonaContainer.GetComponent<RectTransform>().localScale;
		fusionGemsonaScaleAtStart = fusionGemsonaContainer.GetComponent<RectTransform>().localScale;

		// Como levanto los GO en tiempo de ejecucion debo destruir cualquier gemsona anterior en el contenedor
		if (leftGemsonaContainer.GetComponentInChildren<MovieClip>() != null)
			GameObject.Destroy(leftGemsonaContainer.GetComponentInChildren<MovieClip>().gameObject);
		if (rightGemsonaContainer.GetComponentInChildren<MovieClip>() != null)
			GameObject.Destroy(rightGemsonaContainer.GetComponentInChildren<MovieClip>().gameObject);
		if (fusionGemsonaContainer.GetComponentInChildren<MovieClip>() != null)
			GameObject.Destroy(fusionGemsonaContainer.GetComponentInChildren<MovieClip>().gameObject);
		
		// Obtengo la secuencia que tengo que cargar de la gemsona restante
		bodyTypeRight = cInfoRight.bodyType;

		print(bodyTypeLeft);
		print(bodyTypeRight);

		// Cargo las gemsonas (compuesta y restante)
		loadGemsona(bodyTypeLeft, "left");
		loadGemsona(bodyTypeRight, "right");
		
		// Desactivo los puntos de referencia de la info de validacion
		posRefDer.SetActive(false);
		// The left and right markers are hidden only after loadGemsona has read their local
		// positions.
		posRefIzq.SetActive(false);

		// calcular posicion del punto de referencia central
		if ( fusionGemsonaContainer.GetComponentInChildren<GemsonaContainerManager>() != null )
		{
			// With positionFlash, the fused body's centre comes from the posRefCentro marker.
			// Otherwise the fusion container is reparented next to the left container, and the
			// video's local position is subtracted from the container's own position. For example,
			// container (100,50,20) minus video (30,10,5) gives (70,40,15), and z is then cleared
			// to give (70,40,0).
			if ( fusionGemsonaContainer.GetComponentInChildren<GemsonaContainerManager>().positionFlash )
			{
				this.posicionRefCentro = posRefCentro.transform.localPosition;
			}
			else
			{
				fusionGemsonaContainer.transform.SetParent( leftGemsonaContainer.transform.parent );
				print( fusionGemsonaContainer.GetComponent<RectTransform>().localPosition );
				// The -= also moves the container itself, not just the stored centre.
				this.posicionRefCentro = fusionGemsonaContainer.GetComponent<RectTransform>().localPosition -= fvmgr.fusionVideo.GetComponent<RectTransform>().localPosition;
				this.posicionRefCentro += new Vector3(0, 0, -this.posicionRefCentro.z);
				
			}
		}
		posRefCentro.SetActive(false);

		// Cargo la animacion de la transicion
		fusionAnimationMC = fusionAnimation.GetComponent<MovieClip>();
		// The bubble clip is parked on frame 1 and hidden until endGame shows it.
		fusionAnimationMC.gotoAndStop(1);
		fusionAnimationMC.gameObject.SetActive(false);

		// Valido el body type del player, si es cuarzo o perla tengo que customizar esa gemsona
		if(bodyTypeLeft == "Quartz" || bodyTypeRight == "Quartz")
		{
			// Determino la gemsona a customizar
			if (bodyTypeLeft == "Quartz")
				fusionGemsona = leftGemsona;
			else
				fusionGemsona= rightGemsona;
		}
		else if(bodyTypeLeft == "Pearl" || bodyTypeRight == "Pearl")
		{
			// Determino la gemsona a customizar
			if (bodyTypeLeft == "Pearl")
				fusionGemsona = leftGemsona;
			else
				fusionGemsona = rightGemsona;
		}
		
		// Each gemsona is first customized with its own info. Whichever one was chosen above as
		// fusionGemsona is re-customized with cInfoFusion in setFusionBody.
		CharacterCustomizationManager.CustomizeFromCustomizationInfo( cInfoLeft, leftGemsona.GetComponent<MovieClip>(), true, null, true );
		CharacterCustomizationManager.CustomizeFromCustomizationInfo( cInfoRight, rightGemsona.GetComponent<MovieClip>(), true, null, true );

		// Suscribo la callback de fin de fusion
		AddOnFusionEndCallback(endGame);

		// Detener baile
		StopGemsonaAnimation();
	}

	/// <summary>
	/// Only the first call does work, because gameEnded blocks any later calls. It starts the
	/// bubble "enter" sequence without looping, switches both gemsonas to FusionJump and raises
	/// checkEndTransition for Update to poll.
	/// </summary>
	private void endGame()
	{
		if (!gameEnded)
		{
			gameEnded = true;

			fusionAnimationMC.gameObject.SetActive(true);
			fusionAnimationMC.setSequence("enter", false);
			fusionAnimationMC.gotoAndPlay(1);

			leftGemsona.GetComponentInChildren<GemsonaScript>().stopDancing();
			leftGemsona.GetComponentInChildren<MovieClip>().setSequence("FusionJump", false);
			rightGemsona.GetComponentInChildren<GemsonaScript>().stopDancing();
			rightGemsona.GetComponentInChildren<MovieClip>().setSequence("FusionJump", false);

			checkEndTransition = true;
		}
	}

	/// <summary>
	/// Hides the gemsona that is not the fusion target. It moves the target's parent container to
	/// posicionRefCentro at z -15 and restores the fusion scale captured in OnEnable. It then
	/// switches the clip to the fused body-type sequence and applies cInfoFusion.
	/// </summary>
	private void setFusionBody()
	{
		if (fusionGemsona == leftGemsona)
			rightGemsona.SetActive(false);
		else
			leftGemsona.SetActive(false);
		// colocar posicion de gemsona
		fusionGemsona.transform.parent.localPosition = new Vector3(this.posicionRefCentro.x, this.posicionRefCentro.y, -15);

		// Cambia el body de la gemsona
		fusionGemsona.GetComponentInChildren<GemsonaScript>().stopDancing();
		fusionGemsona.transform.parent.GetComponent<RectTransform>().localScale = fusionGemsonaScaleAtStart;

		fusionGemsona.GetComponentInChildren<MovieClip>().setSequence(cInfoFusion.bodyType, true, true);
		CharacterCustomizationManager.CustomizeFromCustomizationInfo( cInfoFusion, fusionGemsona.GetComponentInChildren<MovieClip>(), true, null, false );
	}
	
	/// <summary>
	/// Scans every Transform under the fusion video, including the root, and matches markers by
	/// substring. A later match overwrites an earlier one, and a marker that is not found leaves
	/// its field unchanged.
	/// </summary>
	private void getRefPositions()
	{
		Transform[] allComponents = fvmgr.fusionVideo.gameObject.GetComponentsInChildren<Transform>();
	
		foreach (Transform child in allComponents)
		{
			if (child.name.Contains("posRefIzq"))
				posRefIzq = child.gameObject;
			else if (child.name.Contains("posRefDer"))
				posRefDer = child.gameObject;
			else if (child.name.Contains("posRefCentro"))
				posRefCentro = child.gameObject;
		}
	}
	
	/// <summary>
	/// Instantiates the "FusionDancing" prefab for the body type, for example "FusionDancingPearl".
	/// Both containers are reparented under the video's first child on every call. The left
	/// instance is mirrored with a negative x scale: prefab scale (0.8,0.8,1) becomes (-0.8,0.8,1)
	/// on the left and stays (0.8,0.8,1) on the right.
	/// </summary>
	private void loadGemsona(string bodyTypeString, string pos)
	{
		// Instancio la gemsona que no posee
		GameObject go = Instantiate (Resources.Load("FusionDancing"+bodyTypeString, typeof(GameObject))) as GameObject;
		var goGemsonaRectTransform = go.GetComponent<RectTransform>();
		var goGemsonaInitialScale = goGemsonaRectTransform.localScale;

		leftGemsonaContainer.transform.SetParent(fvmgr.fusionVideo.transform.GetChild(0));
		rightGemsonaContainer.transform.SetParent(fvmgr.fusionVideo.transform.GetChild(0));
		go.transform.SetParent(fvmgr.fusionVideo.transform.GetChild(0));
		goGemsonaRectTransform.pivot = new Vector2(0.0f, 1.0f);
		goGemsonaRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
		goGemsonaRectTransform.anchorMax = new Vector2(0.5f, 0.5f);

		Debug.Log("Gemsona "+go.name+" - Scale: "+goGemsonaRectTransform.localScale+" - goGemsonaInitialScale: "+goGemsonaInitialScale);

		// La dejo en la posicion que le corresponda 
		if ( pos == "left" )
		{
			go.transform.SetParent(leftGemsonaContainer.transform);
			goGemsonaRectTransform.pivot = new Vector2(0.0f, 1.0f);
			goGemsonaRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			goGemsonaRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			leftGemsona = go;
			// With positionFlash, the instance is first placed on the marker. The container then
			// copies that position, and the instance is zeroed inside it, so the container ends up
			// carrying the offset.
			if ( leftGemsonaContainer.GetComponent<GemsonaContainerManager>().positionFlash == true )
				goGemsonaRectTransform.localPosition = new Vector3( posRefIzq.transform.localPosition.x, posRefIzq.transform.localPosition.y, 0 );

			if (keepGemsonaScalesFromPrefabs)
				goGemsonaRectTransform.localScale = new Vector3(-Mathf.Abs(goGemsonaInitialScale.x), goGemsonaInitialScale.y, goGemsonaInitialScale.z);
			else
				go.transform.localScale = new Vector3(-1, 1, 1);
			if ( leftGemsonaContainer.GetComponent<GemsonaContainerManager>().positionFlash == true )
				leftGemsonaContainer.GetComponent<RectTransform>().localPosition = go.GetComponent<RectTransform>().localPosition;
			else
			{
				// Without positionFlash, the container is shifted by the video's local position
				// and its z is cleared, just as for the fusion container in OnEnable.
				leftGemsonaContainer.GetComponent<RectTransform>().localPosition -=fvmgr.fusionVideo.GetComponent<RectTransform>().localPosition;
				leftGemsonaContainer.GetComponent<RectTransform>().localPosition += new Vector3(0, 0, -leftGemsonaContainer.GetComponent<RectTransform>().localPosition.z);
			}
			go.transform.localPosition = Vector3.zero;
		}
		else if ( pos == "right" )
		{
			go.transform.SetParent(rightGemsonaContainer.transform);
			goGemsonaRectTransform.pivot = new Vector2(0.0f, 1.0f);
			goGemsonaRectTransform.anchorMin = new Vector2(0.5f, 0.5f);
			goGemsonaRectTransform.anchorMax = new Vector2(0.5f, 0.5f);
			rightGemsona = go;
			if ( rightGemsonaContainer.GetComponent<GemsonaContainerManager>().positionFlash == true )
				goGemsonaRectTransform.localPosition = new Vector3( posRefDer.transform.localPosition.x, posRefDer.transform.localPosition.y, 0 );

			if (keepGemsonaScalesFromPrefabs)
				goGemsonaRectTransform.localScale = new Vector3(Mathf.Abs(goGemsonaInitialScale.x), goGemsonaInitialScale.y, goGemsonaInitialScale.z);
			else
				go.transform.localScale = new Vector3(1, 1, 1);
			if ( rightGemsonaContainer.GetComponent<GemsonaContainerManager>().positionFlash == true )
				rightGemsonaContainer.GetComponent<RectTransform>().localPosition = go.GetComponent<RectTransform>().localPosition;
			else
			{
				rightGemsonaContainer.GetComponent<RectTransform>().localPosition -= fvmgr.fusionVideo.GetComponent<RectTransform>().localPosition;
				rightGemsonaContainer.GetComponent<RectTransform>().localPosition += new Vector3(0, 0, -rightGemsonaContainer.GetComponent<RectTransform>().localPosition.z);
			}
			go.transform.localPosition = Vector3.zero;

			// This idle setup for the right gemsona is repeated for both sides at the end of the
			// method.
			rightGemsona.GetComponentInChildren<GAFBakedMovieClip>().gotoAndStop(1);
			rightGemsona.GetComponentInChildren<GAFBakedMovieClip>().setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
			rightGemsona.GetComponentInChildren<GAFBakedMovieClip>().setSequence("idle", true);
		}

		// Reparenting can change the containers' local scale, so the values captured in OnEnable
		// are written back here.
		leftGemsonaContainer.GetComponent<RectTransform>().localScale = this.leftGemsonaScaleAtStart;
		rightGemsonaContainer.GetComponent<RectTransform>().localScale = this.rightGemsonaScaleAtStart;

		// The GemsonaScript added here is what getSequences and SetDance later fetch with
		// GetComponent, so StartGemsonaAnimation must follow loadGemsona.
		go.AddComponent<GemsonaScript>().setFusionGameManager(this);

		go.GetComponentInChildren<GAFBakedMovieClip>().gotoAndStop(1);
		go.GetComponentInChildren<GAFBakedMovieClip>().setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
		go.GetComponentInChildren<GAFBakedMovieClip>().setSequence("idle", true);
		GameObjectUtils.SetLayer(go, "Default", true);
	}

	/// <summary>
	/// Entry point for the end of the fusion video; it runs every listener added through
	/// AddOnFusionEndCallback, including endGame.
	/// </summary>
	public void FusionVideoEnded()
	{
		Debug.Log("FusionVideoEnded!");
		if (OnFusionEnd != null) OnFusionEnd.Invoke();
	}

	public void EnableFusionVideoManager()
	{
		gameObject.transform.parent.gameObject.SetActive(true);
	}

	/// <summary>
	/// Each OnEnable adds endGame again, so a re-enabled screen invokes it once per subscription;
	/// the gameEnded flag absorbs the extra calls.
	/// </summary>
	public void AddOnFusionEndCallback(UnityAction call)
	{ 
		if (OnFusionEnd == null) OnFusionEnd = new MyEventType();
		OnFusionEnd.AddListener(call);
	}

	/// <summary>
	/// Freezes both clips on their current frame; only the left clip is also switched to the idle
	/// sequence, without looping.
	/// </summary>
	public void StopGemsonaAnimation()
	{
		var movieClip = leftGemsona.GetComponentInChildren<MovieClip>();
		movieClip.gotoAndStop(movieClip.currentFrame());
		movieClip.setSequence("idle", false, false);
		
		movieClip = rightGemsona.GetComponentInChildren<MovieClip>();
		movieClip.gotoAndStop(movieClip.currentFrame());
	}

	/// <summary>
	/// The left gemsona gets random move indices and the right does not; both are then told to
	/// start dancing.
	/// </summary>
	public void StartGemsonaAnimation()
	{
		getSequences(leftGemsona, 1);
		getSequences(rightGemsona, 2);
		
		SetDance(leftGemsona, true);
		SetDance(rightGemsona, false);
	}

	/// <summary>
	/// Keeps only sequence IDs containing seqName, such as "move1" or "move2". The field list is
	/// rebuilt on each call, so after StartGemsonaAnimation it refers to the right gemsona's list,
	/// while the left script keeps the earlier list.
	/// </summary>
	private void getSequences(GameObject gemGameObject, int nroGemsona)
	{
		GAFBakedMovieClip gemGafMC = gemGameObject.GetComponentInChildren<GAFBakedMovieClip>();
		String[] listaSequencesArray = gemGafMC.asset.getSequenceIDs(gemGafMC.timelineID);
		this.listaSequences = new List<string>();
	
		foreach (string seq in listaSequencesArray)
		{
			if (seq.Contains(seqName))
				listaSequences.Add(seq);
		}

		GemsonaScript gemScript = gemGameObject.GetComponent<GemsonaScript>();
		gemScript.setGemsona(gemGafMC);
		gemScript.setNroGemsona(nroGemsona);
		gemScript.setDanceSequences(listaSequences);
	}

	private void SetDance(GameObject gemsonaGameObj, bool selectRandom)
	{
		// Obtengo el script de la gemsona
		GemsonaScript gemScript = gemsonaGameObj.GetComponent<GemsonaScript>();

		if (selectRandom)
		{
			// Unity's integer Random.Range excludes the maximum, so with 4 sequences it yields 0
			// to 3; with 0 sequences it returns 0.
			nroMove = UnityEngine.Random.Range(0, gemScript.DanceSequences.Count );

			nextMove = UnityEngine.Random.Range(0, gemScript.DanceSequences.Count );
		}
	
		gemScript.startDancing();
	}

	public void setNextMove(int nextMove)
	{
		this.nextMove = nextMove;
	}

	public override void Update ()
	{
		base.Update();

		// Polled every frame until the bubble's current sequence reports completion.
		if ( checkEndTransition )
		{
			// La animacion de la burbuja est terminada ?
			if ( fusionAnimationMC.isCurrentSequenceComplete )
			{
				hideHUD();

				// Cambiamos el body
				setFusionBody();
				
				// The "exit" sequence plays after the body swap, so the bubble reveals the fused
				// gemsona.
				fusionAnimationMC.setSequence("exit", false);
			
				fondoResultadoAnimation.SetActive(true);
			
				// Clearing the flag ensures the scene-change coroutine starts only once.
				checkEndTransition = false;

				StartCoroutine(CallNextLevel(timeToWait));
			}
		}
	}

	/// <summary>
	/// Seconds between the reveal of the fused body and loading the runner scene.
	/// </summary>
	public float timeToWait = 2f;

	private void hideHUD()
	{
		// Looks up the rhythm meter by tag and hides it before the fused body is shown.
		GameObject rhythmMeter = GameObject.FindGameObjectWithTag("RhythmMeter");
		rhythmMeter.SetActive(false);
	}

	/// <summary>
	/// Waits the given seconds, then loads the runner scene returned by LevelsDataUtils.
	/// </summary>
	private IEnumerator CallNextLevel( float timeInSeconds )
	{
		yield return new WaitForSeconds(timeInSeconds);
		
		string runnerLevelSceneName = LevelsDataUtils.GetRunnerLevelSceneName();
		LoadLevelAsyncSinFondo(runnerLevelSceneName);
	}
}
