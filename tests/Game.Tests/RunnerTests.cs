using UnityEngine;
using Xunit;

public class RunnerTests : GameTest
{
	static LevelController Level { get { return LevelController.Instance; } }
	static Player Player { get { return Level.Player; } }

	[Fact]
	public void StartsTheLevelAndRunsWithTheMusic()
	{
		Load("RunnerLevel_1-1");
		Assert.True(Level.Paused);
		RunUntil(() => !Level.Paused, 6f);
		Assert.IsType<StateRun>(Player.CurrentState);
		Assert.True(Level.GetComponent<AudioSource>().isPlaying);
		HostPlayer.Wait(1f);
		float x = Level.GetWorldXAtAudioPosition(Level.CurrentAudioPositionMs);
		Assert.InRange(Player.transform.position.x, x - 0.5f, x + 0.5f);
		Assert.True(Player.Standing);
		Assert.Empty(Engine.Exceptions);
	}
}
