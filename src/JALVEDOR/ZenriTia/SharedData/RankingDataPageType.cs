namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Ranking data page type.
    /// </summary>
    public enum RankingDataPageType
    {
        /// <summary>
        /// Current page.
        /// </summary>
        Current = -1,

        /// <summary>
        /// First page.
        /// </summary>
        First,

        /// <summary>
        /// Previous page.
        /// </summary>
        Previous,

        /// <summary>
        /// Next page.
        /// </summary>
        Next,

        /// <summary>
        /// Last page.
        /// </summary>
        Last
    }

    /// <summary>
    /// Ranking data type enum
    /// </summary>
    public enum RankingDataType
    {
        /// <summary>
        /// Values start at 0 in declaration order.
        /// </summary>
        Ranking,
        Arena,
        GuildBattlePower,
        GuildWealth,
        GuildMember
    }
}
