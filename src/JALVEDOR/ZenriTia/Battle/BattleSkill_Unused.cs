/*
 * This skill buffs allied units within the buffer range, excluding the caster. Each target gets
 * raised attacking power and a multiplicative rise in damage susceptibility for the buff duration,
 * and the caster subscribes to the target's hit event. On each hit, the caster receives damage
 * equal to the share the susceptibility increase added. Activation stamps the time and starts the
 * update loop. OnUpdate drops the subscriptions once the duration has passed, while OnDeath, if
 * the loop is still running, also removes the recorded susceptibility modifiers;
 * activeBuffsToRevoke is the state these steps share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.ZenriTia.Narrative;
using JALVEDOR.ZenriTia.Battle.RuntimeAI;

namespace JALVEDOR.ZenriTia.Battle
{
    public class BattleSkill_Unused : CustomBattleSkillBehaviour
    {
        /// <summary>
        /// A multiplier above 1, so a Buffer.Value of 25 gives 1.25; the hit handler divides by it.
        /// </summary>
        private float damageSusceptibilityScaling;
        private float damagePowerScale;
        /// <summary>
        /// Battle time of the last activation that buffed someone; OnUpdate compares it with
        /// BuffDuration.
        /// </summary>
        private float activationTimeStamp;

        /// <summary>
        /// One entry per buffed target, holding what is needed to unsubscribe the handler and
        /// remove the susceptibility modifier.
        /// </summary>
        private HashSet<ActiveBuffInfo> activeBuffsToRevoke = new HashSet<ActiveBuffInfo>();
        private readonly AI.AStarList<IAttackableEntity> cachedTargetList = new AI.AStarList<IAttackableEntity>(260);

        public BattleSkill_Unused()
        {

        }

        #region override

        public override bool OnActivate(IAttackableEntity pPrimaryTarget = null)
        {
            this.cachedTargetList.Clear();
            
            // Buffer.Range is passed as it stands, without being squared.
            this.TargetingHelper.GetAvailableTargetsClosestFirst(
                this.cachedTargetList, 
                TargetPhysicalTypeFlags.Units, 
                TargetFactionFlags.ALLIES, 
                EntityLivingStateFlags.ALIVE, 
                this.SelfEntity.CurrentPosition, 
                (float)SkillData.Buffer.Range);

            bool didAffectSomeone = false;

            foreach (var target in this.cachedTargetList)
            {
                // since in the above logic, it checks the entity's faction, we might hit the caster since we're an ally ->
                if (target == (IAttackableEntity)this.SelfEntity)
                    continue;

                var targetUnit = target as AbstractBattleMobileUnit;

                // Every subscription made here is later removed by walking activeBuffsToRevoke, in
                // OnUpdate or in OnDeath.
                targetUnit.EntityWasHitEvent += this.HandleEntityWasHitEvent;

                // The identifier of this attacking-power modifier is not kept, so OnDeath can
                // remove only the susceptibility modifier early.
                targetUnit.AttributeModifier.ModifyAttribute(AttributeType.AttackingPower, this.damagePowerScale, this.BuffDuration);
                // The returned identifier is stored so that RemoveAttributeModifier can target
                // this exact modifier instance later.
                uint identifier = targetUnit.AttributeModifier.ModifyAttributeMultiplicatively(
                    AttributeType.DamageSusceptibility, this.damageSusceptibilityScaling, this.BuffDuration);
                this.activeBuffsToRevoke.Add(new ActiveBuffInfo
                {
                    Target = targetUnit, 
                    AttributeType = AttributeType.DamageSusceptibility,
                    AttributeModifierInstanceIdentifier = identifier, 
                    ModifierSemantics = AttributeModifierStackingSemantics.PostMultiply
                });

                targetUnit.Logger.LogBuffedAttributes();

                didAffectSomeone = true;
            }

            HeroSkillBattleController.LogSkillBufferEffects(SelfEntity.Logger, SkillData, this.cachedTargetList,
                this.SelfEntity, this.loggingSettingsData.ShouldLogSkillRealTime);

            // If nobody was buffed, the timestamp is left unchanged and updates stay off.
            if (didAffectSomeone)
            {
                this.activationTimeStamp = BattleUtils.Time.Time;

                this.EnableUpdates();
            }

            return didAffectSomeone;			
        }

        /// <see cref="CustomBattleSkillBehaviour.OnUpdate"/>
        protected override void OnUpdate()
        {
            // buff expired ->
            if ((BattleUtils.Time.Time - this.activationTimeStamp) >= this.BuffDuration)
            {
                // Only the handlers are removed here; the modifiers were applied with BuffDuration
                // and are not touched.
                foreach (var activeBuff in this.activeBuffsToRevoke)
                {
                    activeBuff.Target.EntityWasHitEvent -= this.HandleEntityWasHitEvent;
                }
                this.activeBuffsToRevoke.Clear();
                this.DisableUpdates();
            }
        }

        /// <see cref="CustomBattleSkillBehaviour.OnDeath"/>
        protected override void OnDeath()
        {
            // Cleanup runs only while the loop is on; once OnUpdate has cleared the records, there
            // is nothing left to undo.
            if (this.IsUpdateLoopRunning)
            {
                foreach (var activeBuff in this.activeBuffsToRevoke)
                {
                    // Passes the identifier and the PostMultiply semantics recorded at activation
                    // for this target.
                    activeBuff.Target.AttributeModifier.RemoveAttributeModifier(activeBuff.AttributeType,
                        activeBuff.AttributeModifierInstanceIdentifier, activeBuff.ModifierSemantics);
                    activeBuff.Target.EntityWasHitEvent -= this.HandleEntityWasHitEvent;
                }
                this.activeBuffsToRevoke.Clear();
                this.cachedTargetList.Clear();
                this.DisableUpdates();
            }
        }

        /// <see cref="BattleSkillBehaviour_Base.Initialize"/>
        public override void Initialize(TargetingHelper pTargetingHelper, BattleHeroMobileUnit pSelf, HeroSkillData pSkillData)
        {
            base.Initialize(pTargetingHelper, pSelf, pSkillData);

            this.damageSusceptibilityScaling = (base.SkillData.Buffer.Value * 0.01f) + 1.0f;
            this.damagePowerScale = base.SkillData.Buffer.Value * 0.01f;
        }
        #endregion
        #region callbacks
        private void HandleEntityWasHitEvent(IAttackableEntity pEntityHit, Damage pDamage)
        {
            // This is positive: a 125 hit with scaling 1.25 gives 125 - 125 / 1.25 = 25, the
            // extra share caused by the buff.
            float reverseDamageIncreasePower = pDamage.BasicAttackDamage - (pDamage.BasicAttackDamage / damageSusceptibilityScaling);

            // The amount passed in is that extra share, which the caster absorbs as damage.
            this.SelfEntity.ReceiveDamage(new Damage(reverseDamageIncreasePower, DamageSourceCategory.Hero, AttackType.Magic, DamageType.Skill, (IAttackerEntity)this.SelfEntity));
        }
        #endregion
        #region util
        /// <summary>
        /// The type, instance identifier and stacking semantics of one modifier, plus the unit it
        /// was applied to.
        /// </summary>
        public struct ActiveBuffInfo
        {
            public AttributeType AttributeType;
            public uint AttributeModifierInstanceIdentifier;
            public AttributeModifierStackingSemantics ModifierSemantics;
            public AbstractBattleMobileUnit Target;
        }
        #endregion
    }
}
