/*
 * Finds the pause menu and watch on its own object with each read, and raises onDestroy when the
 * engine sends OnDestroy.
 */
using Assets.Scripts.Controllers;
using System;
using UnityEngine;

public class GameFlow : MonoBehaviour, IDestroyable
{
	public PauseMenuControl PauseMenuControl {
		get {
			return GetComponent<PauseMenuControl>();
		}
	}

	public Watch Watch {
		get {
			return GetComponent<Watch>();
		}
	}

	public bool Paused {
		get {
			return PauseMenuControl.Paused;
		}
	}

	public event Action onDestroy = () => { };

	private void OnDestroy() {
		onDestroy();
	}
}
