/*
 * Plays a tutorial MovieClip one named sequence at a time, with the HUD hidden and a lookup
 * texture on the game camera. The continue button advances to the next sequence, and sequences
 * named "auto" advance on their own. An optional skip button jumps the clip to its last frame and
 * finishes at once. Completion runs only once. It hides the clip and the skip button and stops the
 * music, then after 1.5 seconds clears the lookup texture and deactivates this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class RunnerTutorial : MonoBehaviour 
{
	private MovieClip mc;
	public Texture chromaticaLUT;

	private string[] sequences;

	private int currentSequenceIdx = -1;

	public GameObject advanceBtnGObj;

	bool isCurrentSequenceAuto;

	/// <summary>
	/// Set by the first OnComplete. It turns later OnComplete calls into no-ops and keeps
	/// IsComplete true after the clip has been hidden.
	/// </summary>
	private bool alreadyComplete;

	AudioSource music;
	TutorAudioManager soundManager;
	
	/// <summary>
	/// Fetched in Awake because both button handlers play its skipButton clip.
	/// </summary>
	void Awake(){
		soundManager = GetComponent<TutorAudioManager>();
	}
	
	void Start () 
	{
		alreadyComplete = false;
		//--
		UIButton.Create(GameObjectUtils.FindChild(gameObject, "botoncontinuar")).AddOnClickCallback(OnContinueBtnClicked);
		//--

		// Chromatica test
		ChromaticaStudio chromatica = LevelController.Instance.GameCamera.NativeCamera.gameObject.GetComponent<ChromaticaStudio>();
		if (chromatica == null) {
			chromatica = LevelController.Instance.GameCamera.NativeCamera.gameObject.AddComponent<ChromaticaStudio>();
		}
		if(chromatica != null){
			chromatica.LookupTexture = chromaticaLUT;
			chromatica.BlendTo(chromaticaLUT, null,null, 0.0f);
		}

		music = GetComponent<AudioSource>();

		if(advanceBtnGObj != null) {
			UIButton.Create(GameObjectUtils.FindChild(advanceBtnGObj, "buttonplay")).AddOnClickCallback(OnSkipBtnClicked);
		}
	}
	
	void OnSkipBtnClicked(UIButton uiBtn = null){
		soundManager.playSound(soundManager.skipButton);
		Mc.gotoAndStop(Mc.CantFrames());
		OnComplete();
	}
	
	
	public MovieClip Mc
	{
		get{
			if (mc == null) {
				mc = GetComponentInChildren<MovieClip> ();
			}
			return mc;
		}
	}

	public bool IsComplete(){
		if(alreadyComplete || (mc != null && mc.currentFrame() == mc.GetNumFrames())){
			return true;
		}
		return false;
	}

	public void Initialize(){
		LevelController.Instance.Hud.Hide();
		sequences = Mc.getSequences ();
		PlayNextSequence ();

	}

	void OnContinueBtnClicked(UIButton uiBtn = null){
		soundManager.playSound(soundManager.skipButton);
		PlayNextSequence ();
	}

	void PlayNextSequence(){
		currentSequenceIdx++;
		if (currentSequenceIdx < sequences.Length) {
			string sequenceName = sequences [currentSequenceIdx];
			isCurrentSequenceAuto = sequenceName.ToLower ().Contains ("auto");
			bool loop = sequenceName.ToLower ().Contains ("loop");
			Mc.setSequence (sequenceName, loop, true);
		}
	}

	void Update () 
	{
		if(isCurrentSequenceAuto && Mc.isCurrentSequenceComplete){
			PlayNextSequence ();
		}
	}

	//called from last movieclips frame
	public void OnComplete(){
		if (!alreadyComplete) {
			alreadyComplete = true;
			StartCoroutine (DoOnComplete ());
		}
	}

	IEnumerator DoOnComplete(){
		if (Mc != null) {
			Mc.gameObject.SetActive (false);
		}
		if(advanceBtnGObj!=null) {
			advanceBtnGObj.SetActive (false);
		}
		if(music!=null){
			music.Stop();
		}

	    

		yield return new WaitForSeconds(1.5f);	
		// The component is looked up again here rather than kept from Start. The texture is
		// cleared only if the component still holds one.
		ChromaticaStudio chromatica = LevelController.Instance.GameCamera.NativeCamera.gameObject.GetComponent<ChromaticaStudio>();

		Debug.Log("chromatica: " + chromatica);
		if (chromatica != null)
		{
			Debug.Log("chromatica.LookupTexture: " + chromatica.LookupTexture);
		}
		if (chromatica != null && chromatica.LookupTexture != null)
		{
			chromatica.LookupTexture = null;
			chromatica.BlendTo(null, null, null, 0.0f);
		}
		
		gameObject.SetActive (false);
	}

}
