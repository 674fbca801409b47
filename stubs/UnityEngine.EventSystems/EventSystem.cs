// Stand-in for Unity's UnityEngine.EventSystems.EventSystem and RaycastResult.
// EventSystem.current is the most recently enabled event system (null when there is none).
// RaycastAll lists the UI graphics under a screen point: every active, enabled Graphic with
// raycastTarget set whose rect holds the point and whose Raycast accepts it (CanvasGroups with
// blocksRaycasts off and overrides such as Touchable's decide that), most recently enabled first.
// Pointer input itself is not routed from here: the host sends events with ExecuteEvents.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		protected override void OnEnable()
		{
			base.OnEnable();
			current = this;
		}

		protected override void OnDisable()
		{
			if (ReferenceEquals(current, this))
				current = null;
			base.OnDisable();
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<Graphic> graphics = Graphic.ActiveGraphics;
			for (int i = graphics.Count - 1; i >= 0; i--)
			{
				Graphic g = graphics[i];
				if (g == null || !g.IsActive() || !g.raycastTarget)
					continue;
				RectTransform rt = g.rectTransform;
				if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, null))
					continue;
				if (!g.Raycast(eventData.position, null))
					continue;
				raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
			}
		}
	}
}
