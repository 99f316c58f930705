using UnityEngine;

public static class GameObjectUtils {

	/// <summary>
	/// First descendant of root (inactive ones too, depth first) named exactly name; null if none.
	/// </summary>
	public static GameObject FindChild(this GameObject root, string name){
		Transform rootTransform = root.transform;
		for(int i = 0; i < rootTransform.childCount; i++){
			GameObject child = rootTransform.GetChild(i).gameObject;
			if(child.name == name){
				return child;
			}
			GameObject found = FindChild(child, name);
			if(found != null){
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds the component and calls OnAdded on it when it implements IAddedAtRuntime.
	/// </summary>
	public static T AddComponent<T>(GameObject go) where T : Component {
		T component = go.AddComponent<T>();
		IAddedAtRuntime addedAtRuntime = component as IAddedAtRuntime;
		if(addedAtRuntime != null){
			addedAtRuntime.OnAdded();
		}
		return component;
	}

	public static void SetLayer(GameObject go, string layer, bool recursive){
		int layerNumber = LayerMask.NameToLayer(layer);
		go.layer = layerNumber;
		if(recursive){
			foreach(Transform child in go.transform){
				SetLayer(child.gameObject, layer, true);
			}
		}
	}
}
