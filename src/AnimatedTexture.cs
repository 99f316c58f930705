/*
 * Plays a sprite-sheet animation by moving the main texture's offset and scale through a grid of
 * _uvTieX by _uvTieY cells at _fps cells per second.
 */
using UnityEngine;

public class AnimatedTexture : MonoBehaviour {
	
	private Vector2 _size;
	private Renderer _myRenderer;
	private Vector2 _offset;
	public int _uvTieX = 1;
	public int _uvTieY = 1;
	public int _fps = 10;
	private int _lastIndex = -1;
	
	void Start () {
		_size = new Vector2(1.0f/_uvTieX, 1.0f/_uvTieY);
		_offset = new Vector2(0, 0);
		_myRenderer = GetComponent<Renderer>();
		if (_myRenderer == null) {
			enabled = false;
		}
	}
	
	void Update () {
		int index = (int)(Time.timeSinceLevelLoad * _fps) % (_uvTieX*_uvTieY);
		if (index != _lastIndex) {
			int indexX = index%_uvTieX;
			int indexY = index/_uvTieX;
			
			// Cells are counted from the top left. In a 4x2 grid, index 5 gives column 1 and row
			// 1, which is offset (0.25, 0).
			_offset.Set(indexX*_size.x, 1.0f - _size.y - indexY * _size.y);
			
			_myRenderer.material.SetTextureOffset("_MainTex", _offset);
			_myRenderer.material.SetTextureScale("_MainTex", _size);
			_lastIndex = index;
		}	
	}
}
