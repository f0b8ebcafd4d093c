// Stand-in for the Unity engine: the device and platform services — SystemInfo (read from this machine), Network.player,
// Handheld, QualitySettings, Profiler (the .NET memory figures), AndroidJavaClass/AndroidJavaObject (no Java here: calls
// return the default).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>The machine the game runs on. Memory and OS are this machine's; every value can be set (tests, host).</summary>
	public static class SystemInfo
	{
		private static string uniqueIdentifier;

		/// <summary>A stable hex id for this machine (hash of its machine id, or of its name and user).</summary>
		public static string deviceUniqueIdentifier
		{
			get {
				if (uniqueIdentifier == null) {
					string seed = Environment.MachineName + "/" + Environment.UserName;
					foreach (string path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }) {
						if (File.Exists(path)) {
							seed = File.ReadAllText(path).Trim();
							break;
						}
					}
					using (SHA1 sha = SHA1.Create()) {
						uniqueIdentifier = Convert.ToHexString(sha.ComputeHash(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
					}
				}
				return uniqueIdentifier;
			}
			set { uniqueIdentifier = value; }
		}

		public static string deviceModel { get; set; } = "PC";
		public static string operatingSystem { get; set; } = RuntimeInformation.OSDescription;
		/// <summary>Memory of this machine in MB.</summary>
		public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
		/// <summary>No graphics device: 0 MB.</summary>
		public static int graphicsMemorySize { get; set; }
		/// <summary>The graphics API the engine stand-in accepts calls for (the game's target: OpenGL ES 2.0); settable.</summary>
		public static string graphicsDeviceVersion { get; set; } = "OpenGL ES 2.0";
	}

	/// <summary>This player on the network.</summary>
	public struct NetworkPlayer
	{
		public string ipAddress { get { return "127.0.0.1"; } }
	}

	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	public static class Handheld
	{
		/// <summary>No vibration motor here.</summary>
		public static void Vibrate() { }
	}

	/// <summary>Graphics quality settings, held as set.</summary>
	public static class QualitySettings
	{
		private static int level;

		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int pIndex, bool pApplyExpensiveChanges) { level = pIndex; }
	}

	/// <summary>Memory figures, taken from the .NET runtime.</summary>
	public static class Profiler
	{
		public static bool enabled { get; set; }

		public static uint GetMonoHeapSize() { return Clamp(GC.GetGCMemoryInfo().HeapSizeBytes); }
		public static uint GetMonoUsedSize() { return Clamp(GC.GetTotalMemory(false)); }
		public static uint GetTotalAllocatedMemory() { return Clamp(Environment.WorkingSet); }
		public static uint GetTotalReservedMemory() { return Clamp(GC.GetGCMemoryInfo().TotalCommittedBytes); }

		/// <summary>Bytes an object's data takes: texture pixels (4 bytes each) and mesh arrays; 0 for others.</summary>
		public static int GetRuntimeMemorySize(Object pObject)
		{
			Texture texture = pObject as Texture;
			if (texture != null) {
				return texture.width * texture.height * 4;
			}
			Mesh mesh = pObject as Mesh;
			if (mesh != null) {
				return mesh.vertexCount * 12 + mesh.normals.Length * 12 + mesh.tangents.Length * 16 + (mesh.uv.Length + mesh.uv2.Length) * 8 + mesh.triangles.Length * 4;
			}
			return 0;
		}

		private static uint Clamp(long pBytes) { return (uint)Math.Min(Math.Max(pBytes, 0L), uint.MaxValue); }
	}

	/// <summary>A Java object on Android. There is no Java here: calls do nothing and return the type's default.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string pClassName, params object[] pArgs)
		{
			ClassName = pClassName;
		}

		internal string ClassName { get; private set; }

		public void Call(string pMethodName, params object[] pArgs) { }
		public T Call<T>(string pMethodName, params object[] pArgs) { return default(T); }
		public void CallStatic(string pMethodName, params object[] pArgs) { }
		public T CallStatic<T>(string pMethodName, params object[] pArgs) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string pClassName) : base(pClassName)
		{
		}
	}
}
