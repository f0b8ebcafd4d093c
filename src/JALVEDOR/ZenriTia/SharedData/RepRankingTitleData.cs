/*
 * Tracks a title's current level and a status that combines two separate conditions, a pending
 * reward and a possible level-up. HasNewReward and OnlyCanLevelUp answer queries against that one
 * status value, and Clear puts both properties back to their zero values.
 */
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.SharedData
{
    public class RepRankingTitleData
    {
        /// <summary>
        /// The values act as two bits: 1 is reward, 2 is level-up and 3 is both. The queries
        /// compare whole values instead of testing bits.
        /// </summary>
        public enum RepRankingTitleStatus
        {
            Non = 0,
            HasReward = 1,
            CanLevelUp = 2,
            HasRewardAndCanLevelUp = 3
        }

        public const string REPRANKINGTITLE_DATA_ID = "JALVEDOR.SharedData.RepRankingTitleData";

        public RepRankingTitleStatus Statue { get; set; }
        public uint CurrentLevel { get; set; }

        private void RepRankignTitleData()
        {
            Clear();
        }

        public void Clear()
        {
            this.Statue = RepRankingTitleStatus.Non;
            this.CurrentLevel = 0;
        }

        public bool HasNewReward()
        {
            return this.Statue == RepRankingTitleStatus.HasReward || this.Statue == RepRankingTitleStatus.HasRewardAndCanLevelUp;
        }

        /// <summary>
        /// Returns false for HasRewardAndCanLevelUp, so true means a level-up is possible and no
        /// reward is waiting.
        /// </summary>
        public bool OnlyCanLevelUp()
        {
            return this.Statue == RepRankingTitleStatus.CanLevelUp;
        }
    }
}
