// Stand-in for the Unity engine: Debug (console logging handed to Application's log callbacks; lines are not drawn) and LogType.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4,
	}

	public static class Debug
	{
		static readonly object s_Lock = new object();

		/// <summary>
		/// This stub always returns true; in Unity it is false in non-development player builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static bool developerConsoleVisible { get; set; }

		static void Write(LogType type, object message, Object context, string stackTrace)
		{
			string text = message == null ? "Null" : message.ToString();
			string trace = stackTrace ?? (type == LogType.Log ? "" : new StackTrace(2, true).ToString());
			lock (s_Lock)
			{
				string prefix = type == LogType.Log ? "" : "[" + type + "] ";
				Console.Out.WriteLine(prefix + text);
				if (type == LogType.Exception && !string.IsNullOrEmpty(trace)) Console.Out.WriteLine(trace);
				Console.Out.Flush();
			}
			Application.DispatchLog(text, trace, type);
		}

		public static void Log(object message) { Write(LogType.Log, message, null, null); }
		public static void Log(object message, Object context) { Write(LogType.Log, message, context, null); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args), null, null); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, null, null); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message, context, null); }
		public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args), null, null); }
		public static void LogError(object message) { Write(LogType.Error, message, null, null); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message, context, null); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args), null, null); }

		public static void LogException(Exception exception) { LogException(exception, null); }

		public static void LogException(Exception exception, Object context)
		{
			if (exception == null) { Write(LogType.Exception, "Null exception", context, ""); return; }
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, context, exception.StackTrace ?? "");
		}

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed", null, null); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, null, null); }
		public static void Assert(bool condition, object message, Object context) { if (!condition) Write(LogType.Assert, message, context, null); }

		/// <summary>
		/// Break and ClearDeveloperConsole do nothing in this stub. In Unity, Break pauses the
		/// editor and ClearDeveloperConsole clears the on-screen development console.
		/// </summary>
		public static void Break() { }
		public static void ClearDeveloperConsole() { }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
	}
}
