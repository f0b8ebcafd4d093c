/*
 * Talent that deals area damage around the hero when it attacks, takes damage or dies. FireTalent
 * refills the reused targetList with enemy units within Range of the hero's current position:
 * attackers if the hero is a defender, defenders otherwise. It then hits each of them with one
 * Damage built from the hero's AttackPower scaled by Multiplier. Every hook returns true, so each
 * firing counts as a use even when no enemy is in range.
 */
using System;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.AI;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class CauseDamageTalentProcessor : AbstractBattleTalentProcessor
    {
        private readonly CauseDamageTalentData talentData;
        
        private readonly BattleMobileUnitManager unitManager;
        /// <summary>
        /// The list is kept between firings. GetTargets clears it first, so units from an earlier
        /// firing are never hit again by mistake.
        /// </summary>
        private readonly AStarList< AbstractBattleMobileUnit > targetList;
        
        public CauseDamageTalentProcessor( BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData )
            : base( pHeroUnit )
        {
            talentData = pTalentData as CauseDamageTalentData;
            // The unit manager is taken from the hero's battle controller once, at construction.
            unitManager = pHeroUnit.BattleController.MobileUnitManager;
            targetList = new AStarList< AbstractBattleMobileUnit >();
        }

        public override HeroTalentData TalentData
        {
            get
            {
                return talentData;
            }
        }
        
        protected override bool ProcessOnAttacking( IAttackableEntity pAttackedEntity, ref Damage pInflictedDamage )
        {
            FireTalent();
            return true;
        }

        protected override bool ProcessOnReceivingDamage( ref Damage pReceivedDamage )
        {
            FireTalent();
            return true;
        }
        
        protected override bool ProcessOnDying()
        {
            FireTalent();

            return true;
        }
        
        private void FireTalent()
        {
            GetTargets();
            
            // Example: Multiplier 150 and AttackPower 40 give 40 * 1.5 = 60 damage to each target.
            float damageMultiplier = talentData.Multiplier * 0.01f; //transform number in percentage
            
            // One Damage value is built with the hero as attacker and passed to every target in
            // the list.
            Damage inflictedDamage = new Damage( HeroUnit.AttackPower * damageMultiplier ,DamageSourceCategory.Hero, Data.AttackType.Hero, DamageType.None, HeroUnit);
            
            foreach( AbstractBattleMobileUnit target in targetList )
            {
                target.ReceiveDamage( inflictedDamage );
            }

            if( LoggingSettings.ShouldLogTalentRealTime )
            {
            }
        }
        
        private string GetTargetListDebugString( System.Collections.Generic.ICollection< AbstractBattleMobileUnit > pTargetList )
        {
            string debugString = string.Empty;
            foreach( AbstractBattleMobileUnit unit in targetList )
            {
                debugString += unit.DebugName + ", ";
            }
            
            return debugString;
        }
        
        private void GetTargets()
        {
            targetList.Clear();
            
            // The hero's side decides which enemies are collected. Allies are never added.
            if( HeroUnit.IsDefender )
            {
                unitManager.GetAttackersOnRange( HeroUnit.CurrentPosition, talentData.Range, targetList );
            }
            else
            {
                unitManager.GetDefendersOnRange( HeroUnit.CurrentPosition, talentData.Range, targetList );
            }
        }

    }
}
