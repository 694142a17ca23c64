/*
 * An empty component that the scene hands to the player's playerInventory field.
 */
using UnityEngine;

namespace Assets.Scripts.Gameplay.Scavenge{
	public class PlayerInventory : MonoBehaviour {
	}
}
