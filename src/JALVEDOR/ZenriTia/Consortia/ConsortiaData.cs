using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Consortia
{
    /// <summary>
    /// The player's alliance as ConsortiaManager keeps it (DataCenter key
    /// "JALVEDOR.SharedData.ConsortiaData"): the alliance record, its wealth, the buffs it owns and
    /// the last buff purchase.
    /// </summary>
    public class ConsortiaData
    {
        /// <summary>
        /// The last buff purchase the server reported.
        /// </summary>
        public class BuyBufferInfo
        {
            public int BufferId;
            public int Num;
        }

        public MSG_RESP_CONSORTIAMYSELF consortiaMySelf = new MSG_RESP_CONSORTIAMYSELF();
        public int consortiaWealth;
        /// <summary>
        /// Owned buffs by buff id.
        /// </summary>
        public Dictionary<int, int> m_ConsortiaBufNum = new Dictionary<int, int>();
        public BuyBufferInfo m_ConsortiaBuyBufferInfo = new BuyBufferInfo();
    }

    /// <summary>
    /// One buff the alliance can buy: its id, the group of buffs it replaces, and its price in
    /// alliance wealth.
    /// </summary>
    public class T_ConsortiaBuffInfo
    {
        public int BuffID;
        public int GroupID;
        public int CostMoney;
    }

    /// <summary>
    /// Alliance-wide tables built once from the game data: the buffs by id.
    /// </summary>
    public class ConsortiaAllData
    {
        public static ConsortiaAllData Instance { get; private set; }

        public Dictionary<int, T_ConsortiaBuffInfo> consortiaBuffInfoMap = new Dictionary<int, T_ConsortiaBuffInfo>();

        /// <summary>
        /// Builds the tables from the Buff kind of the alliance data (empty when the data has none).
        /// </summary>
        public static void Create()
        {
            ConsortiaAllData data = new ConsortiaAllData();
            CorpsData buffs = GameData.Instance.CorpsData.GetCorpData((int)CorpsDataItem.GroupID.Buff);
            if (buffs != null && buffs.GetCorpIDDataMap() != null)
            {
                foreach (KeyValuePair<int, CorpsDataItem> pair in buffs.GetCorpIDDataMap())
                {
                    T_ConsortiaBuffInfo info = new T_ConsortiaBuffInfo();
                    info.BuffID = pair.Key;
                    info.GroupID = pair.Value.GetAttribute(CorpsDataItem.Attribute.GroupID);
                    info.CostMoney = pair.Value.GetAttribute(CorpsDataItem.Attribute.CostMoney);
                    data.consortiaBuffInfoMap[info.BuffID] = info;
                }
            }
            Instance = data;
        }
    }
}
