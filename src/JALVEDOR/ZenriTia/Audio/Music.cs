/*
 * Identifies music tracks for loading, the base, battle and battle outcomes.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Audio
{
    public enum Music
    {
        Loading,
        PlayerBase,
        Battle,
        BattleWin,
        BattleLoss,
    }
}
