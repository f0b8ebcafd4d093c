// Stand-in for the Unity engine: AssetBundle, a folder or zip archive of assets loaded by name, and AssetBundleRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		/// <summary>Entry name without extension (lower case) to its file name and contents.</summary>
		readonly Dictionary<string, KeyValuePair<string, byte[]>> m_Entries = new Dictionary<string, KeyValuePair<string, byte[]>>();
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		AssetBundle() { }

		/// <summary>Reads a bundle from a folder or zip file path, or from zip bytes; null when it cannot be read.</summary>
		internal static AssetBundle Open(string path, byte[] zipBytes)
		{
			try
			{
				AssetBundle bundle = new AssetBundle();
				if (path != null && Directory.Exists(path))
				{
					foreach (string f in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
						if (!f.EndsWith(".meta")) bundle.Add(Path.GetFileName(f), File.ReadAllBytes(f));
				}
				else
				{
					if (zipBytes == null)
					{
						if (path == null || !File.Exists(path)) return null;
						zipBytes = File.ReadAllBytes(path);
					}
					using (ZipArchive zip = new ZipArchive(new MemoryStream(zipBytes), ZipArchiveMode.Read))
					{
						foreach (ZipArchiveEntry entry in zip.Entries)
						{
							if (entry.FullName.EndsWith("/")) continue;
							using (Stream s = entry.Open())
							{
								MemoryStream ms = new MemoryStream();
								s.CopyTo(ms);
								bundle.Add(entry.Name, ms.ToArray());
							}
						}
					}
				}
				bundle.name = path != null ? Path.GetFileNameWithoutExtension(path) : "bundle";
				return bundle;
			}
			catch (Exception e) when (e is IOException || e is InvalidDataException || e is UnauthorizedAccessException)
			{
				return null;
			}
		}

		void Add(string fileName, byte[] contents)
		{
			m_Entries[Path.GetFileNameWithoutExtension(fileName).ToLowerInvariant()] = new KeyValuePair<string, byte[]>(fileName, contents);
		}

		public static AssetBundle LoadFromFile(string path) { return Open(path, null); }

		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest();
			r.m_AssetBundle = Open(null, binary);
			r.Complete();
			return r;
		}

		public bool Contains(string name) { return name != null && m_Entries.ContainsKey(name.ToLowerInvariant()); }

		public Object Load(string name) { return Load(name, typeof(Object)); }

		/// <summary>
		/// The named asset: text files as TextAsset, a registered prefab by that name as its template, otherwise a blank
		/// template GameObject or blank object of the type; null when the bundle has no such name.
		/// </summary>
		public Object Load(string name, Type type)
		{
			if (m_Destroyed || name == null) return null;
			string key = name.ToLowerInvariant();
			KeyValuePair<string, byte[]> entry;
			if (!m_Entries.TryGetValue(key, out entry)) return null;
			Object loaded;
			string cacheKey = type.FullName + "|" + key;
			if (m_Loaded.TryGetValue(cacheKey, out loaded) && IsAlive(loaded)) return loaded;
			string ext = Path.GetExtension(entry.Key).ToLowerInvariant();
			bool isText = ext == ".txt" || ext == ".xml" || ext == ".json" || ext == ".bytes" || ext == ".csv";
			if (isText && type.IsAssignableFrom(typeof(TextAsset)))
			{
				loaded = new TextAsset(entry.Value);
			}
			else if (type == typeof(Object) && (ext == ".mat" || ext == ".png"))
			{
				// Asked for any object, the bundle gives the asset's own kind, told by its file: a material or a texture.
				loaded = Resources.Blank(ext == ".mat" ? typeof(Material) : typeof(Texture2D), name);
			}
			else if (type == typeof(Object) || typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = EngineLoop.BuildPrefab(name) ?? EngineLoop.NewAsset(name);
				loaded = typeof(Component).IsAssignableFrom(type) ? (Object)go.GetComponent(type) : go;
			}
			else
			{
				loaded = Resources.Blank(type, name);
			}
			if ((object)loaded == null) return null;
			loaded.name = name;
			m_Loaded[cacheKey] = loaded;
			return loaded;
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.m_Asset = Load(name, type);
			r.Complete();
			return r;
		}

		public Object mainAsset { get { return null; } }

		/// <summary>Releases the bundle; with unloadAllLoadedObjects the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in m_Loaded.Values) EngineLoop.DestroyNow(o);
			m_Loaded.Clear();
			m_Entries.Clear();
			m_Destroyed = true;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_Asset;
		public Object asset { get { return m_Asset; } }
		public Object[] allAssets { get { return (object)m_Asset != null ? new[] { m_Asset } : new Object[0]; } }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle m_AssetBundle;
		public AssetBundle assetBundle { get { return m_AssetBundle; } }
	}
}
