namespace JALVEDOR.ZenriTia.SharedData
{
    /// <summary>
    /// 商店列表
    /// </summary>
    public class ShopPromotionEntity
    {
        public ShopFlagType flagType;

        public bool isDisccount;
        public string promotionText;
        /// <summary>
        /// new_points and discount_rate are the only string fields the constructor does not set, so
        /// they stay null until assigned.
        /// </summary>
        public string new_points;
        public string discount_rate;

        /// <summary>
        /// 物品ID
        /// </summary>
        public string pc_id;

        /// <summary>
        /// 物品名称
        /// </summary>
        public string pc_name;

        /// <summary>
        /// 购买物品所需的点数
        /// </summary>
        public string pc_point;

        /// <summary>
        /// 充值类型(0-point，1-coins，2-alliance resources，3-coins+34, 4-VIP time+7)
        /// </summary>
        public int pc_type;

        /// <summary>
        /// 购买类型(1-普通，2-热销，3-超值，4-限时，5-限量，6-特价)
        /// </summary>
        public int pc_flag;

        /// <summary>
        /// 点击是否有反应（0代表不能被点击）
        /// </summary>
        public bool pc_selected;

        /// <summary>
        /// Gems credit because of recharge (100% credit)
        /// </summary>
        public string pc_credit_rate;

        /// <summary>
        /// 物品价格（美元）
        /// </summary>
        public string pcc_price_usd;

        /// <summary>
        /// （物品价格 配置的价格 比如：$1.99)
        /// </summary>
        public string pcc_price_cfg;

        /// <summary>
        /// Gems number customer will get for free when pay some USD
        /// </summary>
        public double pc_free_point;

        /// <summary>
        /// 购买的memo（透传，带到支付平台）
        /// </summary>
        public string pcc_memo;


        /// <summary>
        /// Numeric-looking fields such as prices and points are kept as strings and default to
        /// empty. A new offer is not clickable (pc_selected false) and has the Normal flag.
        /// </summary>
        public ShopPromotionEntity()
        {
            this.isDisccount = false;
            this.flagType = ShopFlagType.Normal;
            this.promotionText = string.Empty;

            this.pc_id = string.Empty;
            this.pc_name = string.Empty;
            this.pc_point = string.Empty;
            this.pc_type = 0;
            this.pc_flag = 0;
            this.pc_selected = false;
            this.pc_credit_rate = string.Empty;
            this.pcc_price_usd = string.Empty;
            this.pcc_price_cfg = string.Empty;
            this.pc_free_point = 0;
            this.pcc_memo = string.Empty;
        }

    }
}
