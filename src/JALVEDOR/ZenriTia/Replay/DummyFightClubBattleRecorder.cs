/*
 * Implements every recorder override as an empty method, so code that drives a fight club battle
 * can make the same recording calls during playback without anything being stored. It owns no
 * record and exposes none, so there is nothing to save or read back afterwards. Because it derives
 * from the fight club base, it can stand wherever that base is expected.
 */
using JALVEDOR.ZenriTia.FightClub;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
	/// <summary>
	/// Fight club recorder that keeps nothing, used while a fight club replay plays back.
	/// </summary>
	public class DummyFightClubBattleRecorder : AbstractFightClubBattleRecorder
	{
		/// <summary>
		/// Time is ignored too, so no frame count advances during playback and no stamp is ever
		/// computed here.
		/// </summary>
		public override void RecordTime(ITime pTime) {}
		public override void RecordAcceleration(Vector3 pInput) {}
		public override void RecordGroundPressed(bool pIsDown, Vector3 pPosition) {}
		public override void RecordGroundDragged(Vector3 pPosition) {}
		public override void RecordStartTime(ITime pTime) {}
		public override void RecordBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY) {}
		public override void RecordGarrisonData(int pTowerServerId, int pGreenModifier, int pBlueModifier, int pPurpleModifier) {}
		public override void RecordDefendingSoldier(int pSoldierId, int pArmyCampId, int pLevel) {}
		public override void RecordDefendingHero(int pHeroBaseBuildingIndexId, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId) {}
		public override void RecordDeployedAttackingSoldier(Point2D pPosition, int pSoldierId, int pLevel) {}
		public override void RecordDeployedAttackingHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId) {}
		public override void RecordDeployedAttackingBackupTargetingGround(int pMagicId, int pLevel, Point2D pGridPoint) {}
		public override void RecordDeployedAttackingBackupTargetingHero(int pMagicId, int pLevel, int pTargetHeroIndex, bool pIsTargetHeroAttacker) {}
		public override void RecordPreloadedAttackingSoldier(int pSoldierId, int pSoldierLevel, int pCount) {}
		/// <summary>
		/// Dropped here, even though BattleRecorder keeps this event for both kinds of record.
		/// </summary>
		public override void RecordPreloadedAttackingHero(int pHeroId, int pHeroLevel, int pCount) {}
		public override void RecordPreloadedBackup(int pMagicId, int pLevel) {}
		/// <summary>
		/// Callers still build the params array at each call; this method just discards it.
		/// </summary>
		public override void RecordSynchronizationCheck(string pCheckId, params object[] pDataList) {}
		/// <summary>
		/// The fight club events are dropped like the rest, even though this class derives from the
		/// fight club base.
		/// </summary>
		public override void RecordFightClubPower(FightClubConsts.Team pTeam, uint pPower) {}
		public override void RecordFightClubAttackingHero(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pServerIndexId, int pHeroId, int pLevel, int pSkillLevel, int pTalentId) {}
		public override void RecordFightClubDefendingHero(FightClubConsts.DeploymentPosition pLane, FightClubConsts.SubPosition pDepth, int pHeroId, int pLevel, int pSkillLevel, int pTalentId) {}
		public override void RecordFightClubClearDeployedAttackingHeroes() {}
		public override void RecordFightClubStartFight() {}
	}
}
