// Stand-in for Unity's UnityEngine.UI.Graphic, the base of the drawn UI elements (Image,
// RawImage, Text, the TextMeshPro components, and src's Touchable). Nothing is drawn: it holds a
// colour and whether it takes raycasts, and keeps a list of the enabled graphics for
// EventSystem.RaycastAll.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;

		private static readonly List<Graphic> s_ActiveGraphics = new List<Graphic>();

		/// <summary>Enabled graphics, in the order they were enabled.</summary>
		internal static List<Graphic> ActiveGraphics { get { return s_ActiveGraphics; } }

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return m_RaycastTarget; }
			set { m_RaycastTarget = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		/// <summary>The texture drawn; null unless a subclass has one.</summary>
		public virtual Texture mainTexture
		{
			get { return null; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_ActiveGraphics.Remove(this);
			s_ActiveGraphics.Add(this);
		}

		protected override void OnDisable()
		{
			s_ActiveGraphics.Remove(this);
			base.OnDisable();
		}

		/// <summary>
		/// Whether a raycast that reaches this graphic's rect hits it: false under a CanvasGroup
		/// that blocks no raycasts, else true.
		/// </summary>
		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled && CanvasGroup.AllowsRaycasts(gameObject);
		}

		/// <summary>Fills the vertices to draw; the stand-in draws nothing, so it adds none.</summary>
		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
		}
	}
}
