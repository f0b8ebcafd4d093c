/*
 * Talent processor for the inflicted-damage-enhancement talent type. It keeps the talent data cast
 * to InflictedDamageModifierTalentData, and the cast yields null for any other data type.
 */
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class InflictedDamageEnhancementTalentProcessor : AbstractBattleTalentProcessor
    {
        private InflictedDamageModifierTalentData talentData;

        public InflictedDamageEnhancementTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData) : base(pHeroUnit)
        {
            talentData = pTalentData as InflictedDamageModifierTalentData;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }
    }
}
