/*
 * Holds a result popup's outcome event and its cleanup: subclasses call
 * OnResultPopupButtonClicked, which passes the chosen ResultPopupEventType to every listener of
 * OnResultPopupEvent.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class ResultPopupManager : MonoBehaviour{

	#region public event declarations

	public GameObject[] gameObjectsToDestroyOnDestroy;

	public enum ResultPopupEventType { Back, Replay, Continue, Shop, Revive }
			
	[Serializable] 
	public class ResultPopupEvent : UnityEvent<ResultPopupEventType>{}

	[HideInInspector] public ResultPopupEvent OnResultPopupEvent;

	#endregion
	

	#region Unity event functions

	private void Awake()
	{
		// Created in Awake, so listeners added before Awake are lost.
		OnResultPopupEvent = new ResultPopupEvent();
	}
	
	
	public virtual void Start ()
	{
	}	
	#endregion

	#region UI event functions

	/// <summary>
	/// Destroys only the listed objects, not this popup unless it is listed.
	/// </summary>
	public void DestroyPopup()
	{
		Debug.Log("Destroying Popup " + name);
		if(gameObjectsToDestroyOnDestroy != null)
			foreach(GameObject objectToDestroy in gameObjectsToDestroyOnDestroy){
				Debug.Log(" -- Destroying Game Object " + objectToDestroy.name);
				Destroy(objectToDestroy);
			}
	}

	/// <summary>
	/// Protected so that subclass buttons can raise the event.
	/// </summary>
	protected void OnResultPopupButtonClicked(ResultPopupEventType eventType)
	{
		Debug.Log("OnResultPopupButtonClicked("+ eventType + ")");
		OnResultPopupEvent.Invoke(eventType);
	}
	#endregion

}
