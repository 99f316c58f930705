using UnityEngine;

/// <summary>
/// A text drawn with a bitmap font on a clip's object; holds the text it shows.
/// </summary>
public class BitmapText : MonoBehaviour {

	public string text = "";

	/// <summary>
	/// Gets or adds the component on go; null when go is null (FindChild found nothing).
	/// </summary>
	public static BitmapText Create(GameObject go){
		if(go == null){
			return null;
		}
		BitmapText bitmapText = go.GetComponent<BitmapText>();
		if(bitmapText == null){
			bitmapText = go.AddComponent<BitmapText>();
		}
		return bitmapText;
	}

	public void SetText(string text){
		this.text = text;
	}
}
