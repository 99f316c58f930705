/*
 * Keeps a background tied to the game camera. Each LateUpdate scrolls its texture offset by how
 * far the camera has moved since Initialize. It can also move the object so it keeps its starting
 * offset from the camera on chosen axes. Initialize records the starting camera and background
 * positions and the texture offset, so calling it again re-bases scrolling.
 */
using UnityEngine;

public class ParallaxPerspectiveBackground : MonoBehaviour
{
    private Camera scrollCamera;

    private Vector3 initialScreenPos;
    private Vector3 initialCameraWorldPos;
    private Vector3 initialBackgroundWorldPos;
    private Vector3 backgroundCameraOffset;

    private Vector3 cameraDeltaPos;
    private Vector3 backgroundPosition;
    private Vector2 initialOffset;
    private Vector2 offset;

    private Material scrollingMaterial;

    private float velocityToOffsetFactor;

    public bool followCameraHorizontal = true;
    public bool followCameraVertical = true;

    public float scrollFactorHorizontal = 1f;
    public float scrollFactorVertical = 1f;

    private void Awake()
    {
        scrollCamera = LevelController.Instance.GameCamera.NativeCamera;
    }

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (scrollCamera == null) {
            scrollCamera = LevelController.Instance.GameCamera.NativeCamera;
        }
        initialScreenPos = scrollCamera.WorldToScreenPoint(transform.position);

        Vector3 screenPosTest = scrollCamera.WorldToScreenPoint(transform.position + 100 * Vector3.right);
        float hundredUnitsHorizontalDeltaScreenPos = 100.0f / (screenPosTest.x - initialScreenPos.x);

        initialCameraWorldPos = scrollCamera.transform.position;
        initialBackgroundWorldPos = transform.position;

        backgroundCameraOffset = initialBackgroundWorldPos - initialCameraWorldPos;

        // Dividing by the x scale makes a wider object scroll more slowly. With scale 20 and a
        // camera move of 30 units at factor 0.5, the offset advances 0.75.
        velocityToOffsetFactor = 1.0f / transform.localScale.x;

        // The renderer's own copy of the material, so offset changes reach no other renderer
        // and leave the asset as it was.
        scrollingMaterial = GetComponent<Renderer>().material;
        initialOffset = scrollingMaterial.GetTextureOffset("_MainTex");

        backgroundPosition = transform.position;
    }

    /// <summary>
    /// LateUpdate runs after the frame's Update calls, so the camera has usually already moved.
    /// </summary>
    private void LateUpdate()
    {
        DoUpdate();
    }

    public void DoUpdate()
    {
        // SCROLLING 

        if (scrollCamera == null) {
            scrollCamera = LevelController.Instance.GameCamera.NativeCamera;
        }

        if (scrollFactorHorizontal != 0f || scrollFactorVertical != 0f) {
            cameraDeltaPos = scrollCamera.transform.position - initialCameraWorldPos;

            // The remainder keeps the sign, so moving the camera left can give offsets between -1
            // and 0.
            float offsetX = (initialOffset.x + cameraDeltaPos.x * velocityToOffsetFactor * scrollFactorHorizontal) % 1;
            float offsetY = (initialOffset.y + cameraDeltaPos.y * velocityToOffsetFactor * scrollFactorVertical) % 1;
            offset.Set(offsetX, offsetY);

            scrollingMaterial.SetTextureOffset("_MainTex", offset);
        }

        // MOVEMENT

        if (followCameraHorizontal || followCameraVertical) {
            Vector3 newBackgroundPos = scrollCamera.transform.position + backgroundCameraOffset;

            // An axis that isn't followed stays at its starting world value; z always keeps the
            // value from Initialize.
            float backgroundPosX = followCameraHorizontal ? newBackgroundPos.x : initialBackgroundWorldPos.x;
            float backgroundPosY = followCameraVertical ? newBackgroundPos.y : initialBackgroundWorldPos.y;

            backgroundPosition.x = backgroundPosX;
            backgroundPosition.y = backgroundPosY;
            transform.position = backgroundPosition;
        }
    }
}
