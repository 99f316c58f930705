/*
 * Plays a transition's enter sequence, loads the target scene when it completes, then plays exit
 * once that scene is active and destroys itself. enterPlaying and exitPlaying step it through
 * these phases.
 */
using UnityEngine;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.Assertions;

public class TransitionManager : MonoBehaviour {
	private MovieClip mc;
	private bool enterPlaying;
	private bool exitPlaying;

	void Start () {
		setMovieClip();
		callEnterSequence();
		enterPlaying = true;
		exitPlaying = false;
	}

	//transiciones
	private void callEnterSequence()
	{
		mc.setSequence("enter", false, true);

	}

	void OnLevelWasLoaded(int level){
		if(SceneUtils.GetActiveSceneName() == TransicionScript.sceneName){
			exitPlaying = true;
			mc.setSequence("exit", false, true);
		}
	}

	void setMovieClip(){
		mc = this.gameObject.GetComponentInChildren<MovieClip>();		
	}

	void Update () {
		if(TransicionScript.showingTransition){
			if(enterPlaying){
				if(mc.isCurrentSequenceComplete){
					enterPlaying = false;
					mc.setSequence("idle", true, true);
					// Must come before LoadScene so that the transition object survives the scene
					// change and can play its exit.
					DontDestroyOnLoad(this.transform.gameObject);
					SceneUtils.LoadScene(TransicionScript.sceneName);
				}
			}else if(exitPlaying && mc.isCurrentSequenceComplete){
				exitPlaying = false;
				// Runs the OnFinish callbacks before the flag is cleared and the object destroyed.
				this.transform.GetComponentInChildren<TransicionScript>().CallMethods();
				TransicionScript.showingTransition = false;
				Destroy(this.transform.gameObject);
			}
		}
	}
}
