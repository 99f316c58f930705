/*
 * Declares the control surface of a frame-based animated clip: named sequences, frame navigation,
 * visibility, facing, symbol swapping, tinting and colour adjustment, plus access to its
 * GameObject.
 */
using UnityEngine;

public interface IMovieClipInternal
{
		string GetCurrentSequence ();

		bool GetVisible ();
		void SetVisible (bool value);
		/// <summary>
		/// Without arguments a sequence plays once and may be restarted.
		/// </summary>
		void setSequence (string animationName, bool loop=false, bool allowRestart=true);
		void setSymbol(string symbolId, string symbolValue,bool permanent=false, string[] extraValuesToKeep=null);
		void gotoAndPlay (uint frameNumber);
		void gotoAndStop (uint frameNumber);
		bool IsCurrentSequenceComplete ();
		bool IsSequenceComplete (string sequenceName);
		void tintSymbol(string symbolId);
		/// <summary>
		/// Only the symbol and hue offset are required; saturation and brightness default to no
		/// change and invisible objects are skipped.
		/// </summary>
		void AdjustColor(string symbolId,float hueOffset,float saturationAdjustment=0.0f,float brightnessAdjustment=0.0f,bool skipInvisibleObjects=true,string[] onlyObjectsWithTheseRootInstances=null);
		uint GetCurrentFrame ();
		uint GetNumFrames ();
		bool hasSequence(string sequenceName);
		void DontPlayAutomatically();
		void FaceRight();
		void FaceLeft();
		uint CantFrames();

		void EnableMovieClip ();
		void DisableOnAwake();
	string[] getSequences();
	void DebugMC();
	void CacheSymbols (string symbolId);

	GameObject GetGameObject();

}
