/*
 * Exposes the player's interaction, inventory and movement components, which are assigned in the
 * Inspector, and raises onDestroy when Unity destroys the object.
 */
using Assets.Scripts.Controllers;
using System;
using UnityEngine;

namespace Assets.Scripts.Gameplay.Scavenge{
	public class ScavengePlayer : MonoBehaviour, IDestroyable {

		[SerializeField] private PlayerInteraction playerInteraction;
		[SerializeField] private PlayerInventory playerInventory;
		[SerializeField] private PlayerMovement playerMovement;

		public PlayerMovement PlayerMovement {
			get {
				return playerMovement;
			}
		}

		public PlayerInventory PlayerInventory {
			get {
				return playerInventory;
			}
		}

		public PlayerInteraction PlayerInteraction {
			get {
				return playerInteraction;
			}
		}

		private static Action ace;

		/// <summary>
		/// Starts with an empty handler, so OnDestroy can invoke it with no null check even when
		/// nobody subscribed.
		/// </summary>
		public event Action onDestroy = () => { };
		
		public void OnDestroy() {
			onDestroy();
		}

	}
}
