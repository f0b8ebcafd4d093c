using System;

namespace JALVEDOR.Util
{
	/// <summary>
	/// Keeps the play session for analytics: Init opens it, every pause change is counted, UnInit
	/// closes it and logs its length and pause count. No data leaves the device.
	/// </summary>
	public static class AnalyticsManager
	{
		private static DateTime sessionStart;
		private static int pauseCount;

		public static bool IsSessionOpen { get; private set; }

		public static void Init()
		{
			sessionStart = DateTime.UtcNow;
			pauseCount = 0;
			IsSessionOpen = true;
			UnityEngine.Debug.Log("[Analytics] session started " + sessionStart.ToString("u"));
		}

		public static void OnPause()
		{
			if (IsSessionOpen)
			{
				pauseCount++;
			}
		}

		public static void UnInit()
		{
			if (!IsSessionOpen)
			{
				return;
			}
			IsSessionOpen = false;
			TimeSpan length = DateTime.UtcNow - sessionStart;
			UnityEngine.Debug.Log("[Analytics] session ended after " + (int)length.TotalSeconds + " s, " + pauseCount + " pause changes");
		}
	}
}
