/*
 * Discards everything: each override of AbstractBattleRecorder has an empty body and keeps no
 * state. Code that holds this recorder can call any record method at any time, in any order, with
 * no effect and nothing to dispose.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
    public class DummyBattleRecorder : AbstractBattleRecorder
    {
        public DummyBattleRecorder()
        {
        }

        /// <summary>
        /// Per-update clock calls are dropped, so no timeline is built.
        /// </summary>
        public override void RecordTime(ITime pTime)
        {
        }


        public override void RecordAcceleration(Vector3 pInput)
        {
        }


        public override void RecordGroundPressed(bool pIsDown, Vector3 pPosition)
        {
        }

        public override void RecordGroundDragged(Vector3 pPosition)
        {
        }

        public override void RecordStartTime(ITime pTime)
        {
        }

        /// <summary>
        /// Base layout data is dropped here, and garrison and defender data in the next three
        /// methods.
        /// </summary>
        public override void RecordBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
        {
        }

        public override void RecordGarrisonData(int pTowerServerId, int pGreenModifier, int pBlueModifier, int pPurpleModifier)
        {
        }

        public override void RecordDefendingSoldier(int pSoldierId, int pArmyCampId, int pLevel)
        {
        }

        public override void RecordDefendingHero(int pHeroBaseBuildingIndexId, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
        {
        }

        /// <summary>
        /// Deployed and preloaded attacker records are ignored just the same.
        /// </summary>
        public override void RecordDeployedAttackingSoldier(Point2D pPosition, int pSoldierId, int pLevel)
        {
        }

        public override void RecordDeployedAttackingHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId)
        {
        }

        public override void RecordDeployedAttackingBackupTargetingGround(int pMagicId, int pLevel, Point2D pGridPoint)
        {
        }

        public override void RecordDeployedAttackingBackupTargetingHero(int pMagicId, int pLevel, int pTargetHeroIndex, bool pIsTargetHeroAttacker)
        {
        }

        public override void RecordPreloadedAttackingSoldier(int pSoldierId, int pSoldierLevel, int pCount)
        {
        }

        public override void RecordPreloadedAttackingHero(int pHeroId, int pHeroLevel, int pCount)
        {
        }

        public override void RecordPreloadedBackup(int pMagicId, int pLevel)
        {
        }

        /// <summary>
        /// Accepts any number of check parameters and ignores them.
        /// </summary>
        public override void RecordSynchronizationCheck(string pCheckId, params object[] pParams)
        {
        }
    }
}
