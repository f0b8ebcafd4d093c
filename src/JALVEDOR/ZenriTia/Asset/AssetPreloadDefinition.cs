using UnityEngine;

namespace JALVEDOR.ZenriTia.Asset
{
	/// <summary>
	/// Definition containing assets that will be preloaded.
	/// </summary>
	public class AssetPreloadDefinition : ScriptableObject
	{

		/// <summary>
		/// Entries are handed to AssetPreloader.PreloadAsset in array order.
		/// </summary>
		[SerializeField]
		public AssetPreloadEntry[] preloadAssets;
	}
}
