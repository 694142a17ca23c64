using UnityEngine;

public static class GlobalTools
{
	/// <summary>
	/// The live controller of that type in the scene, or null when there is none.
	/// </summary>
	public static T GetController<T>() where T : Component {
		return Object.FindObjectOfType<T>();
	}

	public static void PlaySound(AudioClip clip) {
		AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position);
	}
}
