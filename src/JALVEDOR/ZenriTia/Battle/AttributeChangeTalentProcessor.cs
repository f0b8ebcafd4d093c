/*
 * Talent that changes the energy, current health or maximum health of one entity. On
 * initialization the hero itself is changed. On attacking or receiving damage, ChooseTarget uses
 * the talent's Target setting to pick the attacked entity, the hero or the attacker. ProcessTalent
 * reports success only when a target exists and the attribute can be applied to it, and that
 * result decides whether the base class counts a use.
 */
using System;

using JALVEDOR.ZenriTia.Data;

using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
	public class AttributeChangeTalentProcessor : AbstractBattleTalentProcessor
	{
	    private readonly AttributeChangeTalentData talentData;
        public AttributeChangeTalentProcessor( BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData )
            : base( pHeroUnit )
        {
            // If the data is another talent type, the cast yields null. TalentData is then null,
            // so the base class treats the talent as expired and never fires it.
            talentData = pTalentData as AttributeChangeTalentData;
        }

        public override HeroTalentData TalentData
        {
            get
            {
                return talentData;
            }
        }

        protected override bool ProcessOnInitialization()
        {
            return ProcessTalent( HeroUnit );
        }

        protected override bool ProcessOnAttacking( IAttackableEntity pAttackedTarget, ref Damage pInflictedDamage )
        {
            // No attacker is known while attacking, so a Target of Attacker gives null here and
            // the talent reports no success.
            IAttackableEntity target = ChooseTarget( pAttackedTarget, null);
            return ProcessTalent( target );
        }

        protected override bool ProcessOnReceivingDamage( ref Damage pReceivedDamage )
        {
            // Likewise, a Target of AttackingTarget gives null when taking damage.
            IAttackableEntity target = ChooseTarget( null, pReceivedDamage.AttackerEntity );
            return ProcessTalent( target );
        }
        
        private bool ProcessTalent( IAttackableEntity pTarget )
        {
            bool processed = false;
            
            if( pTarget == null )
            {
                return processed;
            }
            
            // Value is a percentage of the base stat, and FixedValue is added on top. Example:
            // Value 20, FixedValue 50 and MaxHealth 1000 give 1000 * 0.2 + 50 = 250.
            float multiplier = talentData.Value * 0.01f;
            float fixedValue = (float) talentData.FixedValue;

            float finalValue = 0.0f;
            switch( talentData.Attribute )
            {
                case AttributeChangeTalentData.AttributeType.Energy:
                {
                    // Energy applies only to hero units. Any other target leaves processed false,
                    // so no use is counted.
                    if( pTarget is BattleHeroMobileUnit )
                    {
                        BattleHeroMobileUnit battleHero = pTarget as BattleHeroMobileUnit;
                        finalValue = battleHero.MaxEnergy * multiplier + fixedValue;
                        // The cast to int cuts off the fraction, so 37.8 becomes 37.
                        battleHero.UpdateEnergy((int)finalValue);
                        processed = true;
                    }
                    break;
                }
                    
                case AttributeChangeTalentData.AttributeType.Health:
                    // Health scales from BaseMaxHealth rather than from the current MaxHealth, so
                    // earlier MaxHealth changes do not affect it.
                    finalValue = pTarget.BaseMaxHealth * multiplier + fixedValue;
                    pTarget.UpdateHealth(finalValue);
                    processed = true;
                    break;
                    
                case AttributeChangeTalentData.AttributeType.MaxHealth:
                    finalValue = pTarget.MaxHealth * multiplier + fixedValue;
                    pTarget.UpdateMaxHealth(finalValue);
                    // When max health goes up, current health rises by the same amount. When it
                    // goes down, only the maximum changes.
                    if (finalValue > 0.0f)
                    {
                        pTarget.UpdateHealth(finalValue);
                    }
                    processed = true;
                    break;
                    
                default:
                    break;
            }
            
            if( processed && LoggingSettings.ShouldLogTalentRealTime )
            {
            }
            
            return processed;

        }
        
        private IAttackableEntity ChooseTarget( IAttackableEntity pTarget, IAttackerEntity pAttacker )
        {
            IAttackableEntity target = null;
            // A Target value not listed here leaves the target null, which makes ProcessTalent
            // fail.
            switch( talentData.Target )
            {
                case HeroTalentTarget.AttackingTarget:
                    target = pTarget as IAttackableEntity;
                    break;
                    
                case HeroTalentTarget.Itself:
                    target = HeroUnit as IAttackableEntity;
                    break;
                    
                case HeroTalentTarget.Attacker:
                    target = pAttacker as IAttackableEntity;
                    break;
            }

            return target;
        }

	}
}
