/*
 * Holds one player's row in a personal ranking: id, icon, name, wealth, battle power, rank level,
 * two flags and a member info string. The constructor gives every field a default, so no string
 * starts as null.
 */
namespace JALVEDOR.ZenriTia.SharedData
{
    //获取个人排名数据
    public class PersonalRankData

    {
        public int ID;
        //头像
        public string Icon;
        //玩家昵称
        public string Name;
        //金钱
        public int Wealth;
        //战力值
        public int BattlePower;
        //级别
        public int RankId;
        //是否为威达
        public bool IsReputation;
        //是否有黑帮
        public bool IsHavingGang;
        /// <summary>
        /// 人贵信息 string
        /// </summary>
        public string MemberInfo;

        public PersonalRankData()
        {
            MemberInfo = string.Empty;
            // IsReputation starts true while IsHavingGang starts false, so a fresh entry reports
            // the first flag as set until it is overwritten.
            IsReputation = true;
            IsHavingGang = false;
            Icon = string.Empty;
            Name = string.Empty;
            Wealth = 0;
            BattlePower = 0;
            RankId = 0;
            ID = 0;
        }
    }
}
