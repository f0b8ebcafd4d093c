using System;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// HBG Mode Enum
    /// </summary>
    public enum HBGMode
    {
        /// <summary>
        /// Default mode.
        /// </summary>
        NONE = -1,

        /// <summary>
        /// Turf tactics mode.
        /// </summary>
        TurfTactics,

        /// <summary>
        /// Big bad bosses.
        /// </summary>
        BigBadBosses
    }

    /// <summary>
    /// HBG Ranking Type.
    /// </summary>
    [Serializable]
    public enum HBGRanking
    {
        /// <summary>
        ///  Invalid value.
        /// </summary>
        NONE = -1,

        /// <summary>
        /// Friend's ranking.
        /// </summary>
        FRIEND = 0,

        /// <summary>
        /// Global ranking.
        /// </summary>
        GLOBAL = 1,
    }
}
