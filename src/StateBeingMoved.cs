/*
 * Passive state that stops the body and shows jump_down; it reads no input.
 */
using UnityEngine;

public class StateBeingMoved : PlayerState
{
	private Rigidbody rigidBody;
	
	public override void Awake ()
	{
		base.Awake ();
		
		rigidBody = player.GetComponent<Rigidbody>();
	}
	
	public override void Enter (FSMData data = null)
	{
		base.Enter (data);
		
		player.MovieClip.setSequence("jump_down", false, true);
		rigidBody.velocity = Vector3.zero;
	}
}
