// Stand-in for Unity's Mathf (UnityEngine): float maths helpers.
using System;

namespace UnityEngine {
	public static class Mathf {
		public const float PI = MathF.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = MathF.PI / 180f;
		public const float Rad2Deg = 180f / MathF.PI;

		public static float Abs (float f) { return Math.Abs(f); }
		public static int Abs (int i) { return Math.Abs(i); }
		public static float Min (float a, float b) { return a < b ? a : b; }
		public static int Min (int a, int b) { return a < b ? a : b; }
		public static float Max (float a, float b) { return a > b ? a : b; }
		public static int Max (int a, int b) { return a > b ? a : b; }
		public static float Floor (float f) { return MathF.Floor(f); }
		public static float Sin (float f) { return MathF.Sin(f); }
		public static float Cos (float f) { return MathF.Cos(f); }
		public static float Tan (float f) { return MathF.Tan(f); }
		public static float Atan2 (float y, float x) { return MathF.Atan2(y, x); }

		public static float Clamp (float value, float min, float max) {
			return value < min ? min : value > max ? max : value;
		}

		public static float Clamp01 (float value) {
			return Clamp(value, 0f, 1f);
		}

		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Clamp01(t);
		}

		public static bool Approximately (float a, float b) {
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
		}
	}
}
