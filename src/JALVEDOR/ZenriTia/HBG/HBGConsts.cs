/*
 * Holds fixed timing values for HBG, plain data holders for boss and soldier settings, and a
 * reward-kind enum, all nested in one class so callers refer to them as HBGConsts members. The
 * nested classes only store what their constructors receive. The enum gives each reward kind a
 * fixed integer.
 */
namespace JALVEDOR.ZenriTia.HBG
{
    /// <summary>
    /// HBG常量
    /// </summary>
    public class HBGConsts
    {
        /// <summary>
        /// 准备时间
        /// </summary>
        public const int HBG_PREPARATION_DURATION = 3;
        /// <summary>
        /// 每波总时间
        /// </summary>
        public const int HBG_WAVE_TOTAL_DURATION = 180;
        /// <summary>
        /// 奖励时间
        /// </summary>
        public const int HBG_REWARD_DURATION = 2;
        /// <summary>
        /// 加载画面时间
        /// </summary>
        public const float HBG_LOADING_SCREEN = 0.2f;

        /// <summary>
        /// Boss信息
        /// </summary>
        public class BossInfo
        {
            /// <summary>
            /// Each argument is stored in the property at the matching position; the last one,
            /// pIndex, becomes BossIndexId.
            /// </summary>
            public BossInfo(int pID, int pTalent, int pSkillLv, int pLevel, int pIndex)
            {
                BossID = pID;
                TalentID = pTalent;
                SkillLv = pSkillLv;
                Level = pLevel;
                BossIndexId = pIndex;
            }

            public int BossID { get; set; }
            public int TalentID { get; set; }
            public int SkillLv { get; set; }
            public int Level { get; set; }
            public int BossIndexId { get; set; }
        }

        /// <summary>
        /// 士兵信息
        /// </summary>
        public class SoldierInfo
        {
            /// <summary>
            /// Stores the three arguments exactly as given; nothing checks that pLevel or pNum is
            /// positive.
            /// </summary>
            public SoldierInfo(int pID, int pLevel, int pNum)
            {
                SoldierID = pID;
                Level = pLevel;
                Num = pNum;
            }

            public int SoldierID { get; set; }
            public int Level { get; set; }
            public int Num { get; set; }
        }

        /// <summary>
        /// 奖励类型
        /// </summary>
        public enum HBG_Reward_Type
        {
            /// <summary>
            /// Each value is assigned explicitly, so adding or reordering members does not change
            /// the numbers of existing ones.
            /// </summary>
            Cash = 0,
            Juice = 1,
            Exp = 2,
            BossGems = 3,
            Gold = 4,
            StreetCredit = 5,
            Boss = 6,
        }
    }
}
