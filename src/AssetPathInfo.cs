/*
 * Keeps a table of asset bundle records keyed by asset name and converts it to and from JSON with
 * MiniJSON. Each record is a string-keyed dictionary holding the asset name, bundle path, resource
 * path, version and CRC. Serialize can therefore pass the nested dictionaries straight to the
 * serializer. Deserialize rebuilds the table by feeding every record back through
 * AddAssetBundleInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using static MiniJSON;

public class AssetPathInfo
{

	/// <summary>
	/// The outer key is the asset name; the inner keys are the five constant field names below.
	/// </summary>
	private Dictionary<string, Dictionary<string, System.Object>> bundleInfos;

	public AssetPathInfo()
	{
		bundleInfos = new Dictionary<string, Dictionary<string, System.Object>>();
	}

	private static readonly string ASSET_NAME = "AssetName";
	private static readonly string BUNDLE_PATH = "BundlePath";
	private static readonly string RESOURCE_PATH = "ResourcePath";
	private static readonly string VERSION = "Version";
	private static readonly string CRC = "CRC";

	public void AddAssetBundleInfo(string pAssetName, string pBundlePath, string pResourcePath, int pVersion, uint pCRC)
	{
		Dictionary<string, System.Object> aBundleInfo = new Dictionary<string, System.Object>();
		aBundleInfo.Add(ASSET_NAME, pAssetName);
		aBundleInfo.Add(BUNDLE_PATH, pBundlePath);
		aBundleInfo.Add(RESOURCE_PATH, pResourcePath);
		aBundleInfo.Add(VERSION, pVersion);
		aBundleInfo.Add(CRC, pCRC);
		// The indexer replaces any earlier record for the same asset name, so the last call wins.
		this.bundleInfos[pAssetName] = aBundleInfo;
	}

	public string GetAssetResourcePath(string pAssetName)
	{
		if(this.bundleInfos.ContainsKey(pAssetName))
		{
			// ToString is needed because record values are stored as object.
			return this.bundleInfos[pAssetName][RESOURCE_PATH].ToString();
		}
		return null;
	}

	public string GetAssetBundlePath(string pAssetName)
	{
		if(this.bundleInfos.ContainsKey(pAssetName))
		{
			return this.bundleInfos[pAssetName][BUNDLE_PATH].ToString();
		}
		return null;
	}

	public string Serialize()
	{
		return MiniJSON.Json.Serialize(this.bundleInfos);
	}

	public static AssetPathInfo Deserialize(string pJson)
	{

		AssetPathInfo pathInfo = new AssetPathInfo();
		Dictionary<string, System.Object> aJsonData = MiniJSON.Json.Deserialize(pJson) as Dictionary<string, System.Object>;

		foreach(KeyValuePair<string, System.Object> pair in aJsonData)
		{

			Dictionary<string, System.Object> aJsonBundleInfo = pair.Value as Dictionary<string, System.Object>;

			// The outer JSON key is not read; the asset name comes from the record itself.
			string aAssetName = aJsonBundleInfo[AssetPathInfo.ASSET_NAME].ToString();
			string aBundlePath = aJsonBundleInfo[AssetPathInfo.BUNDLE_PATH].ToString();
			string aResourcePath = aJsonBundleInfo[AssetPathInfo.RESOURCE_PATH].ToString();
			// MiniJSON returns integer numbers as long, so the values go through ToString and
			// Parse rather than a direct cast to int or uint.
			int aVersion = int.Parse(aJsonBundleInfo[AssetPathInfo.VERSION].ToString());
			uint aCRC = uint.Parse(aJsonBundleInfo[AssetPathInfo.CRC].ToString());

			pathInfo.AddAssetBundleInfo(aAssetName, aBundlePath, aResourcePath, aVersion, aCRC);
		}
		return pathInfo;
	}
}
