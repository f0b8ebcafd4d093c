/*
 * Siege tower whose garrison bonuses widen the projectile splash radius, scale damage and set a
 * double-shot chance, each through an override of a base tower property.
 * InitializeGarrisonModifiers assigns the bonuses before calling the base, so the overrides
 * already return them during that call.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;
using CodeStage.AntiCheat.ObscuredTypes;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleSiegeTowerBuildingEntity: BattleTowerBuildingEntity
    {
        //Garrison Modifier Variables
        private ObscuredFloat eliteGarrisonDamageMultiplier = 1.0f;
        private ObscuredInt ordinaryGarrisonExtraSplashRadius = 0;
        private ObscuredFloat legendaryGarrisonDoubleShotChance;

        public BattleSiegeTowerBuildingEntity(int pIndexId, 
            BuildingManager pBuildingMan, 
            BattleMobileUnitManager pUnitManager, 
            BaseBuildingData pEntityData,
            int pLevel,
            Point2D pTopLeftCoord, 
            GameObject pInstantiatedObject): 
            base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
        }
        
        /// <summary>
        /// Level splash radius plus the integer bonus: AOERange 2 with a bonus of 1 gives 3.
        /// </summary>
        public override int ProjectileSplashRadius { get { return ( TowerLevelData.AOERange + ordinaryGarrisonExtraSplashRadius); } }
        protected override float GarrisonDamageMultiplier { get { return eliteGarrisonDamageMultiplier; } }
        protected override float GarrisonDoubleShotChance { get {return legendaryGarrisonDoubleShotChance; } }
        
        protected override void InitializeGarrisonModifiers()
        {            
            // The last argument of each call matches the field's neutral value: no extra radius,
            // multiplier 1, chance 0.
            ordinaryGarrisonExtraSplashRadius = GetGarrisonModifier(HeroQuality.Green, BuildingBindHeroLevelData.IntAttribute.AOERange, 0);
            eliteGarrisonDamageMultiplier = GetGarrisonModifier(HeroQuality.Blue, BuildingBindHeroLevelData.FloatAttribute.DamageScale, 1f);
            legendaryGarrisonDoubleShotChance = GetGarrisonModifier(HeroQuality.Purple, BuildingBindHeroLevelData.FloatAttribute.DoubleShotChance, 0f);
            
            base.InitializeGarrisonModifiers();
        }
    }
}
