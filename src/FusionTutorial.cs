/*
 * Plays a tutorial MovieClip one named sequence at a time, while a colour lookup texture is
 * applied to the main camera. The "botoncontinuar" button moves to the next sequence. A sequence
 * whose name contains "auto" moves on by itself once it ends, and a name containing "loop" makes
 * it loop. Initialize loads the sequence list that every later advance reads, so it runs first.
 * OnComplete stops the music, then clears the lookup texture after 1.5 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FusionTutorial : MonoBehaviour 
{
	private MovieClip mc;
	public Texture chromaticaLUT;
	
	private string[] sequences;

	/// <summary>
	/// Starts at -1 so the first PlayNextSequence lands on index 0. Once it passes the last
	/// sequence, further calls only raise the index.
	/// </summary>
	private int currentSequenceIdx = -1;

	bool isCurrentSequenceAuto;

	ChromaticaStudio chromatica;
	AudioSource music;
	void Start () 
	{
		//--
		UIButton.Create(GameObjectUtils.FindChild(gameObject, "botoncontinuar")).AddOnClickCallback(OnContinueBtnClicked);
		//--

		// Chromatica test
		GameObject camera = GameObject.FindGameObjectWithTag("MainCamera");
		

		if (camera != null)
		{
			// Set the lut on the component
			chromatica = camera.GetComponent<ChromaticaStudio>();
			
			if(chromatica == null)
			{
				chromatica = camera.AddComponent<ChromaticaStudio>();
			}
			
			if(chromatica != null)
			{
				chromatica.LookupTexture = chromaticaLUT;
				chromatica.BlendTo(chromaticaLUT, null,null, 0.0f);
			}
		}

		music = GetComponent<AudioSource>();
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

	/// <summary>
	/// Reads the cached mc field rather than Mc. It returns false until Mc has been used at least
	/// once, and true only on the clip's last frame.
	/// </summary>
	public bool IsComplete(){
		if(mc != null && mc.currentFrame() == mc.GetNumFrames()){
			return true;
		}
		return false;
	}

	public void Initialize(){
		sequences = Mc.getSequences ();
		PlayNextSequence ();
	}

	void OnContinueBtnClicked(UIButton uiBtn = null){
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

		StartCoroutine (DoOnComplete());
	}

	IEnumerator DoOnComplete(){

		if(music!=null){
			music.Stop();
		}

		yield return new WaitForSeconds(1.5f);	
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



	}

}
