// Stand-in for the Unity engine: Resources (loads Assets/Resources files, registered prefabs, blank placeholders), TextAsset, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		string m_Text;

		public TextAsset() : this(new byte[0]) { }

		public TextAsset(string text)
		{
			m_Text = text ?? "";
			m_Bytes = Encoding.UTF8.GetBytes(m_Text);
		}

		internal TextAsset(byte[] bytes) { m_Bytes = bytes ?? new byte[0]; }

		/// <summary>The file read as UTF-8 (a byte-order mark is dropped).</summary>
		public string text
		{
			get
			{
				if (m_Text == null)
				{
					int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
					m_Text = Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
				}
				return m_Text;
			}
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			CallIfPresent(so, "Awake");
			CallIfPresent(so, "OnEnable");
			return so;
		}

		public static ScriptableObject CreateInstance(string className)
		{
			Type t = Resources.FindType(className);
			return t != null ? CreateInstance(t) : null;
		}

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		static void CallIfPresent(ScriptableObject so, string name)
		{
			for (Type t = so.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null) continue;
				try { m.Invoke(so, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
				return;
			}
		}
	}

	public static class Resources
	{
		static readonly string[] s_TextExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		/// <summary>
		/// Assets here are loose files read from Assets/Resources on disk and cached by requested
		/// type and path. Unity instead reads the assets packed into the built player.
		/// </summary>
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
		static string s_AssetsDir;
		static string s_AssetsDirEnv;

		/// <summary>The project's Assets folder: GAME_ASSETS_DIR, else the nearest folder holding "Assets" above the working or program directory.</summary>
		internal static string AssetsDirectory()
		{
			string env = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
			if (s_AssetsDir != null && s_AssetsDirEnv == env) return s_AssetsDir;
			s_AssetsDirEnv = env;
			if (!string.IsNullOrEmpty(env))
			{
				s_AssetsDir = Path.GetFileName(env.TrimEnd('/', '\\')) == "Assets" || !Directory.Exists(Path.Combine(env, "Assets")) ? env : Path.Combine(env, "Assets");
				return s_AssetsDir;
			}
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "Assets");
					if (Directory.Exists(candidate)) return s_AssetsDir = candidate;
				}
			}
			return s_AssetsDir = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
		}

		static string ResourcesDirectory() { return Path.Combine(AssetsDirectory(), "Resources"); }

		/// <summary>The file under Assets/Resources for an extension-less path, or null.</summary>
		static string FindFile(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string dir = ResourcesDirectory();
			string full = Path.Combine(dir, path.Replace('\\', '/'));
			string folder = Path.GetDirectoryName(full);
			if (folder == null || !Directory.Exists(folder)) return null;
			string stem = Path.GetFileName(full);
			foreach (string ext in s_TextExtensions)
				if (File.Exists(full + ext)) return full + ext;
			foreach (string f in Directory.GetFiles(folder, stem + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta")) return f;
			return null;
		}

		static bool IsTextFile(string file) { return Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// Loads the asset at the path under Resources (no extension): text files give a TextAsset, a JSON file gives a
		/// ScriptableObject when asked for one (or when it names its type in "$type"), a registered prefab its template.
		/// Missing: a blank template GameObject for GameObject/Object requests, a blank object for art types (textures,
		/// materials, clips...), null for TextAssets, ScriptableObjects, components and paths that carry an extension.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			Type type = systemTypeInstance ?? typeof(Object);
			string key = type.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached) && Object.IsAlive(cached)) return cached;
			Object result = LoadUncached(path, type);
			if ((object)result != null) s_Cache[key] = result;
			return result;
		}

		static Object LoadUncached(string path, Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
			{
				GameObject prefab = EngineLoop.BuildPrefab(path);
				if ((object)prefab != null) return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
			}
			string file = FindFile(path);
			if (file != null)
			{
				if (IsTextFile(file) && (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)) && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
				{
					ScriptableObject so = JsonAssets.Read(File.ReadAllText(file), type, path);
					if ((object)so != null) return so;
				}
				if (IsTextFile(file) && type.IsAssignableFrom(typeof(TextAsset)))
				{
					TextAsset ta = new TextAsset(File.ReadAllBytes(file));
					ta.name = Path.GetFileNameWithoutExtension(file);
					return ta;
				}
			}
			if (Path.HasExtension(path)) return null;
			// A request for Object or GameObject with no file, or with a file that is not text,
			// gets a new object from EngineLoop.NewAsset. Unity returns null for a missing asset.
			if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type)) return file == null || !IsTextFile(file) ? EngineLoop.NewAsset(path) : null;
			if (typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type) || typeof(TextAsset).IsAssignableFrom(type)) return null;
			// Any other type, such as textures, materials or clips, gets a blank object even when
			// no file exists, whereas Unity gives null. The object is named after the last path
			// segment, so "Art/hero" yields "hero". It is null only when the type is abstract or
			// lacks a parameterless constructor.
			return Blank(type, path.Substring(path.LastIndexOf('/') + 1));
		}

		/// <summary>A blank engine object of the type (art placeholders), or null when it cannot be made.</summary>
		internal static Object Blank(Type type, string name)
		{
			if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		/// <summary>Every loadable file directly in the folder (or the file itself) as the type.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> list = new List<Object>();
			string folder = Path.Combine(ResourcesDirectory(), path ?? "");
			if (Directory.Exists(folder))
			{
				foreach (string f in Directory.GetFiles(folder))
				{
					if (f.EndsWith(".meta")) continue;
					string rel = (string.IsNullOrEmpty(path) ? "" : path.TrimEnd('/') + "/") + Path.GetFileNameWithoutExtension(f);
					Object o = Load(rel, systemTypeInstance);
					if ((object)o != null && systemTypeInstance.IsInstanceOfType(o)) list.Add(o);
				}
			}
			else
			{
				Object o = Load(path, systemTypeInstance);
				if ((object)o != null && FindFile(path) != null) list.Add(o);
			}
			return list.ToArray();
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			Object[] all = LoadAll(path, typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}

		/// <summary>Editor-only lookup by project path: not available in a player, so null.</summary>
		public static T LoadAssetAtPath<T>(string assetPath) where T : Object { return null; }
		public static Object LoadAssetAtPath(string assetPath, Type type) { return null; }

		/// <summary>A blank built-in asset of the type (fonts and the like).</summary>
		public static Object GetBuiltinResource(Type type, string path)
		{
			string key = "builtin|" + type.FullName + "|" + path;
			Object cached;
			if (s_Cache.TryGetValue(key, out cached)) return cached;
			// Unity hands back its real bundled asset with content. This gives an empty object
			// named after the file, reused for later calls with the same type and path.
			Object o = Blank(type, Path.GetFileNameWithoutExtension(path));
			if ((object)o != null) s_Cache[key] = o;
			return o;
		}

		public static T GetBuiltinResource<T>(string path) where T : Object { return (T)GetBuiltinResource(typeof(T), path); }

		/// <summary>Every live object of the type, including inactive ones and templates.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) { return EngineLoop.FindLiveObjects(type, true).ToArray(); }

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<Object> all = EngineLoop.FindLiveObjects(typeof(T), true);
			T[] result = new T[all.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)all[i];
			return result;
		}

		/// <summary>Drops loaded text assets and data objects from the cache (templates stay, as scene objects may use them).</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			List<string> drop = new List<string>();
			foreach (KeyValuePair<string, Object> pair in s_Cache)
				if (pair.Value is TextAsset || !Object.IsAlive(pair.Value)) drop.Add(pair.Key);
			foreach (string k in drop) s_Cache.Remove(k);
			// The operation is already complete when it is returned. In Unity it finishes over
			// later frames and actually frees unreferenced assets.
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			List<string> drop = new List<string>();
			// This only drops cache entries, so the next Load reads the file again, and the object
			// itself is left as it is. Unity frees the asset's loaded data and rejects GameObjects
			// and components, which this accepts.
			foreach (KeyValuePair<string, Object> pair in s_Cache) if ((object)pair.Value == assetToUnload) drop.Add(pair.Key);
			foreach (string k in drop) s_Cache.Remove(k);
		}

		internal static void Forget(string path)
		{
			List<string> drop = new List<string>();
			foreach (string k in s_Cache.Keys) if (k.EndsWith("|" + path)) drop.Add(k);
			foreach (string k in drop) s_Cache.Remove(k);
		}

		internal static void Clear() { s_Cache.Clear(); }

		/// <summary>A type by full or short name from the loaded assemblies.</summary>
		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types) if (t != null && t.Name == name) return t;
			}
			return null;
		}
	}

	/// <summary>Fills ScriptableObjects (and the serializable values inside them) from JSON: field names as keys.</summary>
	internal static class JsonAssets
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static ScriptableObject Read(string json, Type requested, string path)
		{
			JsonDocument doc;
			try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }); }
			catch (JsonException e) { Debug.LogError("Resources: bad JSON in " + path + ": " + e.Message); return null; }
			using (doc)
			{
				JsonElement root = doc.RootElement;
				if (root.ValueKind != JsonValueKind.Object) return null;
				Type type = requested;
				JsonElement typeName;
				if (root.TryGetProperty("$type", out typeName) && typeName.ValueKind == JsonValueKind.String)
				{
					Type named = Resources.FindType(typeName.GetString());
					if (named != null && requested.IsAssignableFrom(named)) type = named;
				}
				if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = path.Substring(path.LastIndexOf('/') + 1);
				Fill(so, root);
				return so;
			}
		}

		static void Fill(object target, JsonElement obj)
		{
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				FieldInfo f = FindField(target.GetType(), p.Name);
				if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType)); continue; }
				PropertyInfo prop = target.GetType().GetProperty(p.Name, Flags);
				if (prop != null && prop.CanWrite) prop.SetValue(target, Convert(p.Value, prop.PropertyType));
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Flags | BindingFlags.DeclaredOnly);
				if (f != null && !f.IsStatic && !f.IsLiteral) return f;
			}
			return null;
		}

		static object Convert(JsonElement e, Type type)
		{
			if (e.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type.IsEnum)
				return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
			if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True || (e.ValueKind == JsonValueKind.String && bool.Parse(e.GetString()));
			if (type.IsPrimitive || type == typeof(decimal))
			{
				string raw = e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
				return System.Convert.ChangeType(double.Parse(raw, System.Globalization.CultureInfo.InvariantCulture), type, System.Globalization.CultureInfo.InvariantCulture);
			}
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in e.EnumerateArray()) a.SetValue(Convert(item, et), i++);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, et));
				return list;
			}
			if (typeof(Object).IsAssignableFrom(type))
			{
				// A reference to another asset, by its Resources path.
				return e.ValueKind == JsonValueKind.String ? Resources.Load(e.GetString(), type) : null;
			}
			if (e.ValueKind == JsonValueKind.Object)
			{
				object value = Activator.CreateInstance(type);
				Fill(value, e);
				return value;
			}
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}
	}
}
