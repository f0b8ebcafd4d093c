/*
 * Talent that applies a buffer effect through HeroSkillBattleController, either to the hero or to
 * the entity it attacks. Initialization and receiving damage always buff the hero, whatever the
 * Target setting. ProcessTalent remembers the last time and target it fired on, so it does not
 * reapply to the same target before the previous duration has passed. It also applies only when
 * CanReceiveBuffer allows it.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;

using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class BufferTalentProcessor : AbstractBattleTalentProcessor
    {
        private readonly BufferTalentData talentData;
        
        /// <summary>
        /// Both start unset. On the first call lastTarget is null, so any real target counts as a
        /// changed target and fires, whatever the clock reads.
        /// </summary>
        private float lastFiredTimestamp;
        private IAttackableEntity lastTarget;
        
        public BufferTalentProcessor( BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData )
            : base( pHeroUnit )
        {
            talentData = pTalentData as BufferTalentData;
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
            return ProcessTalent(HeroUnit);
        }
        
        protected override bool ProcessOnAttacking( IAttackableEntity pAttackedEntity, ref Damage pInflictedDamage )
        {
            bool processed = false;
            
            if( pAttackedEntity != null )
            {
                // Target values other than these two do nothing and return false, so no use is
                // counted.
                switch(talentData.Target)
                {
                    case HeroTalentTarget.AttackingTarget:
                        processed = ProcessTalent(pAttackedEntity);
                        break;

                    case HeroTalentTarget.Itself:
                        processed = ProcessTalent( HeroUnit );
                        break;
                }
            }
            return processed;
        }
        
        protected override bool ProcessOnReceivingDamage( ref Damage pReceivedDamage )
        {
            return ProcessTalent(HeroUnit);
        }
        
        private bool ProcessTalent( IAttackableEntity pTarget )
        {
            float concurrentTimestamp = BattleUtils.Time.Time;
            bool processed = false;
            
            // Stop talent from stacking!
            if( HeroSkillBattleController.CanReceiveBuffer( talentData.BufferType, pTarget ) )
            {
                // Duration is in milliseconds. Example: Duration 5000, last fired at t = 10 s. The
                // same target can be buffed again from t = 15 s.
                bool hasExpired = (concurrentTimestamp - lastFiredTimestamp) >= talentData.Duration * 0.001f;
                // Switching to a different target fires at once and restarts the timer, so two
                // targets alternating can each be buffed every time.
                bool changedTarget = lastTarget != pTarget;

                if( hasExpired || changedTarget )
                {
                    lastFiredTimestamp = concurrentTimestamp;
                    lastTarget = pTarget;

                    float duration = talentData.Duration * 0.001f; //transform milliseconds into seconds
                    // Value 25 becomes a multiplier of 0.25.
                    float multiplier = talentData.Value * 0.01f; //transform into percentage

                    HeroSkillBattleController.ProcessBufferOnUnit( talentData.BufferType, pTarget, duration, multiplier );

                    if( LoggingSettings.ShouldLogTalentRealTime )
                    {
                    }

                    processed = true;
                }
            }
            
            return processed;
        }
        
   }

}
