/*
 * Raises the inspector-set OnClick event when the object's collider is clicked, creating an empty
 * event first if none exists so that Invoke never sees null.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Assertions;

public class ShopPopUpManager : MonoBehaviour {

	[System.Serializable]
	public class MyEventType : UnityEvent {}

	public ShopScrollScreenManager shopScrollScreenManager;
	public MyEventType OnClick;
	
	public void InvokeCallbacks()
	{
		if (OnClick != null)
			OnClick.Invoke();
	}
	
	public void createOnClick()
	{
		if (OnClick == null)
			OnClick = new MyEventType();
	}
	
	void OnMouseDown()
	{
		createOnClick();
		InvokeCallbacks();
	}
}
