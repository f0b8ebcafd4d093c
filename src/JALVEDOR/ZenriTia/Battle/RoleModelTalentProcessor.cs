/*
 * Talent processor that acts once, at initialization. It applies the talent value as a percentage
 * to attack power through a skill buffer and to the hero's health, using the base HP from the
 * hero's data.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Battle
{
    public class RoleModelTalentProcessor : AbstractBattleTalentProcessor
    {
        private RegularTalentData talentData;

        public RoleModelTalentProcessor(BattleHeroMobileUnit pHeroUnit, HeroTalentData pTalentData)
            : base(pHeroUnit)
        {
            talentData = pTalentData as RegularTalentData;
        }

        public override HeroTalentData TalentData
        {
            get { return talentData; }
        }

        protected override bool ProcessOnInitialization()
        {
            // Value is a percentage. Value 20 gives 0.2, and with HeroData.HP 1000 the hp below is
            // 200.
            float value = talentData.Value * 0.01f;
            HeroSkillBattleController.ProcessBufferOnUnit(HeroSkillBufferData.BufferType.AttackPower, HeroUnit, -1, value);
            float hp = HeroUnit.HeroData.HP * value;
            // The same derived hp is passed to both UpdateMaxHealth and UpdateHealth.
            HeroUnit.UpdateMaxHealth(hp);
            HeroUnit.UpdateHealth(hp);
            if (LoggingSettings.ShouldLogTalentRealTime)
            {
            }
            return true;
        }
    }
}
