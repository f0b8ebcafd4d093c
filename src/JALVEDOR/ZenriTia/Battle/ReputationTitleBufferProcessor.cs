using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.FightClub;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Gives each fight club hero the buff of its team's reputation title: the rank the team's
    /// battle power (might) reaches, whose Num is the buff in percent, applied to attack power for
    /// the whole battle.
    /// </summary>
    public class ReputationTitleBufferProcessor
    {
        public void ProcessOnSpawnHero(FightClubMobileUnit pHero, uint pBattlePower)
        {
            ReputationRankData rank = GameData.Instance.ReputationRankData.GetReputationRankDataByValue(pBattlePower);
            if (rank == null || rank.Num <= 0)
            {
                return;
            }

            HeroSkillBattleController.ProcessBufferOnUnit(HeroSkillBufferData.BufferType.AttackPower, pHero, -1, rank.Num * 0.01f);
        }
    }
}
