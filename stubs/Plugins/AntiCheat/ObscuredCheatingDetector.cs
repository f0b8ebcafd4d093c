// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredCheatingDetector: StartDetection puts the detector
// on its own object and keeps the callback; nothing here ever reports cheating by itself.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	/// <summary>
	/// Watches the obscured values for tampering. This stand-in has no way to see tampering, so the
	/// callback runs only when <see cref="ReportCheating"/> is called.
	/// </summary>
	public class ObscuredCheatingDetector : MonoBehaviour
	{
		private const string ObjectName = "Obscured Cheating Detector";

		private static ObscuredCheatingDetector instance;

		private Action detectionCallback;

		public static bool IsRunning
		{
			get { return instance != null && instance.detectionCallback != null; }
		}

		public static void StartDetection(Action pCallback)
		{
			if (instance == null)
				instance = new GameObject(ObjectName).AddComponent<ObscuredCheatingDetector>();
			instance.detectionCallback = pCallback;
		}

		/// <summary>Reports a detection to the callback given to StartDetection, as the detector would.</summary>
		public static void ReportCheating()
		{
			if (instance != null && instance.detectionCallback != null)
				instance.detectionCallback();
		}

		private void OnDestroy()
		{
			if (instance == this)
				instance = null;
		}
	}
}
