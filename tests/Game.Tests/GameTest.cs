using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the program afresh: an empty engine, new singletons, and its own PlayerPrefs file.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string prefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

	protected GameTest()
	{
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
		UIScreenManager.prevScene = string.Empty;
		TransicionScript.showingTransition = false;
		AdsUtils.firstTime = true;
		typeof(AdsUtils).GetField("timerStarted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
	}

	/// <summary>Loads the scene as the build would and lets its objects start.</summary>
	protected static void Load(string scene)
	{
		SceneManager.LoadScene(scene);
		HostPlayer.Frames(2);
	}

	/// <summary>Runs frames until done() holds; fails after the given seconds of game time.</summary>
	protected static void RunUntil(Func<bool> done, float seconds = 10f)
	{
		for(int frames = (int)(seconds / Time.frameStep); !done(); frames--)
		{
			Assert.True(frames > 0, "timed out");
			Engine.Step();
		}
	}

	protected static string ActiveScene { get { return SceneManager.GetActiveScene().name; } }

	/// <summary>Bare screens under the names of scenes that the test doesn't need built, so that the loader can land there.</summary>
	protected static void StandIns(params string[] names)
	{
		foreach(string name in names)
			SceneManager.AddScene(name, () => Scenes.Add(name).AddComponent<UIScreenManager>());
	}

	protected static LevelController Level { get { return LevelController.Instance; } }

	/// <summary>Loads the first runner level and waits until its ReadyGo is over.</summary>
	protected static void StartLevel()
	{
		Load("RunnerLevel_1-1");
		RunUntil(() => !Level.Paused, 6f);
	}

	/// <summary>The key goes down for one frame.</summary>
	protected static void Key(KeyCode key)
	{
		Input.PressKey(key);
		Engine.Step();
		Input.ReleaseKey(key);
	}

	/// <summary>Runs the program with the typed commands and returns what it printed.</summary>
	protected static string Run(params string[] commands)
	{
		string script = Path.GetTempFileName();
		File.WriteAllLines(script, commands);
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(output);
		try
		{
			Program.Main(new[] { script });
		}
		finally
		{
			Console.SetOut(console);
			File.Delete(script);
		}
		return output.ToString();
	}

	public void Dispose()
	{
		File.Delete(prefsFile);
	}
}
