/*
 * Scene marker for a time in milliseconds and a speed factor, shown on a child TextMesh. The first
 * child object is hidden at Start. Setting SpeedFactor refreshes the label, and OnReached raises
 * OnReachedEvt unless the mark is flagged initial.
 */
using UnityEngine;

using UnityEngine.Events;

public class PositionMark : MonoBehaviour
{
	[System.Serializable]
	public class OnReachedEvent : UnityEvent<PositionMark>
	{
	}

	public int timeMs;

	bool isInitial;
	float speedFactor = 1f;
	GameObject child;
	TextMesh text;

	public OnReachedEvent OnReachedEvt;

	public bool IsInitial
	{
		get { return isInitial; }
		set { isInitial = value; }
	}

	public float SpeedFactor
	{
		get { return speedFactor; }
		set 
		{ 
			speedFactor = value; 
			UpdateView();
		}
	}

	void Awake()
	{
		text = GetComponentInChildren<TextMesh>();
		child = transform.GetChild(0).gameObject;
	}

	void Start()
	{
		child.SetActive(false);
	}

	public static void OnChanged(PositionMark positionMark)
	{
		Debug.Log("SetTime");
		LevelController.Instance.OnPositionMarkChanged(positionMark);
	}

	public void UpdateView()
	{
		// Looks the TextMesh up here if Awake has not cached it yet.
		if (text == null)
		{
			text = GetComponentInChildren<TextMesh>();
		}
		text.text = "Time\n" + timeMs.ToString() + "\u0003\n\nSpeed\n" + speedFactor.ToString() + "x";
	}

	public void OnReached()
	{
		if (OnReachedEvt != null && !IsInitial)
		{
			OnReachedEvt.Invoke(this);
		}
	}
}
