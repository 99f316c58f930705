// Stand-in for Unity's Object: a name, null-equality once destroyed, deferred Destroy, Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int instanceId = nextId++;
		string objectName = "";
		internal bool destroyed;
		internal bool destroyRequested;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceId;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return this == (other as Object);
		}

		public override int GetHashCode()
		{
			return instanceId;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if(an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static void Destroy(Object obj, float t = 0f)
		{
			if(IsNull(obj))
				return;
			if(t > 0f)
				Engine.DestroyLater(obj, Time.time + t);
			else
				Engine.RequestDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if(IsNull(obj))
				return;
			Engine.DestroyNow(obj);
		}

		/// <summary>
		/// Marks the root of the object's hierarchy even when the object is a child, unlike Unity,
		/// which only warns for a non-root object and applies to root GameObjects or components on
		/// them.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if(go != null)
				go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach(GameObject go in Engine.LiveGameObjects())
			{
				if(!go.activeInHierarchy)
					continue;
				if(type.IsInstanceOfType(go))
					found.Add(go);
				foreach(Component c in go.components)
					if(type.IsInstanceOfType(c) && c)
						found.Add(c);
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Engine.Copy(original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)Engine.Copy(original, parent, instantiateInWorldSpace);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = Instantiate(original);
			Transform t = (copy as GameObject)?.transform ?? (copy as Component)?.transform;
			if(t != null)
			{
				t.position = position;
				t.rotation = rotation;
			}
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Copy(original, null, false);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate<Object>(original, position, rotation);
		}
	}
}
