// Stand-in for Unity's UnityEngine.EventSystems: no input module; EventTrigger entries are run through Fire.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public enum EventTriggerType
	{
		PointerEnter,
		PointerExit,
		PointerDown,
		PointerUp,
		PointerClick,
		Drag,
		Drop,
		Scroll,
		UpdateSelected,
		Select,
		Deselect,
		Move,
		InitializePotentialDrag,
		BeginDrag,
		EndDrag,
		Submit,
		Cancel
	}

	public class BaseEventData
	{
	}

	public class EventTrigger : MonoBehaviour
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		/// <summary>
		/// Unity has no Fire. Its EventTrigger runs its entries from pointer and other event
		/// handler callbacks, which this stub lacks.
		/// </summary>
		public void Fire(EventTriggerType id, BaseEventData data)
		{
			foreach (Entry entry in triggers.ToArray())
			{
				if (entry.eventID == id)
					entry.callback.Invoke(data);
			}
		}
	}
}
