// Stand-in for Unity's UnityEngine.EventSystems.EventTrigger: a list of entries, each an event
// type and a callback; when a pointer event reaches the object, every entry of that type runs,
// in list order.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Only the eight pointer and drag event types and handlers exist in this stub, with Unity's
	/// numbers; Unity's EventTrigger also handles drop, scroll, select, deselect, update-selected,
	/// move, potential-drag, submit and cancel events.
	/// </summary>
	public enum EventTriggerType
	{
		PointerEnter = 0,
		PointerExit = 1,
		PointerDown = 2,
		PointerUp = 3,
		PointerClick = 4,
		Drag = 5,
		BeginDrag = 13,
		EndDrag = 14,
	}

	public class EventTrigger : MonoBehaviour,
		IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		[SerializeField] private List<Entry> m_Delegates;

		public List<Entry> triggers
		{
			get
			{
				if (m_Delegates == null)
					m_Delegates = new List<Entry>();
				return m_Delegates;
			}
			set { m_Delegates = value; }
		}

		private void Run(EventTriggerType id, BaseEventData eventData)
		{
			if (m_Delegates == null)
				return;
			foreach (Entry entry in m_Delegates.ToArray())
			{
				if (entry != null && entry.eventID == id && entry.callback != null)
					entry.callback.Invoke(eventData);
			}
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { Run(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { Run(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) { Run(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Run(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Run(EventTriggerType.PointerClick, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Run(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Run(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Run(EventTriggerType.EndDrag, eventData); }
	}
}
