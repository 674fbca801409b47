// Stand-in for Unity's UnityEngine.UI.Selectable, the base of Button and Toggle: holds whether
// the control is interactable.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		/// <summary>
		/// True when interactable is set and every CanvasGroup on this object and its parents is
		/// interactable.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable && CanvasGroup.AllowsInteraction(gameObject);
		}
	}
}
