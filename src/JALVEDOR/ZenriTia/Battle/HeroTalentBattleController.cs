/*
 * Picks and wires the talent processor for one hero in battle. It turns the processor's fired
 * events into visual, audio and notification feedback. The constructor looks up the talent by id.
 * It then builds a type-specific processor through CreateProcessor, or a data-less
 * GenericTalentProcessor when the lookup fails. It subscribes to HeroTalentFired, and that handler
 * reacts only to the receiving-damage, attacking and dying triggers. WillPlayReviveTalent lets
 * callers ask ahead of time whether a revive will still happen.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class HeroTalentBattleController
    {
        public AbstractBattleTalentProcessor TalentProcessor
        {
            get;
            private set;
        }

        public HeroTalentData HeroTalentData
        {
            get;
            private set;
        }

        public BattleHeroMobileUnit HeroUnit
        {
            get;
            private set;
        }

        private TalentSpecialEffectPlayer specialEffectPlayer;

        public HeroTalentBattleController(BattleHeroMobileUnit pHeroUnit, int pTalentId)
        {
            // The id is resolved through the server-side talent table. When it returns null,
            // HeroTalentData stays null and a GenericTalentProcessor without data is used.
            var heroTalentData = GameData.Instance.HeroTalentData.GetHeroTalentDataByIdFromServer(pTalentId);
            HeroUnit = pHeroUnit;
            if (heroTalentData != null)
            {
                HeroTalentData = heroTalentData;
                CreateProcessor(heroTalentData, pHeroUnit);
            }
            else
            {
                TalentProcessor = new GenericTalentProcessor();
            }

            // May be null if the hero's scene object has no TalentSpecialEffectPlayer. The fired
            // handler checks for this before playing an effect.
            specialEffectPlayer = HeroUnit.SceneObject.GetComponent<TalentSpecialEffectPlayer>();

            TalentProcessor.HeroTalentFired += HeroTalentFiredEventHandler;
        }

        /// <summary>
        /// Each of the three handled triggers produces the same feedback. The special effect plays
        /// only when its id is non-empty and a player exists. The sound plays only when its id is
        /// non-empty. The HERO_FIRED_TALENT notification always goes out, carrying the hero's
        /// unique unit id and the talent id.
        /// </summary>
        private void HeroTalentFiredEventHandler(AbstractBattleTalentProcessor pTalentProcessor,
            HeroTalentTrigger pMoment)
        {
            switch (pMoment)
            {
                case HeroTalentTrigger.ReceivingDamage:
                case HeroTalentTrigger.Attacking:
                case HeroTalentTrigger.Dying:
                    if (!string.IsNullOrEmpty(pTalentProcessor.TalentData.SpecialEffectId) &&
                        specialEffectPlayer != null)
                    {
                        specialEffectPlayer.PlaySpecialEffect(pTalentProcessor.TalentData.SpecialEffectId);
                    }

                    if (!string.IsNullOrEmpty(pTalentProcessor.TalentData.SoundEffectId))
                    {
                        Audio.SoundFXManager.Instance.PlaySoundFX(pTalentProcessor.TalentData.SoundEffectId, 0.0f);
                    }

                    NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_TALENT",
                        HeroUnit.UniqueUnitId,
                        pTalentProcessor.TalentData.Id);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Maps each talent type to its processor class. All listed types except OriginalGangsta
        /// get the hero unit. OriginalGangsta gets a GenericTalentProcessor that holds the data but
        /// has no unit.
        /// </summary>
        private void CreateProcessor(HeroTalentData pData, BattleHeroMobileUnit pHeroUnit)
        {
            switch (pData.Type)
            {
                case HeroTalentType.AttributeChange:
                    TalentProcessor = new AttributeChangeTalentProcessor(pHeroUnit, pData);
                    break;
                case HeroTalentType.Buffer:
                    TalentProcessor = new BufferTalentProcessor(pHeroUnit, pData);
                    break;
                case HeroTalentType.CauseDamage:
                    TalentProcessor = new CauseDamageTalentProcessor(pHeroUnit, pData);
                    break;
                case HeroTalentType.DamageAbsorption:
                    TalentProcessor = new DamageAbsorptionTalentProcessor(pHeroUnit, pData);
                    break;
                case HeroTalentType.InflictedDamageEnhancement:
                    TalentProcessor = new InflictedDamageEnhancementTalentProcessor(pHeroUnit, pData);
                    break;
                case HeroTalentType.OriginalGangsta:
                    TalentProcessor = new GenericTalentProcessor(pData);
                    break;
                case HeroTalentType.RoleModel:
                    TalentProcessor = new RoleModelTalentProcessor(pHeroUnit, pData);
                    break;
                case HeroTalentType.Revive:
                    TalentProcessor = new ReviveTalentProcessor(pHeroUnit, pData);
                    break;
            }
        }

        /// <summary>
        /// True only when talent data was found, the talent is a Revive talent, and its processor
        /// reports that usage has not expired.
        /// </summary>
        public bool WillPlayReviveTalent()
        {
            return HeroTalentData != null
                && HeroTalentData.Type == HeroTalentType.Revive
                && !TalentProcessor.IsUsageExpired();
        }
    }
}
