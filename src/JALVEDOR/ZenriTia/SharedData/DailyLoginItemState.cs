using System;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Enum for record the state of every Daily Login item.
    /// </summary>
    public enum DailyLoginItemState
    {
        /// <summary>
        /// These are explicit numbers with Redeemed given the highest value, so comparisons must
        /// use the numbers and not the declaration order.
        /// </summary>
        Redeemed = 34202,
        Current = 34201,
        Awards = 34200
    }

}
