// Stand-in for Unity's SceneManager: a scene is a builder that the host registers by name (its place in the registration order
// is its build index). Loading destroys what isn't DontDestroyOnLoad at the end of the frame, builds the scene and sends
// OnLevelWasLoaded; an async load takes a few frames.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<KeyValuePair<string, AsyncOperation>> loading = new List<KeyValuePair<string, AsyncOperation>>();
		static Scene active;
		static string pending;

		/// <summary>Registers a scene's builder; the first one registered is build index 0.</summary>
		public static void AddScene(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static Scene GetActiveScene()
		{
			return active;
		}

		public static void LoadScene(string sceneName)
		{
			pending = sceneName;
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			pending = sceneBuildIndex < scenes.Count ? scenes[sceneBuildIndex].Key : "#" + sceneBuildIndex;
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			LoadScene(sceneName);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			AsyncOperation op = new AsyncOperation();
			loading.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		internal static void UpdateLoading()
		{
			foreach(KeyValuePair<string, AsyncOperation> l in loading.ToArray())
			{
				AsyncOperation op = l.Value;
				if(op.progress >= 0.9f && op.allowSceneActivation && pending == null)
				{
					loading.Remove(l);
					pending = l.Key;
					pendingOperation = op;
				}
				else
					op.progress = Mathf.Min(0.9f, op.progress + 0.3f);
			}
		}

		static AsyncOperation pendingOperation;

		internal static void LoadPending()
		{
			if(pending == null)
				return;
			string name = pending;
			AsyncOperation op = pendingOperation;
			pending = null;
			pendingOperation = null;
			int index = scenes.FindIndex(s => s.Key == name);
			foreach(GameObject go in Engine.LiveGameObjects())
				if(go.transform.parent == null && !go.dontDestroyOnLoad)
					Engine.DestroyNow(go);
			active = new Scene { name = name, buildIndex = index };
			Time.LevelLoaded();
			Console.WriteLine("[scene] " + name);
			if(index < 0)
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			else
				Engine.BuildDeferred(scenes[index].Value);
			if(op != null)
			{
				op.progress = 1f;
				op.isDone = true;
			}
			Engine.Broadcast("OnLevelWasLoaded", index);
		}

		internal static void Reset()
		{
			loading.Clear();
			pending = null;
			pendingOperation = null;
			active = new Scene();
		}
	}
}
