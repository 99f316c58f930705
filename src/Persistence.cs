/*
 * Wraps PlayerPrefs behind a lazily created singleton and adds save slots by key prefix. General
 * methods pass keys straight through; the slot methods build "slot_<n>_<key>" and use currentSlot
 * whenever the slot argument is negative. The current slot, world and level live only in memory
 * and start at 0, 1 and 1, so they reset each run unless set again.
 */
using UnityEngine;

public class Persistence {

	private static Persistence instance;
	int currentSlot;
	int currentWorld = 1;
	int currentLevel = 1;
    public Persistence()
    {

    }

    public static Persistence Instance
    {
        // Created on first access and reused afterwards.
        get { return Persistence.instance ?? (Persistence.instance = new Persistence()); }
    }

    #region General methods (non-slot specific)
    /// <summary>
    /// Clears every stored key, including all slots' keys.
    /// </summary>
    public void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }

    public void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public float GetFloat(string key, float defaultValue = 0)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>
    /// Writes pending changes to storage; otherwise Unity writes them when the application quits.
    /// </summary>
    public void Save()
    {
        PlayerPrefs.Save();
    }

    public void SetFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }

    public void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public void SetString(string key, string value)
    {
		PlayerPrefs.SetString(key, value);
    }

	/// <summary>
	/// Changes the slot used by every later slot call that passes no slot.
	/// </summary>
	public void SetSlot(int slot){
		currentSlot = slot;
	}

	public int GetSlot(){
		return currentSlot;
	}

	public void SetCurrentWorld(int world){
		currentWorld = world;
	}
	public int GetCurrentWorld(){
		return currentWorld;
	}

	public void SetCurrentLevel(int level){
		currentLevel = level;
	}
	public int GetCurrentLevel(){
		return currentLevel;
	}

    #endregion

    #region Slot specific methods

	public void DeleteKeyInSlot(string key, int slot = -1)
    {
		// Any negative slot falls back to currentSlot; with currentSlot 2 and key "coins" the
		// stored key is "slot_2_coins".
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		PlayerPrefs.DeleteKey(keySlot);
    }

	/// <summary>
	/// In the getters the slot comes before the default, but in the setters it comes after the
	/// value, so GetFloatInSlot(key, 3) reads slot 3 rather than defaulting to 3.
	/// </summary>
	public float GetFloatInSlot(string key, int slot = -1, float defaultValue = 0)
    {
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		return PlayerPrefs.GetFloat(keySlot, defaultValue);
    }

	public int GetIntInSlot(string key, int slot = -1, int defaultValue = 0)
    {
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		return PlayerPrefs.GetInt(keySlot, defaultValue);
    }

	public string GetStringInSlot(string key, int slot = -1, string defaultValue = "")
    {
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		return PlayerPrefs.GetString(keySlot, defaultValue);
    }

	public bool HasKeyInSlot(string key, int slot = -1 )
    {
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		return PlayerPrefs.HasKey(keySlot);
    }

	public void SetFloatInSlot(string key, float value, int slot = -1)
    {
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		PlayerPrefs.SetFloat(keySlot, value);
    }

	public void SetIntInSlot(string key, int value, int slot = -1)
    {
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		PlayerPrefs.SetInt(keySlot, value);
    }

	public void SetStringInSlot(string key, string value, int slot = -1)
    {
		int slotIndex = (slot >= 0) ? slot : currentSlot;
		string keySlot = "slot_" + slotIndex.ToString () + "_" + key;
		PlayerPrefs.SetString(keySlot, value);
    }
    #endregion

}
