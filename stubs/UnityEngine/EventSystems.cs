// Stand-in for the Unity engine: the event system that hands drags to the UI.
namespace UnityEngine.EventSystems {
	public class EventSystem : Behaviour {
		public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
	}

	public class PointerEventData {
		public Vector2 delta;
	}

	public interface IDragHandler {
		void OnDrag(PointerEventData eventData);
	}

	public interface IEndDragHandler {
		void OnEndDrag(PointerEventData eventData);
	}
}
