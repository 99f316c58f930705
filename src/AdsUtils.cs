using UnityEngine;

/// <summary>
/// Timing shared by every screen that offers a rewarded ad: the first offer of a run is free of
/// any wait, later offers wait until the cool-down since the last requested or watched ad is over.
/// </summary>
public static class AdsUtils {

	/// <summary>
	/// True until a screen first offers an ad in this run; that screen clears it.
	/// </summary>
	public static bool firstTime = true;

	/// <summary>
	/// Seconds, in real time, between two ad offers.
	/// </summary>
	public static float secondsBetweenAds = 300f;

	private static bool timerStarted = false;
	private static float timerStartTime;

	/// <summary>
	/// Asks the device whether a network is reachable; no server is contacted.
	/// </summary>
	public static bool CheckForInternetConnection(){
		return Application.internetReachability != NetworkReachability.NotReachable;
	}

	/// <summary>
	/// True when no cool-down has been started yet or it is over.
	/// </summary>
	public static bool checkWaitComplete(){
		return !timerStarted || (Time.realtimeSinceStartup - timerStartTime >= secondsBetweenAds);
	}

	public static void startTimerToShowAdsAgain(){
		timerStarted = true;
		timerStartTime = Time.realtimeSinceStartup;
	}
}
