// Stand-in for Unity's UnityEngine.UI.ScrollRect: a view (the viewport, or this object's own
// RectTransform when none is set) over a larger content RectTransform.
// The content's localPosition is its lower-left corner in the view (RectTransform's offsetMin), so
// a normalised position p puts the content at -(content size - view size) * p on that axis:
// 0 shows the left (bottom) end, 1 the right (top) end. A non-finite position leaves the content
// where it is. Reading the position does the inverse; when the content is no larger than the
// view it reads 0, or 1 if the content has been moved left (down).
// Dragging (left button, on an active and enabled ScrollRect) moves the content with the pointer,
// one screen unit to one content unit, on the enabled axes, held within its range. While dragging,
// LateUpdate measures velocity (content units per unscaled second); after release, with inertia,
// the content keeps moving at that velocity, which falls by decelerationRate each second, stops
// at either end and is zeroed below 1 unit a second. Without inertia velocity stays zero.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;

		[NonSerialized] private Vector2 m_Velocity;
		[NonSerialized] private bool m_Dragging;
		[NonSerialized] private Vector2 m_PointerStart;
		[NonSerialized] private Vector3 m_ContentStart;
		[NonSerialized] private Vector3 m_PrevContentPosition;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		/// <summary>Fraction of the velocity left after one second of inertia.</summary>
		public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		private RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
		}

		// How far the content can move on an axis: content size minus view size, at least 0.
		private float Range(int axis)
		{
			if (m_Content == null)
				return 0f;
			RectTransform view = viewRect;
			Rect c = m_Content.rect;
			float contentSize = axis == 0 ? c.width : c.height;
			float viewSize = 0f;
			if (view != null)
				viewSize = axis == 0 ? view.rect.width : view.rect.height;
			return contentSize - viewSize;
		}

		private static float Axis(Vector3 p, int axis)
		{
			return axis == 0 ? p.x : p.y;
		}

		private static void SetAxis(ref Vector3 p, int axis, float value)
		{
			if (axis == 0)
				p.x = value;
			else
				p.y = value;
		}

		private float GetNormalized(int axis)
		{
			if (m_Content == null)
				return 0f;
			float pos = Axis(m_Content.localPosition, axis);
			float range = Range(axis);
			if (range <= 0f)
				return pos < 0f ? 1f : 0f;
			return -pos / range;
		}

		private void SetNormalized(float value, int axis)
		{
			if (m_Content == null || float.IsNaN(value) || float.IsInfinity(value))
				return;
			Vector3 p = m_Content.localPosition;
			SetAxis(ref p, axis, -Mathf.Max(0f, Range(axis)) * value);
			m_Content.localPosition = p;
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalized(0); }
			set { SetNormalized(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalized(1); }
			set { SetNormalized(value, 1); }
		}

		// Keeps the content inside its range on the given axis; true if it had to move it.
		private bool ClampAxis(ref Vector3 p, int axis)
		{
			float min = -Mathf.Max(0f, Range(axis));
			float v = Mathf.Clamp(Axis(p, axis), min, 0f);
			if (v == Axis(p, axis))
				return false;
			SetAxis(ref p, axis, v);
			return true;
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
				return;
			m_Dragging = true;
			m_Velocity = Vector2.zero;
			m_PointerStart = eventData.position;
			m_ContentStart = m_Content.localPosition;
			m_PrevContentPosition = m_ContentStart;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
				return;
			Vector2 moved = eventData.position - m_PointerStart;
			Vector3 p = m_Content.localPosition;
			if (m_Horizontal)
			{
				p.x = m_ContentStart.x + moved.x;
				ClampAxis(ref p, 0);
			}
			if (m_Vertical)
			{
				p.y = m_ContentStart.y + moved.y;
				ClampAxis(ref p, 1);
			}
			m_Content.localPosition = p;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_Dragging = false;
		}

		protected override void OnDisable()
		{
			m_Dragging = false;
			m_Velocity = Vector2.zero;
			base.OnDisable();
		}

		protected virtual void LateUpdate()
		{
			if (m_Content == null)
				return;
			float dt = Time.unscaledDeltaTime;
			Vector3 p = m_Content.localPosition;

			if (m_Dragging)
			{
				if (m_Inertia && dt > 0f)
					m_Velocity = new Vector2((p.x - m_PrevContentPosition.x) / dt, (p.y - m_PrevContentPosition.y) / dt);
				else if (!m_Inertia)
					m_Velocity = Vector2.zero;
			}
			else if (!m_Inertia)
			{
				m_Velocity = Vector2.zero;
			}
			else if (m_Velocity != Vector2.zero && dt > 0f)
			{
				float keep = (float)Math.Pow(m_DecelerationRate, dt);
				Vector2 v = m_Velocity * keep;
				if (Mathf.Abs(v.x) < 1f) v.x = 0f;
				if (Mathf.Abs(v.y) < 1f) v.y = 0f;
				if (!m_Horizontal) v.x = 0f;
				if (!m_Vertical) v.y = 0f;
				p.x += v.x * dt;
				p.y += v.y * dt;
				if (ClampAxis(ref p, 0)) v.x = 0f;
				if (ClampAxis(ref p, 1)) v.y = 0f;
				m_Velocity = v;
				m_Content.localPosition = p;
			}

			m_PrevContentPosition = m_Content.localPosition;
		}
	}
}
