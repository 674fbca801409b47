// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents: sends an event to a GameObject.
// Execute calls the handler on every component of the object that implements the handler
// interface and is enabled (Behaviours must be active and enabled), in component order; it
// returns whether any component handled it. This is how the host clicks a button or drags a
// scroll view:
//   ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
// ExecuteHierarchy sends to the object, or else its nearest parent that has a handler, as a
// click on a button's label reaches the button.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		/// <summary>The event data as T; a null one becomes a fresh PointerEventData.</summary>
		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			if (data == null && typeof(T).IsAssignableFrom(typeof(PointerEventData)))
				return new PointerEventData(EventSystem.current) as T;
			T typed = data as T;
			if (typed == null)
				throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
			return typed;
		}

		private static readonly EventFunction<IPointerDownHandler> s_PointerDown = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		private static readonly EventFunction<IPointerUpHandler> s_PointerUp = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		private static readonly EventFunction<IPointerClickHandler> s_PointerClick = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
		private static readonly EventFunction<IBeginDragHandler> s_BeginDrag = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
		private static readonly EventFunction<IDragHandler> s_Drag = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
		private static readonly EventFunction<IEndDragHandler> s_EndDrag = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_PointerDown; } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return s_PointerUp; } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClick; } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return s_BeginDrag; } }
		public static EventFunction<IDragHandler> dragHandler { get { return s_Drag; } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return s_EndDrag; } }

		private static List<T> GetHandlers<T>(GameObject target) where T : IEventSystemHandler
		{
			List<T> handlers = new List<T>();
			if (target == null || !target.activeInHierarchy)
				return handlers;
			foreach (Component c in target.GetComponents<Component>())
			{
				if (!(c is T))
					continue;
				Behaviour b = c as Behaviour;
				if (b != null && !b.isActiveAndEnabled)
					continue;
				handlers.Add((T)(object)c);
			}
			return handlers;
		}

		/// <summary>True when the object is active and has an enabled handler for T.</summary>
		public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
		{
			return GetHandlers<T>(go).Count > 0;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			// The handlers are gathered first, so one that deactivates the object does not stop
			// the others.
			List<T> handlers = GetHandlers<T>(target);
			foreach (T handler in handlers)
				functor(handler, eventData);
			return handlers.Count > 0;
		}

		/// <summary>The object itself or its nearest parent that can handle T, else null.</summary>
		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			if (root == null)
				return null;
			Transform t = root.transform;
			while (t != null)
			{
				if (CanHandleEvent<T>(t.gameObject))
					return t.gameObject;
				t = t.parent;
			}
			return null;
		}

		/// <summary>Sends to GetEventHandler's object; returns it, or null when none handled.</summary>
		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			if (handler == null)
				return null;
			Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}
}
