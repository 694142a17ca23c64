using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Gameplay.Scavenge.Inputs{
	/// <summary>
	/// Sits on the screen's joystick area or on its rotation area and hands the drags on as its
	/// static events, each carrying the drag's delta.
	/// </summary>
	public class InputController : MonoBehaviour, IDragHandler, IEndDragHandler {

		[SerializeField] private bool _rotationArea;

		public static event Action<Vector2> OnJoysticDrag = delta => { };
		public static event Action<Vector2> OnJoysticEndDrag = delta => { };
		public static event Action<Vector2> OnRotationDrag = delta => { };

		public void OnDrag(PointerEventData eventData) {
			if (_rotationArea) OnRotationDrag(eventData.delta);
			else OnJoysticDrag(eventData.delta);
		}

		public void OnEndDrag(PointerEventData eventData) {
			if (!_rotationArea) OnJoysticEndDrag(eventData.delta);
		}
	}
}
