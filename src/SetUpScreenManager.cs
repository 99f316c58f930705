using UnityEngine;

/// <summary>
/// Intro screen that hands over to the character creator.
/// </summary>
public class SetUpScreenManager : UIScreenManager {
	public MovieClip setupMC;
	public override void Start () {
		base.Start();
		CharacterCustomizationManager.ResetPrevColorId();
	}

	public override void Update () {
		base.Update();
		// Polled every frame. The creator scene is requested on each frame once the "enter"
		// sequence has finished.
		if (setupMC.isSequenceComplete("enter")) {
            LoadLevelAsyncSetupCreator("GemsonaCreator");
		}
	}
}
