/*
 * Plays a grid sprite sheet by shifting the material's main-texture offset to the current cell at
 * a fixed frame rate; Start sizes one cell and disables the component when there is no Renderer.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour
{
    public int _uvTieX = 1;
    public int _uvTieY = 1;

    public int _fps = 10;

    Vector2 _size;
    Renderer _myRenderer;
    Vector2 _offset;

    /// <summary>
    /// -1 matches no cell, so the first Update always sets the texture.
    /// </summary>
    int _lastIndex = -1;

    // Use this for initialization
    void Start()
    {
        _size = new Vector2(1f / _uvTieX, 1f / _uvTieY);
        _offset = new Vector2(0f, 0f);

        _myRenderer = GetComponent<Renderer>();

        if (_myRenderer == null)
            enabled = false;
    }

    void Update()
    {
        // E.g. a 4x2 grid at 10 fps after 1.25 s gives 12 % 8 = 4.
        int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX * _uvTieY);
        if (index != _lastIndex)
        {
            int u = index % _uvTieX;
            int v = index / _uvTieX;

            // Rows count down from the top; index 4 in a 4x2 grid gives u=0, v=1, offset (0, 0).
            _offset.Set(u * _size.x, 1.0f - _size.y - v * _size.y);

            _myRenderer.material.SetTextureOffset("_MainTex", _offset);
            _myRenderer.material.SetTextureScale("_MainTex", _size);

            _lastIndex = index;
        }
    }
}
