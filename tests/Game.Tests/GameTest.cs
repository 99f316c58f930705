using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the program afresh: an empty engine, new singletons, and its own PlayerPrefs file.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

	protected GameTest()
	{
		PlayerPrefs.FilePath = prefsFile;
		Screen.width = 1280;
		Screen.height = 720;
		Restart();
		Scenes.RegisterAll();
	}

	/// <summary>What a new run of the program would see: static state gone, the saved file still there.</summary>
	protected void Restart()
	{
		Engine.Reset();
		PlayerPrefs.FilePath = prefsFile;
		foreach(Type t in new[] { typeof(Config), typeof(Texts), typeof(Persistence) })
			foreach(FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if(f.FieldType == t)
					f.SetValue(null, null);
	}

	public void Dispose()
	{
		File.Delete(prefsFile);
	}
}
