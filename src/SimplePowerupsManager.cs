using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the level's power-ups, one per HUD slot, and runs their timers (LevelController.Update).
/// </summary>
public class SimplePowerupsManager {

	private const int EXTRA_LIFE = 1;
	private const int SHIELD = 2;
	private const int EXTRA_METER_GAIN = 3;

	private SortedDictionary<int, SimplePowerup> powerups;

	public SimplePowerupsManager() {
		powerups = new SortedDictionary<int, SimplePowerup>();
	}

	/// <summary>
	/// Creates the power-up numbered as in the shop (1 extra life, 2 shield, 3 extra meter gain)
	/// for the slot; its button then reads its stock. Any other number (0 = empty slot) gives
	/// null and leaves the slot empty.
	/// </summary>
	public SimplePowerup AddPowerup(int slotNumber, int powerupNumber) {
		SimplePowerup powerup = null;
		switch (powerupNumber) {
			case EXTRA_LIFE:
				powerup = new SimplePowerup_ExtraLife(powerupNumber);
				break;
			case SHIELD:
				powerup = new SimplePowerup_Shield(powerupNumber);
				break;
			case EXTRA_METER_GAIN:
				powerup = new SimplePowerup_ExtraMeterGain(powerupNumber);
				break;
		}

		if (powerup == null) {
			powerups.Remove(slotNumber);
			return null;
		}

		powerups[slotNumber] = powerup;
		return powerup;
	}

	/// <summary>
	/// Hands over the HUD's rhythm meter clip; none of these power-ups draws on it.
	/// </summary>
	public void InitializeHUD(MovieClip rhythmMeterMC) {
	}

	public void Update() {
		foreach (SimplePowerup powerup in powerups.Values) {
			powerup.Update(Time.deltaTime);
		}
	}

	public bool IsActive<T>() where T : SimplePowerup {
		foreach (SimplePowerup powerup in powerups.Values) {
			if (powerup is T && powerup.Active) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The first slot's power-up of type T, or null.
	/// </summary>
	public T GetPowerup<T>() where T : SimplePowerup {
		foreach (SimplePowerup powerup in powerups.Values) {
			if (powerup is T) {
				return (T)powerup;
			}
		}
		return null;
	}
}
