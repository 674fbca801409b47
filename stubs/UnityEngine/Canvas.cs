// Stand-in for Unity's UI canvas types in namespace UnityEngine: Canvas, CanvasRenderer,
// CanvasGroup and UIVertex. Nothing is drawn; they only hold values.
// CanvasGroup's interactable and blocksRaycasts apply to everything under it: a Selectable is
// only interactable when every CanvasGroup on its object and its parents allows it, and
// EventSystem.RaycastAll skips graphics under a group that blocks no raycasts.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
	}

	public class CanvasRenderer : Component
	{
	}

	public class CanvasGroup : Component
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private bool m_BlocksRaycasts = true;

		/// <summary>Opacity of the group's elements, 0 to 1.</summary>
		public float alpha
		{
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts
		{
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		/// <summary>False when a CanvasGroup on the object or any parent has interactable off.</summary>
		internal static bool AllowsInteraction(GameObject go)
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.interactable)
					return false;
			}
			return true;
		}

		/// <summary>False when a CanvasGroup on the object or any parent has blocksRaycasts off.</summary>
		internal static bool AllowsRaycasts(GameObject go)
		{
			for (Transform t = go == null ? null : go.transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && !g.blocksRaycasts)
					return false;
			}
			return true;
		}
	}

	/// <summary>A vertex of a UI mesh, as Graphic.OnFillVBO fills them.</summary>
	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color color;
	}
}
