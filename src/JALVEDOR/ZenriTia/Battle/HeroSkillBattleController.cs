/*
 * Keeps one hero's skill state for a battle: its skill data and custom behaviour, both looked up
 * on first use, the time of the last successful fire, and two target lists that are reused from
 * one fire to the next. FireSkill checks the data and the cooldown, then hands off either to the
 * custom behaviour or to FireStandardSkill. FireStandardSkill fills the target lists and wraps
 * each effect in a closure that runs at once, or later when SkillFirer calls back. Update prunes
 * dead targets between those two moments. The public static helpers apply damage and buffers to
 * any given targets without needing a controller instance.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;

namespace JALVEDOR.ZenriTia.Battle
{
    /// <summary>
    /// Fires a hero's skill when its energy is full: the skill of the hero's Skill1 mark at its
    /// skill level. A CustomBattleSkillBehaviour on the hero's scene object takes over the whole
    /// skill; otherwise the enhancement hits the attacked target and the buffer goes to the targets
    /// its data selects, each applied when the skill firer (the effect player) calls back.
    /// </summary>
    public class HeroSkillBattleController
    {
        /// <summary>
        /// The apply closures capture these lists, not copies, so they read whatever the lists hold
        /// when the firer calls back, including removals made by Update or a Clear from a later
        /// fire.
        /// </summary>
        private readonly BattleController controller;
        private readonly SkillTargetingHelper skillTargetingHelper;
        private readonly List<IAttackableEntity> enhancementTargets = new List<IAttackableEntity>();
        private readonly List<IAttackableEntity> bufferTargets = new List<IAttackableEntity>();

        /// <summary>
        /// Cached by the SkillData getter. Nothing here clears it, so a change to the hero's
        /// SkillLevel after the first read does not change the skill used.
        /// </summary>
        private HeroSkillData skillData;
        private CustomBattleSkillBehaviour customBehaviour;
        /// <summary>
        /// A separate flag is needed because a missing component leaves customBehaviour null;
        /// without the flag the component lookup would be repeated on every fire.
        /// </summary>
        private bool customBehaviourInitialized;
        /// <summary>
        /// Starting at float.MinValue makes now minus lastFiredTime huge, so the first call always
        /// passes the cooldown check.
        /// </summary>
        private float lastFiredTime = float.MinValue;

        public HeroSkillBattleController(BattleController pController, BattleHeroMobileUnit pHeroUnit)
        {
            controller = pController;
            HeroUnit = pHeroUnit;
            skillTargetingHelper = new SkillTargetingHelper(pController, pHeroUnit);
        }

        /// <summary>
        /// Raised only after a successful fire, with the skill data that was used.
        /// </summary>
        public event Action<HeroSkillData> SkillFired;

        public BattleHeroMobileUnit HeroUnit { get; private set; }

        /// <summary>
        /// When null, each effect is applied straight away inside FireSkill instead of on a
        /// callback.
        /// </summary>
        public IHeroSkillFirer SkillFirer { get; set; }

        /// <summary>
        /// The skill data for the hero's mark and skill level; null when the hero has none.
        /// </summary>
        public HeroSkillData SkillData
        {
            get
            {
                // A null lookup result is not cached, so when the hero has data but no matching
                // skill, the lookup is repeated on every read.
                if (skillData == null && HeroUnit.HeroData != null)
                {
                    var skillDataBag = GameData.Instance.HeroSkillData;
                    // The skill id depends on both the hero's Skill1 mark and its current skill
                    // level, so the same mark can give a different skill at each level.
                    int skillId = skillDataBag.GetSkillIDByMarkAndLevel(HeroUnit.HeroData.Skill1, HeroUnit.SkillLevel);
                    skillData = skillDataBag.GetSkillData(skillId);
                }
                return skillData;
            }
        }

        /// <summary>
        /// Fires the skill on a full-energy attack of pTarget with pDamage (the unmodified hit).
        /// True when it went off; false while cooling down, without a skill or without targets.
        /// </summary>
        public bool FireSkill(Damage pDamage, IAttackableEntity pTarget)
        {
            HeroSkillData skill = SkillData;
            if (skill == null)
            {
                return false;
            }

            // CooldownTime is in milliseconds. With 5000 and a last fire at 10.0 s, a call at 14.9
            // s gives 4.9 < 5 and returns false, while a call at 15.0 s fires.
            float now = BattleUtils.Time.Time;
            if (now - lastFiredTime < skill.CooldownTime * 0.001f)
            {
                return false;
            }

            // When a custom behaviour is present, its Activate result alone decides the outcome
            // and the standard enhancement and buffer path is skipped. GetCustomBehaviour must run
            // before customBehaviour is read here.
            bool fired = GetCustomBehaviour() != null ? customBehaviour.Activate(pTarget) : FireStandardSkill(skill, pDamage, pTarget);
            if (fired)
            {
                // The cooldown restarts only on success, so an attack that found no targets lets
                // the skill try again on the next full-energy attack.
                lastFiredTime = now;
                if (SkillFired != null)
                {
                    SkillFired(skill);
                }
            }
            return fired;
        }

        /// <summary>
        /// Drops the targets that died since the skill was fired and are still waiting for a
        /// firer callback.
        /// </summary>
        public void Update()
        {
            // Because the pending closures read these lists when the firer calls back, pruning
            // here stops targets that died in the meantime from receiving effects.
            enhancementTargets.RemoveAll(IsDead);
            bufferTargets.RemoveAll(IsDead);
        }

        private static bool IsDead(IAttackableEntity pEntity)
        {
            // A null entity counts as dead, so callers never need to null-check before testing.
            return pEntity == null || pEntity.CurrentHealth <= 0;
        }

        private CustomBattleSkillBehaviour GetCustomBehaviour()
        {
            if (!customBehaviourInitialized)
            {
                // Set before the lookup, so a missing scene object or component is not searched
                // for again.
                customBehaviourInitialized = true;
                if (HeroUnit.SceneObject != null)
                {
                    customBehaviour = HeroUnit.SceneObject.GetComponent<CustomBattleSkillBehaviour>();
                }
                if (customBehaviour != null)
                {
                    TargetingHelper targetingHelper = new TargetingHelper(controller.MobileUnitManager, controller.BuildingManager, !HeroUnit.IsDefender);
                    // Initialize receives SkillData, which is null when the hero has no skill.
                    customBehaviour.Initialize(targetingHelper, HeroUnit, SkillData);
                }
            }
            return customBehaviour;
        }

        private bool FireStandardSkill(HeroSkillData pSkill, Damage pDamage, IAttackableEntity pTarget)
        {
            bool fired = false;

            // The enhancement only ever hits the attacked target, and only while it is alive.
            if (pSkill.Enhance != null && !IsDead(pTarget))
            {
                // Clearing first leaves exactly one entry: the target of this attack.
                enhancementTargets.Clear();
                enhancementTargets.Add(pTarget);
                HeroSkillEnhancementData enhance = pSkill.Enhance;
                Action apply = () =>
                {
                    ApplyEnhancementEffects(HeroUnit, enhancementTargets, pDamage, enhance);
                    LogSkillEnhancementEffects(HeroUnit.Logger, pSkill, enhancementTargets, HeroUnit, false);
                };
                if (SkillFirer != null)
                {
                    SkillFirer.FireEnhancementSkill(enhance, enhancementTargets, apply);
                }
                else
                {
                    apply();
                }
                // Counts as fired as soon as the effect is handed to the firer, even though the
                // damage may land later.
                fired = true;
            }

            if (pSkill.Buffer != null)
            {
                HeroSkillBufferData buffer = pSkill.Buffer;
                bufferTargets.Clear();
                // The filter keeps only living entities that can take at least one of the buffer's
                // types, so every gathered target has something to receive.
                skillTargetingHelper.GatherTargets(bufferTargets, buffer.TargetType, buffer.TargetSelection, buffer.TargetCount,
                    buffer.Range, buffer.SecondaryRange, pTarget, (IAttackableEntity pEntity) => CanReceiveAnyBuffer(buffer, pEntity));

                // If no target qualifies, the buffer half does not count. A skill with only a
                // buffer then returns false and its cooldown is left untouched.
                if (bufferTargets.Count > 0)
                {
                    Action apply = () =>
                    {
                        ApplyBufferEffects(HeroUnit, bufferTargets, buffer);
                        LogSkillBufferEffects(HeroUnit.Logger, pSkill, bufferTargets, HeroUnit, false);
                    };
                    if (SkillFirer != null)
                    {
                        SkillFirer.FireBufferSkill(buffer, bufferTargets, apply);
                    }
                    else
                    {
                        apply();
                    }
                    fired = true;
                }
            }

            // Both halves can fire in one call; the result is true if either did.
            return fired;
        }

        private static bool CanReceiveAnyBuffer(HeroSkillBufferData pBuffer, IAttackableEntity pEntity)
        {
            if (IsDead(pEntity))
            {
                return false;
            }
            // An empty Type array means no entity qualifies, so the buffer never fires.
            for (int i = 0; i < pBuffer.Type.Length; ++i)
            {
                if (CanReceiveBuffer(pBuffer.Type[i], pEntity))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skill damage on each living target: Action_Value[0] percent of the hero's attack power,
        /// plus Action_Value[1] as a fixed amount when given.
        /// </summary>
        public static void ApplyEnhancementEffects(BattleHeroMobileUnit pHero, IList<IAttackableEntity> pTargets, Damage pTemplate, HeroSkillEnhancementData pEnhance)
        {
            // Without a percentage in ActionValues the skill deals no damage at all.
            if (pEnhance == null || pEnhance.ActionValues == null || pEnhance.ActionValues.Length == 0)
            {
                return;
            }

            // Example: AttackPower 200 with ActionValues [150, 30] gives 200 × 150 × 0.01 = 300,
            // plus the fixed 30, for 330.
            float amount = pHero.AttackPower * pEnhance.ActionValues[0] * 0.01f;
            if (pEnhance.ActionValues.Length > 1)
            {
                amount += pEnhance.ActionValues[1];
            }

            // One Damage object, built from the attack's template with the new amount, is passed
            // to every target.
            Damage skillDamage = new Damage(amount, pTemplate);
            for (int i = 0; i < pTargets.Count; ++i)
            {
                // Checked again because targets may have died between gathering and a deferred
                // callback.
                if (!IsDead(pTargets[i]))
                {
                    pTargets[i].ReceiveDamage(skillDamage);
                }
            }
        }

        /// <summary>
        /// Every buffer type of the skill on every target that can take it. Buffer_Time is in
        /// milliseconds and Buffer_Value in percent.
        /// </summary>
        public static void ApplyBufferEffects(BattleHeroMobileUnit pHero, IList<IAttackableEntity> pTargets, HeroSkillBufferData pBuffer)
        {
            if (pBuffer == null)
            {
                return;
            }

            // Example: Duration 3000 gives 3 seconds, and Value 20 gives 0.2.
            float duration = pBuffer.Duration * 0.001f;
            float multiplier = pBuffer.Value * 0.01f;
            for (int i = 0; i < pTargets.Count; ++i)
            {
                // Each type is checked on its own, so a target gets every type it supports and
                // skips the others.
                for (int j = 0; j < pBuffer.Type.Length; ++j)
                {
                    if (CanReceiveBuffer(pBuffer.Type[j], pTargets[i]))
                    {
                        ProcessBufferOnUnit(pBuffer.Type[j], pTargets[i], duration, multiplier);
                    }
                }
            }
        }

        /// <summary>
        /// Coma needs an entity that can fall into a coma; the others an attribute modifier that
        /// handles the attribute the buffer changes.
        /// </summary>
        public static bool CanReceiveBuffer(HeroSkillBufferData.BufferType pType, IAttackableEntity pTarget)
        {
            if (pType == HeroSkillBufferData.BufferType.Coma)
            {
                // Only the type is checked; a coma needs no attribute modifier.
                return pTarget is IComableEntity;
            }

            IAttributeModifiableEntity modifiable = pTarget as IAttributeModifiableEntity;
            return modifiable != null && modifiable.AttributeModifier != null
                && modifiable.AttributeModifier.CanModifyAttribute(GetAttributeType(pType));
        }

        /// <summary>
        /// Types without a mapping give AttributeType.None, so CanModifyAttribute(None) decides
        /// whether they qualify.
        /// </summary>
        private static AttributeType GetAttributeType(HeroSkillBufferData.BufferType pType)
        {
            switch (pType)
            {
                case HeroSkillBufferData.BufferType.ReceivedDamage:
                    return AttributeType.DamageSusceptibility;
                case HeroSkillBufferData.BufferType.AttackSpeed:
                    return AttributeType.AttackInterval;
                case HeroSkillBufferData.BufferType.MoveSpeed:
                    return AttributeType.MovingSpeed;
                case HeroSkillBufferData.BufferType.AttackPower:
                    return AttributeType.AttackingPower;
                default:
                    return AttributeType.None;
            }
        }

        /// <summary>
        /// pMultiplier is a fraction (0.2 for 20 percent); a zero or negative duration lasts the
        /// battle. Received damage scales the damage taken by 1 + pMultiplier, a faster attack
        /// shortens the attack interval by pMultiplier.
        /// </summary>
        public static void ProcessBufferOnUnit(HeroSkillBufferData.BufferType pType, object pTarget, float pDuration, float pMultiplier)
        {
            // A coma uses only the duration; pMultiplier is ignored.
            if (pType == HeroSkillBufferData.BufferType.Coma)
            {
                IComableEntity comable = pTarget as IComableEntity;
                if (comable != null)
                {
                    comable.ReceiveComaSpell(pDuration);
                }
                return;
            }

            // pTarget is an object rather than an entity, so a target that supports neither
            // interface is silently left alone.
            IAttributeModifiableEntity modifiable = pTarget as IAttributeModifiableEntity;
            if (modifiable == null || modifiable.AttributeModifier == null)
            {
                return;
            }

            IAttributeModifier modifier = modifiable.AttributeModifier;
            // Coma has already returned above, and any type not listed here changes nothing.
            switch (pType)
            {
                case HeroSkillBufferData.BufferType.ReceivedDamage:
                    // The multiplier is applied multiplicatively: with pMultiplier 0.2, damage
                    // taken is scaled by 1.2.
                    modifier.ModifyAttributeMultiplicatively(AttributeType.DamageSusceptibility, 1.0f + pMultiplier, pDuration);
                    break;
                case HeroSkillBufferData.BufferType.AttackSpeed:
                    // Faster attacks are applied as a negative additive change to the interval:
                    // pMultiplier 0.2 adds −0.2.
                    modifier.ModifyAttribute(AttributeType.AttackInterval, -pMultiplier, pDuration);
                    break;
                case HeroSkillBufferData.BufferType.MoveSpeed:
                    modifier.ModifyAttribute(AttributeType.MovingSpeed, pMultiplier, pDuration);
                    break;
                case HeroSkillBufferData.BufferType.AttackPower:
                    modifier.ModifyAttribute(AttributeType.AttackingPower, pMultiplier, pDuration);
                    break;
            }
        }

        public static void LogSkillBufferEffects(BattleMobileUnitDebugLogger pLogger, HeroSkillData pSkillData, IList<IAttackableEntity> pTargets, BattleHeroMobileUnit pHero, bool pRealTime)
        {
            LogSkillEffects(pLogger, "buffer", pSkillData, pTargets, pHero, pRealTime);
        }

        public static void LogSkillEnhancementEffects(BattleMobileUnitDebugLogger pLogger, HeroSkillData pSkillData, IList<IAttackableEntity> pTargets, BattleHeroMobileUnit pHero, bool pRealTime)
        {
            LogSkillEffects(pLogger, "enhancement", pSkillData, pTargets, pHero, pRealTime);
        }

        private static void LogSkillEffects(BattleMobileUnitDebugLogger pLogger, string pKind, HeroSkillData pSkillData, IList<IAttackableEntity> pTargets, BattleHeroMobileUnit pHero, bool pRealTime)
        {
            // Writes only when the logger is logging or pRealTime forces it; pRealTime also copies
            // the line to the Unity console.
            if (pLogger == null || pSkillData == null || (!pLogger.IsLogging && !pRealTime))
            {
                return;
            }

            // The message reads as: the hero's debug name, "skill", the mark, "level", the level,
            // the kind, then "on N targets".
            string message = pHero.DebugName + " skill " + pSkillData.Mark + " level " + pSkillData.Level + " " + pKind + " on " + pTargets.Count + " targets";
            pLogger.LogDebugInfo(message);
            if (pRealTime)
            {
                UnityEngine.Debug.Log(message);
            }
        }
    }
}
