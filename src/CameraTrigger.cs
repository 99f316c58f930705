/*
 * When its scenery trigger is reached, pushes target camera values to the game camera and sets how
 * long the change takes. The camera's adjustment mode decides which set of targets is used. Undo
 * returns the camera to its defaults.
 */
using UnityEngine;

public class CameraTrigger : SceneryTrigger {

	private CameraController gameCamera;

	public float targetPlayerScreenXNormalized = 0.1f;
	public float targetPlayerScreenYNormalized = 0.1f;
	public float targetWidthOnScreen = 6;
	public float targetFieldOfView = 45;

	public Vector3 targetLocalPosition = Vector3.zero;
	public Quaternion targetLocalRotation = Quaternion.identity;

	public float tweenTime = 0.5f;

	public override void Start() {
		base.Start();
		gameCamera = LevelController.Instance.GameCamera;
	}

	public override void OnReached() {
		base.OnReached();
			// In WidhOnPlayerZ mode only the pan, width-on-screen and field-of-view targets are
			// set, and in CameraZ mode only the local pose and field of view; in any other mode no
			// target is set.
			switch (gameCamera.adjustment) {
			case CameraController.Adjustment.WidhOnPlayerZ:
				gameCamera.SetPanTargetX(targetPlayerScreenXNormalized);
				gameCamera.SetPanTargetY(targetPlayerScreenYNormalized);
				gameCamera.SetWidthOnScreenTarget(targetWidthOnScreen);
				gameCamera.SetFieldOfViewTarget(targetFieldOfView);
				break;

			case CameraController.Adjustment.CameraZ:
				gameCamera.SetLocalPositionTarget(targetLocalPosition);
				gameCamera.SetLocalRotationTarget(targetLocalRotation);
				gameCamera.SetFieldOfViewTarget(targetFieldOfView);
				break;
			}
			// The transition time is set after the switch and in every mode, so it applies even
			// when no target was changed.
			gameCamera.SetPanAndZoomTransitionTime(this.tweenTime);	
	}

	public override void OnUndo() {
		base.OnUndo();
			switch (gameCamera.adjustment) {
			
			case CameraController.Adjustment.WidhOnPlayerZ:
				gameCamera.ResetPanAndZoom();
				break;
			
			case CameraController.Adjustment.CameraZ:
				gameCamera.ResetPositionTarget();
				gameCamera.ResetRotationTarget();
				gameCamera.ResetFieldOfViewTarget();
				break;
			}
			// Undo always uses a one-second transition, not this trigger's tweenTime.
			gameCamera.SetPanAndZoomTransitionTime(1.0f);
		
	}	
}
