/*
 * Drives a camera rig in one of two modes chosen by adjustment. In WidhOnPlayerZ mode, Initialize
 * sets the camera's distance from the player on z so that a given world width fills the view.
 * Transitions then ease a zoom factor and the player's viewport position by moving the first child
 * container on z to zoom and on x and y to pan. In CameraZ mode, transitions ease this transform's
 * local position and rotation and the camera's field of view toward targets, and the Reset methods
 * restore the values recorded at Initialize. The setters only store targets: nothing moves until
 * SetPanAndZoomTransitionTime gives a positive duration, and each LateUpdate advances the
 * transition one step.
 */
using UnityEngine;
using GAF;
using GAF.Core;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Selects which starting values Initialize records and which branch UpdatePanAndZoom runs.
    /// </summary>
    public enum Adjustment
    {
        WidhOnPlayerZ,
        CameraZ
    }

    public GameObject cameraTriggerPrefab;
    public Adjustment adjustment = Adjustment.CameraZ;
    /// <summary>
    /// World width, measured at the player's depth, that fills the view at zoom factor 1. A zoom
    /// factor divides it, so factor 2 shows half this width.
    /// </summary>
    public float baseWidthOnScreen = 7.445801f;
    public float zoomFactor = 1.0f;
    public float widthOnScreen = 6.445801f;
    public float targetZoomFactor = 1.0f;
    public float minVelocityFactorOfPlayerVelocity = 0.25f;

    private Player player;
    private LevelController levelController;
    private Vector3 cameraPosition = Vector3.zero;
    private Vector3 ingameOffset = Vector3.zero;
    /// <summary>
    /// Seconds left in the current transition. Nothing eases while this is zero or below, so the
    /// starting -1 means no transition runs until SetPanAndZoomTransitionTime is called.
    /// </summary>
    private float panAndZoomTransitionTimeLeft = -1;
    private float targetWidthOnScreen = 6.445801f;
    private float targetFoV = 45.0f;

    [HideInInspector]
    public float editorCameraStartFoV;
    [HideInInspector]
    public Vector3 editorCameraStartPos;
    [HideInInspector]
    public Vector3 editorPlayerStartPos;

    /// <summary>
    /// First child of this transform, which WidhOnPlayerZ transitions move to zoom and pan.
    /// </summary>
    private GameObject containerToPanAndZoom;
    /// <summary>
    /// Tangent of half the vertical field of view, used to turn a half height into a distance. Only
    /// the WidhOnPlayerZ branch of Initialize sets it; otherwise it stays 1.
    /// </summary>
    private float TAN_HALF_FOV = 1;
    private float initialZoomFactor = 1.0f;
    /// <summary>
    /// Viewport coordinates, 0 to 1 across the view, where panning currently places the player. A
    /// transition eases them toward the target pair.
    /// </summary>
    public float playerScreenXNormalized;
    public float playerScreenYNormalized;
    public float targetPlayerScreenXNormalized;
    public float targetPlayerScreenYNormalized;

    private Vector3 targetLocalPosition;
    private Quaternion targetLocalRotation;
    private Camera nativeCamera;

    private Vector3 initialPosition;
    private Vector3 playerInitialPosition;
    private Vector3 offset;
    /// <summary>
    /// Captured by the WidhOnPlayerZ branch of Initialize; ResetPanAndZoom copies them back into
    /// the targets.
    /// </summary>
    private float initialPlayerScreenXNormalized;
    private float initialPlayerScreenYNormalized;
    /// <summary>
    /// Captured by the CameraZ branch of Initialize; the Reset*Target methods copy these back into
    /// the targets.
    /// </summary>
    private Vector3 initialLocalPosition;
    private Quaternion initialLocalRotation;
    private float initialFoV;

    public float BaseWidthOnScreen
    {
        get
        {
            return baseWidthOnScreen;
        }
        set
        {
            baseWidthOnScreen = value;
            Debug.Log("CAMERA CONTROLLER SET - baseWidthOnScreen: " + baseWidthOnScreen);
        }
    }

    public float EditorCameraStartFoV
    {
        get
        {
            return editorCameraStartFoV;
        }
        set
        {
            editorCameraStartFoV = value;
        }
    }

    public Vector3 EditorCameraStartPos
    {
        get
        {
            return editorCameraStartPos;
        }
        set
        {
            editorCameraStartPos = value;
        }
    }

    public Vector3 EditorPlayerStartPos
    {
        get
        {
            return editorPlayerStartPos;
        }
        set
        {
            editorPlayerStartPos = value;
        }
    }

    /// <summary>
    /// Resolves the first child lazily, so this works before Initialize, but the transform must
    /// have at least one child.
    /// </summary>
    public GameObject ContainerToPanAndZoom
    {
        get
        {
            if (containerToPanAndZoom == null)
            {
                containerToPanAndZoom = transform.GetChild(0).gameObject;
            }

            return containerToPanAndZoom;
        }
    }

    /// <summary>
    /// Finds and caches the first Camera on this object or its children.
    /// </summary>
    public Camera NativeCamera
    {
        get
        {
            if (nativeCamera == null)
            {
                nativeCamera = GetComponentInChildren<Camera>();
            }

            return nativeCamera;
        }
    }

    public void SetZoomTarget(float targetZoomFactor)
    {
        this.targetZoomFactor = targetZoomFactor;
    }

    public void SetPanTargetX(float targetXNormalized)
    {
        this.targetPlayerScreenXNormalized = targetXNormalized;
    }

    public void SetPanTargetY(float targetYNormalized)
    {
        this.targetPlayerScreenYNormalized = targetYNormalized;
    }

    /// <summary>
    /// Turns a desired visible width into a zoom target: a base of 7.445801 and a target width of
    /// 3.7229 give a factor of 2.
    /// </summary>
    public void SetWidthOnScreenTarget(float widthOnScreenTarget)
    {
        targetZoomFactor = baseWidthOnScreen / widthOnScreenTarget;
    }

    public void SetLocalPositionTarget(Vector3 targetLocalPosition)
    {
        this.targetLocalPosition = targetLocalPosition;
    }

    public void SetLocalRotationTarget(Quaternion targetLocalRotation)
    {
        this.targetLocalRotation = targetLocalRotation;
    }

    public void SetFieldOfViewTarget(float targetFoV)
    {
        this.targetFoV = targetFoV;
    }

    public void ResetPositionTarget()
    {
        targetLocalPosition = initialLocalPosition;
    }
    public void ResetRotationTarget()
    {
        targetLocalRotation = initialLocalRotation;
    }
    public void ResetFieldOfViewTarget()
    {
        targetFoV = initialFoV;
    }

    /// <summary>
    /// Starts a transition toward the current targets over the given number of seconds. A value of
    /// zero or less leaves UpdatePanAndZoom idle.
    /// </summary>
    public void SetPanAndZoomTransitionTime(float transitionTime)
    {
        panAndZoomTransitionTimeLeft = transitionTime;
    }

    /// <summary>
    /// Only resets the targets; SetPanAndZoomTransitionTime is still needed to move toward them.
    /// </summary>
    public void ResetPanAndZoom()
    {
        targetZoomFactor = initialZoomFactor;
        targetPlayerScreenXNormalized = initialPlayerScreenXNormalized;
        targetPlayerScreenYNormalized = initialPlayerScreenYNormalized;
    }

    void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Reads the player from LevelController.Instance, so that instance and its Player must exist.
    /// Start calls this method, and calling it again recaptures the starting values.
    /// </summary>
    public void Initialize()
    {
        nativeCamera = GetComponentInChildren<Camera>();
        levelController = LevelController.Instance;
        player = levelController.Player;
        containerToPanAndZoom = transform.GetChild(0).gameObject;
        switch (adjustment)
        {
            case Adjustment.WidhOnPlayerZ:
                // Half the width divided by the aspect ratio is the half height, and the half
                // height divided by tan(FoV/2) is the distance. With 7.445801, an aspect of 16:9
                // and a FoV of 45: 3.7229 / 1.7778 ≈ 2.094, and 2.094 / 0.4142 ≈ 5.056.
                float maxX = 0.5f * this.baseWidthOnScreen;
                float deltaZ = maxX / nativeCamera.aspect;

                TAN_HALF_FOV = Mathf.Tan((nativeCamera.fieldOfView * 0.5f) * Mathf.Deg2Rad);

                float distanceToGetTargetSizeOnScreen = deltaZ / TAN_HALF_FOV;

                Debug.Log("distance: " + distanceToGetTargetSizeOnScreen);

                // Places this transform that distance in front of the player along z, keeping its
                // x and y.
                transform.position = new Vector3(transform.position.x, transform.position.y, player.transform.position.z - distanceToGetTargetSizeOnScreen);

                if (zoomFactor <= 0)
                {
                    zoomFactor = 1.0f;
                }
                this.targetWidthOnScreen = this.widthOnScreen = this.baseWidthOnScreen;
                // The player's current viewport position becomes both the current and the target
                // value, so no pan happens until a new target is set.
                this.targetPlayerScreenXNormalized = this.initialPlayerScreenXNormalized = this.playerScreenXNormalized = nativeCamera.WorldToViewportPoint(player.transform.position).x;
                this.targetPlayerScreenYNormalized = this.initialPlayerScreenYNormalized = this.playerScreenYNormalized = nativeCamera.WorldToViewportPoint(player.transform.position).y;
                this.initialZoomFactor = this.zoomFactor;
                break;
            case Adjustment.CameraZ:
                // Targets start equal to the recorded pose, so a transition started without new
                // targets leaves the camera where it is.
                this.initialLocalPosition = targetLocalPosition = transform.localPosition;
                this.initialLocalRotation = targetLocalRotation = transform.localRotation;
                this.initialFoV = nativeCamera.fieldOfView;
                break;
        }

        // Sorts transparent objects by depth along the view axis rather than by distance from the
        // camera position.
        nativeCamera.transparencySortMode = TransparencySortMode.Orthographic;

        initialPosition = transform.position;
        playerInitialPosition = player.transform.position;
        offset = initialPosition - playerInitialPosition;
    }

    private void UpdatePanAndZoom()
    {
        if (panAndZoomTransitionTimeLeft > 0)
        {
            switch (adjustment)
            {
                case Adjustment.WidhOnPlayerZ:
                    // ZOOM IN AND OUT
                    if (zoomFactor != targetZoomFactor || playerScreenXNormalized != this.targetPlayerScreenXNormalized || playerScreenYNormalized != this.targetPlayerScreenYNormalized)
                    {
                        if (panAndZoomTransitionTimeLeft == 0)
                        {
                            zoomFactor = targetZoomFactor;
                            playerScreenXNormalized = this.targetPlayerScreenXNormalized;
                            playerScreenYNormalized = this.targetPlayerScreenYNormalized;
                        }
                        else
                        {
                            // Each frame covers the share of the remaining distance that this
                            // frame takes of the remaining time, clamped to the time left. With
                            // 0.5 s left and 0.1 s frames the shares are 0.2, 0.25, 0.33, 0.5 and
                            // 1, so the last frame lands exactly on the target and the time
                            // reaches zero.
                            float deltaTime = Time.smoothDeltaTime > this.panAndZoomTransitionTimeLeft ? this.panAndZoomTransitionTimeLeft : Time.smoothDeltaTime;
                            float transitionAmount = deltaTime / this.panAndZoomTransitionTimeLeft;
                            this.panAndZoomTransitionTimeLeft -= deltaTime;
                            zoomFactor = Mathf.Lerp(this.zoomFactor, targetZoomFactor, transitionAmount);
                            playerScreenXNormalized = Mathf.Lerp(this.playerScreenXNormalized, this.targetPlayerScreenXNormalized, transitionAmount);
                            playerScreenYNormalized = Mathf.Lerp(this.playerScreenYNormalized, this.targetPlayerScreenYNormalized, transitionAmount);
                        }
                        float x = containerToPanAndZoom.transform.position.x, y = containerToPanAndZoom.transform.position.y, z = containerToPanAndZoom.transform.position.z, deltaZ = player.transform.position.z - z;

                        if (zoomFactor <= 0)
                        {
                            zoomFactor = 1.0f;
                        }

                        // Zoom divides the visible width, and the distance scales with it: factor
                        // 2 gives about 3.723 and a distance of about 2.528 at 16:9 with a FoV of
                        // 45.
                        this.widthOnScreen = this.targetWidthOnScreen = this.baseWidthOnScreen / zoomFactor;
                        float maxX = 0.5f * this.widthOnScreen;
                        deltaZ = maxX / nativeCamera.aspect;

                        float distanceToGetTargetSizeOnScreen = deltaZ / TAN_HALF_FOV;

                        // The container's z is set first, so the viewport readings below reflect
                        // the new zoom.
                        z = player.transform.position.z - distanceToGetTargetSizeOnScreen;
                        containerToPanAndZoom.transform.position = new Vector3(x, y, z);

                        // MOVE TO GET THE PLAYER AT TARGET POSITION
                        Vector3 normalizedScreenPlayer = nativeCamera.WorldToViewportPoint(player.transform.position);
                        // Horizontal pan is measured from player.PositionInLevel, while vertical
                        // pan uses the player's transform position.
                        Vector3 normalizedScreenLevelController = nativeCamera.WorldToViewportPoint(player.PositionInLevel);

                        // The viewport offset times the visible width gives the world shift: with
                        // width 6, the point at 0.6 and a target of 0.5, the container moves 0.6
                        // along x.
                        float deltaX = this.widthOnScreen * (normalizedScreenLevelController.x - this.playerScreenXNormalized);
                        x = x + deltaX;

                        // The full height on screen: twice the half height computed for the width.
                        float maxY = 2 * deltaZ; //MOST NEW RESOLUTIONS HAS THE SAME ASPECT RATIO
                        // With a half height of 2.094, a vertical viewport offset of 0.1 shifts
                        // the container by about 0.42.
                        float deltaY = maxY * (normalizedScreenPlayer.y - this.playerScreenYNormalized);
                        y = y + deltaY;

                        containerToPanAndZoom.transform.position = new Vector3(x, y, z);

                        normalizedScreenLevelController = nativeCamera.WorldToViewportPoint(player.PositionInLevel);
                        deltaX = this.widthOnScreen * (normalizedScreenLevelController.x - this.playerScreenXNormalized);
                    }
                    break;
                case Adjustment.CameraZ:
                    if (panAndZoomTransitionTimeLeft == 0)
                    {
                        transform.localPosition = targetLocalPosition;
                        transform.localRotation = targetLocalRotation;
                        NativeCamera.fieldOfView = targetFoV;
                    }
                    else
                    {
                        // Uses the same time-proportional easing as the WidhOnPlayerZ branch, here
                        // applied to local position, rotation and FoV.
                        float deltaTime = Time.smoothDeltaTime > this.panAndZoomTransitionTimeLeft ? this.panAndZoomTransitionTimeLeft : Time.smoothDeltaTime;
                        float transitionAmount = deltaTime / this.panAndZoomTransitionTimeLeft;
                        this.panAndZoomTransitionTimeLeft -= deltaTime;

                        transform.localPosition = Vector3.Lerp(transform.localPosition, targetLocalPosition, transitionAmount);
                        transform.localRotation = Quaternion.Lerp(transform.localRotation, targetLocalRotation, transitionAmount);
                        NativeCamera.fieldOfView = Mathf.Lerp(NativeCamera.fieldOfView, targetFoV, transitionAmount);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Runs after every Update in the frame, so the camera eases against the player's final
    /// position for that frame.
    /// </summary>
    void LateUpdate()
    {
        UpdatePanAndZoom();
    }
}
