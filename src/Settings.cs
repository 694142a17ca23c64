using UnityEngine;

public static class Settings
{
	public static readonly SettingsData Data = new SettingsData();

	public class SettingsData {
		public float ControlModeRotationSensitivity = 2f;
		public readonly PlayerProfile PlayerProfile = new PlayerProfile();
	}

	public class PlayerProfile {
		/// <summary>
		/// Adds the progress to the stat, both kept in PlayerPrefs, and unlocks the achievement once
		/// the stat reaches the goal.
		/// </summary>
		public void ProgressAchievement(string achievement, string stat, int progress, int goal) {
			int value = PlayerPrefs.GetInt(stat) + progress;
			PlayerPrefs.SetInt(stat, value);
			if (value >= goal && PlayerPrefs.GetInt(achievement) == 0) {
				PlayerPrefs.SetInt(achievement, 1);
				Debug.Log("Achievement unlocked: " + achievement);
			}
		}
	}
}
