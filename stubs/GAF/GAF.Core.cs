// Stand-in for GAF's clip components: GAFMovieClip builds a child object per named object of its timeline; the baked clip has none.
using System.Collections.Generic;
using UnityEngine;
using GAF.Assets;
using GAF.Objects;
using GAFInternal.Core;
using GAFInternal.Data;
using GAFInternal.Objects;

namespace GAF.Core
{
	public class GAFMovieClip : GAFBaseClip
	{
		public override void initialize(GAFAnimationAsset asset, int timelineID = 0)
		{
			if(GetComponent<GAFObjectsManager>() == null)
				gameObject.AddComponent<GAFObjectsManager>();
			foreach(GAFTimelineObjectData data in asset.getTimeline(timelineID).objects)
			{
				GameObject child = new GameObject(data.name);
				child.transform.SetParent(transform, false);
				child.AddComponent<MeshRenderer>();
				GAFObject gafObject = child.AddComponent<GAFObject>();
				gafObject.serializedProperties = new GAFObjectData(this, data);
				if(data.childTimelineID >= 0)
				{
					GameObject nested = new GameObject(asset.getTimeline(data.childTimelineID).linkageName);
					nested.transform.SetParent(child.transform, false);
					nested.AddComponent<GAFMovieClip>().initialize(asset, data.childTimelineID);
				}
			}
			base.initialize(asset, timelineID);
		}
	}

	public class GAFBakedMovieClip : GAFBaseClip
	{
		public void setAnimationWrapMode(GAFWrapMode wrapMode)
		{
			settings.wrapMode = wrapMode;
		}
	}

	public class GAFObjectsManager : MonoBehaviour
	{
		public List<GAFObject> objects
		{
			get
			{
				List<GAFObject> found = new List<GAFObject>();
				foreach(Transform child in transform)
				{
					GAFObject o = child.GetComponent<GAFObject>();
					if(o != null)
						found.Add(o);
				}
				return found;
			}
		}

		public void reload()
		{
			foreach(GAFObject o in objects)
			{
				o.applyVisibility();
				foreach(Transform nested in o.transform)
				{
					GAFBaseClip clip = nested.GetComponent<GAFBaseClip>();
					if(clip != null && clip.asset != null)
						clip.reload();
				}
			}
		}
	}
}
