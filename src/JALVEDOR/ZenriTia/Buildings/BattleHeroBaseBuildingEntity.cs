/*
 * Hero base that gives a hero health and damage bonus taken from its level data and keeps a list
 * of defender heroes. Its Update refreshes the inherited set of attackers in sight around the
 * building's center.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleHeroBaseBuildingEntity : BattleDefensiveBuildingEntity
    {
        private List<BattleHeroDefenderMobileUnit> defenderHeroes;

        public BattleHeroBaseBuildingEntity(int pIndexId,
                                    BuildingManager pBuildingMan,
                                    BattleMobileUnitManager pUnitManager,
                                    BaseBuildingData pEntityData,
                                    int pLevel,
                                    Point2D pTopLeftCoord,
                                    GameObject pInstantiatedObject)
            :base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
            defenderHeroes = new List<BattleHeroDefenderMobileUnit>();
            // Both bonuses use the same HeroAddin value. Level data that is null or not
            // HeroBaseBuildingLevelData gives 0.
            HeroBaseBuildingLevelData heroBaseLevel = levelData as HeroBaseBuildingLevelData;
            if (heroBaseLevel != null)
            {
                HeroHealthBonusPercent = heroBaseLevel.HeroAddin;
                HeroDamageBonusPercent = heroBaseLevel.HeroAddin;
            }
            else
            {
                HeroHealthBonusPercent = 0.0f;
                HeroDamageBonusPercent = 0.0f;
            }
        }

        public float HeroHealthBonusPercent { get; private set; }
        public float HeroDamageBonusPercent { get; private set; }

        public override void Update()
        {
            base.Update();

            float timestamp = BattleUtils.Time.Time;
            // Refreshes only after more than ATTACKERS_CHECK_INTERVAL has passed since the last
            // refresh. The set is cleared first so the unit manager refills it from scratch, and
            // the range is cast to int, so 7.9 becomes 7. Subscribers are told on every refresh,
            // whether or not the set changed.
            if (timestamp - attackersCheckedTimestamp > ATTACKERS_CHECK_INTERVAL)
            {
                attackersOnSight.Clear();
                mobileUnitManager.GetAttackersOnRange(buildingCenter, (int) levelData.Defense.Range, attackersOnSight);
                attackersCheckedTimestamp = timestamp;
                OnAttackersOnSightChanged();
            }
        }

        public void AddDefender(BattleHeroDefenderMobileUnit pBattleDefenderUnit)
        {
            defenderHeroes.Add(pBattleDefenderUnit);
        }
    }
}
