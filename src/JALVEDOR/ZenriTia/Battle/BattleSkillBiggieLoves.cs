/*
 * When activated, this skill finds every living allied hero except the caster. It raises each
 * one's attacking power for the buff duration, restores its energy and plays the target effects.
 * Initialize must run first because it derives both the power scale and the energy amount from the
 * same skill data value. Activation reports whether any hero other than the caster was reached.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Battle.RuntimeAI;
using JALVEDOR.ZenriTia.Narrative;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Boosts the attacking power of all friendly heroes for a set duration and restores their energy.
    /// </summary>
    public class BattleSkillBiggieLoves : CustomBattleSkillBehaviour
    {
        /// <summary>
        /// Fraction passed to ModifyAttribute: Buffer.Value divided by 100, so a value of 25
        /// becomes 0.25.
        /// </summary>
        private float damagePowerScale;
        /// <summary>
        /// Raw Buffer.Value, so a value of 25 yields both a 0.25 power scale and 25 energy per
        /// target.
        /// </summary>
        private int energyHeal;
        private readonly AI.AStarList<IAttackableEntity> cachedTargetList = new AI.AStarList<IAttackableEntity>(260);

        /// <summary>
        /// Initializes a new instance of the <see cref="BattleSkillBiggieLoves"/> class.
        /// </summary>
        public BattleSkillBiggieLoves()
        {
            
        }

        /// <see cref="CustomBattleSkillBehaviour.OnActivate"/>
        public override bool OnActivate(IAttackableEntity pPrimaryTarget = null)
        {
            // The list is reused across activations, so it is cleared first; otherwise targets
            // from an earlier cast would be buffed again.
            cachedTargetList.Clear();

            this.TargetingHelper.GetAvailableTargets(
                cachedTargetList, TargetPhysicalTypeFlags.Heroes, TargetFactionFlags.ALLIES, EntityLivingStateFlags.ALIVE);

            bool didAffectSomeone = false;

            foreach (IAttackableEntity tarEntity in cachedTargetList)
            {
                // can't affect self
                if (tarEntity == (IAttackableEntity)SelfEntity)
                    continue;

                didAffectSomeone = true;

                BattleHeroMobileUnit targetUnit = tarEntity as BattleHeroMobileUnit;
                targetUnit.AttributeModifier.ModifyAttribute(AttributeType.AttackingPower, damagePowerScale, BuffDuration);

                //energy restore skill >
                targetUnit.UpdateEnergy(energyHeal);

                targetUnit.Logger.LogBuffedAttributes();

                PlayStandardTargetEffects(tarEntity);
            }

            // The caster is skipped in the loop but never removed from the list, so it is still
            // logged if the helper returned it.
            HeroSkillBattleController.LogSkillBufferEffects(SelfEntity.Logger, SkillData, this.cachedTargetList, 
                SelfEntity, loggingSettingsData.ShouldLogSkillRealTime);

            // False when no living allied hero was found, or when the only one found was the
            // caster.
            return didAffectSomeone;
        }

        protected override void OnDeath()
        {
            cachedTargetList.Clear();
        }

        public override void Initialize(TargetingHelper pTargetingHelper, BattleHeroMobileUnit pSelf, HeroSkillData pSkillData)
        {
            base.Initialize(pTargetingHelper, pSelf, pSkillData);

            this.damagePowerScale = SkillData.Buffer.Value * 0.01f;
            energyHeal = SkillData.Buffer.Value;
        }
    }
}
