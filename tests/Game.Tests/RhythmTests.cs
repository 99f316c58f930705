/*
 * Tests the rhythm layer of runner level 1-1: notes shown ahead on their lanes, and taps, holds
 * and swipes judged by timing and gesture. It also covers the meter, combo, coins and stars, the
 * powerups, and overlapping notes. Touches go to fixed screen points on the left or right lane at
 * one height. Each touch or release is followed by one engine step so the game reads it. Notes
 * lists the sequence each shown note of a type plays, split by the sign of its world x.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using ViewType = RhythmActionView.ActionViewType;

public class RhythmTests : GameTest
{
	/// <summary>
	/// Touch x for the left and right lanes, and the height used for every touch.
	/// </summary>
	const float Left = 300f, Right = 980f, Low = 200f;

	static RhythmGameController Rhythm { get { return Level.RhythmGController; } }

	static void At(float ms)
	{
		RunUntil(() => Level.CurrentAudioPositionMs >= ms);
	}

	static void Touch(float x)
	{
		Input.SetTouch(x, Low);
		Engine.Step();
	}

	static void Release()
	{
		Input.ReleaseTouch();
		Engine.Step();
	}

	/// <summary>
	/// A swipe takes three steps: a touch, the touch moved by dx, then a release. A positive dx
	/// moves right.
	/// </summary>
	static void Swipe(float x, float dx)
	{
		Touch(x);
		Touch(x + dx);
		Release();
	}

	static int Owned(int powerup)
	{
		// The last argument is the default, so -1 means no count is stored.
		return Persistence.Instance.GetIntInSlot("levelowned_powerup_" + powerup, -1, -1);
	}

	static void Use(string slot)
	{
		// Sends OnMouseDown straight to the slot's hit_area child, then steps once.
		GameObject.Find(slot).transform.Find("hit_area").SendMessage("OnMouseDown");
		Engine.Step();
	}

	/// <summary>The sequences the shown notes of that type play on that side of the screen.</summary>
	static string[] Notes(ViewType type, bool left)
	{
		// x < 0 == left parses as (x < 0) == left, so left picks notes with negative world x.
		return Object.FindObjectsOfType<RhythmActionView_SingleMC>().Where(v => v.type == type && v.transform.position.x < 0 == left).Select(v => v.MC.CurrentSequence).ToArray();
	}

	[Fact]
	public void TheChartsNotesShowOnTheirLanesThreeSecondsAhead()
	{
		StartLevel();
		// At 3950 ms the right swipe is not yet shown, but by 4750 it is. The next test swipes
		// that note near 6950.
		At(3950f);
		Assert.Empty(Notes(ViewType.SWIPE_R, false));
		At(4750f);
		foreach(bool left in new[] { true, false })
		{
			Assert.NotEmpty(Notes(ViewType.TAP, left));
			Assert.NotEmpty(Notes(ViewType.HOLD_START, left));
		}
		// Only the left lane carries a left swipe, still idle and without a coin.
		Assert.Equal(new[] { "idle_nocoin" }, Notes(ViewType.SWIPE_L, true));
		Assert.Empty(Notes(ViewType.SWIPE_L, false));
		RhythmActionView swipe = Object.FindObjectsOfType<RhythmActionView>().Single(v => v.type == ViewType.SWIPE_R);
		Assert.InRange(swipe.transform.position.y, 1f, 2f);
	}

	[Fact]
	public void TapsHoldsAndSwipesAreJudgedByTimeAndGesture()
	{
		StartLevel();
		AudioSource wrongSound = GameObject.Find("wrong_sound").GetComponent<AudioSource>();
		At(1500f);
		// A left touch at 1500 ms judges that tap perfect. X near 3200 judges the right tap only
		// right, and that note carries the coin.
		Touch(Left);
		Assert.Contains("perfect_nocoin", Notes(ViewType.TAP, true));
		Release();
		At(3200f);
		Key(KeyCode.X);
		Assert.Contains("right_coin", Notes(ViewType.TAP, false));

		At(3600f);
		Touch(Right);
		// A right touch at 3600 starts a hold judged perfect. Releasing at 4400 marks both its
		// start and its end right.
		Assert.Equal(new[] { "perfect_nocoin" }, Notes(ViewType.HOLD_START, false));
		At(4400f);
		Release();
		Assert.Equal(new[] { "right_nocoin" }, Notes(ViewType.HOLD_START, false));
		Assert.Equal(new[] { "right_nocoin" }, Notes(ViewType.HOLD_END, false));
		At(5000f);
		// Holding key A from 5000 to 6000 ms plays the left hold, which is judged right.
		Input.PressKey(KeyCode.A);
		At(6000f);
		Input.ReleaseKey(KeyCode.A);
		Assert.Contains("right_nocoin", Notes(ViewType.HOLD_START, true));

		At(6850f);
		// Two right-lane swipes at 6850, one 80 px right and one 20 px back, leave the swipe note
		// idle. An 80 px leftward swipe at 6950 judges it perfect.
		Swipe(Right, 80f);
		Swipe(Right, -20f);
		Assert.Equal(new[] { "idle_nocoin" }, Notes(ViewType.SWIPE_R, false));
		At(6950f);
		Swipe(Right, -80f);
		Assert.Equal(new[] { "perfect_nocoin" }, Notes(ViewType.SWIPE_R, false));

		At(8010f);
		// An untouched tap passes 8010 and is marked missed without sound. A touch at 8600 on the
		// right also misses but plays the wrong sound.
		Assert.Contains("missed_nocoin", Notes(ViewType.TAP, true));
		Assert.False(wrongSound.isPlaying);
		At(8600f);
		Touch(Right);
		Assert.Contains("missed_nocoin", Notes(ViewType.TAP, false));
		Assert.True(wrongSound.isPlaying);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void TheMeterComboCoinsAndStarsFollowTheResults()
	{
		StartLevel();
		MovieClip meter = GameObject.Find("rhythm_meter").GetComponent<MovieClip>();
		MovieClip combo = GameObject.Find("combo").GetComponent<MovieClip>();
		At(1500f);
		Touch(Left);
		Release();
		// One perfect tap takes the meter to 60 and its clip to sequence 60. The X hit adds 10
		// more, one coin and a combo of 2.
		Assert.Equal(60f, Rhythm.RhythmMeterPct);
		Assert.Equal("60", meter.CurrentSequence);
		At(3000f);
		Key(KeyCode.X);
		Engine.Step();
		Assert.Equal(70f, Rhythm.RhythmMeterPct);
		Assert.Equal(1, Rhythm.Coins);
		Assert.Equal("1", GameObject.Find("current_coins_bitmaptxt").GetComponent<BitmapText>().text);
		Assert.Equal("2", GameObject.Find("combo_value_bitmaptxt").GetComponent<BitmapText>().text);
		Assert.Equal("newvalue", combo.CurrentSequence);

		// When the combo breaks, the meter drops 5 to 65 and the combo clip plays canceled, then
		// nocombo.
		RunUntil(() => Rhythm.Combo == 0);
		Engine.Step();
		Assert.Equal(65f, Rhythm.RhythmMeterPct);
		Assert.Equal("canceled", combo.CurrentSequence);
		RunUntil(() => combo.CurrentSequence == "nocombo", 1f);

		At(7700f);
		// After one more key at 7700 the level runs to its end. Two stars and one coin are saved.
		Key(KeyCode.Z);
		RunUntil(() => Level.LevelFinished, 5f);
		Engine.Step();
		Assert.InRange(Rhythm.RhythmMeterPct, 50f, 98f);
		Assert.Equal(2, Persistence.Instance.GetIntInSlot("lastStars", -1, -1));
		Assert.Equal(1, Persistence.Instance.GetIntInSlot("lastCoins", -1, -1));
	}

	[Fact]
	public void ExtraMeterGainDoublesTheGainAndShieldCancelsMissAndWrong()
	{
		// Slot 1 holds powerup 2 and slot 2 holds powerup 3, with two of each owned. PowerupRight
		// spends one powerup 3 and PowerupLeft spends one powerup 2.
		Persistence.Instance.SetIntInSlot("powerupSlot_1", 2, -1);
		Persistence.Instance.SetIntInSlot("powerupSlot_2", 3, -1);
		Persistence.Instance.SetIntInSlot("levelowned_powerup_2", 2, -1);
		Persistence.Instance.SetIntInSlot("levelowned_powerup_3", 2, -1);
		StartLevel();
		Use("PowerupRight");
		Assert.Equal(1, Owned(3));
		At(1500f);
		Touch(Left);
		Release();
		// With powerup 3 active the same perfect tap reaches 70, where the previous test reached
		// 60.
		Assert.Equal(70f, Rhythm.RhythmMeterPct);

		Use("PowerupLeft");
		Assert.Equal(1, Owned(2));
		// With the shield active, a stray Z and the notes passed up to 3400 leave the meter at 70
		// and the combo at 1.
		Key(KeyCode.Z);
		At(3400f);
		Assert.Equal(70f, Rhythm.RhythmMeterPct);
		Assert.Equal(1, Rhythm.Combo);
	}

	[Fact]
	public void AnExtraLifeRevivesOnce()
	{
		Persistence.Instance.SetIntInSlot("powerupSlot_1", 1, -1);
		Persistence.Instance.SetIntInSlot("levelowned_powerup_1", 1, -1);
		StartLevel();
		// Holding A drains the meter and pauses the level. The extra life resumes it at 50 with
		// the player running and no life left, so a second drain ends the level lost.
		Input.PressKey(KeyCode.A);
		RunUntil(() => Level.Paused);
		Input.ReleaseKey(KeyCode.A);
		RunUntil(() => !Level.Paused);
		Assert.Equal(50f, Rhythm.RhythmMeterPct);
		Assert.IsType<StateRun>(Level.Player.CurrentState);
		Assert.Equal(0, Owned(1));
		Input.PressKey(KeyCode.A);
		RunUntil(() => Level.LevelFinished);
		Assert.False(Level.LevelWon);
	}

	[Fact]
	public void PlaysALevelWithTypedTouchesFromTheHost()
	{
		// The typed touches and waits earn two stars, as the completion log line shows.
		string output = Run("load RunnerLevel_1-1", "wait 5.33", "touch 300 200", "release", "wait 0.95", "touch 980 200", "release",
			"wait 1.05", "touch 980 200", "wait 0.6", "release", "wait 7", "scene");
		Assert.Contains("[scene] RunnerLevel_1-1", output);
		Assert.Contains("Level complete! Stars earned: 2", output);
		Assert.Contains("scene: RunnerLevel_1-1", output);
	}

	// Slips

	[Fact]
	public void AHitShowsTheFeedbackOfTheNearestRunnerAction()
	{
		StartLevel();
		// Once NextActionData is null, X shows the attack feedback and the jump feedback stays
		// hidden.
		RunUntil(() => Level.NextActionData == null, 12f);
		Key(KeyCode.X);
		Assert.True(GameObject.Find("attack_feedback").activeSelf);
		Assert.Null(GameObject.Find("jump_feedback"));
	}

	[Fact]
	public void TheHitFeedbackHidesWhenItsAnimationEnds()
	{
		StartLevel();
		RunUntil(() => Level.NextActionData == null, 12f);
		Key(KeyCode.X);
		GameObject feedback = GameObject.Find("attack_feedback");
		Assert.True(feedback.activeSelf);
		RunUntil(() => !feedback.activeSelf, 2f);
	}

	[Fact]
	public void AHoldOutlastingALaterNoteOnItsLaneStillGoes()
	{
		SceneManager.LoadScene("RunnerLevel_1-1");
		Engine.Step();
		// One step after the load, the level's config is replaced by a left hold from 1000 to 4500
		// ms and a left tap at 1500 inside it.
		Level.levelConfig = new TextAsset("<level><actions><action name=\"hold_left\" start=\"1000\" end=\"4500\"/>" +
			"<action name=\"tap_left\" start=\"1500\" end=\"1500\"/></actions></level>");
		Engine.Step();
		RunUntil(() => !Level.Paused, 6f);
		At(4000f);
		// The hold is still shown at 4000, and both its ends are gone by 6600, though a tap on the
		// same lane came later.
		Assert.NotEmpty(Notes(ViewType.HOLD_START, true));
		At(6600f);
		Assert.Empty(Notes(ViewType.HOLD_START, true));
		Assert.Empty(Notes(ViewType.HOLD_END, true));
	}

	[Fact]
	public void ASwipeLateAfterItsHoldIsRight()
	{
		StartLevel();
		At(5000f);
		// The left hold starts at 5000, the touch moves 80 px right at 5900 and is released at
		// 6200. Within a second the left swipe is judged right.
		Touch(Left);
		At(5900f);
		Touch(Left + 80f);
		At(6200f);
		Release();
		RunUntil(() => !Notes(ViewType.SWIPE_L, true).Contains("idle_nocoin"), 1f);
		Assert.Equal(new[] { "right_nocoin" }, Notes(ViewType.SWIPE_L, true));
	}
}
