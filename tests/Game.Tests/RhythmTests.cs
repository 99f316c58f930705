using System.Linq;
using UnityEngine;
using Xunit;
using ViewType = RhythmActionView.ActionViewType;

public class RhythmTests : GameTest
{
	const float Left = 300f, Right = 980f, Low = 200f;

	static LevelController Level { get { return LevelController.Instance; } }
	static RhythmGameController Rhythm { get { return Level.RhythmGController; } }

	static void StartLevel()
	{
		Load("RunnerLevel_1-1");
		RunUntil(() => !Level.Paused, 6f);
	}

	static void At(float ms)
	{
		RunUntil(() => Level.CurrentAudioPositionMs >= ms);
	}

	static void Touch(float x, float y = Low)
	{
		Input.SetTouch(x, y);
		Engine.Step();
	}

	static void Release()
	{
		Input.ReleaseTouch();
		Engine.Step();
	}

	/// <summary>The sequences the shown notes of that type play on that side of the screen.</summary>
	static string[] Notes(ViewType type, bool left)
	{
		return Object.FindObjectsOfType<RhythmActionView_SingleMC>().Where(v => v.type == type && v.transform.position.x < 0 == left).Select(v => v.MC.CurrentSequence).ToArray();
	}

	[Fact]
	public void TheChartsNotesShowOnTheirLanesThreeSecondsAhead()
	{
		StartLevel();
		At(3950f);
		Assert.Empty(Notes(ViewType.SWIPE_R, false));
		At(4750f);
		foreach(bool left in new[] { true, false })
		{
			Assert.NotEmpty(Notes(ViewType.TAP, left));
			Assert.NotEmpty(Notes(ViewType.HOLD_START, left));
		}
		Assert.Equal(new[] { "idle_nocoin" }, Notes(ViewType.SWIPE_L, true));
		Assert.Empty(Notes(ViewType.SWIPE_L, false));
		RhythmActionView swipe = Object.FindObjectsOfType<RhythmActionView>().Single(v => v.type == ViewType.SWIPE_R);
		Assert.InRange(swipe.transform.position.y, 1f, 2f);
	}
}
