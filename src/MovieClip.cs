using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

/// <summary>
/// The game's clip component. It drives the GAF clip on its own object, or else the first one among
/// its children, through an IMovieClipInternal: NestedMovieClip for a GAFMovieClip, BakedMovieClip
/// for a GAFBakedMovieClip.
/// </summary>
public class MovieClip : MonoBehaviour {

	IMovieClipInternal mc;
	Camera hideCamera;

	void Awake() {
		findInternal();
	}

	/// <summary>
	/// Found again on use when the object had no GAF clip yet when the component woke.
	/// </summary>
	IMovieClipInternal Internal {
		get {
			if (mc == null) {
				findInternal();
			}
			return mc;
		}
	}

	void findInternal() {
		GAFBaseClip clip = GetComponent<GAFBaseClip>();
		if (clip == null) {
			clip = GetComponentInChildren<GAFBaseClip>(true);
		}
		if (clip is GAFMovieClip) {
			mc = new NestedMovieClip((GAFMovieClip)clip);
		} else if (clip is GAFBakedMovieClip) {
			mc = new BakedMovieClip((GAFBakedMovieClip)clip);
		}
	}

	public static MovieClip Create(GameObject go) {
		MovieClip movieClip = go.GetComponent<MovieClip>();
		if (movieClip == null) {
			movieClip = go.AddComponent<MovieClip>();
		}
		return movieClip;
	}

	/// <summary>
	/// True when the object's clip comes from an asset exported at several resolutions; callers then
	/// draw it at half scale.
	/// </summary>
	public static bool IsMultiresFromObject(GameObject go) {
		GAFBaseClip clip = go.GetComponentInChildren<GAFBaseClip>(true);
		return clip != null && clip.asset != null && clip.asset.scales.Count > 1;
	}

	public void setSequence(string animationName, bool loop = false, bool allowRestart = true) {
		Internal.setSequence(animationName, loop, allowRestart);
	}

	public void setSymbol(string symbolId, string symbolValue, bool permanent = false, string[] extraValuesToKeep = null) {
		Internal.setSymbol(symbolId, symbolValue, permanent, extraValuesToKeep);
	}

	public void AdjustColor(string symbolId, float hueOffset, float saturationAdjustment = 0.0f, float brightnessAdjustment = 0.0f, bool skipInvisibleObjects = true, string[] onlyObjectsWithTheseRootInstances = null) {
		Internal.AdjustColor(symbolId, hueOffset, saturationAdjustment, brightnessAdjustment, skipInvisibleObjects, onlyObjectsWithTheseRootInstances);
	}

	public void CacheSymbols(string symbolId) {
		Internal.CacheSymbols(symbolId);
	}

	public string CurrentSequence {
		get { return Internal.GetCurrentSequence(); }
	}

	public bool isCurrentSequenceComplete {
		get { return Internal.IsCurrentSequenceComplete(); }
	}

	public bool isSequenceComplete(string sequenceName) {
		return Internal.IsSequenceComplete(sequenceName);
	}

	public bool hasSequence(string sequenceName) {
		return Internal.hasSequence(sequenceName);
	}

	public string[] getSequences() {
		return Internal.getSequences();
	}

	/// <summary>
	/// Frames are 1-based.
	/// </summary>
	public void gotoAndStop(uint frameNumber) {
		Internal.gotoAndStop(frameNumber);
	}

	public void gotoAndPlay(uint frameNumber) {
		Internal.gotoAndPlay(frameNumber);
	}

	public uint currentFrame() {
		return Internal.GetCurrentFrame();
	}

	public uint GetNumFrames() {
		return Internal.GetNumFrames();
	}

	public uint CantFrames() {
		return Internal.CantFrames();
	}

	public void DontPlayAutomatically() {
		Internal.DontPlayAutomatically();
	}

	public void DisableOnAwake() {
		Internal.DisableOnAwake();
	}

	public void enableMovieClip() {
		Internal.EnableMovieClip();
	}

	public bool Visible {
		get { return Internal.GetVisible(); }
		set { Internal.SetVisible(value); }
	}

	/// <summary>
	/// From now on the clip is hidden while its position is outside the camera's view.
	/// </summary>
	public void HideOutsideThisCamera(Camera camera) {
		hideCamera = camera;
	}

	void LateUpdate() {
		if (hideCamera != null) {
			Vector3 viewportPoint = hideCamera.WorldToViewportPoint(transform.position);
			Visible = viewportPoint.z > 0 && viewportPoint.x >= 0 && viewportPoint.x <= 1 && viewportPoint.y >= 0 && viewportPoint.y <= 1;
		}
	}
}
