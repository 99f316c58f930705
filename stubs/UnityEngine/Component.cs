// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the lifecycle flags, coroutines and the component lookups.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public override string name
		{
			get { return gameObject != null ? gameObject.name : base.name; }
			set { if(gameObject != null) gameObject.name = value; else base.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public bool CompareTag(string t) { return gameObject.CompareTag(t); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return gameObject.GetComponentsInParent<T>(includeInactive); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken;
		internal bool started;
		internal bool onEnableCalled;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if(isEnabled == value)
					return;
				isEnabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return isEnabled && gameObject.activeInHierarchy && !destroyed; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine((IEnumerator)Engine.FindMessage(GetType(), methodName).Invoke(this, null));
		}

		public void StopCoroutine(Coroutine routine)
		{
			if(routine != null)
				routine.finished = true;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach(Coroutine c in coroutines)
				if(c.Runs(routine))
					c.finished = true;
		}

		public void StopAllCoroutines()
		{
			foreach(Coroutine c in coroutines)
				c.finished = true;
		}

		public void Invoke(string methodName, float time)
		{
			invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time));
		}

		public void CancelInvoke()
		{
			invokes.Clear();
		}

		public void CancelInvoke(string methodName)
		{
			invokes.RemoveAll(i => i.Key == methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
