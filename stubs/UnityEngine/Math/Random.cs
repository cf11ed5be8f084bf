// Stand-in for UnityEngine.Random (engine stand-in): Unity's random helpers over System.Random; seed reseeds it.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		/// <summary>
		/// Numbers come from System.Random, so a given seed gives a different sequence here than
		/// Unity's own generator does.
		/// </summary>
		static System.Random s_Rng = new System.Random(s_Seed);

		public static int seed { get { return s_Seed; } set { s_Seed = value; s_Rng = new System.Random(value); } }

		// Inclusive of 0 and 1, as Unity's.
		public static float value => (float)(s_Rng.Next(0, 0x1000001) / (double)0x1000000);

		public static float Range(float min, float max) { return min + value * (max - min); }
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			return min < max ? s_Rng.Next(min, max) : max + 1 + s_Rng.Next(0, min - max);
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), t = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * Mathf.Cos(t), r * Mathf.Sin(t), z);
			}
		}
		public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);
		public static Vector2 insideUnitCircle
		{
			get { float t = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value); return new Vector2(r * Mathf.Cos(t), r * Mathf.Sin(t)); }
		}
	}
}
