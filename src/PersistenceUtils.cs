using LitJson;

/// <summary>
/// Save-slot housekeeping.
/// </summary>
public static class PersistenceUtils {

	/// <summary>
	/// Deletes every key the game saves in the slot, so the slot reads as never started. PlayerPrefs
	/// cannot list its keys, so they are rebuilt from the key names the game writes and the
	/// worlds, levels, item groups, items and powerup slots in Config. Global keys stay.
	/// </summary>
	public static void ClearProgress(int slot){
		Persistence persistence = Persistence.Instance;

		string[] slotKeys = { "gameStarted", "bodyType", "money", "stars", "lastStars", "lastCoins", "lastRhythmMeterPct" };
		foreach (string key in slotKeys) {
			persistence.DeleteKeyInSlot(key, slot);
		}

		int cantWorlds = int.Parse(Config.Instance.GetItem("cantWorlds", -1).ToString());
		int cantLevels = int.Parse(Config.Instance.GetItem("cantLevels", -1).ToString());
		for (int world = 1; world <= cantWorlds; world++) {
			for (int level = 1; level <= cantLevels; level++) {
				string levelKey = "Level_" + world.ToString() + "_" + level.ToString();
				persistence.DeleteKeyInSlot(levelKey + "_Stars", slot);
				persistence.DeleteKeyInSlot(levelKey + "_played", slot);
			}
			persistence.DeleteKeyInSlot("World_" + world.ToString() + "_TotalStars", slot);
			persistence.DeleteKeyInSlot("world_" + world.ToString() + "_unlock_animation", slot);
		}

		JsonData groups = Config.Instance.GetItem("items", -1);
		for (int i = 0; i < groups.Count; i++) {
			string groupName = groups[i]["group"].ToString();
			persistence.DeleteKeyInSlot("customization_" + groupName, slot);
			persistence.DeleteKeyInSlot("shop_" + groupName, slot);
			JsonData items = groups[i]["items"];
			for (int j = 0; j < items.Count; j++) {
				persistence.DeleteKeyInSlot("levelowned_" + groupName + "_" + items[j]["id"].ToString(), slot);
			}
		}

		int cantPowerupSlots = int.Parse(Config.Instance.GetItem("cant_powerup_slots", -1).ToString());
		for (int i = 1; i <= cantPowerupSlots; i++) {
			persistence.DeleteKeyInSlot("powerupSlot_" + i.ToString(), slot);
		}
	}
}
