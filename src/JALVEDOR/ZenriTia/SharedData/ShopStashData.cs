/*
 * Holds the shop's promotion entries in the order they were added, and lets callers append, count,
 * clear and read them.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class ShopStashData
    {
        public const string SHOP_STASH_DATA_ID = "JALVEDOR.SharedData.ShopStashData";

        private List<ShopPromotionEntity> ShopPromotionItemList;

        public ShopStashData()
        {
            ShopPromotionItemList = new List<ShopPromotionEntity>();
        }

        public void Clear()
        {
            this.ShopPromotionItemList.Clear();
        }

        public int GetCount()
        {
            return this.ShopPromotionItemList.Count;
        }

        public List<ShopPromotionEntity> GetList()
        {
            // Returns the live internal list, not a copy, so changes made by the caller show up
            // here and Clear empties the list the caller holds.
            return this.ShopPromotionItemList;
        }

        public void AddShopData(ShopPromotionEntity pShopPromotionEntity)
        {
            // List.Add appends without checks, so duplicates and null entries are accepted.
            this.ShopPromotionItemList.Add(pShopPromotionEntity);
        }
    }
}
