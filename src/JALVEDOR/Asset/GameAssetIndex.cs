/*
 * Keeps a catalogue of asset bundles and of the assets inside them, and converts it to and from
 * JSON through MiniJSON. Bundles live in a map keyed by name. A separate ordered list marks which
 * bundle names are core. Assets live in a map keyed by asset name. SerializeIndex turns these
 * three collections into nested dictionaries and lists, and DeserializeIndex reads that shape back
 * through AddBundle and AddBundledAsset, so both sides must agree on the key names.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MiniJSON;

namespace JALVEDOR.Asset
{
	public class GameAssetIndex
	{
		/// <summary>
		/// Equality and hashing use Name alone, so two entries with the same name but a different
		/// Path, Version or Crc compare equal; a null Name makes Equals and GetHashCode throw.
		/// </summary>
		public class BundleInfo
		{
			public string Name { get; private set; }
			public string Path { get; private set; }

			public BundleInfo() { }

			public BundleInfo(string pName, string pPath, int pVersion, uint pCrc)
			{
				Name = pName;
				Path = pPath;
				Version = pVersion;
				Crc = pCrc;
			}

			public int Version { get; private set; }
			public uint Crc { get; private set; }

			public override bool Equals(object obj)
			{
				BundleInfo castObj = obj as BundleInfo;
				return (castObj == null) ? false : castObj.Name.Equals(this.Name);
			}

			public override int GetHashCode()
			{
				return Name.GetHashCode();
			}

			public override string ToString()
			{
				return string.Format("[BundleInfo: Name={0}, Path={1}, Version={2}, Crc={3}]",
				                     Name, Path, Version, Crc);
			}
		}

		/// <summary>
		/// The constructor is protected, so only the subclasses below create instances; as with
		/// BundleInfo, equality and hashing go by Name only.
		/// </summary>
		public class AssetInfo
		{
			protected AssetInfo(string pName)
			{
				Name = pName;
			}
			
			public string Name { get; private set; }

			public override bool Equals (object obj)
			{
				AssetInfo castObj = obj as AssetInfo;
				return (castObj == null) ? false : castObj.Name.Equals(this.Name);
			}

			public override int GetHashCode()
			{
				return this.Name.GetHashCode();
			}
		}

		public class ResourceAssetInfo : AssetInfo
		{
			public ResourceAssetInfo(string pName ,string pResourcesPath)
				: base(pName)
			{
				this.ResourcesFolderPath = pResourcesPath;
			}

			public string ResourcesFolderPath { get; private set; }

			public override string ToString()
			{
				return string.Format("[ResourceAssetInfo: Name={1}, ResourcesFolderPath={0}]",
				                     ResourcesFolderPath, Name);
			}
		}

		public class BundledAssetInfo : AssetInfo
		{
			public BundledAssetInfo(string pName, string pBundleName, AssetPaths pAssetPaths)
				: base(pName)
			{
				this.BundleName = pBundleName;
				this.AssetPath = pAssetPaths.InBundlePath;
			}

			public string BundleName { get; private set; }
			public string AssetPath { get; private set; }

			public override string ToString()
			{
				return string.Format("[BundledAssetInfo: Name={2}, BundleName={0}, AssetPath={1}]",
				                     BundleName, AssetPath, Name);
			}
		}

		public struct AssetPaths
		{
			public string InBundlePath;
		}

		/// <summary>
		/// Names of core bundles in the order they were added; AddCoreBundle keeps each name only
		/// once.
		/// </summary>
		private List<string> coreBundleOrder;
		private Dictionary<string, BundleInfo> bundleInfoMap;
		private Dictionary<string, AssetInfo> assetInfoMap;
		
		public GameAssetIndex()
		{
			this.bundleInfoMap = new Dictionary<string, BundleInfo>();
			this.coreBundleOrder = new List<string>();
			this.assetInfoMap = new Dictionary<string, AssetInfo>();
		}

		public ICollection<string> CoreBundles
		{
			get
			{
				// A read-only wrapper over the live list, so later additions show through, but
				// callers cannot add or remove names.
				return this.coreBundleOrder.AsReadOnly();
			}
		}

		/// <summary>
		/// Round-trip check: builds an index with three bundles, one of them core, then logs it,
		/// serializes it, parses the text back and logs the copy for comparison.
		/// </summary>
		public static void TestIndexSerialization()
		{
			GameAssetIndex index = new GameAssetIndex();

			index.AddBundle("bundleName_1", "/path/to/bundle1", 123456, 1);
			index.AddBundle("bundleName_2", "/path/to/bundle2", 123456, 1);
			index.AddCoreBundle("bundleName_3", "/path/to/bundle3", 123456, 1);

			Debug.Log(index.ToString());

			string jsonStr = index.SerializeIndex();
			Debug.Log(jsonStr);

			GameAssetIndex index2 = DeserializeIndex(jsonStr);

			Debug.Log(index2.ToString());
		}

		public string SerializeIndex(bool pAddProjectPath = false)
		{
			Dictionary<string, object> rootJson = new Dictionary<string, object>();
			// The core list is written as a JSON array of names; a bundle added through
			// AddCoreBundle also appears in bundle_info, because it is registered in the map too.
			rootJson.Add("core_bundles", this.coreBundleOrder);

			List<Dictionary<string, object>> bundleJsonList = new List<Dictionary<string, object>>();
			rootJson.Add("bundle_info", bundleJsonList);
			foreach(KeyValuePair<string, BundleInfo> entry in this.bundleInfoMap)
			{
				Dictionary<string, object> childJson = new Dictionary<string, object>();
				childJson.Add("name", entry.Value.Name);
				childJson.Add("path", entry.Value.Path);
				childJson.Add("version", entry.Value.Version);
				childJson.Add("crc", entry.Value.Crc);
				bundleJsonList.Add(childJson);
			}

			List<Dictionary<string, object>> assetInfoJson = new List<Dictionary<string, object>>();
			rootJson.Add("asset_info", assetInfoJson);
			foreach(KeyValuePair<string, AssetInfo> entry in this.assetInfoMap)
			{
				Dictionary<string, object> childJson = new Dictionary<string, object>();
				childJson.Add("name", entry.Value.Name);

				// The entry type is encoded only by which keys are present: bundled assets get
				// asset_path and bundle_name, and resource assets get resources_path.
				if(entry.Value is BundledAssetInfo)
				{
					BundledAssetInfo bundledAssetInfo = entry.Value as BundledAssetInfo;
					childJson.Add("asset_path", bundledAssetInfo.AssetPath);
					childJson.Add("bundle_name", bundledAssetInfo.BundleName);
				}
				else if(entry.Value is ResourceAssetInfo)
				{
					ResourceAssetInfo resourceAssetInfo = entry.Value as ResourceAssetInfo;
					childJson.Add("resources_path", resourceAssetInfo.ResourcesFolderPath);
				}

				assetInfoJson.Add(childJson);
			}

			return Json.Serialize(rootJson);
		}

		public static GameAssetIndex DeserializeIndex(string pJsonString)
		{
			GameAssetIndex result = new GameAssetIndex();
			
			Dictionary<string, object> rootJson = Json.Deserialize(pJsonString) as Dictionary<string, object>;
			// Text that does not parse to a JSON object yields an empty index rather than an
			// exception.
			if(rootJson == null)
			{
				return new GameAssetIndex();
			}
			
			// A missing key throws KeyNotFoundException from the indexer; a value of another type
			// becomes null through as, and the foreach then throws.
			IList<object> coreBundleJson = rootJson["core_bundles"] as IList<object>;
			foreach(object childEntry in coreBundleJson)
			{
				// Only names go into the order list here; the bundle entries themselves come from
				// bundle_info.
				result.coreBundleOrder.Add(childEntry.ToString());
			}
			
			List<object> bundleInfoJson = rootJson["bundle_info"] as List<object>;
			foreach(object childEntry in bundleInfoJson)
			{
				Dictionary<string, object> childJson = childEntry as Dictionary<string, object>;

				// MiniJSON returns whole numbers as boxed long values, so each is unboxed to long
				// before narrowing; unboxing straight to uint or int would throw
				// InvalidCastException. For example, a stored crc of 123456 arrives as long 123456
				// and becomes uint 123456.
				result.AddBundle(childJson["name"] as string, 
				                         childJson["path"] as string,
				                         (uint)(long)childJson["crc"],
				                         (int)(long)childJson["version"]
				                         );
			}
			
			List<object> assetInfoJson = rootJson["asset_info"] as List<object>;
			foreach(object childEntry in assetInfoJson)
			{
				Dictionary<string, object> childJson = childEntry as Dictionary<string, object>;
	
				string name = childJson["name"] as string;
				AssetInfo info = null;

				// The presence of bundle_name marks a bundled asset entry, which matches what
				// SerializeIndex writes.
				if(childJson.ContainsKey("bundle_name"))
				{
					AssetPaths assetPaths = new AssetPaths();
					string bundleName = childJson["bundle_name"] as string;
					assetPaths.InBundlePath = childJson["asset_path"] as string;
					info = result.AddBundledAsset(name, bundleName, assetPaths);
				}
			}

			return result;
		}
		
		public void Clear()
		{
			this.coreBundleOrder.Clear();
			this.bundleInfoMap.Clear();
			this.assetInfoMap.Clear();
		}

		/// <summary>
		/// Stores the asset under pName; a name already in the map makes Dictionary.Add throw
		/// ArgumentException, and pBundleName is not checked against the bundle map.
		/// </summary>
		public BundledAssetInfo AddBundledAsset(string pName, 
		                                        string pBundleName,
		                                        AssetPaths pAssetPaths)
		{
			BundledAssetInfo info = new BundledAssetInfo(pName, pBundleName, pAssetPaths);
			this.assetInfoMap.Add(pName, info);
			return info;
		}

		/// <summary>
		/// Takes crc before version, while the BundleInfo constructor takes version first, so
		/// callers must follow this order; a repeated bundle name throws ArgumentException.
		/// </summary>
		public void AddBundle(string pBundleName, string pPath, uint pCrc, int pVersion)
		{
			BundleInfo info = new BundleInfo(pBundleName, pPath, pVersion, pCrc);
			this.bundleInfoMap.Add(info.Name, info);
		}

		public void AddCoreBundle(string pBundleName, string pPath, uint pCrc, int pVersion)
		{
			// Runs before the order list is touched, so a duplicate name throws here and leaves
			// coreBundleOrder unchanged.
			this.AddBundle(pBundleName, pPath, pCrc, pVersion);

			if(!this.coreBundleOrder.Contains(pBundleName))
			{
				this.coreBundleOrder.Add(pBundleName);
			}
		}

		public AssetInfo GetAssetInfo(string pAssetName)
		{
			bool contains = this.assetInfoMap.ContainsKey(pAssetName);
			AssetInfo result = (contains) ? this.assetInfoMap[pAssetName] : null;
			return result;
		}

		/// <summary>
		/// Unlike GetAssetInfo, which returns null, an unknown name throws KeyNotFoundException
		/// here.
		/// </summary>
		public BundleInfo GetBundleInfo(string pBundleName)
		{
			return this.bundleInfoMap[pBundleName];
		}

		/// <summary>
		/// Debug dump listing the core names, then one line per bundle and one line per asset, each
		/// built with the entry's own ToString.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			builder.Append("CoreBundles: ");
			foreach(string bundleName in coreBundleOrder)
			{
				builder.Append(bundleName);
				builder.Append(", ");
			}
			builder.Append("\n\n");

			builder.Append("Bundles: \n");
			foreach(KeyValuePair<string, BundleInfo> entry in this.bundleInfoMap)
			{
				builder.Append(entry.Value.ToString());
				builder.Append("\n");
			}
			builder.Append("\n");

			builder.Append("Assets: \n");
			foreach(KeyValuePair<string, AssetInfo> entry in this.assetInfoMap)
			{
				builder.Append(entry.Value.ToString());
				builder.Append("\n");
			}

			return builder.ToString();
		}
	}
}
