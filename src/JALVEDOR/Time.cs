using System;

namespace JALVEDOR
{
    /// <summary>
    /// The game's clock. Wall-clock timestamps in Unix seconds for everything the server counts in
    /// seconds (upgrade ends, shields, revive times), and the engine's frame clock for the rest.
    /// Code inside the JALVEDOR namespaces that writes Time.deltaTime etc. lands here, so those
    /// read the engine's values.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// The engine's frame clock as an ITime; BattleUtils.Time falls back to it.
        /// </summary>
        public static ITime Default
        {
            get { return defaultTime; }
        }

        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static int GetCurrentTimeStampSec()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Engine time at the start of this frame; the same value for every call within a frame.
        /// </summary>
        public static float GetTimeAtStartOfCurrentFrame()
        {
            return UnityEngine.Time.time;
        }

        public static float deltaTime { get { return UnityEngine.Time.deltaTime; } }
        public static float time { get { return UnityEngine.Time.time; } }
        public static float realtimeSinceStartup { get { return UnityEngine.Time.realtimeSinceStartup; } }
        public static float timeScale { get { return UnityEngine.Time.timeScale; } }
        public static float timeSinceLevelLoad { get { return UnityEngine.Time.timeSinceLevelLoad; } }

        private static readonly ITime defaultTime = new EngineTime();

        private class EngineTime : ITime
        {
            public int CurrentFrame { get { return UnityEngine.Time.frameCount; } }
            public float DeltaTime { get { return UnityEngine.Time.deltaTime; } }
            public float Time { get { return UnityEngine.Time.time; } }
        }
    }
}
