using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Skill
{
    /// <summary>
    /// Skill emiter interface
    /// </summary>
    public interface IHeroSkillFirer
    {
        /// <summary>
        /// Fires a skill that enhances a bullet or another skill
        /// </summary>
        /// <param name="pEnhancementData">The skill data</param>
        /// <param name="pTargetList">The target of the skill</param>
        /// <param name="pFireSkillCallback">Callback for when the skill is fired</param>
        void FireEnhancementSkill(HeroSkillEnhancementData pEnhancementData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback);

        /// <summary>
        /// Fires a skill that buffs the attributes of a unit to another level, making the unit stronger/weaker
        /// </summary>
        /// <param name="pBufferData">The skill data</param>
        /// <param name="pTargetList">The target of the skill</param>
        /// <param name="pFireSkillCallback">Callback for when the skill is fired</param>
        void FireBufferSkill(HeroSkillBufferData pBufferData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback);

        /// <summary>
        /// Fires a skill that damages a unit over time
        /// </summary>
        /// <param name="pTimedDamageData">The skill data</param>
        /// <param name="pTargetList">The target of the skill</param>
        /// <param name="pFireSkillCallback">Callback for when the skill is fired</param>
        void FireTimeDamageSkill(HeroSkillTimedDamageData pTimedDamageData, List<IAttackableEntity> pTargetList, Action pFireSkillCallback);
    }
}
