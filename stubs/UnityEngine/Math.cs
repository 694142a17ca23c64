// Stand-in for the Unity engine: vectors, maths, time, randomness, screen, log and saved preferences.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(SqrMagnitude()); } }
		public float SqrMagnitude() { return x * x + y * y; }
		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
		public static Vector2 ClampMagnitude(Vector2 v, float max) { return v.magnitude > max ? v * (max / v.magnitude) : v; }
		/// <summary>
		/// maxSpeed is ignored in this stub, whereas Unity limits the change by it.
		/// </summary>
		public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 velocity, float smoothTime, float maxSpeed, float deltaTime) {
			current.x = Mathf.SmoothDamp(current.x, target.x, ref velocity.x, smoothTime, deltaTime);
			current.y = Mathf.SmoothDamp(current.y, target.y, ref velocity.y, smoothTime, deltaTime);
			return current;
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 down { get { return new Vector3(0, -1, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 ClampMagnitude(Vector3 v, float max) { return v.magnitude > max ? v * (max / v.magnitude) : v; }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public override string ToString() { return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
	}

	public static class Mathf {
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime) {
			return SmoothDamp(current, target, ref velocity, smoothTime, Time.deltaTime);
		}

		/// <summary>A critically damped spring, solved exactly over the step.</summary>
		public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float deltaTime) {
			float omega = 2f / Math.Max(0.0001f, smoothTime), offset = current - target;
			float decay = (float)Math.Exp(-omega * deltaTime), push = (velocity + omega * offset) * deltaTime;
			velocity = (velocity - omega * push) * decay;
			return target + (offset + push) * decay;
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	/// <summary>
	/// Unlike Unity, where these are read-only, here they are plain fields that the host advances.
	/// </summary>
	public static class Time {
		// Advanced by the host, a frame at a time.
		public static float time, deltaTime;
	}

	public static class Random {
		private static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
	}

	/// <summary>
	/// Fixed at 800 by 600 in this stub, whereas Unity reports the current window size.
	/// </summary>
	public static class Screen {
		public const int width = 800, height = 600;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine("[log] " + message); }
	}

	/// <summary>
	/// Values live only in memory for the process, and every set prints a "[saved]" line; Unity
	/// keeps them on disk.
	/// </summary>
	public static class PlayerPrefs {
		private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static float GetFloat(string key, float defaultValue) { return values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }

		private static void Set(string key, object value) {
			values[key] = value;
			Console.WriteLine("[saved] " + key + " = " + value);
		}
	}
}
