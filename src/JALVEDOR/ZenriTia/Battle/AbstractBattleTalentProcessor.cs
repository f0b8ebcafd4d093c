/*
 * Base class for hero talents in battle, with one trigger point each for initialization,
 * attacking, receiving damage and dying. Each public Check method asks CanFireTalent, then runs
 * the matching protected Process hook. Only when that hook returns true does it add one to
 * UsageCount and raise HeroTalentFired. Subclasses supply TalentData and override only the hooks
 * they need. The default hooks return true, so a trigger that is not overridden still uses up a
 * charge. CanFireTalent tests expiry, then the trigger moment, then the random roll, so a random
 * number is drawn only when the first two tests pass.
 */
using System;

using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public abstract class AbstractBattleTalentProcessor
    {
        /// <summary>
        /// Raised after a hook succeeds, carrying this processor and the trigger moment that fired.
        /// </summary>
        public event Action<AbstractBattleTalentProcessor, HeroTalentTrigger> HeroTalentFired;
        
        public abstract HeroTalentData TalentData { get; }
        
        /// <summary>
        /// Compared against TalentData.Count in IsUsageExpired; only the Check methods raise it.
        /// </summary>
        public int UsageCount { get; protected set; }
        public BattleHeroMobileUnit HeroUnit { get; protected set; }
        
        protected LoggingSettingsData LoggingSettings { get; private set; }
        
        public AbstractBattleTalentProcessor( BattleHeroMobileUnit pHeroUnit )
        {
            UsageCount = 0;
            HeroUnit = pHeroUnit;

            // Looked up once per processor from the shared DataCenter under the DEBUG_LOGGING key
            // and kept for subclasses.
            DC.DataContainer<LoggingSettingsData> loggingSettingsDataContainer = DC.DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
            LoggingSettings = loggingSettingsDataContainer.Data;
        }

        protected void OnHeroTalentFired( HeroTalentTrigger pMoment )
        {
            // Skips the call when no handler is attached, since invoking an empty event would
            // throw.
            if( HeroTalentFired != null )
            {
                HeroTalentFired( this, pMoment );
            }
        }
        
        protected virtual bool IsTalentLucky()
        {
            if( TalentData == null )
            {
                return false;
            }
            
            // Chance works as a threshold on this roll: with Chance 30, rolls of 0 to 29 pass and
            // higher rolls fail.
            int luckyFold = HeroUnit.BattleController.Random.Range(0, 100);
            return luckyFold < TalentData.Chance;
        }
        
        protected virtual bool IsTalentValidForMoment( HeroTalentTrigger pMoment )
        {
            if( TalentData == null )
            {
                return false;
            }

            return TalentData.TriggerMoment == pMoment;
        }
        
        public virtual bool IsUsageExpired()
        {
            // Missing data counts as expired. With Count 2 the talent can succeed twice, because
            // the third check sees UsageCount 2 >= 2.
            return( TalentData == null ) || ( UsageCount >= TalentData.Count );
        }
        
        public virtual bool CanFireTalent( HeroTalentTrigger pMoment )
        {
            return ( !IsUsageExpired() ) && IsTalentValidForMoment( pMoment ) && IsTalentLucky() ;
        }
        
        public virtual void CheckOnInitialization()
        {
            // A use is counted only when the hook reports success. A hook that returns false
            // leaves the count unchanged, but the luck roll for this trigger has already been
            // spent.
            if( CanFireTalent( HeroTalentTrigger.Initialization ) )
            {
                if( ProcessOnInitialization() )
                {
                    UsageCount++;
                    OnHeroTalentFired( HeroTalentTrigger.Initialization );
                }
            }
        }

        protected virtual bool ProcessOnInitialization()
        {
            return true;
        }
        
        /// <summary>
        /// The damage is passed by ref, so any change a hook makes to it is seen by the caller.
        /// </summary>
        public virtual void CheckOnAttacking( IAttackableEntity pAttackedTarget, ref Damage pInflictedDamage )
        {
            if( CanFireTalent( HeroTalentTrigger.Attacking ) )
            {
                if( ProcessOnAttacking( pAttackedTarget, ref pInflictedDamage ) )
                {
                    UsageCount++;
                    OnHeroTalentFired(HeroTalentTrigger.Attacking);
                }
            }
        }

        protected virtual bool ProcessOnAttacking( IAttackableEntity pAttackedTarget, ref Damage pInflictedDamage )
        {
            return true;
        }
        
        public virtual void CheckOnReceivingDamage( ref Damage pReceivedDamage )
        {
            if( CanFireTalent( HeroTalentTrigger.ReceivingDamage ) )
            {
                if( ProcessOnReceivingDamage( ref pReceivedDamage ) )
                {
                    UsageCount++;
                    OnHeroTalentFired( HeroTalentTrigger.ReceivingDamage );
                }
            }
        }
        
        protected virtual bool ProcessOnReceivingDamage( ref Damage pReceivedDamage )
        {
            return true;
        }

        public virtual void CheckOnDying()
        {
            if( CanFireTalent( HeroTalentTrigger.Dying ) )
            {
                if( ProcessOnDying() )
                {
                    UsageCount++;
                    OnHeroTalentFired( HeroTalentTrigger.Dying );
                }
            }
        }
        
        protected virtual bool ProcessOnDying()
        {
            return true;
        }
        
        /// <summary>
        /// Falls back to "None" when the talent has no data.
        /// </summary>
        private string GetTalentDebugName()
        {
            if( TalentData != null )
            {
                return TalentData.Name;
            }
            return "None";
        }
    }
}
