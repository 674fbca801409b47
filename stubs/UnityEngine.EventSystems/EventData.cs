// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData and PointerEventData: the data
// passed to the UI event handlers. Plain values, set by whoever sends the event (the host).
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		/// <summary>The event system given at construction; may be null.</summary>
		public EventSystem eventSystem { get; private set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
			pointerId = -1;
			button = InputButton.Left;
		}

		/// <summary>Screen position of the pointer now.</summary>
		public Vector2 position { get; set; }
		/// <summary>Pointer movement since the last event.</summary>
		public Vector2 delta { get; set; }
		/// <summary>Screen position where the press began.</summary>
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
		/// <summary>-1 for the left mouse button, else the touch's finger id.</summary>
		public int pointerId { get; set; }
	}
}
