/*
 * Thin wrappers over Unity's SceneManager; reloading loads the active scene again by its name.
 */
using UnityEngine.SceneManagement;

public static class SceneUtils {

	public static string GetActiveSceneName(){
		return SceneManager.GetActiveScene().name;
	}

	public static void LoadScene(string sceneName){
		SceneManager.LoadScene(sceneName);
	}

	public static void ReloadCurrentScene(){
		LoadScene(GetActiveSceneName());
	}
}
