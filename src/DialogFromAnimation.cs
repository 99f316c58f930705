using UnityEngine;

/// <summary>
/// Level intro dialog shown over the level selection screen (Resources prefab
/// "DialogFromAnimation"). It shows and plays the current level's dialog clip, the child named
/// "dialog_W_L" (inactive in the prefab), and is complete when that clip's sequence completes or
/// the "skip_btn" child is clicked.
/// </summary>
public class DialogFromAnimation : MonoBehaviour {

	private MovieClip mc;
	private GameObject skipBtnGObj;

	private bool started = false;
	private bool skipped = false;

	DialogAudioManager soundManager;

	void Awake(){
		soundManager = GetComponent<DialogAudioManager>();
	}

	void Start(){
		int world;
		int level;
		LevelsDataUtils.GetCurrentWorldAndLevel(out world, out level);

		GameObject dialogGObj = GameObjectUtils.FindChild(gameObject, "dialog_" + world.ToString() + "_" + level.ToString());
		dialogGObj.SetActive(true);
		mc = dialogGObj.GetComponent<MovieClip>();
		mc.setSequence("Default", false, true);

		skipBtnGObj = GameObjectUtils.FindChild(gameObject, "skip_btn");
		UIButton.Create(skipBtnGObj).AddOnClickCallback(OnSkipBtnClicked);

		started = true;
	}

	void OnSkipBtnClicked(UIButton uiBtn){
		soundManager.playSound(soundManager.skipButton);
		skipped = true;
	}

	public bool IsStarted(){
		return started;
	}

	public bool IsComplete(){
		return skipped || (started && mc.isCurrentSequenceComplete);
	}

	/// <summary>
	/// Called once the caller has seen IsComplete: the skip button goes away while the level loads.
	/// </summary>
	public void OnComplete(){
		skipBtnGObj.SetActive(false);
	}
}
