// Stand-in for the Unity engine: the immediate-mode GUI, drawn as text lines and clicked by the host.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
	public enum TextAnchor { MiddleCenter }

	public class GUIStyleState {
		public Texture2D background;
	}

	public class GUIStyle {
		public TextAnchor alignment;
		public int fontSize;
		public float fixedHeight;
		public GUIStyleState normal = new GUIStyleState();
	}

	public class GUISkin {
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
		public GUIStyle horizontalSlider = new GUIStyle(), horizontalSliderThumb = new GUIStyle();
	}

	public static class GUI {
		public static GUISkin skin = new GUISkin();
	}

	public class GUILayoutOption { }

	public static class GUILayout {
		/// <summary>What was drawn since the host last cleared it, a line a row; a horizontal group is one line.</summary>
		public static readonly StringBuilder drawn = new StringBuilder();
		private static readonly StringBuilder line = new StringBuilder();
		private static readonly HashSet<string> clicks = new HashSet<string>();
		private static readonly Dictionary<string, float> slides = new Dictionary<string, float>();
		private static int horizontal;
		private static string lastLabel;

		/// <summary>The host queues a click: the button with this caption returns true on its next pass.</summary>
		public static void Click(string caption) { clicks.Add(caption); }

		/// <summary>The host queues a value for the slider that follows the label.</summary>
		public static void Slide(string label, float value) { slides[label] = value; }

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { horizontal++; }
		public static void EndHorizontal() { if (--horizontal == 0) Flush(); }
		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) {
			lastLabel = text;
			Draw(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options) {
			Draw("[" + text + "]");
			return clicks.Remove(text);
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) {
			if (slides.Remove(lastLabel, out float moved)) value = moved;
			Draw("<" + leftValue + ".." + rightValue + ">");
			return value;
		}

		private static void Draw(string text) {
			line.Append(line.Length > 0 ? " | " : "").Append(text);
			if (horizontal == 0) Flush();
		}

		private static void Flush() {
			drawn.AppendLine(line.ToString());
			line.Clear();
		}
	}
}
