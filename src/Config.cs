/*
 * Loads a JSON resource named Atributos once, through a lazily created singleton, and answers
 * lookups by key against it. The constructor parses the text before reading the debug and
 * chromatica switches through GetItem. It also picks SD or HD from the screen size at that moment.
 * GetItem walks the root's entries in order and passes each to a helper chosen by its JSON type;
 * the first non-null match is returned.
 */
using UnityEngine;
using LitJson;


public class Config{

	public enum Resolution{SD = 0, HD}
	Resolution resolution;

	private static Config instance;
	private string jsonString;
	private JsonData itemData;
	private bool debugMode;
	private bool chromaticaEnabled = true;

	public Config() {
        TextAsset textAsset = Resources.Load<TextAsset>("Atributos");
        this.jsonString = textAsset.text;
        this.itemData = JsonMapper.ToObject(this.jsonString);
        this.debugMode = (this.GetItem("debug", -1).ToString() == "true");
        this.EvaluateChromaticaActivation();
        // Either side above 1900 counts as HD, so 1920x1080 gives HD and 1280x720 gives SD.
        if(Screen.width > 1900 || Screen.height > 1900){
			resolution = Resolution.HD;
		}else{
			resolution = Resolution.SD;
		}

		UnityEngine.Debug.Log("Screen size: " + Screen.width + "x" + Screen.height + " " + "(" + this.resolution + ")");
    }

    public static Config Instance
    {
        get { return Config.instance ?? (Config.instance = new Config()); }
    }

    public bool DebugMode { 
		get { return debugMode; } 
	}

	public bool ChromaticaEnabled { 
		get { return chromaticaEnabled; } 
	}


	/// <summary>
	/// Starts enabled and turns off if the global switch reads "true"; otherwise the lowercased
	/// device model is compared by substring with each lowercased pattern, so pattern "ab1" matches
	/// model "xy ab1-z".
	/// </summary>
	void EvaluateChromaticaActivation() {
		chromaticaEnabled = true;
		// Evaluate to diable chromatica
		if (this.GetItem("deactivate_chromatica_for_all_android_devices",-1).ToString() == "true"){
			UnityEngine.Debug.Log("deactivate_chromatica_for_all_android_devices");
			chromaticaEnabled = false;
		}else{
			// Search android model to disable
			string deviceModel = SystemInfo.deviceModel.ToLower();
			UnityEngine.Debug.Log("deviceModel: " + deviceModel);
			// The loop does not stop at a match, so every matching pattern is logged.
			for (int i=0; i<GetItem("android_devices_to_disable_chromatica",-1).Count; i++){
				string pattern = this.GetItem("android_devices_to_disable_chromatica",-1)[i].ToString().ToLower();
				if (deviceModel.Contains(pattern)){
					UnityEngine.Debug.Log("Disabling against pattern: " + pattern);
					chromaticaEnabled = false;
				}
			}
		}
		
		UnityEngine.Debug.Log("chromaticaEnabled: " + chromaticaEnabled);
	}

	/// <summary>
	/// nroItem is used only when the matching root entry is an array, where it selects the element
	/// to search; the default -1 skips arrays and logs a message.
	/// </summary>
	public JsonData GetItem(string name, int nroItem = -1){

		JsonData itemFound = null;

		for (int i = 0; i < this.itemData.Count; i++) {
			if (this.itemData[i].IsObject) {
				itemFound = GetFromObject(i, name);
				if (itemFound != null)
					return itemFound;
			} else if (this.itemData[i].IsInt) {
				itemFound = GetAttribute(i, name);
				if (itemFound != null)
					return itemFound;
			} else if (this.itemData[i].IsString) {
				itemFound = GetAttribute(i, name);
				if (itemFound != null)
					return itemFound;
			} else if (this.itemData[i].IsArray) {
				itemFound = GetFromArray(i, name, nroItem);
				if (itemFound != null) {
					return itemFound;
				}
			}
		}
		
		return null;
	}

	/// <summary>
	/// Ignores i and searches the root object's own keys, so a scalar root entry leads to a direct
	/// top-level lookup of name.
	/// </summary>
	JsonData GetAttribute(int i, string name){
		foreach (string key in itemData.Keys) {
			if(key == name){
				return itemData[name];
			}			
		}
		return null;
	}

	JsonData GetFromObject(int nroIndex, string name){
		
		foreach (string key in itemData[nroIndex].Keys) {
			if(key == name){
				return itemData[nroIndex][key];
			}			
		}
		return null;
	}

	JsonData GetFromArray(int i, string name, int nroItem){		
		// Valid indices run from 0 to Count-1; anything else logs instead of searching.
		if(nroItem < itemData[i].Count && nroItem >=0){
			foreach (string key in itemData[i][nroItem].Keys) {
				if(key == name){
					return itemData[i][nroItem][name];
				}			
			}
		}else{
			UnityEngine.Debug.Log("index mayor a la longitud del array");	
		}
		return null;
	}

	public Resolution GetResolution(){
		return resolution;
	}

}
