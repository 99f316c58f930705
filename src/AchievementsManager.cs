/*
 * Holds string identifiers for achievements and static entry points that report progress, open the
 * achievements UI and reset all achievements. In the code here, each entry point only writes a log
 * line and Initialize does nothing, so nothing else depends on the order of calls. Callers pass
 * one of the identifier fields as achievementID.
 */
using UnityEngine;
using System;


public class AchievementsManager
{

	public AchievementsManager ()
	{
	}

	/// <summary>
	/// The constant names and their string values don't always match in wording, for example
	/// ID_WIN_STARS_15 holds "sur_stars_a". The fields are static but not readonly, so any code can
	/// reassign them.
	/// </summary>
	public static string ID_ADS_LEVELWON 		= "sur_adreward_levelwon";
	public static string ID_WIN_FIRSTLEVEL 		= "sur_win_firstlevel";
	public static string ID_WIN_WORLD1 			= "sur_win_world1";
	public static string ID_WIN_GAME_PEARL		= "sur_win_game_pearl";
	public static string ID_PHOTO_RUBY			= "sur_photo_ruby";
	public static string ID_BUY_STEVENTSHIRT	= "sur_buy_stevenshirt";
	public static string ID_BUY_GARNETGLASSES	= "sur_buy_garnetglasses";
	public static string ID_POWERUP_SLOMO		= "sur_powerup_slomo";
	public static string ID_WIN_GAME_RUBY		= "sur_win_game_ruby";
	public static string ID_WIN_MRGREGLEVEL		= "sur_win_mrgreg";
	public static string ID_WIN_STARS_15		= "sur_stars_a";
	public static string ID_WIN_STARS_30		= "sur_stars_b";
	public static string ID_COMBO_100			= "sur_combo_a";
	public static string ID_PHOTO_QUARTZ		= "sur_photo_quartz";
	public static string ID_POWERUP_REVIVE		= "sur_powerup_revive";
	public static string ID_COMBO_200			= "sur_combo_b";
	public static string ID_CREATOR_RANDOM		= "sur_creator_random";
	public static string ID_WIN_GAME_QUARTZ		= "sur_win_quartz";
	public static string ID_PHOTO_PEARL			= "sur_photo_pearl";
	public static string ID_ADS_SHOP			= "sur_adreward_shop";




	public static void Initialize()
	{
	} // ends Initialize

	
	/// <summary>
	/// The progress value is logged with a percent sign after it, for example ID_COMBO_100 with 50
	/// logs "ReportAchievementProgress(sur_combo_a,50%)".
	/// </summary>
	public static void ReportAchievementProgress(string achievementID, double progress, Action<bool> callback = null)
	{
		Debug.Log("ReportAchievementProgress("+achievementID+","+progress+"%)");
	} // ends ReportAchievementProgress


	public static void	ShowAchievementsUI()
	{
		Debug.Log ("AchievementsManager::ShowAchievementsUI()");
	} // ends ShowAchievementsUI



	public static void ResetAllAchievements()
	{
		Debug.Log ("AchievementsManager::ResetAllAchievements()");
	} // ends ResetAllAchievements



} // ends class AchievementsManager
