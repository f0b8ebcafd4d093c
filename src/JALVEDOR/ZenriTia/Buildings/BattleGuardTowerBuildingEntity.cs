/*
 * Guard tower whose garrison heroes can add range, raise damage and health, make it target the
 * nearest hero, and multiply damage against heroes. InitializeGarrisonModifiers sets these values,
 * refills health and copies it into the shared battle data. SearchForTarget keeps a hero target,
 * GetPreferredSingleTarget returns it, and DetermineDamage applies both multipliers.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleGuardTowerBuildingEntity: BattleTowerBuildingEntity
    {
        //Garrison Modifier Variables
        private float ordinaryGarrisonExtraRange;
        private bool ordinaryGarrisonPrioritizeHero;
		private float eliteGarrisonDamageMultiplier = 1.0f;

		private AbstractBattleMobileUnit ordinaryGarrisonPriorityHeroTarget;

		private float legendaryGarrisonBossDamageMultiplier = 1.0f;
        
        public BattleGuardTowerBuildingEntity(int pIndexId, 
            BuildingManager pBuildingMan, 
            BattleMobileUnitManager pUnitManager, 
            BaseBuildingData pEntityData,
            int pLevel,
            Point2D pTopLeftCoord, 
            GameObject pInstantiatedObject): 
            base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
        }
        
        public override float Range
        {
	        get { return (TowerLevelData.Defense.Range + ordinaryGarrisonExtraRange); }
        }
        
        protected override float GarrisonDamageMultiplier { get { return eliteGarrisonDamageMultiplier; } }
        
        protected override void InitializeGarrisonModifiers()
        {
	        ordinaryGarrisonExtraRange = GetGarrisonModifier(HeroQuality.Green, BuildingBindHeroLevelData.IntAttribute.ExtraAttackRange, 0);
	        // PrioritizeHeroes acts as a flag: any nonzero value turns it on. The last argument of
	        // each call is the neutral default that leaves range, targeting and damage unchanged.
	        ordinaryGarrisonPrioritizeHero = GetGarrisonModifier(HeroQuality.Green, BuildingBindHeroLevelData.IntAttribute.PrioritizeHeroes, 0) != 0;
	        eliteGarrisonDamageMultiplier = GetGarrisonModifier(HeroQuality.Blue, BuildingBindHeroLevelData.FloatAttribute.DamageScale, 1f);
	        legendaryGarrisonBossDamageMultiplier = GetGarrisonModifier(HeroQuality.Purple, BuildingBindHeroLevelData.FloatAttribute.HeroDamageScale, 1f);
            
	        var bonusHealthMultiplier = GetGarrisonModifier(HeroQuality.Blue, BuildingBindHeroLevelData.FloatAttribute.HpScale, 1.0f);
	        // The multiplier scales base health, so the bonus is the part above 1.0: the default
	        // 1.0 leaves health unchanged, and base 1000 with multiplier 1.2 gives 200 more.
	        MaxHealth += BaseMaxHealth * (bonusHealthMultiplier - 1f);
	        // Health is refilled to the new maximum and written into the shared battle data entry
	        // for this IndexId, so both report the same values. The base runs only after every
	        // field is set.
	        CurrentHealth = MaxHealth;
	        BuildingSharedBattleData sharedBuildingData = DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data.BuildingData[IndexId];
	        sharedBuildingData.Health = CurrentHealth;
	        sharedBuildingData.MaxHealth = MaxHealth;
	        base.InitializeGarrisonModifiers();
        }
        
        protected override AbstractBattleMobileUnit GetPreferredSingleTarget()
        {
            if (ordinaryGarrisonPrioritizeHero)
            {
                // Returns the cached hero, which stays null until SearchForTarget first finds one.
                return ordinaryGarrisonPriorityHeroTarget;
            }
            else
            {
                return base.GetPreferredSingleTarget();
            }
        }
        
        protected override void SearchForTarget(List<AbstractBattleMobileUnit> pOutputList)
        {
            base.SearchForTarget(pOutputList);
            
            
            if (ordinaryGarrisonPrioritizeHero)
            {
                // A current hero target is kept while it is still in the search result. Only
                // otherwise is the nearest hero chosen, by integer squared distance, which needs
                // no square root: heroes at 9 and 25 give the one at 9. If the list holds no hero,
                // the field is not changed.
                if (ordinaryGarrisonPriorityHeroTarget == null || !pOutputList.Contains(ordinaryGarrisonPriorityHeroTarget))
                {
                    int closestHeroTargetDistance = int.MaxValue;
                    foreach (var mobileEntity in pOutputList)
                    {
                        if (mobileEntity is BattleHeroMobileUnit)
                        {
                            int distanceSquared = (mobileEntity.CurrentPosition - CurrentPosition).MagnitudeSquared;
                            if (distanceSquared < closestHeroTargetDistance)
                            {
                                closestHeroTargetDistance = distanceSquared;
                                ordinaryGarrisonPriorityHeroTarget = mobileEntity;
                            }
                        }
                    }
                }
            }
        }
        
        protected override Damage DetermineDamage(IAttackableEntity pMobileEntity)
        {
	        // Damage is the level attack times the elite multiplier, then times the boss
	        // multiplier for hero targets only. Attack 100, elite 1.2 and boss 1.5 give 180
	        // against a hero and 120 against anything else. The > 1 test skips the multiply when
	        // the boss multiplier is at its default of 1.
	        float defenseAttack = TowerLevelData.DefenseAttack * GarrisonDamageMultiplier;

	        bool pTargetIsHero = pMobileEntity is BattleHeroMobileUnit;
	        if (legendaryGarrisonBossDamageMultiplier > 1.0f && pTargetIsHero)
	        {
		        defenseAttack *= legendaryGarrisonBossDamageMultiplier;
			}
	        return new Damage(defenseAttack, DamageSourceCategory.DefenseBuilding, AttackType, Data.DamageType.None, this);
        }
    }
}
