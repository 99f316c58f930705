using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code what Unity would load from the project's scenes and prefabs: the bare objects that the scripts look up,
/// blank placeholder art, and the wiring that Unity's inspector would have made.
/// </summary>
public static class Scenes
{
	public static void RegisterAll()
	{
		SceneManager.AddScene("Splash", Splash);
	}

	static GameObject Add(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if(parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	static void Splash()
	{
		GameObject screen = Add("Splash");
		screen.AddComponent<AudioSource>();
		screen.AddComponent<SplashAudioManager>();
		Add("play", screen.transform).AddComponent<Button>();
	}
}
