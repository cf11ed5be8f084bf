// Stand-in for UnityEngine.Time (engine stand-in): game time advanced by Host.step a fixed step a frame; realtimeSinceStartup/unscaledTime advance the unscaled step.
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_fixedTime, s_unscaledTime;
		internal static bool s_inFixed;
		static float s_delta, s_unscaledDelta;

		public static float time { get { return (float)(s_inFixed ? s_fixedTime : s_time); } }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_delta; } }
		public static float unscaledTime { get { return (float)s_unscaledTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDelta; } }
		/// <summary>
		/// This stays equal to unscaledTime and only moves when a frame begins. Unity reads the
		/// real clock, so it changes even within a frame.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)s_unscaledTime; } }
		public static float fixedTime { get { return (float)s_fixedTime; } }
		public static bool inFixedTimeStep { get { return s_inFixed; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return Host.frame; } }

		internal static void beginFrame(float dt)
		{
			s_unscaledDelta = dt;
			s_unscaledTime += dt;
			s_delta = dt * timeScale;
			s_time += s_delta;
		}
		internal static void reset()
		{
			s_time = s_fixedTime = s_unscaledTime = 0;
			s_delta = s_unscaledDelta = 0f;
			s_inFixed = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
