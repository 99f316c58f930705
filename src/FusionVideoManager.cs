/*
 * Runs one rhythm level over a GAF animation. At load it steps through every frame of fusionVideo.
 * Each appearance of a marker clip (names containing ft1, ft2, ss1, ss2, fh1 or fh2) becomes a
 * cloned ActionMC cue on the actions canvas, and each toggle of the camera_frame marker is
 * recorded as a CameraRect. After a tutorial or a ready-go intro, StartGame plays the level music,
 * and Update keeps the animation on the audio's frame, enables cues as their StartFrame arrives,
 * and judges touches and clicks against each cue's beat window. Hits and misses move a 0–100
 * rhythm meter; at zero the level stops and reloads, and at the end of the sequence the totals and
 * the meter are saved.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class FusionVideoManager : MonoBehaviour 
{
#region Attributes

	/// <summary>
	/// Matched as substrings of GAF clip names in setDictionary, so a clip named e.g. "fh1_a" also
	/// counts; the parent of each matched clip becomes a marker key.
	/// </summary>
	private string[] actionNames = { "ft1", "ft2", "ss1", "ss2", "fh1", "fh2" };
	/// <summary>
	/// Milliseconds subtracted from the audio position in Update; Awake sets it to 300, so the
	/// first 300 ms of music map to a negative position.
	/// </summary>
	private int audioLatencyOffset;

	public GameObject actionsContainer;//guarda las cosas que se van a ver
	public MovieClip fusionVideo;//guarda las acciones y los frames en los que suceden
	/// <summary>
	/// Optional clip kept on the same frame as fusionVideo wherever fusionVideo is moved; every use
	/// checks it for null.
	/// </summary>
	public MovieClip caminosAcciones;
	private GAF.Core.GAFMovieClip fusionVideoGAFMC;
	/// <summary>
	/// Frame count of the main GAF clip; getAllActions scans frames 0 to totalFrames-1.
	/// </summary>
	private uint totalFrames;
	public static uint frameActual = 0;
	public Camera cameraMain;
	/// <summary>
	/// Maps each marker object to whether its MeshRenderer was enabled on the previously scanned
	/// frame; getAllActions finds appearances and disappearances by comparing against it.
	/// </summary>
	private Dictionary<GameObject, bool> prevFrameDictionary;
	/// <summary>
	/// Hold cues whose start has been seen during the scan but whose end has not; keyed by marker,
	/// so fh1 and fh2 can overlap.
	/// </summary>
	private Dictionary<GameObject, ActionMC> holdActionsInitializing;
	/// <summary>
	/// All cue instances, sorted by StartFrame in Start; Update relies on that order when it walks
	/// nextAction forward.
	/// </summary>
	private List<ActionMC> actions = new List<ActionMC>();
	private bool isPlaying;
	private List<TouchClass> touchesList = new List<TouchClass>();
	/// <summary>
	/// Camera marker toggles in frame order; the first entry is always a show and entries then
	/// alternate between hide and show.
	/// </summary>
	private List<CameraRect> cameraRectList = new List<CameraRect>();
	/// <summary>
	/// Index into actions of the next cue to enable.
	/// </summary>
	private int nextAction;
	/// <summary>
	/// Hit radius in inches (pixel distance divided by Screen.dpi) for taps and holds;
	/// distanciaSwipe is the narrower radius used for swipes.
	/// </summary>
	public float distancia = 100;	
	public float distanciaSwipe = 3;	
	private float dpi;

	[Header("Holds")]
	public Canvas canvas;
	public Canvas canvasActions;
	public GameObject actionsCanvasContainer;
	private float blinkTime;
	private bool blink;

	private bool gameStarted = false;

	public FusionGameManager fgMgr;
	private AudioSource levelAudioSource;//guarda la musica
	private float invFreqToMs;//transformar los samples en mili seg.
	/// <summary>
	/// Music position in ms minus audioLatencyOffset, written each Update while the game runs.
	/// </summary>
	public static float currentAudioPositionMs;
	/// <summary>
	/// Hit and miss totals; as statics they keep their values across the scene reload done by
	/// RestartGame.
	/// </summary>
	public static int cantAccionesRight;
	public static int cantAccionesWrong;
	public static int cantAcciones;

	private bool keyDown;

	private GameObject camera_frame;
	private MeshRenderer camera_frameMoving;
	private bool getAllCameraMovements = true;
	private string cameraFrameName = "camera_frame";
	/// <summary>
	/// Renderer state of camera_frame that triggers the next CameraRect; starting at true makes the
	/// first record the first frame on which the marker shows.
	/// </summary>
	private bool lastState = true;
	/// <summary>
	/// Index into cameraRectList of the next hide toggle Update waits for.
	/// </summary>
	private int contCameraFrame;
	private Vector3 targetPos;
	private Vector3 startPos;
	/// <summary>
	/// Reference layout size; camera rect sizes are stored as fractions of it and scaled back in
	/// Update.
	/// </summary>
	private int anchoScreen = 1024;
	private int alturaScreen = 768;
	private Vector2 targetSize;
	private Vector2 startReferenceResolution;
	/// <summary>
	/// Length and audio start time of the current zoom, with t as its 0..1 progress; while
	/// zoomDurationMs is 0 no zoom is applied.
	/// </summary>
	private float zoomDurationMs;
	private float zoomStartMs;
	private float t;
	/// <summary>
	/// Cleared once no further pair of camera toggles remains.
	/// </summary>
	private bool cameraFrameCheck = true;

	public bool exitToLevelSelectorAfterComplete = true;
	public bool continueRunnerAfterComplete = true;
	public bool enableWrongInputWithoutActionsOnScreen = true;
	private bool gameEnded;

	public FusionGameConfig fusionGameConfig;

	[Tutorial]
	public float timeToWait = 5;
	private float rhythmMeterPct = 50.0f;

	public float RhythmMeterPct {
		get
		{
			return rhythmMeterPct;
		}

		set
		{
			// Clamps to 0..100, e.g. 104 is stored as 100 and -3 as 0; every meter change goes
			// through this setter.
			rhythmMeterPct = value <= 0 ? 0 : value >= 100 ? 100 : value;
		}
	}

	private AudioClip audioFeedbackRight;
	private AudioClip audioFeedbackWrong;

	private GameObject rhythmMeter;
	
	private AudioSource audioSource;
	#endregion

	#region Unity Methods

	/// <summary>
	/// Runs before Start, so actionsContainer exists when Start scans it, and readyGo stays hidden
	/// until the intro shows it.
	/// </summary>
	void Awake()
	{
		audioLatencyOffset = 300;
		audioFeedbackRight = Resources.Load<AudioClip>("Sounds/feedback_tap");
		audioFeedbackWrong = Resources.Load<AudioClip>("Sounds/feedback_wrong");
		audioSource = GetComponent<AudioSource>();
		if(audioSource == null)
		{
			audioSource = gameObject.AddComponent<AudioSource>();
		}

		rhythmMeter = GameObject.FindWithTag ("RhythmMeter");
		// Cue templates come from this instantiated FusionActions prefab; createAction clones its
		// children by name.
		actionsContainer = Instantiate(Resources.Load("FusionActions", typeof(GameObject))) as GameObject;
		readyGo.SetActive (false);
	}

	void Start()
	{
		targetPos = new Vector3(anchoScreen / -2, alturaScreen / 2, 0);

		dpi = Screen.dpi;
		fusionVideoGAFMC = fusionVideo.GetComponentInChildren<GAF.Core.GAFMovieClip>();
		totalFrames = fusionVideoGAFMC.getFramesCount();
		prevFrameDictionary = new Dictionary<GameObject, bool>();
		holdActionsInitializing = new Dictionary<GameObject, ActionMC>();
		// Order matters: templates stop autoplaying before any clone is made, markers are
		// collected before the scan, camera_frame is found before getAllActions reads it, and
		// markers are hidden and cues sorted only after the scan.
		disablePlayMovieclips();
		setDictionary();//get all gameObjets that start with fh, ft , ss
		getCameraFrame();
		setLayerForActions();
		getAllActions();
		desactivarKeys();
		actionsContainer.SetActive(false);
		sortByFrameStart();
		isPlaying = true;

		// Hides the camera marker during play; Update keeps it hidden.
		camera_frame.GetComponent<MeshRenderer>().enabled = false;

		fusionVideoGAFMC.stop ();
		if(caminosAcciones != null)
		{
			caminosAcciones.gotoAndStop (1);
		}

		// Startup continues in the coroutine; the meter and the wrap mode below are set in this
		// same frame, before its first wait ends.
		StartCoroutine (PrepareAndStartLevel ());

		RhythmMeterPct = fusionGameConfig.startingRhythmMeterPct;

		// Plays the sequence once instead of looping.
		fusionVideoGAFMC.settings.wrapMode = GAFInternal.Core.GAFWrapMode.Once;
	}

	/// <summary>
	/// With a FusionTutorial in the scene, waits frame by frame until it reports complete, then
	/// starts through DoOnComplete; otherwise shows ready-go after 0.6 s and starts 4 s later.
	/// </summary>
	IEnumerator PrepareAndStartLevel()
	{
		Debug.Log ("PrepareAndStartLevel");

		FusionTutorial tutorial = FindObjectOfType<FusionTutorial> ();
		if (tutorial != null) 
		{
			tutorial.Initialize ();

			while (!tutorial.IsComplete()) {
				yield return null;
			}

			tutorial.OnComplete ();

			StartCoroutine (DoOnComplete ());
		} 
		else 
		{
			yield return new WaitForSeconds (0.6f);
			readyGo.SetActive (true);
			readyGo.GetComponent<MovieClip> ().setSequence ("default", false, false);
			yield return new WaitForSeconds (4f);
			StartGame ();
		}
	}

	/// <summary>
	/// Same ready-go intro as the path without a tutorial, but after 0.5 s.
	/// </summary>
	IEnumerator DoOnComplete()
	{				
		yield return new WaitForSeconds (0.5f);
		readyGo.SetActive (true);
		readyGo.GetComponent<MovieClip> ().setSequence ("default", false, false);
		yield return new WaitForSeconds (4f);
		StartGame ();
	}

	private IEnumerator CallStartGame(float timeInSeconds)
	{
		yield return new WaitForSeconds(timeInSeconds);
		StartGame();
	}

	/// <summary>
	/// Reloads the scene 5 s after it is started.
	/// </summary>
	private IEnumerator routineRestartGame()
	{
		yield return new WaitForSeconds(5f);
		RestartGame();
	}

	/// <summary>
	/// Hides every marker object so that only the cloned cues are seen.
	/// </summary>
	private void desactivarKeys()
	{
		foreach(GameObject k in prevFrameDictionary.Keys)
		{
			k.SetActive(false);
		}
	}
#endregion

	void disablePlayMovieclips()
	{
		MovieClip[] mc = actionsContainer.GetComponentsInChildren<MovieClip>();
		foreach(MovieClip g in mc)
		{
			g.DontPlayAutomatically();
		}
	}

	/// <summary>
	/// Among children named camera_frame, one whose renderer is enabled now becomes camera_frame
	/// and one that is disabled becomes camera_frameMoving; with several of a kind, the last one
	/// wins.
	/// </summary>
	void getCameraFrame()
	{
		Transform[] keys = fusionVideo.GetComponentsInChildren<Transform>();
		foreach(Transform key in keys)
		{
			if(key.name == cameraFrameName)
			{
				if(key.gameObject.GetComponent<MeshRenderer>().enabled)
				{
					camera_frame = key.gameObject;
				}
				else
				{
					camera_frameMoving = key.gameObject.GetComponent<MeshRenderer>();
				}
				
			}
		}
		print("camera_frame: " + camera_frame + " - scale: " + camera_frame.transform.localScale.x);
		print("camera_frameMoving: " + camera_frameMoving + " - scale: " + camera_frameMoving.transform.localScale.x);
	}

	/// <summary>
	/// Each key starts as not visible, so a marker already shown on frame 0 counts as an
	/// appearance.
	/// </summary>
	void setDictionary()
	{
		GAF.Core.GAFMovieClip[] mc_s = fusionVideo.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
		foreach(GAF.Core.GAFMovieClip mc in mc_s)
		{
			foreach(string s in actionNames)
			{
				if(mc.name.Contains(s))
				{
					prevFrameDictionary.Add(mc.transform.parent.gameObject, false);
				}
			}
		}
	}

	#region GetAllActions
	/// <summary>
	/// Seeks fusionVideo (and caminosAcciones) to each frame in turn and reads the renderer states
	/// after the seek to find the frames where markers appear and disappear.
	/// </summary>
	void getAllActions()
	{
		List<GameObject> ListOfKeys = new List<GameObject>(prevFrameDictionary.Keys);
		for(uint i=0 ; i<totalFrames ; i++)
		{
			fusionVideo.gotoAndPlay(i);
			if(caminosAcciones != null)
			{
				caminosAcciones.gotoAndPlay(i);
			}
			
			if(getAllCameraMovements)
			{
				// Records a rect each time the marker's state equals lastState, then flips
				// lastState, so each show and each hide is recorded once.
				if(lastState == camera_frame.GetComponent<MeshRenderer>().enabled)
				{
					lastState = !lastState;//Cambio el valor de la variable para que no entre en el if de nuevo
					CameraRect cr = new CameraRect();
					cameraRectList.Add(cr);
					cr.nroFrameChange = i;
					// Frame to ms at 30 fps in integer math, e.g. frame 45 gives 1500 and frame 31
					// gives 1033.
					cr.msPosition = (i*1000)/30;
					// Stored as fractions of 1024x768, e.g. a 512x384 marker gives (0.5, 0.5).
					cr.sizeCameraRect = new Vector3(camera_frame.transform.localScale.x/anchoScreen, camera_frame.transform.localScale.y/alturaScreen, 1);
					cr.posCameraRect = new Vector3(camera_frame.transform.localPosition.x, camera_frame.transform.localPosition.y, fusionVideo.transform.position.z);
					cr.valorCameraRect = camera_frame.GetComponent<MeshRenderer>().enabled;
				}
			}
			
			foreach(GameObject go in ListOfKeys)
			{
				bool prevValue = prevFrameDictionary[go];//obtengo el valor del frame anterior

				bool currentState = go.GetComponent<MeshRenderer>().enabled;

				// Appearance: the marker became visible on frame i, which becomes the cue's beat
				// frame.
				if(!prevValue && currentState)
				{	
					if(go.name == "fh1" || go.name == "fh2")
					{
						ActionMC holdActionStart = createAction(go.name, go.transform.localPosition, go.transform.eulerAngles, i, go.transform.localScale, go.transform.position);
						holdActionsInitializing.Add(go, holdActionStart);
						holdActionsInitializing[go].setHoldStart(i);
					}


					else
					{
						createAction(go.name, go.transform.localPosition, go.transform.eulerAngles, i, go.transform.localScale, go.transform.position);
					}
				}
				else if(prevValue && !currentState)
				{
					if(go.name == "fh1" || go.name == "fh2")
					{
						bool useDefaultLenghtHold = true;
						// With this flag true, a hold always ends 37 frames after it starts, e.g.
						// a start of 120 ends at 157; the marker's own last frame (i-1) is
						// ignored.
						if(useDefaultLenghtHold)
						{
							//use the default value of frames
							uint defaultLenghtHoldInFrames = 37;
							holdActionsInitializing[go].setHoldEnd(holdActionsInitializing[go].HoldStart + defaultLenghtHoldInFrames);
						}
						else
						{
							//use the end of the target mc 
							holdActionsInitializing[go].setHoldEnd(i - 1);
						}

						holdActionsInitializing[go].setIsHoldAction(true);
						holdActionsInitializing[go].calculateStartEndHold();
						// Removing the entry lets the same marker start a new hold later.
						holdActionsInitializing.Remove(go);

					}
				}
				prevFrameDictionary[go] = currentState;//guardo el valor para luego pasarlo al anterior
			}
		}

		if(getAllCameraMovements)
		{
			for(int i=0 ; i<cameraRectList.Count; i++)
			{
				// Only index 0 is tested, so contCameraFrame becomes 1 whenever the list is
				// non-empty, pointing Update at the first hide toggle.
				if(i==0 && cameraRectList[i].valorCameraRect)
				{
					contCameraFrame++;
				}
			}
		}
	}
	#endregion

	#region CreationActions
	/// <summary>
	/// Clones each template in actionsContainer whose name equals actionName; every clone is added
	/// to actions, and the last one is returned, or null if none match.
	/// </summary>
	ActionMC createAction(string actionName, Vector3 posicion, Vector3 rotacion, uint nroFrame, Vector3 scale, Vector3 posWorld)
	{
		MovieClip[] mc = actionsContainer.GetComponentsInChildren<MovieClip>();
		GameObject go;
		ActionMC action = null;
		foreach(MovieClip m in mc)
		{
			if(m.name == actionName)
			{
				go = Instantiate(m.gameObject);
				go.transform.SetParent(actionsCanvasContainer.transform);
				// A top-left pivot makes the marker's local position place the clone's top-left
				// corner.
				go.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
				go.transform.localScale = new Vector3(1, 1, 1);
				go.transform.localPosition = posicion;
				go.transform.eulerAngles = rotacion;

				// Scaling by -1 on both axes equals a 180° turn, so a doubly mirrored marker is
				// shown as a rotated cue at normal scale.
				if(scale.x == -1 && scale.y == -1)
				{
					go.transform.eulerAngles += new Vector3(0, 0, 180);
					rotacion += new Vector3(0, 0, 180);
				}
				go.transform.localPosition = new Vector3(posicion.x, posicion.y, 0);
				go.name = actionName;
				actions.Add(go.GetComponent<ActionMC>());
				action = go.GetComponent<ActionMC>();
				action.setBeatFrame(nroFrame);
				action.calculateStartFrame();
				action.setPosition(posicion);
				action.setPosicionWorld(posWorld);
				action.setMC(go.GetComponent<MovieClip>());
				action.setRotacion(rotacion);
				GAF.Objects.GAFObject gafObject = action.GetComponentInChildren<GAF.Objects.GAFObject>();
				GAF.Core.GAFMovieClip gafmc = action.GetComponentInChildren<GAF.Core.GAFMovieClip>();
				List<GAFInternal.Data.GAFSequenceData> list = gafObject.serializedProperties.clip.asset.getSequences(gafmc.timelineID);
				foreach(GAFInternal.Data.GAFSequenceData seq in list)
				{
					if(seq.name == "right")
					{
						// The cue is given the end frame of its clip's "right" sequence.
						action.setRightFrameEnd(seq.endFrame);
					}
				}
				// Taps and swipes get their end from the beat frame here; holds instead get a
				// reference to this manager.
				if(!actionName.Contains("fh"))
				{
					action.calculateEnd (nroFrame);
				}
				else
				{
					action.setFusionVideoManager (this.gameObject.GetComponent<FusionVideoManager>());
				}

				// Swipe cues are those whose names contain "ss" or "Swipe"; userInput scores them
				// only for a swipe in the matching direction.
				if(actionName.Contains("ss") || actionName.Contains("Swipe"))
				{
					action.setIsSwipe(true);
				}
				action.Mc.DisableOnAwake();
			}
		}
		return action;
	}
	#endregion

	#region SortAction
	/// <summary>
	/// List.Sort is not stable, so cues with equal StartFrame may end up in either order.
	/// </summary>
	void sortByFrameStart()
	{
		actions.Sort(delegate(ActionMC a, ActionMC b)
		{
			return a.StartFrame.CompareTo(b.StartFrame);
		});
	}
	#endregion

	#region Enable action
	/// <summary>
	/// Shows cue nroAction and arms its checks: holds play "enter" and watch for their end, while
	/// other cues start their tolerance and end checks and record where the enter sequence ends.
	/// </summary>
	void enableAction(int nroAction)
	{
		if(actions[nroAction].Mc.name == "fh1" || actions[nroAction].Mc.name == "fh2")
		{
			actions[nroAction].Mc.enableMovieClip();//comportamiento para MovieClips
			actions[nroAction].Mc.setSequence("enter", false);
			actions[nroAction].setCheckingHoldEnd(true);
			actions[nroAction].setIsShowing(true);
		}
		else
		{
			actions[nroAction].Mc.enableMovieClip();//comportamiento para MovieClips
			actions[nroAction].setCheckingTolerance(true);
			actions[nroAction].setCheckingEnd(true);
			actions[nroAction].ShowEnterAnimation();
			GAF.Core.GAFMovieClip gafmc = actions[nroAction].Mc.GetComponentInChildren<GAF.Core.GAFMovieClip>();
			actions[nroAction].setEnterFrameEnd(gafmc.currentSequence.endFrame);
		}

		uint nroFrameActual = fusionVideoGAFMC.currentFrameNumber;
		uint actionStartFrame = actions[nroAction].StartFrame;
		// Catch-up when a cue is enabled late, e.g. video at frame 105 with StartFrame 100 starts
		// the cue's clip at frame 6 instead of 1.
		if(nroFrameActual > actionStartFrame)
		{
			uint diffNumFrames = nroFrameActual - actionStartFrame;
			actions[nroAction].Mc.gotoAndPlay(1 + diffNumFrames);
		}
	}
	#endregion

	#region checkFrames
	bool checkFrames(uint nextStartFrame)
	{
		if(frameActual >= nextStartFrame)
		{
			return true;
		}
		return false;
	}
	#endregion

	#region evaluateInput
	/// <summary>
	/// Builds per-finger gesture state each frame and calls userInput for each finished tap or
	/// recognised swipe.
	/// </summary>
	void evaluateInput()
	{
		// With no touches left the list is cleared. Entries are kept by finger (nroTouch is the
		// fingerId), as a finger's touch index changes when an earlier finger lifts.
		if(Input.touchCount == 0 && touchesList.Count > 0)
		{
			touchesList = new List<TouchClass>();
		}
		for(int n=0 ; n<Input.touchCount ; n++)
		{
			Touch touch = Input.GetTouch(n);
			int i = touchesList.FindIndex(e => e.nroTouch == touch.fingerId);
			// A finger already down when the game started gets an entry too.
			if(i < 0)
			{
				touchesList.Add(new TouchClass());
				i = touchesList.Count - 1;
				touchesList[i].nroTouch = touch.fingerId;
			}
			switch(touch.phase)
			{
				case TouchPhase.Began:
				{
					// A new press replaces the finger's entry, which clears any flags left from
					// its last gesture.
					TouchClass t = new TouchClass();
					touchesList[i] = t;
					touchesList[i].nroTouch = touch.fingerId;
					touchesList[i].touchActive = true;
					touchesList[i].couldBeSwipe = true;
					touchesList[i].isSwipe = touchesList[i].isPress = touchesList[i].swipeRight = touchesList[i].swipeDown = touchesList[i].swipeLeft = touchesList[i].swipeUp = false;
					touchesList[i].startPos = touch.position;
					touchesList[i].startTime = Time.time;
					touchesList[i].isDown = true;
					touchesList[i].stationaryTimeToSwipeLeft = touchesList[i].maxStationaryTimeToSwipe;
					break;
				}
				case TouchPhase.Moved:
				{
					touchesList[i].direction = touch.position - touchesList[i].startPos;
					touchesList[i].distancia = Vector2.Distance(touch.position, touchesList[i].startPos);
					// A swipe is decided while the finger still moves, as soon as it is
					// minSwipeDist from its start; the larger axis picks the direction, and a tie
					// counts as vertical.
					if(touchesList[i].distancia >= touchesList[i].minSwipeDist)
					{
						touchesList[i].isDown = false;
						if(Mathf.Abs(touchesList[i].direction.x) > Mathf.Abs(touchesList[i].direction.y))
						{
							if(touchesList[i].direction.x>0)
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeRight = true;
							}
							else
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeLeft = true;
							}
						}
						else
						{
							if(touchesList[i].direction.y>0)
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeUp = true;
							}
							else
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeDown = true;
							}
						}
					}
					break;
				}
				case TouchPhase.Stationary:
				{
					// Counts down while the finger rests; at zero the touch is marked down again.
					touchesList[i].stationaryTimeToSwipeLeft -= Time.deltaTime;
					if(touchesList[i].stationaryTimeToSwipeLeft <= 0)
					{
						touchesList[i].isDown = true;
					}
					break;
				}
				case TouchPhase.Ended:
				{
					touchesList[i].direction = touch.position - touchesList[i].startPos;
					touchesList[i].distancia = Vector2.Distance(touch.position, touchesList[i].startPos);
					touchesList[i].isDown = false;
					// On release, a short move is a tap (isPress); a longer one is classified as
					// in Moved.
					if(touchesList[i].distancia >= touchesList[i].minSwipeDist)
					{
						if(Mathf.Abs(touchesList[i].direction.x) > Mathf.Abs(touchesList[i].direction.y))
						{
							if(touchesList[i].direction.x>0)
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeRight = true;
							}
							else
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeLeft = true;
							}
						}
						else
						{
							if(touchesList[i].direction.y>0)
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeUp = true;
							}
							else
							{
								touchesList[i].isSwipe = true;
								touchesList[i].swipeDown = true;
							}
						}
					}
					else
					{
						touchesList[i].isPress = true;
					}

					break;
				}
			}
			touchesList[i].currentPos = touch.position;
			// Flags are checked in the order press, up, right, down, left; only the first one set
			// is sent, then ResetFlags runs.
			if(touchesList[i].touchActive)
			{
				if(touchesList[i].isPress)
				{
					userInput(touch.position, touchesList[i]);
					touchesList[i].ResetFlags();
				}else if(touchesList[i].swipeUp)
				{
					touchesList[i].orientacion = "up";
					userInput(touch.position, touchesList[i]);
					touchesList[i].ResetFlags();
				}else if(touchesList[i].swipeRight)
				{
					touchesList[i].orientacion = "right";
					userInput(touch.position, touchesList[i]);
					touchesList[i].ResetFlags();
				}else if(touchesList[i].swipeDown)
				{
					touchesList[i].orientacion = "down";
					userInput(touch.position, touchesList[i]);
					touchesList[i].ResetFlags();
				}else if(touchesList[i].swipeLeft)
				{
					touchesList[i].orientacion = "left";
					userInput(touch.position, touchesList[i]);
					touchesList[i].ResetFlags();
				}
			}
		}
		// With no finger down, a mouse click is treated as an instant tap and replaces the whole touch list.
		if(Input.GetMouseButtonDown(0) && Input.touchCount == 0)//=== MOUSE ===
		{
			print("CLICK EN " + Input.mousePosition);
			touchesList = new List<TouchClass>();
			TouchClass t = new TouchClass();
			touchesList.Add(t);
			int i = 0;
			touchesList[i].nroTouch = i;
			touchesList[i].touchActive = true;
			touchesList[i].couldBeSwipe = true;
			touchesList[i].isSwipe = touchesList[i].isPress = touchesList[i].swipeRight = touchesList[i].swipeDown = touchesList[i].swipeLeft = touchesList[i].swipeUp = false;
			touchesList[i].startPos = Input.mousePosition;
			touchesList[i].currentPos = Input.mousePosition;
			touchesList[i].startTime = Time.time;
			touchesList[i].isDown = true;
			touchesList[i].stationaryTimeToSwipeLeft = touchesList[i].maxStationaryTimeToSwipe;
			touchesList[i].isPress = true;
			userInput(touchesList[i].currentPos, touchesList[i]);
			touchesList[i].ResetFlags();
		}
	}
	#endregion
	/// <summary>
	/// True if any touch that has not ended or been cancelled, or the held left mouse button, lies
	/// within distancia inches of the action's screen point.
	/// </summary>
	public bool isTouchDownOnAction(ActionMC action)
	{
		
		for(int i=0 ; i<Input.touchCount ; i++)
		{
			Touch t = Input.GetTouch(i);
			if(t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
			{
				Vector3 actionScreenPoint = cameraMain.WorldToScreenPoint(action.PosicionWorld);
				Vector2 posToVector2 = new Vector2(t.position.x, t.position.y);
				float distanciaActionTouch = Vector2.Distance(posToVector2, actionScreenPoint) / Screen.dpi;

				if(distanciaActionTouch < distancia)
				{
					return true;
				}

			}
		}
		if(Input.GetMouseButton(0))
		{
			Vector3 actionScreenPoint = cameraMain.WorldToScreenPoint(action.PosicionWorld);
			Vector2 posToVector2 = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			float distanciaActionTouch = Vector2.Distance(posToVector2, actionScreenPoint) / Screen.dpi;

			if(distanciaActionTouch < distancia)
			{
				return true;
			}
		}
		return false;
	}

	void returnActionState()
	{
		for(int i=0 ; i<actions.Count ; i++)
		{
			print("Action " + i + " CheckingTolerance: " + actions[i].CheckingTolerance);
		}
	}

	/// <summary>
	/// Judges one gesture against the cues whose CheckingTolerance is on, in actions order, and
	/// stops at the first hit; with the game running, a gesture that hits nothing may count as
	/// wrong.
	/// </summary>
	void userInput(Vector3 posicion, TouchClass touchInfo)
	{
		// Hit tests use where the gesture started, not the position passed in.
		Vector2 posToVector2 = new Vector2(touchInfo.startPos.x, touchInfo.startPos.y);
		Vector3 inputInWorldPosition = cameraMain.ScreenToWorldPoint (posToVector2); 
		bool rightClick = false;
		bool actionsThatCanBeClicked = false;
		ActionMC currentAction = null;

		for(int i=0 ; i<actions.Count ; i++)
		{
		  if(actions[i].CheckingTolerance)
		  {
			  actionsThatCanBeClicked = true;
			float canvasPosX = fusionVideo.GetComponent<RectTransform>().anchoredPosition.x;//no lo estoy usando . Ver si es importante
			float canvasPosY = fusionVideo.GetComponent<RectTransform>().anchoredPosition.y;//no lo estoy usando. Ver si es importante
			Vector3 actionScreenPoint = cameraMain.WorldToScreenPoint(actions[i].PosicionWorld);
			float distanciaActionTouch = Vector2.Distance(posToVector2, actionScreenPoint) / Screen.dpi;
			
			// Hold cues only set rightClick, when showing and in range; nothing is scored here,
			// but the input is then not counted as wrong.
			if(actions[i].IsHoldAction )
			{
				print("CLICK HOLD RIGHT");
				if(actions[i].IsShowing)
				{
					if(distanciaActionTouch < distancia)
					{
						rightClick = true;
					}
				}
				
			}
			else
			{
				if(!touchInfo.isSwipe)
				{
					print("DIST : " + distanciaActionTouch + " vs DISTANCIA: " + distancia + " - FRAME ACTUAL: " + frameActual + " vs Action.BeatFrame: " + actions[i].BeatFrame.ToString() + " - NRO ACTION: " + i.ToString());
					if(distanciaActionTouch < distancia)
					{
						// Hit window in frames around BeatFrame. The perfect window inside it is
						// checked next. A tap does not hit a swipe cue.
						if(!actions[i].IsSwipe && frameActual >= actions[i].BeatFrame - actions[i].toleranciaBefore && frameActual <= actions[i].BeatFrame + actions[i].toleranciaAfter)
						{
							currentAction = actions[i];
							if(!currentAction.IsSwipe)
							{
								// E.g. with BeatFrame 100, toleranciaBefore and toleranciaAfter 6
								// and perfect tolerances 2, frames 94–106 hit and frames 98–102
								// are perfect.
								if(distanciaActionTouch < distancia && frameActual >= actions[i].BeatFrame - actions[i].toleranciaPerfectBefore && frameActual <= actions[i].BeatFrame + actions[i].toleranciaPerfectAfter)
								{
									
									FeedbackCreator.Instance.CreateFeedback("perfect", new Vector2(actions[i].Posicion.x, actions[i].Posicion.y), actionsCanvasContainer.transform);
									// The gain curve is read at the meter as a fraction, e.g. 50%
									// reads Evaluate(0.5); a value of 0.8 with BaseMeterDeltaPct 5
									// adds 4.
									RhythmMeterPct += fusionGameConfig.meterGainOnPerfect.Evaluate( RhythmMeterPct * 0.01f ) * actions[i].BaseMeterDeltaPct;
									print("PERFECT tap");
									actions[i].setCheckingMissEnd(false);
									actions[i].showRightAnimation();
									
									
									audioSource.PlayOneShot(audioFeedbackRight);
									
								}
								else
								{
									

									FeedbackCreator.Instance.CreateFeedback("right", new Vector2(actions[i].Posicion.x, actions[i].Posicion.y), actionsCanvasContainer.transform);
									RhythmMeterPct += fusionGameConfig.meterGainOnRight.Evaluate( RhythmMeterPct * 0.01f ) * actions[i].BaseMeterDeltaPct;
									print("right tap");
									actions[i].setCheckingMissEnd(false);
									actions[i].showRightAnimation();

									audioSource.PlayOneShot(audioFeedbackRight);

								}
								
							}
							
							cantAccionesRight++;
							// Turning tolerance off means later gestures skip this cue.
							currentAction.setCheckingTolerance(false);
							if(currentAction != null)
							{
								currentAction.setClicked(true);//evita generar vacios en el juego al presionar a tiempo la fleca, pero habiendo sido un click SWIPE al lado
							}
							rightClick = true;
							break;
						}
					}
				}
				else
				{
					if(distanciaActionTouch < distanciaSwipe)//Es mas chica para que el swipe sea mas preciso, un toque con swipe oblicuo pasaria sin el distancia chica
					{
						if(frameActual >= actions[i].BeatFrame - actions[i].toleranciaBefore && frameActual <= actions[i].BeatFrame + actions[i].toleranciaAfter)
						{
							currentAction = actions[i];
							// A swipe counts only on a swipe cue with the same orientation;
							// otherwise the loop goes on to later cues.
							if(currentAction.IsSwipe && currentAction.Orientacion == touchInfo.orientacion)
							{
								if(distanciaActionTouch < distanciaSwipe && frameActual >= actions[i].BeatFrame - actions[i].toleranciaPerfectBefore && frameActual <= actions[i].BeatFrame + actions[i].toleranciaPerfectAfter)
								{
									print("PERFECT tap");
									FeedbackCreator.Instance.CreateFeedback("perfect", new Vector2(actions[i].Posicion.x, actions[i].Posicion.y), actionsCanvasContainer.transform);
									RhythmMeterPct += fusionGameConfig.meterGainOnPerfect.Evaluate( RhythmMeterPct * 0.01f ) * actions[i].BaseMeterDeltaPct;
									audioSource.PlayOneShot(audioFeedbackRight);

								}
								else
								{
									print("right tap");
									FeedbackCreator.Instance.CreateFeedback("right", new Vector2(actions[i].Posicion.x, actions[i].Posicion.y), actionsCanvasContainer.transform);
									RhythmMeterPct += fusionGameConfig.meterGainOnRight.Evaluate( RhythmMeterPct * 0.01f ) * actions[i].BaseMeterDeltaPct;
									audioSource.PlayOneShot(audioFeedbackRight);

								}

								cantAccionesRight++;
								currentAction.setCheckingTolerance(false);
								if(currentAction != null)
								{
									currentAction.setClicked(true);//evita generar vacios en el juego al presionar a tiempo la fleca, pero habiendo sido un click NO SWIPE al lado
								}
								rightClick = true;
								break;
							}
						}
					}
				}
			}
		  }
		}

		// A hit, or any input before StartGame, is never counted as wrong.
		bool canRun = gameStarted && !rightClick;

		if(canRun)
		{
			if(actionsThatCanBeClicked || enableWrongInputWithoutActionsOnScreen)
			{
				
				Vector2 localPoint;
				// Converts the start point into canvasActions' local space, then shifts it by half
				// of 1024x768, so the canvas centre (0,0) becomes (512,-384), where the wrong
				// feedback is placed.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasActions.GetComponent<RectTransform>(), posToVector2, cameraMain, out localPoint);
				localPoint += new Vector2(anchoScreen/2, -alturaScreen/2);
				cantAccionesWrong++;



				// The drain uses the config's fixed delta for wrong actions, scaled by the curve
				// at the current meter fraction.
				RhythmMeterPct -= fusionGameConfig.meterDrainOnWrong.Evaluate( RhythmMeterPct * 0.01f ) * fusionGameConfig.baseMeterDeltaPctWrongAction;
				FeedbackCreator.Instance.CreateFeedback("wrong", localPoint, actionsCanvasContainer.transform);
				audioSource.PlayOneShot(audioFeedbackWrong);
			}
		}
	}

	/// <summary>
	/// Freezes every playing GAF clip under canvasActions; used when the meter empties.
	/// </summary>
	void stopAllCurrentActions()
	{
		GAF.Core.GAFMovieClip[] gamcs = canvasActions.gameObject.GetComponentsInChildren<GAF.Core.GAFMovieClip>();
		foreach(GAF.Core.GAFMovieClip mc in gamcs)
		{
			if(mc.isPlaying())
			{
				mc.stop ();
			}
		}
	}
	
	/// <summary>
	/// Lets the stop block in Update run only once.
	/// </summary>
	bool rhythmMeterPctCheck = true;

	/// <summary>
	/// Each frame runs in this order: meter check, frame read, input, cue activation, end check,
	/// audio sync, camera zoom.
	/// </summary>
	void Update () 
	{

		if (RhythmMeterPct <= 0) 
		{
			if (rhythmMeterPctCheck) 
			{
				rhythmMeterPctCheck = false;
				gameStarted = false;

				levelAudioSource.Stop();
				fusionVideo.gotoAndStop(frameActual);

				if(caminosAcciones != null)
				{
					caminosAcciones.gotoAndStop (frameActual);
				}

				stopAllCurrentActions();
				fgMgr.StopGemsonaAnimation();
			}

			// Started on each frame the meter stays at zero, and each run reloads the scene 5 s
			// later.
			StartCoroutine(routineRestartGame());
		}

		// Read before input, so hit windows use the clip's frame from before this Update's resync.
		frameActual = fusionVideoGAFMC.currentFrameNumber;
		if(gameStarted)
		{
			evaluateInput();
		}
		// Enables the due cue, and the next one too if it is also due, so at most two per frame;
		// e.g. StartFrames 10, 10, 20 enable cues 0 and 1 at frame 10 (nextAction becomes 2), then
		// cue 2 at frame 20, which ends activation.
		if(isPlaying && actions.Count > 0 && checkFrames(actions[nextAction].StartFrame))
		{
			enableAction(nextAction);
			if(nextAction + 1 < actions.Count && checkFrames(actions[nextAction+1].StartFrame))
			{
				enableAction(nextAction+1);
				nextAction++;
			}
			if(nextAction < actions.Count - 1)
			{
				nextAction++;
			}
			else
			{
				isPlaying = false;
			}
		}

		if(Input.GetKeyDown(KeyCode.Escape)) 
		{
			if(exitToLevelSelectorAfterComplete)
			{
				if(!Application.isEditor) 
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene(0);
				}
			}
		}
		// Runs once, when the clip reaches the end frame of its current sequence.
		if(frameActual >= fusionVideoGAFMC.currentSequence.endFrame && !gameEnded)
		{
			gameEnded = true;
			cantAcciones = cantAccionesRight + cantAccionesWrong;

			print("BIEN: " + cantAccionesRight + " - MAL: " + cantAccionesWrong + " - TOTAL: " + cantAcciones);
			print("rhythmMeterPct FINAL: " + (int)rhythmMeterPct);
			Persistence.Instance.SetIntInSlot("lastRhythmMeterPct", (int)rhythmMeterPct, -1);

			if(exitToLevelSelectorAfterComplete)
			{
				if(!Application.isEditor) 
				{
					UnityEngine.SceneManagement.SceneManager.LoadScene(0);
				}
			}

			fgMgr.FusionVideoEnded();
		}

		// Audio position is checked every frame
		if(gameStarted)
		{
			currentAudioPositionMs = levelAudioSource.timeSamples * invFreqToMs - audioLatencyOffset;
			// The cast applies before the multiply, so the ms are truncated and then converted at
			// 30 fps, e.g. 88200 samples at 44100 Hz give 2000-300 = 1700 ms and frame 51.
			int audioPositionInFrames = (int)currentAudioPositionMs * 30/1000;
	
			// The clip is driven by the audio, not the other way round. Any drift makes the clip
			// jump to the audio frame, and the action marks follow from frameActual.
			// In the first 300 ms the audio position is negative; the clip then waits on its first
			// frame.
			if(frameActual != audioPositionInFrames)
			{
				uint index = (uint)Mathf.Max(audioPositionInFrames, 0);
				fusionVideo.gotoAndPlay(index);
				if(caminosAcciones != null)
				{
					caminosAcciones.gotoAndPlay(index);
				}
			}
		}

		if(gameStarted)
		{
			if(cameraFrameCheck)
			{
				camera_frame.GetComponent<MeshRenderer>().enabled = false;
				// Waits for a hide toggle; the show toggle after it gives the rect to zoom to, and
				// the hide toggle's own time starts the zoom.
				if(currentAudioPositionMs >= cameraRectList[contCameraFrame].msPosition)
				{
					if(!cameraRectList[contCameraFrame].valorCameraRect)
					{
						// Positions the video so the target rect's top-left corner lands at the
						// origin.
						targetPos = new Vector3(-cameraRectList[contCameraFrame+1].posCameraRect.x - ((anchoScreen/2)*cameraRectList[contCameraFrame+1].sizeCameraRect.x) , -cameraRectList[contCameraFrame+1].posCameraRect.y + ((alturaScreen/2)*cameraRectList[contCameraFrame+1].sizeCameraRect.y) , 0);
						targetSize = new Vector2(cameraRectList[contCameraFrame+1].sizeCameraRect.x*anchoScreen, cameraRectList[contCameraFrame+1].sizeCameraRect.y*alturaScreen);
						startReferenceResolution = canvas.GetComponent<CanvasScaler>().referenceResolution;
						startPos = fusionVideo.transform.localPosition;
						// The zoom runs from the hide toggle to the next show toggle, e.g. 1000 ms
						// to 1500 ms gives 500 ms.
						zoomDurationMs = cameraRectList[contCameraFrame+1].msPosition - cameraRectList[contCameraFrame].msPosition;
						zoomStartMs = cameraRectList[contCameraFrame].msPosition;
						t = 0f;
						// Moves two entries on to the next hide toggle; when too few remain,
						// checking stops.
						if((contCameraFrame+2) < cameraRectList.Count - 1)
						{
							contCameraFrame = contCameraFrame + 2;
						}
						else
						{
							cameraFrameCheck = false;
							camera_frame.GetComponent<MeshRenderer>().enabled = false;
						}
					}
				}
			}
			else
			{
				camera_frame.GetComponent<MeshRenderer>().enabled = false;
			}
			if(zoomDurationMs > 0)
			{
				if(t < 1)
				{
					camera_frameMoving.enabled = false;
					// t grows with the audio, e.g. 250 ms into a 500 ms zoom gives 0.5; from 1 on,
					// the else branch holds the final size and position.
					t = (currentAudioPositionMs - zoomStartMs)/zoomDurationMs;
					canvas.GetComponent<CanvasScaler>().referenceResolution = Vector2.Lerp(startReferenceResolution, targetSize, t);
					fusionVideo.transform.localPosition = Vector3.Lerp(startPos, targetPos, t);
				}
				else
				{
					canvas.GetComponent<CanvasScaler>().referenceResolution = targetSize;
					fusionVideo.transform.localPosition = targetPos;
				}
			}
		}
	}
	void setLayerForActions()
	{
		actionsContainer.GetComponent<SetLayersAction>().setLayer();
	}
	
	
	/// <summary>
	/// Starts the video and caminosAcciones at frame 1 and plays the camera's music, then turns on
	/// input and audio sync; invFreqToMs is ms per sample, about 0.0227 at 44100 Hz.
	/// </summary>
	void StartGame()
	{
		rhythmMeter.SetActive(true);
		fusionVideo.gotoAndPlay (1);
		if(caminosAcciones != null)
		{
			caminosAcciones.gotoAndPlay(1);
		}
		levelAudioSource = cameraMain.GetComponent<AudioSource>();//obtengo el componente audioSource del cameraMain
		levelAudioSource.Play();
		invFreqToMs = 1000.0f / levelAudioSource.clip.frequency;
		gameStarted = true;

		fgMgr.StartGemsonaAnimation();
	}

	void RestartGame()
	{
		SceneUtils.ReloadCurrentScene();
	}

	public Camera cameraBackground;

	public GameObject readyGo;

}
