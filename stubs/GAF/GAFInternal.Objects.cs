// Stand-in for GAF's GAFInternal.Objects: what a clip's object keeps from its asset (atlas element and rect) and its custom material.
using UnityEngine;
using GAFInternal.Core;
using GAFInternal.Data;

namespace GAFInternal.Objects
{
	[System.Serializable]
	public class GAFObjectData
	{
		public GAFBaseClip clip;
		public uint atlasElementID;
		public Rect atlasTextureRect;
		public Material customMaterial;
		public uint[] visibleFrames;

		public GAFObjectData()
		{
		}

		public GAFObjectData(GAFBaseClip clip, GAFTimelineObjectData data)
		{
			this.clip = clip;
			atlasElementID = data.atlasElementID;
			atlasTextureRect = data.atlasTextureRect;
			visibleFrames = data.visibleFrames;
		}
	}
}
