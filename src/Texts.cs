using UnityEngine;
using LitJson;

/// <summary>
/// Class for a global data base with all static texts that appear in the game
/// </summary>
public class Texts 
{
	private static Texts instance;

	/// <summary>
	/// Static: each constructor call reloads it for every instance from the currently configured
	/// language.
	/// </summary>
	private static JsonData textsData;

	public Texts()
	{
		string language = Config.Instance.GetItem("language", -1).ToString();

		TextAsset asset = Resources.Load<TextAsset>("Texts/Texts-"+language);
		textsData = JsonMapper.ToObject(asset.text);
	}

	public string GetText(string id)
	{
		string s = string.Empty;

		// An unknown id leaves s empty.
		foreach (string key in textsData["texts"].Keys)
		{
			if (key == id)
			{
				s = textsData["texts"][id].ToString();
				break;
			}
		}
		return s;
	}

	public static Texts Instance
	{
		get { return instance ?? (instance = new Texts()); }
	}
}
