using UnityEngine;

/// <summary>
/// Leaving through the end portal: the player stops where it is and ignores input. There is no
/// way out; LevelController hides the player once the portal covers it.
/// </summary>
public class StateWarpOut : PlayerState
{
	void Update() {
		inputController.Reset();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);
		player.FollowMusic = false;
		player.Freeze();
	}
}
