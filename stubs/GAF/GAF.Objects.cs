// Stand-in for GAF's object component: a named child of a clip whose MeshRenderer is enabled on the frames the object is visible.
using System;
using UnityEngine;
using GAFInternal.Objects;

namespace GAF.Objects
{
	public class GAFObject : MonoBehaviour
	{
		public GAFObjectData serializedProperties;
		bool applied;
		bool appliedVisible;

		public Material currentMaterial
		{
			get
			{
				return serializedProperties.customMaterial != null ? serializedProperties.customMaterial : serializedProperties.clip.asset.atlasMaterial;
			}
		}

		public bool isVisibleOnCurrentFrame()
		{
			uint[] frames = serializedProperties.visibleFrames;
			bool onFrame = frames == null || frames.Length == 0 || Array.IndexOf(frames, serializedProperties.clip.internalFrameNumber) >= 0;
			return onFrame && serializedProperties.clip.isVisibleInHierarchy();
		}

		public void applyVisibility()
		{
			bool visible = isVisibleOnCurrentFrame();
			if(applied && visible == appliedVisible)
				return;
			applied = true;
			appliedVisible = visible;
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			if(meshRenderer != null)
				meshRenderer.enabled = visible;
		}
	}
}
