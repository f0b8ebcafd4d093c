// Stand-in for the Unity engine: Application (level loading through EngineLoop, paths, platform, log callbacks, quit).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;
		static readonly List<LogCallback> s_LogCallbacks = new List<LogCallback>();
		/// <summary>The one callback RegisterLogCallback sets (it replaces the last one; logMessageReceived's subscribers stay).</summary>
		static LogCallback s_RegisteredCallback;

		// ---- levels ----

		/// <summary>At the end of this frame: destroys every scene object not kept by DontDestroyOnLoad, then runs the scene's builder.</summary>
		public static void LoadLevel(string name) { EngineLoop.QueueLoad(name, false, false); }
		public static void LoadLevel(int index) { LoadLevel(EngineLoop.SceneName(index)); }

		/// <summary>At the end of this frame: runs the scene's builder, keeping every object.</summary>
		public static void LoadLevelAdditive(string name) { EngineLoop.QueueLoad(name, true, false); }
		public static void LoadLevelAdditive(int index) { LoadLevelAdditive(EngineLoop.SceneName(index)); }

		public static AsyncOperation LoadLevelAsync(string name) { return EngineLoop.QueueLoad(name, false, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return EngineLoop.QueueLoad(name, true, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return LoadLevelAdditiveAsync(EngineLoop.SceneName(index)); }

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static int levelCount { get { int n = 0; while (EngineLoop.SceneName(n) != null) n++; return n; } }
		/// <summary>
		/// Always false in this stub, even with a load queued for the end of the frame; Unity
		/// reports true while a level is loading.
		/// </summary>
		public static bool isLoadingLevel { get { return false; } }

		// ---- environment ----

		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// A fixed false in this stub, unlike Unity, which returns true when running inside the
		/// editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }

		public static RuntimePlatform platform
		{
			get
			{
				// This stub only ever gives one of the three desktop player values, never an
				// editor or mobile one, whereas Unity reports the platform actually running.
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static string unityVersion { get { return "4.6.0f1"; } }

		/// <summary>The build is unmodified.</summary>
		public static bool genuine { get { return true; } }
		/// <summary>No integrity check is possible here.</summary>
		public static bool genuineCheckAvailable { get { return false; } }

		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>The Assets folder.</summary>
		public static string dataPath { get { return Resources.AssetsDirectory(); } }
		public static string streamingAssetsPath { get { return Path.Combine(Resources.AssetsDirectory(), "StreamingAssets"); } }

		/// <summary>GAME_DATA_DIR, else a folder under the user's home; created on demand.</summary>
		public static string persistentDataPath
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				if (string.IsNullOrEmpty(dir))
					dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-standin", "persistent");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static string temporaryCachePath
		{
			get
			{
				string dir = Path.Combine(persistentDataPath, "Cache");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>
		/// This stub only logs the URL; Unity opens it with the system's browser or URL handler.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		/// <summary>Saves PlayerPrefs, sends OnApplicationQuit and sets EngineLoop.QuitRequested (the process keeps running).</summary>
		public static void Quit()
		{
			if (EngineLoop.QuitRequested) return;
			EngineLoop.QuitRequested = true;
			PlayerPrefs.Save();
			EngineLoop.ApplicationQuit();
			Debug.Log("Application.Quit");
		}

		public static void CancelQuit() { EngineLoop.QuitRequested = false; }

		// ---- logging ----

		public static void RegisterLogCallback(LogCallback handler)
		{
			lock (s_LogCallbacks)
			{
				s_LogCallbacks.Remove(s_RegisteredCallback);
				s_RegisteredCallback = handler;
				if (handler != null) s_LogCallbacks.Add(handler);
			}
		}

		public static void RegisterLogCallbackThreaded(LogCallback handler) { RegisterLogCallback(handler); }

		public static event LogCallback logMessageReceived
		{
			add { lock (s_LogCallbacks) s_LogCallbacks.Add(value); }
			remove { lock (s_LogCallbacks) s_LogCallbacks.Remove(value); }
		}

		internal static void DispatchLog(string condition, string stackTrace, LogType type)
		{
			LogCallback[] handlers;
			lock (s_LogCallbacks) handlers = s_LogCallbacks.ToArray();
			foreach (LogCallback h in handlers)
			{
				try { h(condition, stackTrace, type); }
				catch (Exception e) { Console.Error.WriteLine("Exception in log callback: " + e); }
			}
		}

		internal static void ResetState()
		{
			s_LoadedLevelName = "";
			s_LoadedLevel = -1;
			lock (s_LogCallbacks) s_LogCallbacks.Clear();
			s_RegisteredCallback = null;
			runInBackground = false;
			targetFrameRate = -1;
		}
	}
}
