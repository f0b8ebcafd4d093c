using System;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Battle Result Item Type.
    /// </summary>
    public enum BattleResultItemType
    {
        /// <summary>
        /// The hero type.
        /// </summary>
        Hero,

        /// <summary>
        /// The soldier type.
        /// </summary>
        Soldier,

        /// <summary>
        /// The magic type.
        /// </summary>
        Magic,

        /// <summary>
        /// The buff type.
        /// </summary>
        Buff
    }
}
