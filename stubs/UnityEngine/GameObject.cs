// Stand-in for Unity's GameObject: active state, tag, layer, components with their lifecycle, messages by name, the Find calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefabAsset;
		internal bool dontDestroyOnLoad;
		bool active = true;
		Transform ownTransform;

		/// <summary>
		/// Any string is accepted as a tag here, and CompareTag and the tag searches just find
		/// nothing for an unknown one. Unity refuses to set a tag that is not defined, logs an
		/// error from CompareTag for one, and throws from FindGameObjectsWithTag.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is taken as the layer here, while Unity accepts only 0 to 31 and logs an error
		/// for other values.
		/// </summary>
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, new Type[0]) { }

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			isPrefabAsset = Engine.buildingPrefab;
			ownTransform = new Transform();
			AttachTransform(ownTransform);
			Engine.Register(this);
			foreach(Type type in components)
				AddComponent(type);
		}

		internal void AttachTransform(Transform t)
		{
			t.gameObject = this;
			if(components.Count == 0)
				components.Add(t);
			else
				components[0] = t;
			ownTransform = t;
		}

		public Transform transform { get { return ownTransform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for(Transform t = ownTransform; t != null; t = t.parent)
					if(!t.gameObject.active)
						return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if(active == value)
				return;
			bool wasActive = activeInHierarchy;
			active = value;
			bool isActive = activeInHierarchy;
			if(wasActive != isActive)
				Engine.HierarchyActivationChanged(this, isActive);
		}

		public bool CompareTag(string t)
		{
			return tag == t;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			if(type == typeof(RectTransform) || type == typeof(Transform))
			{
				if(type == typeof(RectTransform) && !(ownTransform is RectTransform))
					ownTransform.ReplaceWithRect();
				return ownTransform;
			}
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			Engine.FillSerializedDefaults(c);
			components.Add(c);
			foreach(RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach(Type needed in new[] { req.m_Type0, req.m_Type1 })
					if(needed != null && GetComponent(needed) == null)
						AddComponent(needed);
			if(!isPrefabAsset && activeInHierarchy)
				Engine.Awaken(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in components)
				if(type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(string type)
		{
			foreach(Component c in components)
				if(c.GetType().Name == type && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach(Component c in components)
				if(c is T && !c.destroyed)
					found.Add((T)(object)c);
			return found.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.FindAll(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			foreach(GameObject go in ownTransform.Descendants(includeInactive))
			{
				Component c = go.GetComponent(type);
				if(c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			foreach(GameObject go in ownTransform.Descendants(includeInactive))
				found.AddRange(go.GetComponents<T>());
			return found.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			for(Transform t = ownTransform; t != null; t = t.parent)
			{
				if(!t.gameObject.activeInHierarchy)
					continue;
				T c = t.gameObject.GetComponent<T>();
				if(c != null)
					return c;
			}
			return default(T);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			for(Transform t = ownTransform; t != null; t = t.parent)
				if(includeInactive || t.gameObject.activeInHierarchy)
					found.AddRange(t.gameObject.GetComponents<T>());
			return found.ToArray();
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool received = false;
			foreach(Component c in components.ToArray())
			{
				if(!(c is MonoBehaviour) || c.destroyed)
					continue;
				MethodInfo m = Engine.FindMessage(c.GetType(), methodName);
				if(m == null)
					continue;
				received = true;
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public static GameObject Find(string name)
		{
			if(name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach(GameObject go in Engine.LiveGameObjects())
					if(go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
					{
						Transform t = go.transform.Find(parts[1]);
						if(t != null && t.gameObject.activeInHierarchy)
							return t.gameObject;
					}
				return null;
			}
			foreach(GameObject go in Engine.LiveGameObjects())
				if(go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach(GameObject go in Engine.LiveGameObjects())
				if(go.tag == tag && go.activeInHierarchy)
					found.Add(go);
			return found.ToArray();
		}
	}
}
