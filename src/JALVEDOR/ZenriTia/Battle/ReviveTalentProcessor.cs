/*
 * Revive talent processor. When the hero dies it restores health as a percentage of maximum
 * health. Its public wrapper lets code outside the class hierarchy run that dying step directly.
 */
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class ReviveTalentProcessor : AbstractBattleTalentProcessor
    {
        private ReviveTalentData talentData;
        private BattleHeroMobileUnit heroUnit;

        public ReviveTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData) : base(pHeroUnit)
        {
            talentData = pTalentData as ReviveTalentData;
            heroUnit = pHeroUnit;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }

        /// <summary>
        /// RevivalHP is a percentage. For example, MaxHealth 2000 and RevivalHP 30 pass 2000 × 30 ×
        /// 0.01 = 600 to UpdateHealth. Returns true after applying it.
        /// </summary>
        protected override bool ProcessOnDying()
        {
            heroUnit.UpdateHealth(heroUnit.MaxHealth * talentData.RevivalHP * 0.01f);
            if (LoggingSettings.ShouldLogTalentRealTime)
            {
            }
            return true;
        }

        /// <summary>
        /// Public entry point to the protected ProcessOnDying override. It has the same effect and
        /// result.
        /// </summary>
        public bool ProcessOnDyingWrapper()
        {
            return ProcessOnDying();
        }
    }
}
