// Stand-in for the Unity engine: Screen (a settable 1280x720 screen), ScreenOrientation and SleepTimeout.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		Unknown,
		Portrait,
		PortraitUpsideDown,
		LandscapeLeft,
		LandscapeRight,
		AutoRotation,
		Landscape = LandscapeLeft,
	}

	/// <summary>The screen the cameras draw to. The host or a test sets its size; cameras read it.</summary>
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int pWidth, int pHeight, bool pFullScreen)
		{
			width = pWidth;
			height = pHeight;
			fullScreen = pFullScreen;
		}
	}

	/// <summary>Values for Screen.sleepTimeout.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
