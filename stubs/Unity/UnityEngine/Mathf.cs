// Stand-in for UnityEngine.Mathf (float math helpers).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(params float[] values) { float m = values.Length == 0 ? 0 : values[0]; foreach (float v in values) m = Math.Min(m, v); return m; }
		public static float Max(params float[] values) { float m = values.Length == 0 ? 0 : values[0]; foreach (float v in values) m = Math.Max(m, v); return m; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		/// <summary>Rounds half to even, as Unity does.</summary>
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
		}
	}
}
