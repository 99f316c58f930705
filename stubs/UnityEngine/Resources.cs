// Stand-in for Unity's Resources and TextAsset: text assets from the Resources folder beside the program, prefabs and other
// assets from the builders that the host registers by path, blank placeholders for missing clips, textures and sprites.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly string content;

		public TextAsset(string text)
		{
			content = text;
		}

		public string text { get { return content; } }

		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(content); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<Object>> builders = new Dictionary<string, Func<Object>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The folder that holds the text assets (the game's Resources, copied beside the program).</summary>
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Registers the builder of the asset at path; it runs once, on the first Load, as a prefab asset.</summary>
		public static void Register(string path, Func<Object> build)
		{
			builders[path] = build;
			loaded.Remove(path);
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type type)
		{
			Object asset;
			if(!loaded.TryGetValue(path, out asset) || !asset)
			{
				asset = Find(path);
				if(asset != null)
					loaded[path] = asset;
			}
			if(asset != null && type.IsInstanceOfType(asset))
				return asset;
			return Placeholder(path, type);
		}

		static Object Find(string path)
		{
			Func<Object> build;
			if(builders.TryGetValue(path, out build))
				return Engine.BuildPrefab(build);
			foreach(string ext in new[] { ".json", ".txt", ".xml", ".bytes" })
			{
				string file = Path.Combine(Folder, path + ext);
				if(File.Exists(file))
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		static Object Placeholder(string path, Type type)
		{
			Object blank = null;
			if(type == typeof(AudioClip))
				blank = AudioClip.Create(path, 44100 * 30, 1, 44100, false);
			else if(type == typeof(Texture2D) || type == typeof(Texture))
				blank = new Texture2D(2, 2);
			else if(type == typeof(Sprite))
				blank = Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
			if(blank != null)
				blank.name = Path.GetFileName(path);
			return blank;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true, progress = 1f };
		}
	}
}
