// Plain stand-in for the Unity engine: vectors, colours, maths, time, input and logging.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0, 0);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z = 0) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		public static float Distance(Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
			return a + (b - a) * Mathf.Clamp01(t);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf {
		public static float Sin(float f) => (float)Math.Sin(f);
		public static int Min(int a, int b) => Math.Min(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
	}

	public static class Random {
		static System.Random random = new System.Random();

		public static void InitState(int seed) {
			random = new System.Random(seed);
		}

		// The upper bound is exclusive.
		public static int Range(int min, int max) {
			return max <= min ? min : random.Next(min, max);
		}
	}

	// Simulated time: every frame is 1/60 s.
	public static class Time {
		/// <summary>
		/// Unity measures the real duration of the last frame here, whereas this stub always
		/// returns the same value whatever the frame rate.
		/// </summary>
		public static float deltaTime => 1f / 60;
		public static float realtimeSinceStartup => Runtime.time;
	}

	public static class Input {
		public static Vector3 mousePosition;

		public static bool GetMouseButtonUp(int button) {
			// Only button 0 can report a release in this stub, read from Runtime.mouseUp, whereas
			// Unity also reports the right and middle buttons.
			return button == 0 && Runtime.mouseUp;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.Error.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine("Error: " + message);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) {
			this.seconds = seconds;
		}
	}
}
