// Stand-in for Unity's PlayerPrefs: ints, floats and strings kept in a JSON file, written on every change so that a save outlives
// the program. The file is PLAYERPREFS_PATH if set, else PlayerPrefs.json in the user's local application data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> values;
		static string filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") ??
			Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "UnityStandIn", "PlayerPrefs.json");

		/// <summary>Where the values are kept; setting it reads that file on next use (a program start).</summary>
		public static string FilePath
		{
			get { return filePath; }
			set { filePath = value; values = null; }
		}

		static Dictionary<string, string[]> Values
		{
			get
			{
				if(values == null)
					values = File.Exists(filePath) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(filePath)) : new Dictionary<string, string[]>();
				return values;
			}
		}

		static void Set(string key, string type, string value)
		{
			Values[key] = new[] { type, value };
			Save();
		}

		static string Get(string key, string type)
		{
			string[] v;
			return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
		}

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, "string", value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			string v = Get(key, "int");
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			string v = Get(key, "float");
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return Get(key, "string") ?? defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
			File.WriteAllText(filePath, JsonSerializer.Serialize(Values));
		}
	}
}
