using System;

namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// Type of cash shop items.
    /// </summary>
    public enum ShopFlagType
    {
        /// <summary>
        /// Normal is 0, so a shop item with no flag set is a normal item.
        /// </summary>
        Normal = 0,
        Discount = 1,
        HotSale = 2,
        NewProduct = 3
    }
}
