/*
 * Death state: it waits each frame until the player stands, then freezes the body and plays die
 * once, discarding input meanwhile.
 */
using UnityEngine;
using BeldeNor;
using GemsLibrary;

public class StateDie : PlayerState
{
	private bool animationStarted;
	private Rigidbody rigidBody;
	
	public override void Awake ()
	{
		base.Awake();
		rigidBody = player.GetComponent<Rigidbody>();
	}
	
	public override void Enter (FSMData data = null)
	{
		base.Enter (data);
		// Clears the one-off name so no check treats it as still playing.
		player.ResetTemporaryAnimation();
		
		animationStarted = false;
	}
	
	void Update() {
		if(!animationStarted)
			tryPlayAnimation();
		
		inputController.Reset();
	}
	
	void tryPlayAnimation() {
		if(player.Standing) {
			animationStarted = true;
			player.Freeze();

			player.MovieClip.setSequence("die", false, true);
		}
	}
}
