using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void RegisterOthers()
	{
		SceneManager.AddScene("Helpers", Helpers);
	}

	/// <summary>The splash's camera and canvas (logged by ScreenManagerDebug) and the credits that a button shows.</summary>
	static void SplashOthers(GameObject screen)
	{
		GameObject camera = Add("Main Camera", screen.transform);
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		screen.AddComponent<Canvas>();
		screen.AddComponent<ScreenManagerDebug>();

		GameObject root = Add("Credits", screen.transform);
		Credits credits = root.AddComponent<Credits>();
		credits.scrollableContainer = Add("scroll", root.transform);
		credits.scrollableContainer.AddComponent<RectTransform>();
		GameObject blocker = Add("blocker", root.transform);
		blocker.AddComponent<BoxCollider>();
		credits.screenBlocker = blocker.AddComponent<HitAreaScript>();
		root.SetActive(false);
		Add("credits_btn", screen.transform).AddComponent<Button>().onClick.AddListener(() => { root.SetActive(true); credits.Show(); });
	}

	/// <summary>Scenery and editor helpers that a level holds, each on the bare components it reads, and the customization debugger on a character.</summary>
	static void Helpers()
	{
		SpriteSheet sheet = Sheet("sprite_sheet").AddComponent<SpriteSheet>();
		sheet._uvTieX = 4;
		sheet._uvTieY = 2;
		AnimatedTexture texture = Sheet("animated_texture").AddComponent<AnimatedTexture>();
		texture._uvTieX = 4;
		texture._uvTieY = 2;

		GameObject circle = Add("circle");
		circle.AddComponent<LineRenderer>();
		Circle c = circle.AddComponent<Circle>();
		c.segments = 4;
		c.radius = 2f;

		GameObject verts = Add("vert_handler");
		verts.transform.position = new Vector3(10f, 0f, 0f);
		verts.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(0f, 1f, 0f), new Vector3(1f, 1f, 0f) };
		verts.AddComponent<MeshRenderer>();
		verts.AddComponent<VertHandler>();

		Add("animated").AddComponent<Animated>();

		GameObject gemsona = Gemsona("CustomizationGemsonaQuartz");
		gemsona.AddComponent<CustomizationDebugger>().movieClipContainer = gemsona;
	}

	/// <summary>A quad's renderer with its own placeholder material, for a flip-book of 4x2 tiles.</summary>
	static GameObject Sheet(string name)
	{
		GameObject go = Add(name);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		return go;
	}
}
