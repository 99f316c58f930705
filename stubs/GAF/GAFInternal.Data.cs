// Stand-in for GAF's GAFInternal.Data: the placeholder clip's timelines, their sequences (1-based frames) and named objects.
using System.Collections.Generic;
using UnityEngine;
using GAF.Assets;

namespace GAFInternal.Data
{
	public class GAFSequenceData
	{
		public string name;
		public uint startFrame;
		public uint endFrame;

		public GAFSequenceData(string name, uint startFrame, uint endFrame)
		{
			this.name = name;
			this.startFrame = startFrame;
			this.endFrame = endFrame;
		}
	}

	public class GAFTimelineObjectData
	{
		public string name;
		public uint atlasElementID;
		public Rect atlasTextureRect;
		public int childTimelineID = -1;
		public uint[] visibleFrames;

		public GAFTimelineObjectData(string name, uint atlasElementID, Rect atlasTextureRect, int childTimelineID, uint[] visibleFrames)
		{
			this.name = name;
			this.atlasElementID = atlasElementID;
			this.atlasTextureRect = atlasTextureRect;
			this.childTimelineID = childTimelineID;
			this.visibleFrames = visibleFrames;
		}
	}

	public class GAFTimelineData
	{
		public GAFAnimationAsset asset;
		public int id;
		public string linkageName;
		public uint framesCount;
		public List<GAFSequenceData> sequences = new List<GAFSequenceData>();
		public List<GAFTimelineObjectData> objects = new List<GAFTimelineObjectData>();

		public GAFTimelineData(GAFAnimationAsset asset, int id, string linkageName, uint framesCount)
		{
			this.asset = asset;
			this.id = id;
			this.linkageName = linkageName;
			this.framesCount = framesCount;
			sequences.Add(new GAFSequenceData("Default", 1, framesCount));
		}

		public GAFTimelineData AddSequence(string name, uint startFrame, uint endFrame)
		{
			sequences.Add(new GAFSequenceData(name, startFrame, endFrame));
			return this;
		}

		public GAFTimelineData AddObject(string name, Rect atlasTextureRect, params uint[] visibleFrames)
		{
			return Add(name, atlasTextureRect, -1, visibleFrames);
		}

		public GAFTimelineData AddClip(string name, int childTimelineID, params uint[] visibleFrames)
		{
			return Add(name, new Rect(0, 0, 0, 0), childTimelineID, visibleFrames);
		}

		GAFTimelineData Add(string name, Rect atlasTextureRect, int childTimelineID, uint[] visibleFrames)
		{
			objects.Add(new GAFTimelineObjectData(name, asset.nextAtlasElementID(), atlasTextureRect, childTimelineID, visibleFrames));
			return this;
		}
	}
}
