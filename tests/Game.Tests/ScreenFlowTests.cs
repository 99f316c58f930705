/*
 * Drives scene loading, transitions, the back key, single buttons and paged button groups through
 * the test host, and checks the visible result after each frame step. Most tests register a scene
 * builder with SceneManager.AddScene, load a starting scene, act on a component, and then advance
 * with HostPlayer.Frames or RunUntil before asserting. The order matters because loaders and
 * transitions change their sequence or scene only after frames pass. Group builds the button-group
 * fixture shared by the last three tests.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ScreenFlowTests : GameTest
{
	/// <summary>
	/// Valid only after Load("Splash"); otherwise Find returns null and the GetComponent call
	/// throws.
	/// </summary>
	static UIScreenManager SplashManager()
	{
		return GameObject.Find("Splash").GetComponent<UIScreenManager>();
	}

	[Fact]
	public void LoadLevelAsyncRunsTheLoaderFromOneScreenToTheNext()
	{
		UIScreenManager next = null;
		// The built screen stays not ready at half progress, so the loader remains up long enough
		// for its percentage to be read. The test releases it later by setting isScreenReady.
		SceneManager.AddScene("Shop_SD", () => { next = Scenes.Add("Shop").AddComponent<UIScreenManager>(); next.isScreenReady = false; next.sceneLoadProgress = 0.5f; });
		Load("Splash");
		UIScreenManager splash = SplashManager();
		splash.LoadLevelAsync("Shop");
		// The loader clone exists and plays enter only after one frame; the active scene is still
		// Splash at that point.
		HostPlayer.Frames(1);
		GameObject loader = GameObject.Find("Loader(Clone)");
		Assert.Equal("enter", loader.GetComponentInChildren<MovieClip>().CurrentSequence);
		Assert.Equal("Splash", ActiveScene);

		RunUntil(() => ActiveScene == "Shop_SD");
		// These use Unity's object-to-bool conversion. The loader survives the scene change, while
		// the splash manager is destroyed with its scene.
		Assert.True(loader);
		Assert.False(splash);
		Assert.Equal("Splash", UIScreenManager.prevScene);
		// With sceneLoadProgress held at 0.5, the loader text is expected to read 75% after two
		// more frames.
		HostPlayer.Frames(2);
		Assert.Equal("75%", loader.GetComponentInChildren<Text>().text);

		// Marking the target ready lets the loader play exit and then destroy itself. Without it,
		// neither RunUntil below would finish.
		next.isScreenReady = true;
		RunUntil(() => loader.GetComponentInChildren<MovieClip>().CurrentSequence == "exit");
		RunUntil(() => !loader);
	}

	[Fact]
	public void ALoaderStartedWhereNoScreenManagerIsStillLoadsTheScene()
	{
		UIScreenManager next = null;
		SceneManager.AddScene("Shop_SD", () => next = Scenes.Add("Shop").AddComponent<UIScreenManager>());
		Load("Helpers");
		Assert.Null(Object.FindObjectOfType<UIScreenManager>());
		// The loader prefab is instantiated directly, so LoaderManager runs with no
		// UIScreenManager present. sceneTarget is set right after AddComponent, before the
		// component's first frame.
		GameObject loader = (GameObject)Object.Instantiate(Resources.Load("Loader", typeof(GameObject)));
		loader.AddComponent<LoaderManager>().sceneTarget = "Shop_SD";
		RunUntil(() => ActiveScene == "Shop_SD" && !loader);
		Assert.True(next);
	}

	[Fact]
	public void GoToScenePlaysTheTransitionAroundTheLoad()
	{
		SceneManager.AddScene("Map", () => Scenes.Add("Map"));
		Load("Splash");
		SplashManager().GoToScene("Map");
		HostPlayer.Frames(1);
		TransicionScript transition = Object.FindObjectOfType<TransicionScript>();
		MovieClip mc = transition.GetComponentInChildren<MovieClip>();
		Assert.Equal("enter", mc.CurrentSequence);
		bool finished = false;
		// finished must be true by the time the transition object is gone, and the static
		// showingTransition flag must be cleared.
		transition.OnFinish.AddListener(() => finished = true);

		RunUntil(() => ActiveScene == "Map");
		HostPlayer.Frames(1);
		Assert.Equal("exit", mc.CurrentSequence);
		RunUntil(() => !transition);
		Assert.True(finished);
		Assert.False(TransicionScript.showingTransition);
	}

	[Fact]
	public void EscapeRunsTheScreensBackHandlerOnce()
	{
		SceneManager.AddScene("SelectSlot", () => Scenes.Add("SelectSlot").AddComponent<BackScreen>());
		Load("SelectSlot");
		// The first Escape reaches the handler, which starts a load. A second Escape while that
		// load is pending must not call the handler again, so backs stays at 1 and the loader
		// clone remains.
		Assert.True(HostPlayer.Execute("key Escape"));
		Assert.Equal(1, Object.FindObjectOfType<BackScreen>().backs);
		HostPlayer.Execute("key Escape");
		Assert.Equal(1, Object.FindObjectOfType<BackScreen>().backs);
		Assert.NotNull(GameObject.Find("Loader(Clone)"));
	}

	class BackScreen : UIScreenManager
	{
		public int backs;

		/// <summary>
		/// The handler is assigned after base.Start, so the base setup runs before
		/// onBackButtonPressed is replaced.
		/// </summary>
		public override void Start()
		{
			base.Start();
			onBackButtonPressed = () => { backs++; LoadLevelAsync("Splash"); };
		}
	}

	[Fact]
	public void AButtonClickReachesItsCallbacksUnlessLocked()
	{
		UIButton button = null;
		// The button is built deferred and given one frame, so its clip exists before callbacks
		// are added. The three sequences are the idle, pressed and locked states the asserts read
		// back.
		Engine.BuildDeferred(() => button = Scenes.Clip("play_btn", null, "init_idle", "init_down", "locked_idle").gameObject.AddComponent<UIButton>());
		HostPlayer.Frames(1);
		int clicks = 0;
		button.AddOnClickCallback(b => { Assert.Same(button, b); clicks++; });
		button.callIdle();

		HostPlayer.Click("play_btn");
		Assert.Equal(1, clicks);
		Assert.Equal("init_down", button.returnSequence());

		// Once the button is locked, a click leaves clicks at 1 and the button shows locked_idle.
		button.Locked = true;
		HostPlayer.Click("play_btn");
		Assert.Equal(1, clicks);
		Assert.Equal("locked_idle", button.returnSequence());
	}

	/// <summary>A group of three items, two a page, inside a clip with page sequences and prev/next arrows.</summary>
	static UIButtonGroup Group(params string[] pages)
	{
		// Children are named item_1 to item_3, each holding an item_N_clip, to match buttonsName
		// "item". prev_btn and next_btn hold the arrow clips. When no pages are passed, the
		// default set includes transition_1_2 and transition_2_1.
		UIButtonGroup group = Scenes.Add("group").AddComponent<UIButtonGroup>();
		group.buttonsName = "item";
		group.mcInsideButtonName = "icon";
		group.buttonsPerPage = 2;
		Transform items = Scenes.Clip("items_clip", group.transform, pages.Length > 0 ? pages : new[] { "page_1", "page_2", "transition_1_2", "transition_2_1" }).transform;
		for(int i = 1; i <= 3; i++)
			Scenes.Clip("item_" + i + "_clip", Scenes.Add("item_" + i, items).transform, "init_idle", "selected_idle");
		foreach(string arrow in new[] { "prev", "next" })
			Scenes.Clip(arrow + "_arrow", Scenes.Add(arrow + "_btn", items).transform, "idle", "locked", "out");
		return group;
	}

	[Fact]
	public void AButtonGroupPagesAndSelectsItsButtons()
	{
		UIButtonGroup group = null;
		Engine.BuildDeferred(() => group = Group());
		HostPlayer.Frames(2);
		UIButton selected = null;
		int selections = 0;
		group.AddOnSelectedCallback((g, b) => { selected = b; selections++; });
		group.startButtonGroup();
		Assert.Equal(3, group.GroupItemButtons.Count);

		// Selecting item_2 gives Id "2" and nroButtonSelected 2, and switches that button to
		// selected_idle.
		HostPlayer.Click("item_2_clip");
		Assert.Equal(1, selections);
		Assert.Equal("2", selected.Id);
		Assert.Equal(2, group.nroButtonSelected);
		Assert.Equal("selected_idle", selected.returnSequence());

		// Three items at two a page make two pages, so the second next click leaves CurrentPage at
		// 2. item_1_clip disappears only after the page change has run.
		HostPlayer.Click("next_btn");
		Assert.Equal(2, group.CurrentPage);
		RunUntil(() => !GameObject.Find("item_1_clip"));
		Assert.NotNull(GameObject.Find("item_3_clip"));
		HostPlayer.Click("next_btn");
		Assert.Equal(2, group.CurrentPage);
	}

	[Fact]
	public void AButtonGroupWithoutPageTransitionsShowsOnlyTheNewPage()
	{
		UIButtonGroup group = null;
		Engine.BuildDeferred(() => group = Group("page_1", "page_2"));
		HostPlayer.Frames(2);
		// With only page_1 and page_2, two frames are enough for the old page's items to be gone.
		HostPlayer.Click("next_btn");
		HostPlayer.Frames(2);
		Assert.Equal(2, group.CurrentPage);
		Assert.Null(GameObject.Find("item_1_clip"));
		Assert.NotNull(GameObject.Find("item_3_clip"));
	}

	[Fact]
	public void AButtonGroupMovesItsButtonsIconsOnForATab()
	{
		UIButtonGroup group = null;
		MovieClip icon = null;
		Engine.BuildDeferred(() => { group = Group(); icon = Scenes.Clip("icon_clip", group.transform.Find("items_clip/item_3/item_3_clip"), "a", "b", "c", "d"); });
		HostPlayer.Frames(2);
		Assert.Equal(3u, icon.currentFrame());
		group.setIconFrame(1);
		Assert.Equal(7u, icon.currentFrame());
	}
}
