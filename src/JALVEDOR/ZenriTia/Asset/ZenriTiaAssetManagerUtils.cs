/*
 * Maps a GameAssetContext to the lowercase string used in prefab names and returns null for any
 * other value.
 */
namespace JALVEDOR.ZenriTia.Asset
{
	public static class ZenriTiaAssetManagerUtils
	{
		public static string GetContextString(GameAssetContext pContext)
		{
			string contextString = null;
			switch(pContext)
			{
			case GameAssetContext.Base: contextString = "base"; break;
			case GameAssetContext.Battle: contextString = "battle"; break;
			case GameAssetContext.Loading: contextString = "loading"; break;
			}
			
			return contextString;
		}
	}
}
