using System;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	[Serializable]
	public class Group {
		public string name;
		public AudioClip[] clips;
	}

	[SerializeField] private Group[] _groups;

	public static SoundManager Instance { get; private set; }

	private void Awake() {
		Instance = this;
	}

	/// <summary>
	/// One of the named group's clips, picked at random.
	/// </summary>
	public AudioClip LoadFromGroup(string name) {
		AudioClip[] clips = Array.Find(_groups, group => group.name == name).clips;
		return clips[UnityEngine.Random.Range(0, clips.Length)];
	}
}
