/*
 * Builds the Gameplay scene and the two end-of-level popups that are loaded from resources.
 * ResultsPopup builds the layout both popups share and wires the lose manager's fields, then
 * returns. For the win popup it goes on to add stars, coin texts and the hidden ad-reward popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
	static partial void RegisterResults()
	{
		SceneManager.AddScene("Gameplay", Gameplay);
		Resources.Register("ResultsPopups/LevelWonPopup", () => ResultsPopup<LevelWonPopupManager>("LevelWonPopup"));
		Resources.Register("ResultsPopups/LevelLostPopup", () => ResultsPopup<LevelLostPopupManager>("LevelLostPopup"));
	}

	static void Gameplay()
	{
		Add("Main Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
		// The scene holds only a camera and the screen manager.
		Add("Gameplay").AddComponent<GameplayScreenManager>();
	}

	/// <summary>The popup root with the manager on a child (the lose popup destroys its parent), its screen clip with the
	/// buttons, stars and ad offer, the title and coin texts, the blocker and, for the win, the hidden ad reward popup.</summary>
	static GameObject ResultsPopup<T>(string name) where T : ResultPopupManager
	{
		GameObject root = Add(name);
		GameObject popup = Add("popup", root.transform);
		popup.AddComponent<AudioSource>();
		popup.AddComponent<ResultScreenAudioManager>();
		T manager = popup.AddComponent<T>();
		GameObject screen = Clip(name + "_mc", popup.transform, "enter", "idle", "exit").gameObject;
		screen.AddComponent<UIMovieClip>();
		foreach(string button in new[] { "continue_btn", "playagain_btn", "back_btn", "watchad_btn" })
			Clip(button, screen.transform);
		Add("ads_tooltip", screen.transform);
		Text title = Add("levelName_txt", screen.transform).AddComponent<Text>();
		InputBlocker blocker = Add("blocker", popup.transform).AddComponent<InputBlocker>();
		LevelLostPopupManager lost = manager as LevelLostPopupManager;
		if(lost != null)
		{
			lost.mainScreenGObj = screen;
			lost.levelNameText = title;
			lost.fullScreenBlocker = blocker;
			// The lose popup gets no stars, coin texts or reward popup.
			return root;
		}
		LevelWonPopupManager won = manager as LevelWonPopupManager;
		won.mainScreenGObj = screen;
		won.levelNameText = title;
		won.fullScreenBlocker = blocker;
		GameObject stars = Add("stars_mc", screen.transform);
		for(int i = 1; i <= 3; i++)
			Clip("star" + i + "_mc", stars.transform, "empty", "won");
		// A Text component with the game's TextScript on the same object.
		won.coinsEarnedIngameText = Add("coins_txt", screen.transform).AddComponent<Text>().gameObject.AddComponent<TextScript>();
		GameObject reward = Clip("adreward_popup", popup.transform, "enter", "idle", "exit").gameObject;
		reward.AddComponent<UIMovieClip>();
		reward.AddComponent<BoxCollider>();
		Clip("adreward_shop_btn", reward.transform);
		Clip("adreward_accept_btn", reward.transform);
		won.adRewardCoinsEarnedText = Add("adrewardCoins_txt", reward.transform).AddComponent<Text>().gameObject.AddComponent<TextScript>();
		won.postAdsPopup = reward;
		// Deactivated after its fields are wired, so the reward popup starts hidden while
		// postAdsPopup still references it.
		reward.SetActive(false);
		return root;
	}
}
