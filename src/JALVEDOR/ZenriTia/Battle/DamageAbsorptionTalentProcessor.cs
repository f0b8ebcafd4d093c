/*
 * Talent processor that keeps the talent data as DamageAbsorptionTalentData. Any other data type
 * makes the cast yield null.
 */
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class DamageAbsorptionTalentProcessor : AbstractBattleTalentProcessor
    {
        private DamageAbsorptionTalentData talentData;

        public DamageAbsorptionTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData) : base(pHeroUnit)
        {
            talentData = pTalentData as DamageAbsorptionTalentData;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }
    }
}
