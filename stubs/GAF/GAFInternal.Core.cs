// Stand-in for GAF's clip player core: frames advance with scaled time at the asset's fps within the current sequence; no drawing.
using UnityEngine;
using GAF;
using GAF.Assets;
using GAF.Core;
using GAF.Objects;
using GAFInternal.Data;

namespace GAFInternal.Core
{
	public enum GAFWrapMode
	{
		Once,
		Loop
	}

	[System.Serializable]
	public class GAFTransform
	{
		public bool localVisible = true;
	}

	public abstract class GAFBaseClip : MonoBehaviour
	{
		public GAFAnimationAsset asset;
		public int timelineID;
		public GAFClipSettings settings = new GAFClipSettings();
		public GAFTransform gafTransform = new GAFTransform();

		GAFSequenceData sequence;
		uint frame = 1;
		bool playing;
		bool controlled;
		float frameTimer;

		public GAFSequenceData currentSequence { get { return sequence; } }

		public uint internalFrameNumber { get { return frame; } }

		public uint currentFrameNumber { get { return frame; } }

		public virtual void initialize(GAFAnimationAsset asset, int timelineID = 0)
		{
			this.asset = asset;
			this.timelineID = timelineID;
			sequence = asset.getSequences(timelineID)[0];
			frame = sequence.startFrame;
			reload();
		}

		public void reload()
		{
			GAFObjectsManager manager = GetComponent<GAFObjectsManager>();
			if(manager != null)
				manager.reload();
		}

		public uint getFramesCount()
		{
			return asset.getTimeline(timelineID).framesCount;
		}

		public uint sequenceNameToIndex(string sequenceName)
		{
			int index = asset.getSequences(timelineID).FindIndex(s => s.name == sequenceName);
			return index < 0 ? uint.MaxValue : (uint)index;
		}

		public void setSequence(string sequenceName, bool playImmediately = false)
		{
			GAFSequenceData found = asset.getSequences(timelineID).Find(s => s.name == sequenceName);
			if(found == null)
				return;
			sequence = found;
			goTo(found.startFrame, playImmediately);
		}

		public void play()
		{
			controlled = true;
			playing = true;
		}

		/// <summary>Stops and goes back to the first frame of the current sequence; pause keeps the frame.</summary>
		public void stop()
		{
			pause();
			if(sequence != null)
			{
				frame = sequence.startFrame;
				reload();
			}
		}

		public void pause()
		{
			controlled = true;
			playing = false;
			frameTimer = 0f;
		}

		public bool isPlaying()
		{
			return playing;
		}

		public void gotoAndPlay(uint frameNumber)
		{
			goTo(frameNumber, true);
		}

		public void gotoAndStop(uint frameNumber)
		{
			goTo(frameNumber, false);
		}

		/// <summary>Tints the clip when drawn; nothing is drawn here.</summary>
		public void setColorAndOffset(Color color, Vector4 offset)
		{
		}

		public bool isVisibleInHierarchy()
		{
			if(!gafTransform.localVisible)
				return false;
			GAFObject holder = transform.parent != null ? transform.parent.GetComponent<GAFObject>() : null;
			return holder == null || holder.isVisibleOnCurrentFrame();
		}

		void goTo(uint frameNumber, bool play)
		{
			frame = (uint)Mathf.Clamp(frameNumber, sequence.startFrame, sequence.endFrame);
			controlled = true;
			playing = play;
			frameTimer = 0f;
			reload();
		}

		void Start()
		{
			if(asset != null && settings.playAutomatically && !controlled)
				playing = true;
		}

		void Update()
		{
			if(asset == null)
				return;
			if(playing)
			{
				frameTimer += Time.deltaTime;
				float frameTime = 1f / asset.fps;
				while(playing && frameTimer >= frameTime)
				{
					frameTimer -= frameTime;
					if(frame < sequence.endFrame)
						frame++;
					else if(settings.wrapMode == GAFWrapMode.Loop)
						frame = sequence.startFrame;
					else
						pause();
				}
			}
			reload();
		}
	}
}
