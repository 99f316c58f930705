using UnityEngine;

/// <summary>
/// Intro screen that hands over to the character creator.
/// </summary>
public class SetUpScreenManager : UIScreenManager {
	public MovieClip setupMC;
	bool loading;
	public override void Start () {
		base.Start();
		CharacterCustomizationManager.ResetPrevColorId();
	}

	public override void Update () {
		base.Update();
		// Polled every frame. The creator scene is requested once the "enter" sequence has finished.
		if (!loading && setupMC.isSequenceComplete("enter")) {
			loading = true;
            LoadLevelAsyncSetupCreator("GemsonaCreator");
		}
	}
}
