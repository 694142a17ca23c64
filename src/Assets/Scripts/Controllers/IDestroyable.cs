/*
 * Lets listeners learn when an object raising this event is destroyed.
 */
using System;

namespace Assets.Scripts.Controllers{
	public interface IDestroyable {
		event Action onDestroy;
	}
}
