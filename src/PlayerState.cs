/*
 * Base for every player state. Awake finds the Player above it, the InputController on the
 * player's object and a LevelController in the scene. Enter switches the player's colliders to
 * this state's set and clears pending input.
 */
using System;
using UnityEngine;
using BeldeNor;

public class PlayerState : State
{
	protected Player player;
	protected InputController inputController;
	protected LevelController levelController;
	
	public Collider[] activeColliders;

	public virtual void Awake() {
		player = GetComponentInParent<Player>();
		inputController = player.GetComponent<InputController>();
		levelController = UnityEngine.Object.FindObjectOfType<LevelController>();
	}

	public override void Enter (FSMData data = null) {
		base.Enter(data);

		player.SwitchColliders(activeColliders);
		
		inputController.Reset();
	}
	
	public virtual void OnActionMiss() {
	}
	
	public virtual void OnActionWrong() {
		Debug.Log("Default state action wrong");
	}
}
