// The frame loop of the Unity stand-in: what the Unity player does each frame (lifecycle messages, coroutines, fixed steps,
// deferred destruction, scene loads), and Instantiate's deep copy. The host and the tests drive it with Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> delayedDestroy = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		internal static bool buildingPrefab;
		static List<Behaviour> deferredAwake;
		static float fixedTime;

		/// <summary>Exceptions thrown by the game's messages and coroutines (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		public static bool QuitRequested;

		public static IEnumerable<GameObject> LiveGameObjects()
		{
			return live.ToArray();
		}

		internal static void Register(GameObject go)
		{
			if(!go.isPrefabAsset)
				live.Add(go);
		}

		/// <summary>Destroys every object, forgets the scenes' state and sets the clocks back to zero (tests start from here).</summary>
		public static void Reset()
		{
			foreach(GameObject go in live.ToArray())
				if(go.transform.parent == null)
					DestroyNow(go);
			live.Clear();
			pendingDestroy.Clear();
			delayedDestroy.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			fixedTime = 0f;
			Time.Reset();
			Input.Reset();
			SceneManager.Reset();
			Application.internetReachability = Application.MachineReachability();
		}

		/// <summary>Runs the objects created by build as a scene would: their Awake and OnEnable run once all of them exist.</summary>
		public static void BuildDeferred(Action build)
		{
			List<Behaviour> outer = deferredAwake;
			deferredAwake = new List<Behaviour>();
			List<Behaviour> toWake;
			try
			{
				build();
			}
			finally
			{
				toWake = deferredAwake;
				deferredAwake = outer;
			}
			foreach(Behaviour b in toWake)
				if(!b.awoken && !b.destroyed && b.gameObject.activeInHierarchy)
					Awaken(b);
		}

		/// <summary>Builds a prefab asset: its objects are not in the scene and their components don't wake.</summary>
		public static T BuildPrefab<T>(Func<T> build)
		{
			bool outer = buildingPrefab;
			buildingPrefab = true;
			try
			{
				return build();
			}
			finally
			{
				buildingPrefab = outer;
			}
		}

		/// <summary>One frame of the player loop.</summary>
		public static void Step()
		{
			Time.Advance();
			foreach(Behaviour b in Behaviours())
				if(!b.started && b.awoken && b.isActiveAndEnabled)
				{
					b.started = true;
					Call(b, "Start");
				}
			while(fixedTime + Time.fixedDeltaTime <= Time.time)
			{
				fixedTime += Time.fixedDeltaTime;
				foreach(Behaviour b in Behaviours())
					if(b.started && b.isActiveAndEnabled)
						Call(b, "FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}
			if(Time.timeScale == 0f)
				fixedTime = Time.time;
			foreach(Behaviour b in Behaviours())
				if(b.started && b.isActiveAndEnabled)
					Call(b, "Update");
			foreach(Behaviour b in Behaviours())
			{
				MonoBehaviour mb = b as MonoBehaviour;
				if(mb == null || mb.destroyed)
					continue;
				foreach(KeyValuePair<string, float> inv in mb.invokes.ToArray())
					if(inv.Value <= Time.time && mb.isActiveAndEnabled)
					{
						mb.invokes.Remove(inv);
						Call(mb, inv.Key);
					}
				RunCoroutines(mb, false);
			}
			foreach(Behaviour b in Behaviours())
				if(b.started && b.isActiveAndEnabled)
					Call(b, "LateUpdate");
			foreach(Behaviour b in Behaviours())
				if(b is MonoBehaviour)
					RunCoroutines((MonoBehaviour)b, true);
			SceneManager.UpdateLoading();
			EndOfFrame();
			Input.EndFrame();
		}

		static void EndOfFrame()
		{
			foreach(KeyValuePair<Object, float> d in delayedDestroy.ToArray())
				if(d.Value <= Time.time)
				{
					delayedDestroy.Remove(d);
					RequestDestroy(d.Key);
				}
			while(pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach(Object o in batch)
					if(!o.destroyed)
						DestroyNow(o);
			}
			SceneManager.LoadPending();
		}

		static void RunCoroutines(MonoBehaviour mb, bool endOfFrame)
		{
			if(mb.coroutines.Count == 0)
				return;
			foreach(Coroutine c in mb.coroutines.ToArray())
				if(!c.finished && c.ReadyToResume(endOfFrame))
					c.Step();
			mb.coroutines.RemoveAll(c => c.finished);
		}

		static List<Behaviour> Behaviours()
		{
			List<Behaviour> all = new List<Behaviour>();
			foreach(GameObject go in live.ToArray())
				foreach(Component c in go.components)
					if(c is Behaviour)
						all.Add((Behaviour)c);
			return all;
		}

		internal static void Awaken(Component c)
		{
			Behaviour b = c as Behaviour;
			if(b == null)
				return;
			if(deferredAwake != null)
			{
				deferredAwake.Add(b);
				return;
			}
			b.awoken = true;
			Call(b, "Awake");
			if(b.enabled && !b.destroyed && b.gameObject.activeInHierarchy && !b.onEnableCalled)
			{
				b.onEnableCalled = true;
				Call(b, "OnEnable");
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if(!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
				return;
			if(b.enabled && !b.onEnableCalled)
			{
				b.onEnableCalled = true;
				Call(b, "OnEnable");
			}
			else if(!b.enabled && b.onEnableCalled)
			{
				b.onEnableCalled = false;
				Call(b, "OnDisable");
			}
		}

		internal static void HierarchyActivationChanged(GameObject root, bool nowActive)
		{
			if(root.isPrefabAsset)
				return;
			List<GameObject> affected = new List<GameObject>();
			Collect(root, affected);
			foreach(GameObject go in affected)
				foreach(Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if(b == null || b.destroyed)
						continue;
					if(nowActive)
					{
						if(!b.awoken)
							Awaken(b);
						else if(b.enabled && !b.onEnableCalled)
						{
							b.onEnableCalled = true;
							Call(b, "OnEnable");
						}
					}
					else
					{
						if(b.onEnableCalled)
						{
							b.onEnableCalled = false;
							Call(b, "OnDisable");
						}
						if(b is MonoBehaviour)
							((MonoBehaviour)b).StopAllCoroutines();
					}
				}
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach(Transform child in go.transform.children.ToArray())
				if(child.gameObject.activeSelf)
					Collect(child.gameObject, into);
		}

		internal static void RequestDestroy(Object obj)
		{
			if(obj.destroyRequested)
				return;
			obj.destroyRequested = true;
			pendingDestroy.Add(obj);
		}

		internal static void DestroyLater(Object obj, float when)
		{
			delayedDestroy.Add(new KeyValuePair<Object, float>(obj, when));
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if(go != null)
			{
				foreach(Transform child in go.transform.children.ToArray())
					DestroyNow(child.gameObject);
				foreach(Component c in go.components.ToArray())
					if(!(c is Transform))
						DestroyComponent(c);
				go.destroyed = true;
				go.transform.destroyed = true;
				if(go.transform.parent != null)
					go.transform.parent.children.Remove(go.transform);
				live.Remove(go);
				return;
			}
			// Destroying a Transform on its own does nothing here and gives no message, while
			// Unity refuses it and logs an error.
			if(obj is Transform)
				return;
			Component comp = obj as Component;
			if(comp != null)
			{
				DestroyComponent(comp);
				comp.gameObject.components.Remove(comp);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			Behaviour b = c as Behaviour;
			if(b != null && !b.destroyed)
			{
				if(b.onEnableCalled)
				{
					b.onEnableCalled = false;
					Call(b, "OnDisable");
				}
				if(b.awoken)
					Call(b, "OnDestroy");
				if(b is MonoBehaviour)
					((MonoBehaviour)b).StopAllCoroutines();
			}
			c.destroyed = true;
		}

		/// <summary>Sends a message to every live MonoBehaviour (OnLevelWasLoaded, OnApplicationPause, ...).</summary>
		public static void Broadcast(string message, object value)
		{
			foreach(Behaviour b in Behaviours())
				if(b is MonoBehaviour && b.isActiveAndEnabled)
					Call(b, message, value);
		}

		internal static MethodInfo FindMessage(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo found;
			if(messages.TryGetValue(key, out found))
				return found;
			for(Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if(m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod)
					{
						found = m;
						break;
					}
				if(found != null)
					break;
			}
			messages[key] = found;
			return found;
		}

		internal static void Call(Component target, string message, object value = null)
		{
			MethodInfo m = FindMessage(target.GetType(), message);
			if(m == null)
				return;
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
				// Any message whose method returns an IEnumerator is started as a coroutine here,
				// Update and Awake included. Unity does this only for some messages, such as
				// Start, and reports an error for a coroutine Update.
				if(result is IEnumerator && target is MonoBehaviour)
					((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			}
			catch(TargetInvocationException e)
			{
				Report(e.InnerException);
			}
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- Instantiate: copies the hierarchy, its components and their serialized fields, remapping references into the copy.

		internal static Object Copy(Object original, Transform parent, bool worldPositionStays)
		{
			if(original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if(original is Material)
				return new Material((Material)original) { name = original.name + "(Clone)" };
			if(original is Texture2D)
				return ((Texture2D)original).Copy();
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Behaviour> outer = deferredAwake;
			deferredAwake = new List<Behaviour>();
			GameObject copy = CloneObjects(source, map);
			copy.name = source.name + "(Clone)";
			foreach(KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if(pair.Key is Component)
					CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
			if(parent != null)
				copy.transform.SetParent(parent, worldPositionStays);
			List<Behaviour> toWake = deferredAwake;
			deferredAwake = outer;
			foreach(Behaviour b in toWake)
				if(!b.destroyed && b.gameObject.activeInHierarchy)
					Awaken(b);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CloneObjects(GameObject source, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(source.name);
			map[source] = copy;
			copy.tag = source.tag;
			copy.layer = source.layer;
			if(source.transform is RectTransform)
				copy.AddComponent<RectTransform>();
			map[source.transform] = copy.transform;
			copy.transform.CopyLocal(source.transform);
			copy.SetActive(source.activeSelf);
			foreach(Component c in source.components)
			{
				if(c is Transform || c.destroyed)
					continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType());
				cc.gameObject = copy;
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach(Transform child in source.transform.children)
				CloneObjects(child.gameObject, map).transform.SetParent(copy.transform, false);
			foreach(Component c in copy.components)
				if(c is Behaviour && !copy.isPrefabAsset)
					deferredAwake.Add((Behaviour)c);
			return copy;
		}

		static bool StandIn(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static IEnumerable<FieldInfo> SerializedFields(Type type, bool all)
		{
			for(Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(f.IsInitOnly || f.IsNotSerialized)
						continue;
					if(all || f.IsPublic || f.IsDefined(typeof(SerializeField), true))
						yield return f;
				}
		}

		static bool Serializable(Type t)
		{
			if(t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if(t.IsArray)
				return Serializable(t.GetElementType());
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serializable(t.GetGenericArguments()[0]);
			if(typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract)
				return false;
			// Any type marked with SerializableAttribute passes, so Dictionary fields are copied
			// by Instantiate here, as are lists or arrays nested inside lists or arrays. Unity's
			// serializer skips all of these.
			return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && StandIn(t));
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			// Components from this assembly get every non-readonly field copied, whatever its
			// access, so their built-in state comes across. The game's own components get only
			// public or SerializeField fields of a serializable type, and their other fields keep
			// what the constructor set, as in Unity.
			bool all = StandIn(type);
			foreach(FieldInfo f in SerializedFields(type, all))
				if(all || Serializable(f.FieldType))
					f.SetValue(to, CopyValue(f.GetValue(from), map, all));
		}

		static object CopyValue(object value, Dictionary<object, object> map, bool all)
		{
			if(value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate)
				return value;
			object mapped;
			if(map.TryGetValue(value, out mapped))
				return mapped;
			if(value is Object)
				return value;
			Type t = value.GetType();
			if(t.IsValueType && !StandIn(t) && !t.IsDefined(typeof(SerializableAttribute), false))
				return value;
			if(value is Array)
			{
				Array a = (Array)value;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				map[value] = copy;
				for(int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map, all), i);
				return copy;
			}
			if(value is IList && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				map[value] = copy;
				foreach(object item in (IList)value)
					copy.Add(CopyValue(item, map, all));
				return copy;
			}
			if(value is IDictionary && t.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				map[value] = copy;
				foreach(DictionaryEntry e in (IDictionary)value)
					copy[e.Key] = CopyValue(e.Value, map, all);
				return copy;
			}
			if(!t.IsDefined(typeof(SerializableAttribute), false))
				return value;
			if(t.GetConstructor(Type.EmptyTypes) == null && !t.IsValueType)
				return value;
			object obj = Activator.CreateInstance(t);
			// Each copied class instance is recorded in map, so two fields that share one plain
			// serializable object still share a single copy in the clone. Unity's serializer
			// stores such objects by value and gives each field its own copy.
			if(!t.IsValueType)
				map[value] = obj;
			foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if(!f.IsInitOnly && !f.IsNotSerialized)
					f.SetValue(obj, CopyValue(f.GetValue(value), map, all));
			return obj;
		}

		/// <summary>What Unity's serializer gives a new component: empty strings, lists, arrays and serializable objects.</summary>
		internal static void FillSerializedDefaults(Component c)
		{
			if(StandIn(c.GetType()))
				return;
			foreach(FieldInfo f in SerializedFields(c.GetType(), false))
			{
				if(f.GetValue(c) != null || !Serializable(f.FieldType) || typeof(Object).IsAssignableFrom(f.FieldType))
					continue;
				Type t = f.FieldType;
				if(t == typeof(string))
					f.SetValue(c, "");
				else if(t.IsArray)
					f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if(t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
					f.SetValue(c, Activator.CreateInstance(t));
			}
		}
	}
}
