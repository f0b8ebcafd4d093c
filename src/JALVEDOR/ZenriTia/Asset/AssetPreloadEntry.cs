/*
 * Serializable record of one asset to preload: its type, context, id and level.
 */
using System;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Asset
{
	[Serializable]
	public struct AssetPreloadEntry
	{
		public LoadingAssetType type;
		public GameAssetContext context;
		public int id;
		public int level;
	}
}
