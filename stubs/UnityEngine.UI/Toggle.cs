// Stand-in for Unity's UnityEngine.UI.Toggle: holds isOn; a change of isOn runs onValueChanged
// with the new value, and a pointer click (left button) on an active, enabled and interactable
// toggle flips it.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] private bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value)
					return;
				m_IsOn = value;
				if (onValueChanged != null)
					onValueChanged.Invoke(m_IsOn);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData != null && eventData.button != PointerEventData.InputButton.Left)
				return;
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}
	}
}
