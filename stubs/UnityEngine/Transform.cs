// Stand-in for Unity's Transform and RectTransform: the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get { return parentTransform == null ? this : parentTransform.root; }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			// An index outside the children throws the list's ArgumentOutOfRangeException here,
			// where Unity throws its own out-of-bounds exception.
			return children[index];
		}

		/// <summary>True when this is parent or lies anywhere below it.</summary>
		public bool IsChildOf(Transform parent)
		{
			for(Transform t = this; t != null; t = t.parentTransform)
				if(t == parent)
					return true;
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 lossyScale
		{
			get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 right { get { return rotation * new Vector3(1f, 0f, 0f); } }
		public Vector3 up { get { return rotation * new Vector3(0f, 1f, 0f); } }
		public Vector3 forward { get { return rotation * new Vector3(0f, 0f, 1f); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0f ? 0f : local.x / s.x, s.y == 0f ? 0f : local.y / s.y, s.z == 0f ? 0f : local.z / s.z);
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if(newParent == parentTransform)
				return;
			for(Transform t = newParent; t != null; t = t.parentTransform)
				if(t == this)
					return; // Unity refuses a parent inside the object itself
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			if(parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = newParent;
			if(newParent != null)
				newParent.children.Add(this);
			if(worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 ps = newParent == null ? new Vector3(1f, 1f, 1f) : newParent.lossyScale;
				localScale = new Vector3(ps.x == 0f ? 0f : worldScale.x / ps.x, ps.y == 0f ? 0f : worldScale.y / ps.y, ps.z == 0f ? 0f : worldScale.z / ps.z);
			}
			bool isActive = gameObject.activeInHierarchy;
			if(wasActive != isActive)
				Engine.HierarchyActivationChanged(gameObject, isActive);
		}

		public Transform Find(string path)
		{
			Transform current = this;
			foreach(string part in path.Split('/'))
			{
				Transform next = null;
				foreach(Transform child in current.children)
					if(child.gameObject.name == part)
					{
						next = child;
						break;
					}
				if(next == null)
					return null;
				current = next;
			}
			return current;
		}

		internal void CopyLocal(Transform from)
		{
			localPosition = from.localPosition;
			localRotation = from.localRotation;
			localScale = from.localScale;
			RectTransform rt = this as RectTransform, src = from as RectTransform;
			if(rt != null && src != null)
			{
				rt.sizeDelta = src.sizeDelta;
				rt.pivot = src.pivot;
				rt.anchorMin = src.anchorMin;
				rt.anchorMax = src.anchorMax;
			}
		}

		internal void ReplaceWithRect()
		{
			RectTransform rt = new RectTransform();
			rt.CopyLocal(this);
			rt.parentTransform = parentTransform;
			if(parentTransform != null)
				parentTransform.children[parentTransform.children.IndexOf(this)] = rt;
			foreach(Transform child in children)
			{
				child.parentTransform = rt;
				rt.children.Add(child);
			}
			children.Clear();
			gameObject.AttachTransform(rt);
			destroyed = true;
		}

		/// <summary>This object and its descendants, depth first. As Unity: the object searched from is included even when inactive; below it, inactive objects are skipped.</summary>
		internal IEnumerable<GameObject> Descendants(bool includeInactive, bool from = true)
		{
			if(!includeInactive && !from && !gameObject.activeSelf)
				yield break;
			yield return gameObject;
			foreach(Transform child in children.ToArray())
				foreach(GameObject go in child.Descendants(includeInactive, false))
					yield return go;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

		public Vector2 anchoredPosition
		{
			// Taken straight as the local x and y, ignoring the anchors and the parent's rect,
			// which Unity uses to place the pivot relative to its anchor point.
			get { return new Vector2(localPosition.x, localPosition.y); }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public Rect rect
		{
			// Sized from sizeDelta alone; Unity adds the span between the anchors, scaled by the
			// parent's size, so stretched anchors give a larger rect there.
			get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
		}
	}
}
