/*
 * Menu button handlers: each one shows the loading text, which is hidden at Start, then loads its
 * scene by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour 
{
	public Text loadingTxt;

	public void Start()
	{
		loadingTxt.enabled = false;
	}

	public void LoadRunner()
	{
		Debug.Log("STARTING RUNNER...");
		loadingTxt.enabled = true;
		Application.LoadLevel("GameStaging");
	}

	public void LoadFusion()
	{
		Debug.Log("STARTING FUSION...");
		loadingTxt.enabled = true;
		Application.LoadLevel("Fusion");
	}
}
