using JALVEDOR.ZenriTia.FightClub;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// A battle recorder that also takes the fight club's own events: the teams' power, hero
	/// placement per lane and depth, taking the deployment back and the start of the fight.
	/// </summary>
	public abstract class AbstractFightClubBattleRecorder : AbstractBattleRecorder
	{
		public abstract void RecordFightClubPower(FightClubConsts.Team pTeam, uint pPower);
		public abstract void RecordFightClubAttackingHero(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pServerIndexId, int pHeroId, int pLevel, int pSkillLevel, int pTalentId);
		public abstract void RecordFightClubDefendingHero(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pHeroId, int pLevel, int pSkillLevel, int pTalentId);
		public abstract void RecordFightClubClearDeployedAttackingHeroes();
		public abstract void RecordFightClubStartFight();
	}
}
