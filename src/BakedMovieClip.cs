/*
 * Lets code written against IMovieClipInternal drive a GAFBakedMovieClip by forwarding sequence,
 * frame and visibility calls to it. Completion checks compare the clip's internal frame number
 * with the endFrame of its current sequence. Facing is set through the sign of the local x scale.
 */
using UnityEngine;
using GAF.Core;
using GAFInternal.Core;

/// <summary>
/// Wraps one GAFBakedMovieClip for sequence playback, frame control, visibility and facing. A baked
/// clip has no child clips or objects, so swapping symbols and recolouring do nothing.
/// </summary>
public class BakedMovieClip : IMovieClipInternal {

	GAFBakedMovieClip bakedMC;

	public BakedMovieClip(GAFBakedMovieClip bakedMC) {
		this.bakedMC = bakedMC;
	}

	public string GetCurrentSequence() {
		// Returns null when no sequence is current.
		return bakedMC.currentSequence != null ? bakedMC.currentSequence.name : null;
	}

	public bool GetVisible() {
		return bakedMC.gafTransform.localVisible;
	}

	public void SetVisible(bool value) {
		bakedMC.gafTransform.localVisible = value;
	}

	public bool IsCurrentSequenceComplete() {
		return bakedMC.currentSequence != null && bakedMC.internalFrameNumber >= bakedMC.currentSequence.endFrame;
	}

	public bool IsSequenceComplete(string sequenceName) {
		// Returns true only when the named sequence is the current one and has reached its
		// endFrame.
		return bakedMC.currentSequence != null && bakedMC.currentSequence.name == sequenceName && bakedMC.internalFrameNumber >= bakedMC.currentSequence.endFrame;
	}

	public void setSequence(string animationName, bool loop = false, bool allowRestart = true) {
		// When allowRestart is set and the same sequence is requested again, the clip is stopped
		// before setSequence. loop picks Loop, otherwise Once.
		if (allowRestart && bakedMC.currentSequence != null && bakedMC.currentSequence.name == animationName) {
			bakedMC.stop();
		}
		bakedMC.setSequence(animationName, true);
		bakedMC.setAnimationWrapMode(loop ? GAFWrapMode.Loop : GAFWrapMode.Once);
	}

	public void setSymbol(string symbolId, string symbolValue, bool permanent = false, string[] extraValuesToKeep = null) {
	}

	public void tintSymbol(string symbolId) {
	}

	public void AdjustColor(string symbolId, float hueOffset, float saturationAdjustment = 0, float brightnessAdjustment = 0, bool skipInvisibleObjects = true, string[] onlyObjectsWithTheseRootInstances = null) {
	}

	public void gotoAndPlay(uint frameNumber) {
		bakedMC.gotoAndPlay(frameNumber);
	}

	public void gotoAndStop(uint frameNumber) {
		bakedMC.gotoAndStop(frameNumber);
	}

	public uint GetCurrentFrame() {
		return bakedMC.internalFrameNumber;
	}

	public uint GetNumFrames() {
		return bakedMC.getFramesCount();
	}

	public bool hasSequence(string sequenceName) {
		// sequenceNameToIndex gives uint.MaxValue for an unknown name.
		return bakedMC.sequenceNameToIndex(sequenceName) != uint.MaxValue;
	}

	public void DontPlayAutomatically() {
		bakedMC.settings.playAutomatically = false;
		bakedMC.setAnimationWrapMode(GAFWrapMode.Once);
	}

	public void FaceRight() {
		Vector3 scale = bakedMC.transform.localScale;
		// The scale flips only when x points the other way, so repeat calls change nothing; for
		// example, x = -2 becomes 2.
		if (scale.x < 0) {
			bakedMC.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
		}
	}

	public void FaceLeft() {
		Vector3 scale = bakedMC.transform.localScale;
		if (scale.x > 0) {
			bakedMC.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
		}
	}

	/// <summary>
	/// Returns the same count as GetNumFrames.
	/// </summary>
	public uint CantFrames() {
		return bakedMC.getFramesCount();
	}

	public void EnableMovieClip() {
		// Both this method and DontPlayAutomatically set Once; this one also activates the object
		// and starts play.
		bakedMC.settings.playAutomatically = true;
		bakedMC.setAnimationWrapMode(GAFWrapMode.Once);
		bakedMC.gameObject.SetActive(true);
		bakedMC.play();
	}

	public void DisableOnAwake() {
		bakedMC.gameObject.SetActive(false);
	}

	public string[] getSequences() {
		return bakedMC.asset.getSequenceIDs(bakedMC.timelineID);
	}

	public void DebugMC() {
	}

	public void CacheSymbols(string symbolId) {
	}

	public GameObject GetGameObject() {
		return bakedMC.gameObject;
	}
}
