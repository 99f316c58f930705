/*
 * Runs a music-synced runner level. It reads player actions and reference entries (coins and two
 * ref kinds) from an XML level config and turns their millisecond times into world X positions
 * through position marks, which define a constant speed for each time segment. Each frame it takes
 * a clock from the level AudioSource's sample position and passes it to the player, the rhythm
 * game controller and the powerups manager. Actions, position marks and scenery triggers are each
 * tracked by an index that moves forward as the clock or player X passes them, and a seek rebuilds
 * those indices. CreateLevelData needs the position marks, ManualStart sets up the audio fields
 * that Update and the seeks read, and StartLevel then runs a coroutine that waits for the tutorial
 * and the portal before starting play.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class LevelController : MonoBehaviour {

    /// <summary>
    /// Cached by Instance, which looks it up through the "GameController" tag on first access.
    /// </summary>
    private static LevelController instance;
    private string bodyType;
    /// <summary>
    /// Time scale restored when unpausing. SetMusicSpeed sets it for positive speeds, DoStartLevel
    /// resets it to 1, and TogglePause(true) saves the current Time.timeScale here.
    /// </summary>
    private float ingameTimeScale;

    public TextAsset levelConfig;

    // This offset will be used to correct the time difference (coming from the music file offset)
    // between the score and the base Unity music.
    private int audioLatencyOffset;

    [HideInInspector]
    public string latestLevelXMLPath;

    [HideInInspector]
    public string latestAudioClipPath;

    /// <summary>
    /// Outside debug mode, or when the value is not a defined enum member, Awake forces this to
    /// FromSlot. BodyType is looked up from it.
    /// </summary>
    public CustomizationInfo.GemsonaId gemsonaId;

    /// <summary>
    /// Set only by SetMusicSpeed: true for a negative speed, false for a positive one.
    /// </summary>
    private bool rewinding;

    private ActionIds actionIds;

    private SimplePowerupsManager simplePowerupsMgr;

    private RhythmGameController rhythmGameController;

    /// <summary>
    /// Coin, Ref1 and Ref2 entries. These never trigger input; they are queried by time, as in
    /// CoinActionExistsAtTimeMs. Sorted by startTime.
    /// </summary>
    private List<LevelActionData> refsData;
    /// <summary>
    /// Player actions (jump, attack, glide, slide, attack down), sorted by startTime so Update can
    /// consume them in order through nextActionIdx.
    /// </summary>
    private List<LevelActionData> actionsData;
    /// <summary>
    /// The action whose xStart the player passed most recently. nextActionData is the one after it,
    /// or null after the last action.
    /// </summary>
    private LevelActionData currentActionData;
    private LevelActionData nextActionData;
    private LevelActionData nearestActionData;

    /// <summary>
    /// Sorted by timeMs, with the initial (time 0) mark at index 0. currentPositionMarkIdx is the
    /// mark whose segment the clock is currently in.
    /// </summary>
    private List<PositionMark> positionMarks;
    private PositionMark initialPositionMark;
    private int currentPositionMarkIdx;

    private List<SceneryTrigger> sceneryTriggers;
    /// <summary>
    /// -1 means no trigger has been reached. Otherwise it is the index of the last reached trigger
    /// in the X-sorted list.
    /// </summary>
    private int currentSceneryTriggerIdx;

    private bool levelFinished;
    private bool levelWon;

    private Portal startPortal;
    private Portal endPortal;

    private CameraController gameCamera;
    private CanvasCameraController canvasCamera;

    private float playerPrevX;


    private AudioSource levelAudioSource;
    private AudioClip levelAudioClip;
    /// <summary>
    /// Milliseconds per audio sample, 1000 / frequency. At 44100 Hz one sample is about 0.0227 ms.
    /// </summary>
    private float invFreqToMs;
    /// <summary>
    /// Index of the first action the player has not yet passed. It is reset by CreateLevelData and
    /// rebuilt by SeekMusicPct.
    /// </summary>
    private int nextActionIdx;
    private int numActions;
    private float lastAudioPositionPos;
    private float timeAtLastAudioPosition;
    private Player player;
    private float currentAudioPositionMs;
    /// <summary>
    /// Player position captured in CreateLevelData. GetWorldXAtAudioPosition uses it as the origin
    /// when there are fewer than two position marks.
    /// </summary>
    private Vector3 playerPosAtTime0;

    private bool paused;

    private AudioClip portalAudio;

    private AudioSource audioSource;

    public bool autoAction = true;

    /// <summary>
    /// Multiplies a clock in ms to give the fraction of the clip played. ManualStart replaces this
    /// default with 1 / (clip length in ms).
    /// </summary>
    private float musicTimeToPercentageFactor = 0.0002f;

    private RhythmHUD hud;

    /// <summary>
    /// Lazily found. The scene must contain an object tagged "GameController" that carries this
    /// component, or GetComponent is called on null.
    /// </summary>
    public static LevelController Instance {
        get {
            if ( instance == null ) {
                instance = GameObject.FindGameObjectWithTag( "GameController" ).GetComponent<LevelController>();
            }

            return instance;
        }
    }

    public bool AutoAction {
        get {
            return this.autoAction;
        }
        set {
            this.autoAction = value;
        }
    }

    public CameraController GameCamera {
        get {
            if ( this.gameCamera == null ) {
                this.gameCamera = GameObject.FindGameObjectWithTag( "MainCamera" ).GetComponent<CameraController>();
            }
            return this.gameCamera;
        }
    }

    public CanvasCameraController CanvasCamera {
        get {
            if ( this.canvasCamera == null ) {
                this.canvasCamera = GameObject.FindGameObjectWithTag( "CanvasCamera" ).GetComponent<CanvasCameraController>();
            }
            return this.canvasCamera;
        }
    }

    public float CurrentAudioPositionMs {
        get {
            return currentAudioPositionMs;
        }
    }

    public RhythmHUD Hud {
        get {
            if ( this.hud == null ) {
                this.hud = Object.FindObjectOfType<RhythmHUD>();
            }

            return this.hud;
        }
    }

    /// <summary>
    /// Created on first access from the scene's RhythmGameConfig. CreateLevelData, Update, the
    /// seeks and the revives all go through this property, so they share one instance.
    /// </summary>
    public RhythmGameController RhythmGController {
        get {
            if ( this.rhythmGameController == null ) {
                this.rhythmGameController = new RhythmGameController( Object.FindObjectOfType<RhythmGameConfig>() );
            }

            return this.rhythmGameController;
        }
    }

    public List<LevelActionData> RefsData {
        get {
            return this.refsData;
        }
    }

    public List<LevelActionData> ActionsData {
        get {
            return actionsData;
        }
    }

    public LevelActionData CurrentActionData {
        get {
            return currentActionData;
        }
    }

    public LevelActionData NearestActionData {
        get {
            return nearestActionData;
        }
    }

    /// <summary>
    /// Chooses whichever of current and next action is closer along X. Example: player at x 12,
    /// current xStart 10, next xStart 15 gives 2 &lt; 3, so current is chosen. Ties go to next, and
    /// if both are null the result is null.
    /// </summary>
    private void UpdateNearestActionData() {
        if ( nextActionData == null ) {
            nearestActionData = currentActionData;
        }
        else if ( currentActionData == null ) {
            nearestActionData = nextActionData;
        }
        else if ( player.transform.position.x - currentActionData.xStart < nextActionData.xStart - player.transform.position.x ) {
            nearestActionData = currentActionData;
        }
        else {
            nearestActionData = nextActionData;
        }
    }

    public LevelActionData NextActionData {
        get {
            return nextActionData;
        }
    }

    public Vector3 PlayerPosAtTime0 {
        get {
            return playerPosAtTime0;
        }
    }

    public Player Player {
        get {
            if ( this.player == null ) {
                this.player = Object.FindObjectOfType<Player>();
            }
            return this.player;
        }
    }

    public bool LevelFinished {
        get {
            return levelFinished;
        }
    }

    public bool LevelWon {
        get {
            return levelWon;
        }
    }

    public bool Rewinding {
        get {
            return rewinding;
        }
    }

    /// <summary>
    /// The lookup is cached once it returns a non-empty string. Until then it is repeated on every
    /// access.
    /// </summary>
    public string BodyType {
        get {
            if ( string.IsNullOrEmpty( bodyType ) ) {
                bodyType = LevelsDataUtils.GetPlayerBodyType( gemsonaId );
            }
            return bodyType;
        }
    }

    public bool Paused {
        get {
            return paused;
        }
    }

    public SimplePowerupsManager SimplePowerupsMgr {
        get {
            return this.simplePowerupsMgr;
        }
    }

    void Awake() {
        // The gemsonaId set in the Inspector is kept only in debug mode, and only if it is a valid
        // enum value.
        if ( !Config.Instance.DebugMode || !System.Enum.IsDefined( typeof( CustomizationInfo.GemsonaId ), gemsonaId ) ) {
            gemsonaId = CustomizationInfo.GemsonaId.FromSlot;
        }

        // Fixed at 60 ms. It is subtracted when reading the clock and added back when seeking, so
        // the clock runs 60 ms behind the audio's sample position.
        audioLatencyOffset = 60;
        Debug.Log( "audioLatencyOffset: " + audioLatencyOffset );

        player = Object.FindObjectOfType<Player>();
        currentActionData = null;
        nextActionData = null;
        nearestActionData = null;
        actionIds = GetComponent<ActionIds>();

        gameCamera = GameObject.FindGameObjectWithTag( "MainCamera" ).GetComponent<CameraController>();

        FindPortals();

        simplePowerupsMgr = new SimplePowerupsManager();

        // Both this and ManualStart take the first AudioSource on this object. That means the
        // portal one-shots play on the same source as the level music.
        audioSource = GetComponent<AudioSource>();
        if ( audioSource == null ) {
            audioSource = gameObject.AddComponent<AudioSource>();
        }
        portalAudio = Resources.Load<AudioClip>( "Sounds/Ingame/Portal" );
    }

    /// <summary>
    /// Any tagged Portal with levelStart set becomes the start portal, and every other one becomes
    /// the end portal. If there are several of one kind, the last one found wins. Tagged objects
    /// without a Portal component are skipped.
    /// </summary>
    private void FindPortals() {
        // Search for start and end portal
        GameObject[] portals = GameObject.FindGameObjectsWithTag( "Portal" );
        foreach ( GameObject portalGO in portals ) {
            Portal portal = portalGO.GetComponent<Portal>();
            if ( portal != null ) {
                if ( portal.levelStart ) {
                    startPortal = portal;
                }
                else {
                    endPortal = portal;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds actionsData and refsData from levelConfig. X positions come from
    /// GetWorldXAtAudioPosition, so the position marks must be current first. UpdatePositionMarks
    /// calls this with false to avoid calling itself back.
    /// </summary>
    public void CreateLevelData( bool updatePositionMarks = true ) {
        if ( this.player == null ) {
            this.player = Object.FindObjectOfType<Player>();
        }
        // Captured before the marks are rebuilt, because the fallback conversion and the initial
        // mark placement both depend on the player's current position.
        playerPosAtTime0 = player.transform.position;
        currentActionData = null;
        nextActionData = null;
        nearestActionData = null;

        if (updatePositionMarks) {
            UpdatePositionMarks(false);
        }

        if ( this.actionIds == null ) {
            this.actionIds = GetComponent<ActionIds>();
        }

        // Read actions
        this.actionsData = new List<LevelActionData>();
        this.refsData = new List<LevelActionData>();

        XmlDocument doc = new XmlDocument();
        // levelConfig must be assigned. LoadXml throws on malformed XML.
        doc.LoadXml( this.levelConfig.text );

        // Each level/actions/action element needs integer start and end attributes in ms.
        // int.Parse throws if either is missing or not an integer.
        foreach ( XmlElement actionNode in doc.SelectNodes( "level/actions/action" ) ) {
            string name = actionNode.GetAttribute( "name" );
            int startTime = int.Parse( actionNode.GetAttribute( "start" ) );
            int endTime = int.Parse( actionNode.GetAttribute( "end" ) );
            float xStart = GetWorldXAtAudioPosition( startTime );
            float xEnd = GetWorldXAtAudioPosition( endTime );

            LevelActionData actionData = null;
            LevelActionData refData = null;
            // The ID lists are checked in order and the first match sets the type. Player actions
            // store startTime as both start and end time, and only coins keep their end time as a
            // window. A name that matches no list is dropped.
            if ( actionIds.jumpIds.Contains( name ) ) {
                actionData = new LevelActionData( startTime, startTime, xStart, xEnd, LevelActionData.ActionType.Jump );
            }
            else if ( actionIds.attackIds.Contains( name ) ) {
                actionData = new LevelActionData( startTime, startTime, xStart, xEnd, LevelActionData.ActionType.Attack );
            }
            else if ( actionIds.jumpGlideIds.Contains( name ) ) {
                actionData = new LevelActionData( startTime, startTime, xStart, xEnd, LevelActionData.ActionType.JumpGlide );
            }
            else if ( actionIds.slideIds.Contains( name ) ) {
                actionData = new LevelActionData( startTime, startTime, xStart, xEnd, LevelActionData.ActionType.Slide );
            }
            else if ( actionIds.attackDownIds.Contains( name ) ) {
                actionData = new LevelActionData( startTime, startTime, xStart, xEnd, LevelActionData.ActionType.AttackDown );
            }
            else if ( actionIds.coinIds.Contains( name ) || name.ToLower().Contains("coin") ) {
                refData = new LevelActionData( startTime, endTime, xStart, xEnd, LevelActionData.ActionType.Coin );
            }
            else if ( actionIds.ref1Ids.Contains( name ) ) {
                refData = new LevelActionData( startTime, startTime, xStart, xEnd, LevelActionData.ActionType.Ref1 );
            }
            else if ( actionIds.ref2Ids.Contains( name ) ) {
                refData = new LevelActionData( startTime, startTime, xStart, xEnd, LevelActionData.ActionType.Ref2 );
            }

            if ( actionData != null ) {
                this.actionsData.Add( actionData );
            }
            else if ( refData != null ) {
                this.refsData.Add( refData );
            }
        }

        // List.Sort is not stable, so actions with equal start times may end up in any order.
        // Resetting nextActionIdx means play restarts from the first action.
        this.actionsData.Sort( ( LevelActionData a, LevelActionData b ) => a.startTime.CompareTo( b.startTime ) );
        nextActionIdx = 0;
        numActions = actionsData.Count;

        this.refsData.Sort( ( LevelActionData a, LevelActionData b ) => a.startTime.CompareTo( b.startTime ) );

        // Outside play mode, rebuilds triggered from the editor do not create or feed the rhythm
        // controller.
        if ( Application.isPlaying ) {
            RhythmGController.CreateLevelData( doc );
        }
    }

    /// <summary>
    /// Must run after the level AudioSource has its clip. Once levelAudioSource is set, Update
    /// starts running its logic, but paused stays true until DoStartLevel.
    /// </summary>
    public void ManualStart() {
        UpdatePositionMarks();

        paused = true;
        levelAudioSource = GetComponent<AudioSource>();
        levelAudioClip = levelAudioSource.clip;
        invFreqToMs = 1000f / levelAudioClip.frequency;

        // Example: a 90 s clip gives 1/90000, so a clock of 45000 ms reads as 0.5 in
        // GetPercentage.
        musicTimeToPercentageFactor = 1f / ( levelAudioClip.length * 1000f );

        UpdateSceneryTriggers();
        currentSceneryTriggerIdx = -1;

		
		// Kept hidden until DoStartLevel, while the start portal animation covers the spawn point.
		this.Player.MovieClip.Visible = false;
    }

    /// <summary>
    /// Pitch always follows the factor. A positive factor also scales game time and is remembered
    /// for unpausing, a negative one only sets rewinding, and zero changes neither flag. Before
    /// ManualStart this does nothing.
    /// </summary>
    public void SetMusicSpeed( float speedFactor ) {
        if ( levelAudioSource != null ) {
            levelAudioSource.pitch = speedFactor;
            if (speedFactor > 0f) {
                rewinding = false;
                ingameTimeScale = speedFactor;
                Time.timeScale = speedFactor;
            } else if (speedFactor < 0f) {
                rewinding = true;
            }
        }
    }

    void Update() {
        if ( levelAudioSource == null ) {
            return;
        }

        if ( player != null ) {
            // Once the music has stopped on its own while not paused (the clip ended), the clock
            // keeps advancing with deltaTime so the player keeps moving. Otherwise it is read from
            // the sample position. Example: 441000 samples at 44100 Hz gives 10000 - 60 = 9940 ms.
            if ( !paused && !levelAudioSource.isPlaying ) {
                Debug.Log( "LEVEL COMPLETE!" );
                currentAudioPositionMs += Time.deltaTime * 1000f;
            }
            else {
                currentAudioPositionMs = levelAudioSource.timeSamples * invFreqToMs - audioLatencyOffset;
            }

            // Check position marks
            if ( this.positionMarks != null && this.positionMarks.Count > currentPositionMarkIdx + 1 && currentAudioPositionMs >= this.positionMarks[currentPositionMarkIdx + 1].timeMs ) {
                OnPositionMarkReached( currentPositionMarkIdx + 1 );
            }

            // Check actions
            if ( nextActionIdx < numActions ) {
                if ( player.transform.position.x >= actionsData[nextActionIdx].xStart ) {
                    currentActionData = actionsData[nextActionIdx];
                    nextActionData = nextActionIdx < (numActions - 1) ? actionsData[nextActionIdx + 1] : null;

                    // JumpGlide presses jump just as Jump does, and AttackDown sets the slide
                    // flag. Coin and ref entries never reach this switch because they live in
                    // refsData.
                    if ( this.autoAction ) {
                        switch ( actionsData[nextActionIdx].type ) {
                            case LevelActionData.ActionType.Jump:
                                this.player.InputController.jumpActionPressed = true;
                                this.player.AddJumpToApply();
                                break;

                            case LevelActionData.ActionType.Attack:
                                this.player.InputController.attackActionPressed = true;
                                break;

                            case LevelActionData.ActionType.JumpGlide:
                                this.player.InputController.jumpActionPressed = true;
                                this.player.AddJumpToApply();
                                break;

                            case LevelActionData.ActionType.Slide:
                                this.player.InputController.slideActionPressed = true;
                                break;

                            case LevelActionData.ActionType.AttackDown:
                                this.player.InputController.slideActionPressed = true;
                                break;
                        }
                    }

                    nextActionIdx++;
                }
            }

            UpdateNearestActionData();

            playerPrevX = player.transform.position.x;
            // Moves the player to the X that matches the clock. This happens after the action
            // check, so an action fires one frame after its xStart is crossed.
            player.UpdatePosition( currentAudioPositionMs );

            // Update scenery trigger
            if ( this.sceneryTriggers != null && this.sceneryTriggers.Count > currentSceneryTriggerIdx + 1 ) {
                if ( ( this.sceneryTriggers[currentSceneryTriggerIdx + 1].usePlayerActualPosition && player.transform.position.x >= this.sceneryTriggers[currentSceneryTriggerIdx + 1].transform.position.x ) ||
                     ( !this.sceneryTriggers[currentSceneryTriggerIdx + 1].usePlayerActualPosition && player.PositionInLevel.x >= this.sceneryTriggers[currentSceneryTriggerIdx + 1].transform.position.x ) ) {
                    OnSceneryTriggerReached( currentSceneryTriggerIdx + 1 );
                }
            }

            if ( Input.GetKeyDown( KeyCode.T ) ) {
                Debug.Log( "currentAudioPositionMs: " + currentAudioPositionMs );
            }

            // The rhythm controller gets the same latency-corrected clock that positions the
            // player, so hit timing and movement stay aligned.
            this.RhythmGController.Update( currentAudioPositionMs );
            this.SimplePowerupsMgr.Update();
        }
    }

    public void StartLevel() {
        levelFinished = false;
        StartCoroutine( PrepareAndStartLevel() );
    }

    /// <summary>
    /// Waits for either the tutorial to complete or 0.6 s, shows ready-go, waits 3 s and shows the
    /// HUD. It then plays the start portal and waits until the portal covers the spawn before
    /// starting the music. WaitForSeconds runs on scaled time.
    /// </summary>
    private IEnumerator PrepareAndStartLevel() {
        Debug.Log( "PrepareAndStartLevel" );

        var tutorial = FindObjectOfType<RunnerTutorial>();
        if (tutorial != null) {
            tutorial.Initialize();
            while (!tutorial.IsComplete()) yield return null;
            tutorial.OnComplete();

        }
        else {
            yield return new WaitForSeconds( 0.6f );
        }
        
        Hud.ShowReadyGo();

        yield return new WaitForSeconds(3f);

        Hud.Show();

        if ( startPortal != null ) {
            startPortal.PlayAnimation();
            // We wait until the portal is coving it as the scene starts behind it
            audioSource.PlayOneShot(portalAudio, 1f);
            while ( !startPortal.AnimationCoveringPortal ) {
                yield return null;
            }
        }

        DoStartLevel();
    }

    /// <summary>
    /// Play begins here. The first action becomes next, the music starts, the clock resets to 0 and
    /// clearing paused lets Update consume actions.
    /// </summary>
    private void DoStartLevel() {
        Debug.Log( "DoStartLevel - levelAudioSource: " + levelAudioSource );
        nextActionData = ( this.actionsData != null && this.actionsData.Count > 0 ) ? this.actionsData[0] : null;
        nearestActionData = nextActionData;

        levelAudioSource.Play();

        player.StartLevel();
        // Applies the initial mark's speed factor to the player, or 1 when there are no marks.
        OnPositionMarkReached( 0 );
        lastAudioPositionPos = 0f;
        currentAudioPositionMs = 0;
        paused = false;
        this.Player.MovieClip.Visible = true;
        this.ingameTimeScale = 1f;
        this.RhythmGController.DoStartLevel();
        this.playerPrevX = this.player.transform.position.x;
    }

    public void OnPlayerDead() {
        StartCoroutine( PrepareLevelLost() );
    }

    /// <summary>
    /// For an index in range, it records the segment, sets the player speed from the mark's factor
    /// and fires the mark's OnReached. Otherwise the speed is set to 1 and the index is left
    /// unchanged.
    /// </summary>
    private void OnPositionMarkReached( int newPositionMarkIdx ) {
        if ( this.positionMarks != null && this.positionMarks.Count > newPositionMarkIdx ) {
            currentPositionMarkIdx = newPositionMarkIdx;
            PositionMark positionMark = this.positionMarks[newPositionMarkIdx];
            player.VelocityFactor = positionMark.SpeedFactor;
            positionMark.OnReached();
        }
        else {
            player.VelocityFactor = 1f;
        }
    }

    private void OnSceneryTriggerReached( int newSceneryTriggerIdx ) {
        if ( this.sceneryTriggers != null && this.sceneryTriggers.Count > newSceneryTriggerIdx ) {
            currentSceneryTriggerIdx = newSceneryTriggerIdx;
            this.sceneryTriggers[newSceneryTriggerIdx].OnReached();
        }
    }

    private void OnSceneryTriggerUndo( int triggerIdx ) {
        if ( this.sceneryTriggers != null && this.sceneryTriggers.Count > triggerIdx ) {
            this.sceneryTriggers[triggerIdx].OnUndo();
        }
    }

    /// <summary>
    /// Example: a clock of 30000 ms on a 120 s clip gives 30000 / 120000 = 0.25. The value is not
    /// clamped, so it can go past 1 while the clock keeps running after the clip ends.
    /// </summary>
    public float GetPercentage() {
        return ( currentAudioPositionMs * musicTimeToPercentageFactor );
    }

    /// <summary>
    /// Converts X to ms with GetMusicPositionAtWorldX. Every seek path ends in SeekMusicPct.
    /// </summary>
    public void SeekPosition( float xPos, bool teleportPlayer = true ) {
        int jumpToPosition = GetMusicPositionAtWorldX( xPos );
        SeekMusicMs( jumpToPosition, teleportPlayer );
    }

    public void SeekMusicMs( int positionMs, bool teleportPlayer = true ) {
        SeekMusicPct( positionMs * musicTimeToPercentageFactor, teleportPlayer );
    }

    public void SeekMusicPct( float posPercentage, bool teleportPlayer = true ) {
        // Turns the fraction back into seconds. Example: for a 120 s clip the factor is 1/120000,
        // so 0.25 / (1/120) = 30 s.
        float jumpToPosition = posPercentage / ( musicTimeToPercentageFactor * 1000 );
        Debug.Log( " =================== posPercentage: " + posPercentage + " - jumpToPosition: " + jumpToPosition + " - teleportPlayer: " + teleportPlayer + " =================== " );
        // The latency is added back so that the clock read from timeSamples just below comes out
        // close to the requested time.
        levelAudioSource.time = jumpToPosition + audioLatencyOffset / 1000f;

        // The clock is read back from the seek result in samples, which may be snapped, so the
        // player and actions line up with what the audio source will actually play.
        currentAudioPositionMs = levelAudioSource.timeSamples * invFreqToMs - audioLatencyOffset;
        player.UpdatePosition( currentAudioPositionMs );

        // Check next action
        nextActionIdx = 0;
        while ( nextActionIdx < numActions ) {
            if ( ( player.PositionInLevel.x >= actionsData[nextActionIdx].xStart ) ) {
                nextActionIdx += 1;
            }
            else {
                break;
            }
        }

        // Picks the segment by the requested time. Example: marks at 0, 10000 and 20000 ms and a
        // jump to 15 s make index 2 the first mark later than 15000, so segment 1 is applied. If
        // no mark is later, none is applied and Update steps forward one mark per frame.
        currentPositionMarkIdx = 0;
        if ( this.positionMarks != null && this.positionMarks.Count > 1 ) {
            for ( int i = 1; i < this.positionMarks.Count; i++ ) {
                PositionMark positionMark = this.positionMarks[i];
                // The first mark after the new position (in ms) ends the segment it falls in.
                if ( positionMark.timeMs > jumpToPosition * 1000f ) {
                    OnPositionMarkReached( i - 1 );
                    break;
                }
            }
        }

        // Triggers ahead of the player are undone walking back from the last one, stopping at the
        // first trigger at or behind the player. Every trigger at or behind the player then gets
        // OnReached again, walking forward, even ones reached before the seek.
        currentSceneryTriggerIdx = -1;
        if ( this.sceneryTriggers != null && this.sceneryTriggers.Count > 0 ) {
            int i = this.sceneryTriggers.Count;
            while ( --i >= 0 ) {
                Debug.Log( "CHECKING UNDO Trigger [" + i + "] - x: " + this.sceneryTriggers[i].transform.position.x );
                if ( player.PositionInLevel.x < this.sceneryTriggers[i].transform.position.x ) {
                    OnSceneryTriggerUndo( i );
                }
                else {
                    break;
                }
            }

            i = 0;
            for ( ; i < this.sceneryTriggers.Count; ++i ) {
                Debug.Log( "CHECKING REACHED Trigger [" + i + "] - x: " + this.sceneryTriggers[i].transform.position.x );
                if ( player.PositionInLevel.x >= this.sceneryTriggers[i].transform.position.x ) {
                    OnSceneryTriggerReached( i );
                }
                else {
                    break;
                }
            }
        }

        RhythmGController.SeekMusicPosition( currentAudioPositionMs );
    }

    /// <summary>
    /// Piecewise linear. Example: a mark at x 20 and 10000 ms with SpeedFactor 1.5 and baseVelocity
    /// 8 gives, at 12000 ms, 20 + 2000 * 8 * 1.5 * 0.001 = 44. A time past the last mark
    /// extrapolates from that mark, whose factor UpdatePositionMarks leaves at 1.
    /// </summary>
    public float GetWorldXAtAudioPosition( float audioPositionMs ) {
        if ( this.positionMarks != null && this.positionMarks.Count > 1 ) {
            for ( int i = 0; i < this.positionMarks.Count; i++ ) {
                PositionMark positionMark = this.positionMarks[i];
                PositionMark nextPositionMark = i < this.positionMarks.Count - 1 ? this.positionMarks[i + 1] : null;
                if ( ( nextPositionMark == null ) || ( positionMark.timeMs <= audioPositionMs && nextPositionMark.timeMs > audioPositionMs ) ) {
                    // We found it
                    return positionMark.transform.position.x + ( audioPositionMs - positionMark.timeMs ) * player.baseVelocity * positionMark.SpeedFactor * 0.001f;
                }
            }
        }

        // With fewer than two marks, X moves in a straight line from the captured start position
        // at base velocity.
        return playerPosAtTime0.x + audioPositionMs * player.baseVelocity * 0.001f;
    }

    /// <summary>
    /// Inverse of GetWorldXAtAudioPosition. Example: x 44 in the segment above gives 10000 +
    /// round(24 / (8 * 1.5 * 0.001)) = 12000 ms. An X past the last mark extrapolates from that
    /// last mark.
    /// </summary>
    public int GetMusicPositionAtWorldX( float xPos ) {
        if ( this.positionMarks != null && this.positionMarks.Count > 1 ) {
            for ( int i = 0; i < this.positionMarks.Count; i++ ) {
                PositionMark positionMark = this.positionMarks[i];
                PositionMark nextPositionMark = i < this.positionMarks.Count - 1 ? this.positionMarks[i + 1] : null;
                if ( nextPositionMark != null ) {
                    if ( positionMark.transform.position.x <= xPos ) {
                        if ( nextPositionMark.transform.position.x > xPos ) {
                            return positionMark.timeMs + Mathf.RoundToInt( ( xPos - positionMark.transform.position.x ) / ( player.baseVelocity * positionMark.SpeedFactor * 0.001f ) );
                        }
                    }
                }
                else {
                    // This is the last one
                    return positionMark.timeMs + Mathf.RoundToInt( ( xPos - positionMark.transform.position.x ) / ( player.baseVelocity * positionMark.SpeedFactor * 0.001f ) );
                }
            }
        }

        // With fewer than two marks, the origin is the player's StartingPositionInLevel rather
        // than playerPosAtTime0.
        return Mathf.RoundToInt( ( xPos - player.StartingPositionInLevel.x ) / ( player.baseVelocity * 0.001f ) );
    }

    /// <summary>
    /// Pausing saves the current Time.timeScale and sets it to 0. Unpausing restores the saved
    /// value. paused also keeps Update from advancing the clock by deltaTime.
    /// </summary>
    public void TogglePause( bool value ) {
        paused = value;
        if ( value ) {
            levelAudioSource.Pause();
            this.ingameTimeScale = Time.timeScale;
            Time.timeScale = 0f;
        }
        else {
            levelAudioSource.UnPause();
            Time.timeScale = this.ingameTimeScale;
        }
    }

    /// <summary>
    /// An obstacle hit only makes the player trip. Enemy hits are not handled in this class.
    /// </summary>
    public void OnPlayerHitByObstacle( Obstacle obstacle ) {
        player.Trip();
    }

    public void OnPlayerHitByEnemy( Enemy enemy ) {
    }

    #region Editors Callbacks

    /// <summary>
    /// Called when a mark is edited. Rebuilding the marks also rebuilds the level data, because
    /// action X positions depend on them.
    /// </summary>
    public void OnPositionMarkChanged( PositionMark positionMark ) {
        Debug.Log( "UpdatePositionMarks! - initialPositionMark: " + initialPositionMark );
        UpdatePositionMarks();
    }

    /// <summary>
    /// Collects every tagged mark. The first mark with timeMs 0 becomes the initial one, and any
    /// other mark with timeMs 0 is destroyed.
    /// </summary>
    void UpdatePositionMarks(bool createLevelData = true) {
        initialPositionMark = null;
        positionMarks = new List<PositionMark>();
        GameObject[] allMarks = GameObject.FindGameObjectsWithTag( "PositionMark" );
        foreach ( GameObject markGO in allMarks ) {
            PositionMark positionMark = markGO.GetComponent<PositionMark>();
            if ( positionMark.timeMs == 0 && initialPositionMark == null ) {
                initialPositionMark = positionMark;
            }
            else if ( positionMark.timeMs == 0 ) {
                Destroy( positionMark.gameObject );
                positionMark = null;
            }

            if ( positionMark != null ) {
                positionMarks.Add( positionMark );
            }
        }

        positionMarks.Sort( ( PositionMark a, PositionMark b ) => a.timeMs.CompareTo( b.timeMs ) );

        // If no mark sits at time 0, the first mark is cloned as the initial one, parented under a
        // "Player Position Marks" object (created if missing) and inserted at index 0. That keeps
        // the list in time order.
        if ( positionMarks.Count > 0 ) {
            if ( initialPositionMark == null ) {
                initialPositionMark = Instantiate( positionMarks[0], player.transform.position, player.transform.rotation );
                initialPositionMark.gameObject.name = "Initial Position Mark";
                GameObject parentMark = GameObject.Find( "Player Position Marks" );
                if ( parentMark == null ) {
                    parentMark = new GameObject();
                    parentMark.name = "Player Position Marks";
                }
                initialPositionMark.transform.parent = parentMark.transform;
                positionMarks.Insert( 0, initialPositionMark );
            }

            // We put the initial mark above the player at the level start
            initialPositionMark.transform.position = player.transform.position + Vector3.up * 3f;

            initialPositionMark.timeMs = 0;
            initialPositionMark.SpeedFactor = 1f;
            initialPositionMark.IsInitial = true;
            // Clears its OnReachedEvt listeners, because DoStartLevel fires the initial mark's
            // OnReached.
            initialPositionMark.OnReachedEvt.RemoveAllListeners();

            // Each mark's factor is the speed needed to reach the next mark on time. Example: x 0
            // at 0 ms to x 40 at 4000 ms with baseVelocity 8 gives 40 / 4 = 10, so the factor is
            // 1.25. Two marks with equal times give a float division by zero.
            for ( int i = 0; i < this.positionMarks.Count - 1; i++ ) {
                PositionMark thisPositionMark = this.positionMarks[i];
                PositionMark nextPositionMark = this.positionMarks[i + 1];

                float dist = nextPositionMark.transform.position.x - thisPositionMark.transform.position.x;
                float dt = ( nextPositionMark.timeMs - thisPositionMark.timeMs ) * 0.001f;
                float speed = dist / dt;
                float speedFactor = speed / player.baseVelocity;
                thisPositionMark.SpeedFactor = speedFactor;
                nextPositionMark.SpeedFactor = 1f;
                Debug.Log( "MARK " + i + ") DX: " + ( nextPositionMark.transform.position.x - thisPositionMark.transform.position.x ) + " - DT: " + ( nextPositionMark.timeMs - thisPositionMark.timeMs ) + " - SPEED: " + speed );
            }
        }

        // False when called from CreateLevelData, which stops the two methods from calling each
        // other in a loop.
        if (createLevelData) {
            CreateLevelData(false);
        }
    }

    /// <summary>
    /// Sorted by X so Update and SeekMusicPct can walk the triggers by index.
    /// </summary>
    void UpdateSceneryTriggers() {
        sceneryTriggers = new List<SceneryTrigger>();
        GameObject[] allTriggers = GameObject.FindGameObjectsWithTag( "SceneryTrigger" );
        foreach ( GameObject triggerGO in allTriggers ) {
            SceneryTrigger sceneryTrigger = triggerGO.GetComponent<SceneryTrigger>();
            sceneryTriggers.Add( sceneryTrigger );
        }

        sceneryTriggers.Sort( ( SceneryTrigger a, SceneryTrigger b ) => a.transform.position.x.CompareTo( b.transform.position.x ) );
        currentSceneryTriggerIdx = -1;
    }

    public void OnPlayerReachingFinalPortal() {
        StartCoroutine( PrepareLevelFinish() );
    }

    /// <summary>
    /// Reads the hud field directly, so Hud must already have been accessed (PrepareAndStartLevel
    /// does this). It pauses the music, plays the end portal, hides the player once covered and
    /// waits for the animation plus 1 s. Without an end portal, the level is won at once.
    /// </summary>
    private IEnumerator PrepareLevelFinish() {
        Debug.Log( "PrepareLevelFinish" );
        hud.BlockInput();
        if ( endPortal != null ) {
            Hud.PauseButtons.BlockPauseButton();
            levelAudioSource.Pause();

            // While paused, Update reads the fixed sample position instead of advancing by
            // deltaTime, so the clock freezes during the warp out.
            paused = true;

            this.Player.SetState<StateWarpOut>();

            endPortal.PlayAnimation();
            audioSource.PlayOneShot(portalAudio, 1f);

            while ( !endPortal.AnimationCoveringPortal ) {
                yield return null;
            }

			this.Player.MovieClip.Visible = false;
            paused = true;

            while ( !endPortal.AnimationComplete ) {
                yield return null;
            }

            yield return new WaitForSeconds( 1f );
        }
        DoFinishLevel();
    }

    private void DoFinishLevel() {
        levelWon = true;
        levelFinished = true;
    }

    private void DoLoseLevel() {
        levelWon = false;
        levelFinished = true;
    }
    #endregion

    public void OnPlayerStateChanged() {
        if ( this.player.CurrentState is StateJump ) {
            // Jump
        }
        else if ( this.player.CurrentState is StateAttack ) {
        }
    }

    /// <summary>
    /// Waits until the player is running or flying before Die, so a death during another state
    /// plays out first. The music is then paused and the clock frozen.
    /// </summary>
    private IEnumerator PrepareLevelLost() {
        Debug.Log( "PrepareLevelLost" );
        hud.BlockInput();
        // Wait until player is running again!
        while ( !( this.player.CurrentState is StateRun ) && !this.player.Flying ) {
            yield return null;
        }

        this.Player.Die();

        levelAudioSource.Pause();

        paused = true;

		
        // With an extra-life powerup, after 4.5 s one unit is spent and saved to the slot under a
        // key built from the powerup number. Play then resumes and the revive achievement is
        // reported.
        if ( SimplePowerupsMgr.IsActive<SimplePowerup_ExtraLife>() ) {
            Debug.Log( "EXTRA LIFE!" );

            yield return new WaitForSeconds(4.5f);

            SimplePowerup extraLifePowerup = SimplePowerupsMgr.GetPowerup<SimplePowerup_ExtraLife>();
            extraLifePowerup.Qty--;

            Persistence.Instance.SetIntInSlot(
                "levelowned_powerup_" + extraLifePowerup.PowerupNumber.ToString(),
                extraLifePowerup.Qty );

            levelAudioSource.UnPause();

            paused = false;

            this.RhythmGController.OnPlayerRevived();
            this.player.Unfreeze();

            // We check if we are flying or running
            if ( this.player.Flying ) {
                this.player.SetState<StateFlyDown>();
            }
            else {
                this.player.SetState<StateRun>();
            }
            hud.UnblockInput();

            AchievementsManager.ReportAchievementProgress( AchievementsManager.ID_POWERUP_REVIVE, 100 );

        }
        else {
            // Without an extra life, the level is marked lost 3 s after the death.
            yield return new WaitForSeconds( 3f );
            DoLoseLevel();
        }
    }

    /// <summary>
    /// Resumes play like the extra-life branch, but also clears the finished and won flags that
    /// DoLoseLevel set. No powerup is consumed and no achievement is reported.
    /// </summary>
    public void ReviveAfterAd() {
        AudioClip reviveClip = Resources.Load<AudioClip>("Sounds/Ingame/sfx_personaje revive");
        audioSource.PlayOneShot(reviveClip, 1f);
        levelWon = false;
        levelFinished = false;
        levelAudioSource.UnPause();

        paused = false;
        this.RhythmGController.OnPlayerRevived();
        this.player.Unfreeze();

        // We check if we are flying or running
        if ( this.player.Flying ) {
            this.player.SetState<StateFlyDown>();
        }
        else {
            this.player.SetState<StateRun>();
        }
        hud.UnblockInput();
    }

    /// <summary>
    /// A linear scan with inclusive bounds. Only coin entries have distinct start and end times,
    /// which makes this a time-window check. refsData is null until CreateLevelData runs.
    /// </summary>
    public bool CoinActionExistsAtTimeMs( float time ) {
        foreach ( LevelActionData action in this.refsData ) {
            if ( action.type == LevelActionData.ActionType.Coin && action.startTime <= time && action.endTime >= time ) {
                return true;
            }
        }

        return false;
    }

    void OnDestroy() {
        print( "DESTROYING MonoBehaviour: LevelController" );
    }


    /// <summary>
    /// Passed straight to the rhythm controller. SetRightActionXLimit does the same for the
    /// right-hand limit.
    /// </summary>
    public void SetLeftActionXLimit( float worldX ) {
        this.RhythmGController.SetLeftActionXLimit( worldX );
    }

    public void SetRightActionXLimit( float worldX ) {
        this.RhythmGController.SetRightActionXLimit( worldX );
    }
}
