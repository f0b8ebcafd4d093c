// Stand-in for the Unity engine: PlayerPrefs, int/float/string settings kept in PlayerPrefs.json under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class PlayerPrefsException : Exception
	{
		public PlayerPrefsException(string error) : base(error) { }
	}

	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly object s_Lock = new object();
		static Store s_Store;

		/// <summary>The file the settings are saved in.</summary>
		public static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		/// <summary>
		/// The settings are read lazily from a JSON file the first time any method needs them, and
		/// written back only by Save; Unity keeps PlayerPrefs in a store of its own for each
		/// platform, such as the registry on Windows.
		/// </summary>
		static Store Data
		{
			get
			{
				if (s_Store != null) return s_Store;
				s_Store = new Store();
				try
				{
					if (File.Exists(FilePath)) s_Store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store();
				}
				catch (Exception e) when (e is IOException || e is JsonException)
				{
					Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
				}
				return s_Store;
			}
		}

		static void Remove(Store d, string key) { d.Ints.Remove(key); d.Floats.Remove(key); d.Strings.Remove(key); }

		public static void SetInt(string key, int value) { lock (s_Lock) { Store d = Data; Remove(d, key); d.Ints[key] = value; } }
		public static void SetFloat(string key, float value) { lock (s_Lock) { Store d = Data; Remove(d, key); d.Floats[key] = value; } }
		public static void SetString(string key, string value) { lock (s_Lock) { Store d = Data; Remove(d, key); d.Strings[key] = value ?? ""; } }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { lock (s_Lock) { int v; return Data.Ints.TryGetValue(key, out v) ? v : defaultValue; } }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { lock (s_Lock) { float v; return Data.Floats.TryGetValue(key, out v) ? v : defaultValue; } }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { lock (s_Lock) { string v; return Data.Strings.TryGetValue(key, out v) ? v : defaultValue; } }

		public static bool HasKey(string key)
		{
			lock (s_Lock) { Store d = Data; return d.Ints.ContainsKey(key) || d.Floats.ContainsKey(key) || d.Strings.ContainsKey(key); }
		}

		public static void DeleteKey(string key) { lock (s_Lock) Remove(Data, key); }

		public static void DeleteAll() { lock (s_Lock) s_Store = new Store(); }

		/// <summary>Writes every setting to the file.</summary>
		public static void Save()
		{
			lock (s_Lock)
			{
				string json = JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true });
				string tmp = FilePath + ".tmp";
				File.WriteAllText(tmp, json);
				File.Move(tmp, FilePath, true);
			}
		}

		/// <summary>Drops the settings held in memory (unsaved changes are lost); the next read loads the file.</summary>
		internal static void Forget() { lock (s_Lock) s_Store = null; }
	}
}
