/*
 * Defines every event a battle recorder receives: clock ticks, device acceleration, ground presses
 * and drags, and the defending base's buildings, garrisons and defenders. It also covers attacking
 * units and backup magic as deployed or preloaded, and synchronization checks.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{
    public abstract class AbstractBattleRecorder
    {
        /// <summary>
        /// Called with the battle clock; RecordStartTime takes the same ITime type for the battle's
        /// start.
        /// </summary>
        public abstract void RecordTime(ITime pTime);
        public abstract void RecordAcceleration(Vector3 pInput);
        public abstract void RecordGroundPressed(bool pIsDown, Vector3 pPosition);
        public abstract void RecordGroundDragged(Vector3 pPosition);
        public abstract void RecordStartTime(ITime pTime);
        public abstract void RecordBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY);
        public abstract void RecordGarrisonData(int pTowerServerId, int pGreenModifier, int pBlueModifier, int pPurpleModifier);
        public abstract void RecordDefendingSoldier(int pSoldierId, int pArmyCampId, int pLevel);
        public abstract void RecordDefendingHero(int pHeroBaseBuildingIndexId, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId);
        /// <summary>
        /// Deployed units carry a grid Point2D, while ground input carries a world Vector3.
        /// </summary>
        public abstract void RecordDeployedAttackingSoldier(Point2D pPosition, int pSoldierId, int pLevel);
        public abstract void RecordDeployedAttackingHero(Point2D pPosition, int pHeroId, int pServerIndexId, int pLevel, int pSkillLevel, int pTalentId);
        public abstract void RecordDeployedAttackingBackupTargetingGround(int pMagicId, int pLevel, Point2D pGridPoint);
        public abstract void RecordDeployedAttackingBackupTargetingHero(int pMagicId, int pLevel, int pTargetHeroIndex, bool pIsTargetHeroAttacker);
        public abstract void RecordPreloadedAttackingSoldier(int pSoldierId, int pSoldierLevel, int pCount);
        public abstract void RecordPreloadedAttackingHero(int pHeroId, int pHeroLevel, int pCount);
        public abstract void RecordPreloadedBackup(int pMagicId, int pLevel);
        /// <summary>
        /// Calls to RecordSynchronizationCheck, argument evaluation included, are removed at
        /// compile time unless REPLAY_RECORD_SYNC_DATA is defined where the call is compiled.
        /// </summary>
        [System.Diagnostics.Conditional("REPLAY_RECORD_SYNC_DATA")]
        public abstract void RecordSynchronizationCheck(string pCheckId, params object[] pParams);
    }
}
