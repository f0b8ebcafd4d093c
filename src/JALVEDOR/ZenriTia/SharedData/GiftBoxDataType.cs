using System;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Type of gift box data.
    /// </summary>
    public enum GiftBoxDataType
    {
        /// <summary>
        /// None type.
        /// </summary>
        None = 0,

        /// <summary>
        /// Cash shop item .
        /// </summary>
        CashReward = 1,

        /// <summary>
        /// Achievement task.
        /// </summary>
        AchievementTask = 2
    }
}
