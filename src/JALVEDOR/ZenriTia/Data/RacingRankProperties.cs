/*
 * Gathers the reward, rank jump and icon for one rank from the three racing tables at
 * construction, with no changes afterwards.
 */
namespace JALVEDOR.ZenriTia.Data
{
	public class RacingRankProperties
	{
		public RacingRankProperties(int pRanking, RacingRewardData pRewardsData, RacingRewardData pRankChangeData, RacingIconData pIconData)
		{
			this.Rank = pRanking;
			this.HourlyReward = pRewardsData.GetRacingAwardValue(pRanking);
			// Only the rank change table may be null, which gives a jump of 0; the reward and icon
			// tables are used directly and must exist.
			this.ChallengeRankJump = pRankChangeData != null ? pRankChangeData.GetRacingAwardValue(pRanking) : 0;
			this.Icon = pIconData.GetRacingIcon(pRanking);
		}

		public int Rank
		{
			get;
			private set;
		}

		public int HourlyReward
		{
			get;
			private set;
		}

		public int ChallengeRankJump
		{
			get;
			private set;
		}

		public string Icon
		{
			get;
			private set;
		}
	}
}
