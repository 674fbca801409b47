// Stand-in for Unity's UnityEngine.UI.Button: a pointer click (left button) on an active,
// enabled and interactable button runs onClick. The host clicks a button by sending it a click:
//   ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
				return;
			if (!IsActive() || !IsInteractable())
				return;
			if (m_OnClick != null)
				m_OnClick.Invoke();
		}
	}
}
