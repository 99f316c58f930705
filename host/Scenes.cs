using GAF.Assets;
using GAF.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code what Unity would load from the project's scenes and prefabs: the bare objects that the scripts look up,
/// blank placeholder art, and the wiring that Unity's inspector would have made. One file a part of the game.
/// </summary>
public static partial class Scenes
{
	public static void RegisterAll()
	{
		SceneManager.AddScene("Splash", Splash);
		Resources.Register("Loader", () => Loader("Loader"));
		Resources.Register("LoaderSetupCreator", () => Loader("LoaderSetupCreator"));
		Resources.Register("LoaderResultadoFusion", () => Add("Canvas", Loader("LoaderResultadoFusion").transform).AddComponent<Canvas>().transform.parent.gameObject);
		Resources.Register("Transicion", Transicion);
		RegisterSlots();
		RegisterRunner();
		RegisterResults();
		RegisterShop();
		RegisterCreator();
		RegisterFusion();
		RegisterOthers();
	}

	static partial void RegisterSlots();
	static partial void RegisterRunner();
	static partial void RegisterResults();
	static partial void RegisterShop();
	static partial void RegisterCreator();
	static partial void RegisterFusion();
	static partial void RegisterOthers();

	/// <summary>A bare object under parent.</summary>
	public static GameObject Add(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if(parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>Blank placeholder art: a clip with the named sequences, 10 frames each, one after the other.</summary>
	public static GAFAnimationAsset Asset(string name, params string[] sequences)
	{
		GAFAnimationAsset asset = GAFAnimationAsset.Create(name, (uint)(10 * sequences.Length));
		AddSequences(asset, 0, sequences);
		return asset;
	}

	/// <summary>The named sequences on a timeline of the asset, 10 frames each, one after the other.</summary>
	public static void AddSequences(GAFAnimationAsset asset, int timelineID, string[] sequences)
	{
		for(int i = 0; i < sequences.Length; i++)
			asset.getTimeline(timelineID).AddSequence(sequences[i], (uint)(10 * i + 1), (uint)(10 * i + 10));
	}

	/// <summary>Puts the clip on go, as the GAF importer does, with the game's MovieClip over it.</summary>
	public static MovieClip Clip(GameObject go, GAFAnimationAsset asset)
	{
		go.AddComponent<GAFMovieClip>().initialize(asset);
		return go.AddComponent<MovieClip>();
	}

	/// <summary>An object with a placeholder clip of the named sequences.</summary>
	public static MovieClip Clip(string name, Transform parent, params string[] sequences)
	{
		return Clip(Add(name, parent), Asset(name, sequences));
	}

	static void Splash()
	{
		GameObject screen = Add("Splash");
		screen.AddComponent<AudioSource>();
		screen.AddComponent<SplashAudioManager>();
		UIScreenManager manager = screen.AddComponent<UIScreenManager>();
		Add("play", screen.transform).AddComponent<Button>().onClick.AddListener(() => manager.LoadLevelAsync("SelectSlot"));
		if(FreeWheelController.instance == null)
			Object.DontDestroyOnLoad(Add("FreeWheelController").AddComponent<FreeWheelController>().gameObject);
		SplashOthers(screen);
	}

	/// <summary>The loader prefabs: its sounds, a clip that enters then idles, the percentage text and a background.</summary>
	static GameObject Loader(string name)
	{
		GameObject loader = Add(name);
		loader.AddComponent<AudioSource>();
		loader.AddComponent<LoaderAudioManager>();
		Clip("loader_mc", loader.transform, "enter", "idle", "exit", "delete").gameObject.AddComponent<UIMovieClip>();
		Add("loader_txt", loader.transform).AddComponent<Text>();
		Add("loader_bg", loader.transform).AddComponent<Image>();
		return loader;
	}

	static GameObject Transicion()
	{
		GameObject transition = Add("Transicion");
		Clip("transicion_mc", transition.transform, "enter", "idle", "exit");
		return transition;
	}
}
