/*
 * Holds the pause flag, which each TogglePause call flips.
 */
using UnityEngine;

public class PauseMenuControl : MonoBehaviour
{
	public bool Paused { get; private set; }

	public void TogglePause() {
		Paused = !Paused;
	}
}
