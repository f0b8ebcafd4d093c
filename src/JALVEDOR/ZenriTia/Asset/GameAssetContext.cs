/*
 * Names the game context an asset belongs to or loads in.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Asset
{
    public enum GameAssetContext
    {
		Base,
		Battle,
		Loading
    }
}
