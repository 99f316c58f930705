using UnityEngine;
using LitJson;

/// <summary>
/// Level data from Config "levelsData" (one entry per level, at index (world-1)*cantLevels+level-1)
/// together with the progress saved in the current slot.
/// </summary>
public static class LevelsDataUtils {

	/// <summary>
	/// Sum of the best stars saved in the current slot over every level of every world.
	/// </summary>
	public static int GetTotalStars(){
		int cantWorlds = int.Parse(Config.Instance.GetItem("cantWorlds", -1).ToString());
		int cantLevels = GetCantLevels();
		int totalStars = 0;
		for (int world = 1; world <= cantWorlds; world++) {
			for (int level = 1; level <= cantLevels; level++) {
				totalStars += Persistence.Instance.GetIntInSlot("Level_" + world.ToString() + "_" + level.ToString() + "_Stars", -1, 0);
			}
		}
		return totalStars;
	}

	/// <summary>
	/// False for a level number past the world's last level (callers ask for level + 1 after any
	/// win).
	/// </summary>
	public static bool HasDialog(int world, int level){
		if (level > GetCantLevels()) {
			return false;
		}
		return (bool)GetLevelData(world, level)["hasDialog"];
	}

	public static bool AlreadyPlayedLevel(int world, int level){
		return Persistence.Instance.GetIntInSlot("Level_" + world.ToString() + "_" + level.ToString() + "_played", -1, 0) > 0;
	}

	/// <summary>
	/// Total stars needed to open the world, as given on its first level (0 for world 1).
	/// </summary>
	public static int GetStarsToUnlockWorld(int world){
		return int.Parse(GetLevelData(world, 1)["starsToUnlockWorld"].ToString());
	}

	public static void GetCurrentWorldAndLevel(out int world, out int level){
		world = Persistence.Instance.GetCurrentWorld();
		level = Persistence.Instance.GetCurrentLevel();
	}

	/// <summary>
	/// The body type name; FromSlot gives the one saved in the current slot ("Quartz" if none).
	/// </summary>
	public static string GetPlayerBodyType(CustomizationInfo.GemsonaId gemsonaId){
		if (gemsonaId == CustomizationInfo.GemsonaId.FromSlot) {
			return Persistence.Instance.GetStringInSlot("bodyType", -1, "Quartz");
		}
		return gemsonaId.ToString();
	}

	/// <summary>
	/// Runner scene of the current world and level.
	/// </summary>
	public static string GetRunnerLevelSceneName(){
		int world;
		int level;
		GetCurrentWorldAndLevel(out world, out level);
		return GetLevelData(world, level)["runnerSceneName"].ToString();
	}

	/// <summary>
	/// The partner dancer: the first body type of Quartz, Pearl, Ruby that is not the player's,
	/// dressed in its Config "default_customization".
	/// </summary>
	public static CustomizationInfo GetSecondGemsonaCustomizationInfo(string playerBodyType){
		CustomizationInfo.GemsonaId[] bodyTypes = {
			CustomizationInfo.GemsonaId.Quartz,
			CustomizationInfo.GemsonaId.Pearl,
			CustomizationInfo.GemsonaId.Ruby
		};
		string secondBodyType = string.Empty;
		foreach (CustomizationInfo.GemsonaId id in bodyTypes) {
			if (id.ToString() != playerBodyType) {
				secondBodyType = id.ToString();
				break;
			}
		}

		JsonData defaults = Config.Instance.GetItem("default_customization", -1)[secondBodyType];
		CustomizationInfo cInfo = new CustomizationInfo();
		cInfo.bodyType = secondBodyType;
		cInfo.uniform = defaults["uniform"].ToString();
		cInfo.hair = defaults["hair"].ToString();
		cInfo.weapon = defaults["weapon"].ToString();
		cInfo.earth = defaults["earth"].ToString();
		cInfo.color = defaults["color"].ToString();
		return cInfo;
	}

	private static int GetCantLevels(){
		return int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString());
	}

	private static JsonData GetLevelData(int world, int level){
		int levelIdx = (world - 1) * GetCantLevels() + level - 1;
		return Config.Instance.GetItem("levelsData", -1)[levelIdx];
	}
}
