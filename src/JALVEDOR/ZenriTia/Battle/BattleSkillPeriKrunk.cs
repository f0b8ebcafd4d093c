/*
 * This skill hits up to three enemies within 6 units, nearest first, in two passes. The first pass
 * takes enemy heroes, and each one is damaged, disabled and drained of energy. If fewer than three
 * heroes were found, the second pass fills the remaining slots with the nearest enemy ground
 * soldiers, flying soldiers and non-wall buildings, which only take damage. Both passes share one
 * cached list, so the logged list holds the second pass's targets whenever that pass ran.
 * Initialize takes the damage from the skill data and scales the disable time and energy penalty
 * by skill level.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Battle.RuntimeAI;
using JALVEDOR.ZenriTia.Narrative;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Damages the closest enemies within range; enemy heroes are also disabled and lose energy.
    /// </summary>
    public class BattleSkillPeriKrunk : CustomBattleSkillBehaviour
    {
        /// <summary>
        /// Disable time is 0.5 + 0.5 × level, so level 3 gives 2.0.
        /// </summary>
        private const float disableSkillDurationBase = 0.5f;
        private const float disableSkillDurationPerLevel = 0.5f;

        /// <summary>
        /// Energy drained is 10 + 10 × level, so level 3 drains 40.
        /// </summary>
        private const int energyPenaltyBase = 10;
        private const int energyPenaltyPerLevel = 10;

        /// <summary>
        /// Squared before it is passed to the targeting helper, which therefore receives 36.
        /// </summary>
        private const float range = 6;
        private const int maxTargets = 3;

        /// <summary>
        /// Stays 0 when the skill data has no enhance action values, because Initialize assigns it
        /// only when at least one exists.
        /// </summary>
        private float damage;
        private float disableSkillDuration;
        private int energyPenalty;

        private readonly AI.AStarList<IAttackableEntity> cachedTargetList = new AI.AStarList<IAttackableEntity>(260);

        public BattleSkillPeriKrunk()
        {

        }

        public override bool OnActivate(IAttackableEntity pPrimaryTarget = null)
        {
            cachedTargetList.Clear();

            // units
            this.TargetingHelper.GetAvailableTargetsClosestFirst(
                cachedTargetList, TargetPhysicalTypeFlags.Heroes, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE,
                this.SelfEntity.CurrentPosition, range * range);

            // The list is sorted closest first, so truncating keeps the three nearest heroes.
            cachedTargetList.Truncate(maxTargets);
            // Number of heroes hit; it sizes the second pass and counts toward the return value.
            int computedMaxTargets = cachedTargetList.Count;

            foreach (IAttackableEntity tarEntity in cachedTargetList)
            {
                BattleHeroMobileUnit targetUnit = tarEntity as BattleHeroMobileUnit;

                targetUnit.ReceiveDamage(new Damage(this.damage, base.DamageTemplate));
                targetUnit.UnitModifiers.AddModifier(UnitModifierType.Disabled, disableSkillDuration, null);

                //energy penalty
                targetUnit.UpdateEnergy(-this.energyPenalty);

                PlayStandardTargetEffects(tarEntity);
            }

            //other targets
            if (computedMaxTargets < maxTargets)
            {
                const TargetPhysicalTypeFlags flags = TargetPhysicalTypeFlags.GroundSoldiers |
                                                      TargetPhysicalTypeFlags.FlyingSoldiers |
                                                      TargetPhysicalTypeFlags.BuildingsExceptWalls;

                int remainingMaxTargets = maxTargets - computedMaxTargets;

                // Clearing drops the heroes already hit, so the second loop cannot hit them again.
                cachedTargetList.Clear();
                this.TargetingHelper.GetAvailableTargetsClosestFirst(
                    cachedTargetList, flags, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE,
                    this.SelfEntity.CurrentPosition, range * range);

                cachedTargetList.Truncate(remainingMaxTargets);

                computedMaxTargets += cachedTargetList.Count;

                foreach (IAttackableEntity tarEntity in cachedTargetList)
                {
                    // Non-hero targets only take damage; they are not disabled and lose no energy.
                    tarEntity.ReceiveDamage(new Damage(this.damage, base.DamageTemplate));

                    PlayStandardTargetEffects(tarEntity);
                }
            }

            HeroSkillBattleController.LogSkillBufferEffects(SelfEntity.Logger, SkillData, this.cachedTargetList,
                this.SelfEntity, loggingSettingsData.ShouldLogSkillRealTime);

            // True if at least one target of either kind was hit.
            return (computedMaxTargets > 0);
        }

        protected override void OnDeath()
        {
            cachedTargetList.Clear();
        }

        public override void Initialize(TargetingHelper pTargetingHelper, BattleHeroMobileUnit pSelf, HeroSkillData pSkillData)
        {
            base.Initialize(pTargetingHelper, pSelf, pSkillData);

            var pDamageEnhanceValues = base.SkillData.Enhance;
            if (pDamageEnhanceValues != null && pDamageEnhanceValues.ActionValues != null && pDamageEnhanceValues.ActionValues.Length > 0)
                damage = pDamageEnhanceValues.ActionValues[0];

            // The level is cast to float so that the per-level step of 0.5 is not lost.
            disableSkillDuration = disableSkillDurationBase + ((float)base.SkillData.Level * disableSkillDurationPerLevel);
            energyPenalty = energyPenaltyBase + (base.SkillData.Level * energyPenaltyPerLevel);
        }
    }
}
