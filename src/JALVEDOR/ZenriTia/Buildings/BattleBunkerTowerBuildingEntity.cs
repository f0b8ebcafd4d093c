/*
 * Bunker tower that adds garrison hero bonuses to the shared tower behaviour and, on the client,
 * draws a muzzle flash on the bunker's outline facing each target it hits.
 * InitializeGarrisonModifiers fills the bonus fields that MaxTargets, the garrison property
 * overrides and the coma roll in HitTarget read. SetSceneObject must run before a flash can show,
 * because it caches the transform and the two components that the placement helpers use. To place
 * a flash, the muzzle offset is turned to the target's yaw, moved out of the invalid wedges, and
 * fitted to a circle or a square outline.
 */
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;
using CodeStage.AntiCheat.ObscuredTypes;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleBunkerTowerBuildingEntity: BattleTowerBuildingEntity
    {
        //Garrison Modifier Variables
        private float ordinaryGarrisonExtraAttackRate;
        /// <summary>
        /// These obscured fields keep neutral defaults (no extra targets, multiplier 1, chance 0)
        /// until InitializeGarrisonModifiers overwrites them.
        /// </summary>
        private ObscuredInt legendaryGarrisonExtraTargets = 0;
        private ObscuredFloat legendaryGarrisonPercentDamageMultiplier = 1.0f;
        private float eliteGarrisonComaDuration = 2.0f;
        private ObscuredFloat eliteGarrisonComaChance = 0.0f;
        
        //Client Only Data
        private Transform cachedSceneObjectTransform;
		private BunkerMuzzleFlashSettings muzzleFlashSettings;
		private TowerBuildingEffectsPlayer effectsPlayer;

		public BattleBunkerTowerBuildingEntity(int pIndexId,
            BuildingManager pBuildingMan,
            JALVEDOR.ZenriTia.Battle.BattleMobileUnitManager pUnitManager,
            BaseBuildingData pEntityData,
            int pLevel,
            Point2D pTopLeftCoord,
            GameObject pInstantiatedObject):
            base(pIndexId, pBuildingMan, pUnitManager, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject)
        {
        }
	    
        public override int MaxTargets
        {
            get { return ( TowerLevelData.AOENumber + legendaryGarrisonExtraTargets); }
        }
        
        protected override float GarrisonDamageMultiplier { get { return legendaryGarrisonPercentDamageMultiplier; } }
        protected override float GarrisonAttackRateIncrease { get { return ordinaryGarrisonExtraAttackRate; } }

        protected override void InitializeGarrisonModifiers()
        {            
            // The fields are set before the base call, so the overridden garrison properties
            // already return these values while the base runs. The attack-rate modifier is an
            // integer scaled by 0.01, so 15 becomes 0.15. Each call's last argument matches the
            // field's neutral default.
            ordinaryGarrisonExtraAttackRate = 0.01f * GetGarrisonModifier(HeroQuality.Green, BuildingBindHeroLevelData.IntAttribute.DefenseAttackSpeed, 0);
            eliteGarrisonComaChance = GetGarrisonModifier(HeroQuality.Blue, BuildingBindHeroLevelData.FloatAttribute.ComaChance, 0f);
            eliteGarrisonComaDuration = GetGarrisonModifier(HeroQuality.Blue, BuildingBindHeroLevelData.FloatAttribute.ComaDuration, 0);
            legendaryGarrisonExtraTargets = GetGarrisonModifier(HeroQuality.Purple, BuildingBindHeroLevelData.IntAttribute.ExtraTargets, 0);    
            legendaryGarrisonPercentDamageMultiplier = GetGarrisonModifier(HeroQuality.Purple, BuildingBindHeroLevelData.FloatAttribute.DamageScale, 1f);

            base.InitializeGarrisonModifiers();
        }

	    public override void SetSceneObject(GameObject pSceneObject)
	    {
		    base.SetSceneObject(pSceneObject);
		    // GetComponent gives null when the component is absent, and HitTarget checks for that
		    // before placing any flash.
		    muzzleFlashSettings = SceneObject.GetComponent<BunkerMuzzleFlashSettings>();
		    cachedSceneObjectTransform = SceneObject.transform;
		    effectsPlayer = SceneObject.GetComponent<TowerBuildingEffectsPlayer>();
	    }
		
        /// <summary>
        /// Pushes an angle out of one forbidden wedge. The offset from the wedge center is
        /// measured, and if its absolute value is below the wedge size, the angle moves to the
        /// nearer edge; the wedge therefore spans that size on each side. With center 90, size 20
        /// and offset +10, the result is 110. An offset of exactly 0 goes to the + edge, because
        /// Mathf.Sign(0) is 1. Angles outside the wedge are returned as passed, not normalized.
        /// </summary>
        private float clampToNearestValidRotation(float inputAngle, float invalidAngleCenter, float invalidAngleWedgeSize)
        {
            float normalizedInputAngle = BattleUtils.NormalizeAngleDegrees(inputAngle, invalidAngleCenter);
            float adjustedNormalizedInputAngle = normalizedInputAngle - invalidAngleCenter;
            
            bool needToClamp = Mathf.Abs(adjustedNormalizedInputAngle) < invalidAngleWedgeSize;
            if (needToClamp)
            {
                float adjustedNormalizedSign = Mathf.Sign(adjustedNormalizedInputAngle);
                return invalidAngleCenter + adjustedNormalizedSign*invalidAngleWedgeSize;
            }
            return inputAngle;
        }
		
		/// <summary>
		/// Reduces the muzzle point to an offset with no yaw: its height above the bunker stays in
		/// Y and its horizontal distance goes into Z, so a later rotation about Y can swing it to
		/// any facing. Without a configured muzzle transform, the building's own transform is used
		/// and the offset is zero.
		/// </summary>
		private Vector3 GetBaseMuzzleFlashOffset()
		{
			Transform muzzleFlashPosition = muzzleFlashSettings.MuzzleFlashPosition ?? cachedSceneObjectTransform;

			float relativeY = muzzleFlashPosition.position.y - cachedSceneObjectTransform.position.y;
			Vector2 horizontalVector = new Vector2(
					muzzleFlashPosition.position.x - cachedSceneObjectTransform.position.x,
					muzzleFlashPosition.position.z - cachedSceneObjectTransform.position.z);
			float radialMagnitude = horizontalVector.magnitude;

			Vector3 relativeOffset = new Vector3(0.0f, relativeY, radialMagnitude);

			return relativeOffset;
		}

		private Vector3 CalculateFiringPositionCircular(Vector3 pEffectLocalOffset, float pYawDegrees)
		{
			Quaternion rotation = Quaternion.Euler(0.0f, pYawDegrees, 0.0f);
			return rotation*pEffectLocalOffset + cachedSceneObjectTransform.position;
		}
		
		private Vector3 CalculateFiringPositionSquare(Vector3 pEffectLocalOffset, float pYawDegrees)
		{
			Quaternion rotation = Quaternion.Euler(0.0f, pYawDegrees, 0.0f);

			// Compensate for unequal distance between tower center and one of four vertices in square
			//	depending on the current firing yaw
			float altYaw = (pYawDegrees + 45.0f) % 90.0f - 45.0f;
			// For a positive yaw, altYaw is the deviation from the nearest multiple of 90. Yaw 30
			// gives a multiplier of about 1.155, yaw 45 gives -45 and about 1.414, and yaw 90
			// gives 0 and exactly 1. The whole offset is scaled, height included.
			float multiplier = 1.0f / Mathf.Cos(altYaw * Mathf.Deg2Rad);

			return rotation*pEffectLocalOffset*multiplier + cachedSceneObjectTransform.position;
		}

		/// <summary>
		/// Applies the wedges in list order, and each clamp works on the angle left by the one
		/// before.
		/// </summary>
		private float FindValidFiringPositionAngle(float pYawDegrees)
		{
			foreach (var invalidAngle in muzzleFlashSettings.InvalidFiringAngles)
			{
				pYawDegrees = clampToNearestValidRotation(pYawDegrees, invalidAngle.Yaw, invalidAngle.WedgeSize);
			}
			
			return pYawDegrees;
		}

		public override void HitTarget(IAttackableEntity pMobileEntity)
        {
			if(effectsPlayer != null && muzzleFlashSettings != null)
			{
				AbstractBattleMobileUnit unit = pMobileEntity as AbstractBattleMobileUnit;
				
				Vector3 baseMuzzleFlashOffset = GetBaseMuzzleFlashOffset();
				Transform targetSceneObjTransform = unit.SceneObject.transform;
				
				// This is the yaw from the bunker to the target. The flash point is placed from
				// the clamped yaw, and firingRotation is aimed from that point, so the flash still
				// faces the target after clamping.
				Quaternion rotation = Quaternion.LookRotation(targetSceneObjTransform.position - SceneObject.transform.position, Vector3.up);

				float modifiedYaw = rotation.eulerAngles.y;
				modifiedYaw = FindValidFiringPositionAngle(modifiedYaw);

				Vector3 firingPosition = muzzleFlashSettings.EffectPlacementPerimeterShape == BunkerFXPerimeterShape.Circle
						? CalculateFiringPositionCircular(baseMuzzleFlashOffset, modifiedYaw)
						: CalculateFiringPositionSquare(baseMuzzleFlashOffset, modifiedYaw);

				Quaternion firingRotation = Quaternion.LookRotation(targetSceneObjTransform.position - firingPosition, Vector3.up);
				
				effectsPlayer.OnTowerAttackPlayMuzzleFlash(firingPosition, firingRotation);
			}

            // The roll is compared with the elite chance, so a chance of 0.25 stuns about a
            // quarter of hits for eliteGarrisonComaDuration. With the default of 0, no roll is
            // below it.
            if (random.Range(0.0f, 1.0f) < eliteGarrisonComaChance)
            {
                IComableEntity comeableUnit = pMobileEntity as IComableEntity;
                comeableUnit.ReceiveComaSpell(eliteGarrisonComaDuration);
            }
            
            base.HitTarget(pMobileEntity);
        }        
    }
}
