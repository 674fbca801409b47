// Stand-in for Unity's UnityEngine.UI.GridLayoutGroup, laid out as one row of cells (as the
// select pages use it): child i sits at i * (cellSize.x + spacing.x), and the rect is sized to the
// row, as a ContentSizeFitter beside it would. Layout runs when the children change and each
// LateUpdate, as Unity's layout rebuild does before drawing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GridLayoutGroup : UIBehaviour
	{
		public Vector2 cellSize = new Vector2(100, 100);
		public Vector2 spacing = Vector2.zero;

		void OnTransformChildrenChanged() { Layout(); }
		void LateUpdate() { Layout(); }

		void Layout()
		{
			RectTransform rect = transform as RectTransform;
			int n = transform.childCount;
			for (int i = 0; i < n; i++)
				transform.GetChild(i).localPosition = new Vector3(i * (cellSize.x + spacing.x), 0, 0);
			if (rect != null)
				rect.sizeDelta = new Vector2(Mathf.Max(0, n * cellSize.x + (n - 1) * spacing.x), cellSize.y);
		}
	}
}
