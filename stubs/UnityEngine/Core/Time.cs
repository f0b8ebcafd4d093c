// Stand-in for the Unity engine: Time, a clock advanced by EngineLoop.Frame.
namespace UnityEngine
{
	public static class Time
	{
		static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime, s_LevelLoadTime;
		static double s_Realtime;
		static int s_FrameCount;
		static float s_TimeScale = 1f;
		static float s_FixedDeltaTime = 0.02f;

		/// <summary>Scaled game time at the start of this frame.</summary>
		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		/// <summary>
		/// Returns the raw scaled frame delta, unlike Unity, which gives a smoothed average of
		/// recent frame deltas.
		/// </summary>
		public static float smoothDeltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float fixedTime { get { return s_Time; } }
		public static float timeSinceLevelLoad { get { return s_Time - s_LevelLoadTime; } }
		/// <summary>Unscaled seconds since start-up as the frame loop has counted them.</summary>
		public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static int renderedFrameCount { get { return s_FrameCount; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value < 0f ? 0f : value; } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		/// <summary>
		/// The value is only stored and Advance never reads it, whereas in Unity a non-zero value
		/// makes time step by 1/captureFramerate each frame.
		/// </summary>
		public static int captureFramerate { get; set; }

		internal static void Advance(float pUnscaledDelta)
		{
			if (pUnscaledDelta < 0f) pUnscaledDelta = 0f;
			s_FrameCount++;
			s_UnscaledDeltaTime = pUnscaledDelta;
			s_UnscaledTime += pUnscaledDelta;
			s_Realtime += pUnscaledDelta;
			s_DeltaTime = Mathf.Min(pUnscaledDelta, maximumDeltaTime) * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = s_LevelLoadTime = 0f;
			s_Realtime = 0;
			s_FrameCount = 0;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
		}
	}
}
