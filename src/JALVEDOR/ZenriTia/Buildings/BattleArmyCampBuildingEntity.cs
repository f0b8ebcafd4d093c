/*
 * Army camp building for battles: each Update runs the base defensive update, then, throttled by
 * battle time, rebuilds the list of attackers within its defense range around its center and
 * raises the sight-changed hook. Defender soldier units are collected through AddDefender.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleArmyCampBuildingEntity : BattleDefensiveBuildingEntity
    {
        List<BattleSoldierDefenderMobileUnit> defenderSoldiers;

        public BattleArmyCampBuildingEntity(int pIndexId, BuildingManager pBuildingMan, BattleMobileUnitManager pUnitManager, BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, GameObject pInstantiatedObject) :
        base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            defenderSoldiers = new List<BattleSoldierDefenderMobileUnit>();
        }

        public void AddDefender(BattleSoldierDefenderMobileUnit pBattleDefenderUnit)
        {
            defenderSoldiers.Add(pBattleDefenderUnit);
        }

        public override void Update()
        {
            base.Update();

            float currentBattleTime = BattleUtils.Time.Time;

            // Rescans at most once per half second of battle time; for example, after a check at
            // 10.0 the next rescan happens only once Time passes 10.5, since the difference must
            // exceed 0.5.
            if (currentBattleTime - attackersCheckedTimestamp > 0.5f)
            {
                attackersOnSight.Clear();
                mobileUnitManager.GetAttackersOnRange(buildingCenter, (int)levelData.Defense.Range, attackersOnSight);
                attackersCheckedTimestamp = currentBattleTime;

                OnAttackersOnSightChanged();
            }
        }
    }
}
