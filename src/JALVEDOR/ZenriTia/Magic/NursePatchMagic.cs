/*
 * Heals living allied units inside the area on each tick of TickingBattleMagic by collecting
 * allies, dropping those out of range, and then healing each one. Unlike the damage magics, the
 * fixed and percent values are rates multiplied by elapsed time, not totals divided across
 * AoeDuration.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.Util.ListExtensions;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Magic
{
    public class NursePatchMagic : TickingBattleMagic
    {
        private static readonly MagicID ID = MagicID.NURSE_PATCH;
        protected int fixedHealPerTick;
        protected float percentHealPerTick;

        public NursePatchMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper, pUpdater)
        {
            Graphics = new BattleMagicGraphic(ID);
            fixedHealPerTick = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedBlood);
            percentHealPerTick = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.RestorationBlood);
        }

        protected override void OnTick(float pElapsedTime, AStarList<IAttackableEntity> pAffectingTargets)
        {
            TargetingHelper.GetAvailableTargets(pAffectingTargets, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ALLIES, EntityLivingStateFlags.ALIVE);
            pAffectingTargets.FastRemoveUnless(IsInRange);
            foreach (IAttackableEntity target in pAffectingTargets)
            {
                ApplyHealing(target, pElapsedTime);
            }
        }

        private void ApplyHealing(IAttackableEntity pTarget, float pElapsedTime)
        {
            // Healing scales with each target's own max health and with the time the tick covers;
            // e.g. MaxHealth 1000, percent 0.02, fixed 5 and elapsed 0.5 give (20 + 5) * 0.5 =
            // 12.5.
            float amount = (pTarget.MaxHealth * percentHealPerTick + fixedHealPerTick) * pElapsedTime;
            pTarget.UpdateHealth(amount);
        }
    }
}
