/*
 * Covers smaller components outside the runner: the credits panel, two texture-offset animators,
 * the Animated wrapper over an Animator, the screen-size log, the circle's line and the
 * vertex-handle mesh editor. It also checks the project file and runs one host session. Each test
 * loads a scene through the shared GameTest helpers. It finds objects by name, tag or type, steps
 * frames and asserts on their state.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class OthersTests : GameTest
{
	[Fact]
	public void CreditsScrollFromTheTopByTheCanvasScaleAndClose()
	{
		Load("Splash");
		HostPlayer.Click("credits_btn");
		Credits credits = Object.FindObjectOfType<Credits>();
		RectTransform scroll = credits.scrollableContainer.GetComponent<RectTransform>();
		// At the default canvas scale the container opens at y 1. After the scale becomes 2 a
		// reopen puts it at 0.5.
		Assert.Equal(1f, scroll.anchoredPosition.y);
		Object.FindObjectOfType<Canvas>().scaleFactor = 2f;
		HostPlayer.Click("credits_btn");
		Assert.Equal(0.5f, scroll.anchoredPosition.y);

		// Clicking the blocker closes the panel by deactivating its object.
		HostPlayer.Click("blocker");
		Assert.False(credits.gameObject.activeSelf);

		// Raising the limit to 3 lets the panel scroll by itself until it closes, and the
		// container stops exactly at the limit.
		credits.maxScrollY = 3f;
		HostPlayer.Click("credits_btn");
		RunUntil(() => !credits.gameObject.activeSelf, 1f);
		Assert.Equal(3f, scroll.anchoredPosition.y);
	}

	[Fact]
	public void SpriteSheetAndAnimatedTextureStepTheOffsetAtTheirRate()
	{
		Load("Helpers");
		// After 0.55 s both objects show offset x 0.25 with a 0.25 by 0.5 tile scale. That is four
		// columns by two rows, with the second column in view.
		RunUntil(() => Time.timeSinceLevelLoad >= 0.55f);
		foreach(string name in new[] { "sprite_sheet", "animated_texture" })
		{
			Material material = GameObject.Find(name).GetComponent<Renderer>().material;
			Assert.Equal(new Vector2(0.25f, 0f), material.GetTextureOffset("_MainTex"));
			Assert.Equal(new Vector2(0.25f, 0.5f), material.GetTextureScale("_MainTex"));
		}
	}

	[Fact]
	public void AnimatedPlaysFadesAndResetsToIdle()
	{
		Load("Helpers");
		Animated animated = Object.FindObjectOfType<Animated>();
		Animator animator = animated.GetComponent<Animator>();
		animated.PlayAnimation(Animated.ANIMATION_ACTION);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("action"));
		// PlayAnimation restarts the action state at normalized time 0. The fade then switches to
		// the named state at once, and Reset returns to the idle constant.
		Assert.Equal(0f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		animated.FadeToAnimationInTime("psicodelia", 0.5f);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("psicodelia"));
		animated.Reset();
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName(Animated.ANIMATION_IDLE));
	}

	[Fact]
	public void ScreenManagerDebugLogsTheSizeAtStartAndOnChange()
	{
		// Console output is captured and restored in finally, so a failing load cannot leave the
		// writer redirected for later tests.
		StringWriter log = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut(log);
		try
		{
			Load("Splash");
			Screen.width = 800;
			HostPlayer.Frames(2);
		}
		finally
		{
			Console.SetOut(console);
		}
		// Three split parts means two log lines: one at start for 1280x720 and one after the width
		// changes to 800.
		Assert.Equal(3, log.ToString().Split("NEW SCREEN SIZE").Length);
		Assert.Contains("NEW SCREEN SIZE: (1280.0, 720.0)", log.ToString());
		Assert.Contains("NEW SCREEN SIZE: (800.0, 720.0)", log.ToString());
		Assert.Equal(TransparencySortMode.Orthographic, Object.FindObjectOfType<Camera>().transparencySortMode);
	}

	[Fact]
	public void CircleDrawsItsLineAndVertHandlerMovesTheMeshWithItsHandles()
	{
		Load("Helpers");
		LineRenderer line = GameObject.Find("circle").GetComponent<LineRenderer>();
		// Five points with the first and last equal close the loop. Point 1 lies at (2,0,0).
		Assert.Equal(5, line.positionCount);
		Assert.True(Vector3.Distance(new Vector3(2f, 0f, 0f), line.GetPosition(1)) < 1e-4f);
		Assert.True(Vector3.Distance(line.GetPosition(0), line.GetPosition(4)) < 1e-4f);

		Mesh mesh = GameObject.Find("vert_handler").GetComponent<MeshFilter>().mesh;
		GameObject[] handles = GameObject.FindGameObjectsWithTag("handle");
		Assert.Equal(4, handles.Length);
		Assert.Equal(new Vector3(11f, 1f, 0f), handles[3].transform.position);
		// After one frame a handle's local position is copied into the vertex with the same index,
		// and the other vertices keep their values.
		handles[3].transform.localPosition = new Vector3(2f, 3f, 0f);
		HostPlayer.Frames(1);
		Assert.Equal(new Vector3(2f, 3f, 0f), mesh.vertices[3]);
		Assert.Equal(new Vector3(0f, 0f, 0f), mesh.vertices[0]);
	}

	[Fact]
	public void TwoVertHandlersEachFollowTheirOwnHandles()
	{
		Load("Helpers");
		// A second handler on a fresh three-vertex mesh must read its own vertices, not those of
		// the scene's handler.
		GameObject other = new GameObject("vert_handler_2");
		other.AddComponent<MeshFilter>().mesh.vertices = new[] { new Vector3(5f, 5f, 0f), new Vector3(6f, 5f, 0f), new Vector3(5f, 6f, 0f) };
		other.AddComponent<VertHandler>();
		Mesh mesh = GameObject.Find("vert_handler").GetComponent<MeshFilter>().mesh;
		Mesh otherMesh = other.GetComponent<MeshFilter>().mesh;
		HostPlayer.Frames(1);
		Assert.Equal(new Vector3(5f, 6f, 0f), otherMesh.vertices[2]);
		Assert.Equal(new Vector3(1f, 1f, 0f), mesh.vertices[3]);

		// Disabling the second handler must not stop the first one from following its handles.
		other.GetComponent<VertHandler>().enabled = false;
		Transform handle = GameObject.Find("vert_handler").transform.GetChild(3);
		handle.localPosition = new Vector3(2f, 3f, 0f);
		HostPlayer.Frames(1);
		Assert.Equal(new Vector3(2f, 3f, 0f), mesh.vertices[3]);

		// The reference to handle 3 was taken before handle 0 is destroyed. Vertex 3 still follows
		// it, and vertex 0 keeps its last value.
		Object.DestroyImmediate(GameObject.Find("vert_handler").transform.GetChild(0).gameObject);
		handle.localPosition = new Vector3(4f, 3f, 0f);
		HostPlayer.Frames(1);
		Assert.Equal(new Vector3(4f, 3f, 0f), mesh.vertices[3]);
		Assert.Equal(new Vector3(0f, 0f, 0f), mesh.vertices[0]);
	}

	[Fact]
	public void TheBuildLeavesNoFileOut()
	{
		// Walks up from the test binaries until src/Game.csproj is found. Reaching the root
		// without a match makes GetDirectoryName return null, which Path.Combine rejects with an
		// exception.
		string dir = AppContext.BaseDirectory;
		while(!File.Exists(Path.Combine(dir, "src", "Game.csproj")))
			dir = Path.GetDirectoryName(dir);
		// The project file must not exclude any source file from compilation.
		Assert.DoesNotContain("Compile Remove", File.ReadAllText(Path.Combine(dir, "src", "Game.csproj")));
	}

	[Fact]
	public void FromTheHostANewUserOpensAndClosesTheCredits()
	{
		// The second blocker click comes after the panel has closed, so the host reports that no
		// visible object has that name and carries on.
		string output = Run("click credits_btn", "wait 1", "click blocker", "click blocker", "scene");
		Assert.Contains("[scene] Splash", output);
		Assert.Contains("NEW SCREEN SIZE: (1280.0, 720.0)", output);
		Assert.Contains("no visible object named blocker", output);
		Assert.Contains("scene: Splash", output);
	}
}
