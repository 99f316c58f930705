// Stand-in for GAF's animation asset: blank placeholder art described by builders (timelines, sequences, named objects, fps).
using System.Collections.Generic;
using UnityEngine;
using GAFInternal.Data;

namespace GAF.Assets
{
	public class GAFAnimationAsset
	{
		public string name;
		public float fps = 30f;
		/// <summary>The resolutions the art was exported at; more than one makes a multi-resolution asset.</summary>
		public List<float> scales = new List<float> { 1f };
		public List<GAFTimelineData> timelines = new List<GAFTimelineData>();
		uint lastAtlasElementID;
		Material sharedMaterial;

		GAFAnimationAsset(string name)
		{
			this.name = name;
		}

		public static GAFAnimationAsset Create(string name, uint framesCount)
		{
			GAFAnimationAsset asset = new GAFAnimationAsset(name);
			asset.AddTimeline(name, framesCount);
			return asset;
		}

		public int AddTimeline(string linkageName, uint framesCount)
		{
			timelines.Add(new GAFTimelineData(this, timelines.Count, linkageName, framesCount));
			return timelines.Count - 1;
		}

		public GAFTimelineData getTimeline(int timelineID)
		{
			return timelines[timelineID];
		}

		public List<GAFSequenceData> getSequences(int timelineID)
		{
			return getTimeline(timelineID).sequences;
		}

		public string[] getSequenceIDs(int timelineID)
		{
			return getSequences(timelineID).ConvertAll(s => s.name).ToArray();
		}

		public uint nextAtlasElementID()
		{
			return ++lastAtlasElementID;
		}

		public Material atlasMaterial
		{
			get
			{
				if(sharedMaterial == null)
				{
					int width = 1, height = 1;
					foreach(GAFTimelineData timeline in timelines)
						foreach(GAFTimelineObjectData o in timeline.objects)
						{
							width = Mathf.Max(width, Mathf.CeilToInt(o.atlasTextureRect.xMax) + 1);
							height = Mathf.Max(height, Mathf.CeilToInt(o.atlasTextureRect.yMax) + 1);
						}
					Texture2D atlas = new Texture2D(width, height);
					atlas.name = name + "_atlas";
					sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
					sharedMaterial.name = name + "_atlas";
					sharedMaterial.mainTexture = atlas;
				}
				return sharedMaterial;
			}
		}
	}
}
