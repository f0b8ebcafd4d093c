/*
 * Deals damage over time to living enemy units inside the magic's area, driven by the tick
 * callback of TickingBattleMagic. Each tick collects enemy units, drops those out of range, and
 * spreads the configured fixed and percent totals over AoeDuration in proportion to the time
 * elapsed since the last tick.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.AssetLoader.Data;
using JALVEDOR.Util.ListExtensions;
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Magic
{
    public class DriveByMagic : TickingBattleMagic
    {
        private static readonly MagicID ID = MagicID.DRIVE_BY;
        protected int fixedDamageTotal;
        protected float percentDamageTotal;

        public DriveByMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper, pUpdater)
        {
            Graphics = new BattleMagicGraphic(ID);
            fixedDamageTotal = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedAssault);
            percentDamageTotal = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.Assault);
        }

        protected override void OnTick(float pElapsedTime, AStarList<IAttackableEntity> pAffectingTargets)
        {
            TargetingHelper.GetAvailableTargets(pAffectingTargets, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE);
            pAffectingTargets.FastRemoveUnless(IsInRange);
            // The int total is multiplied by the float elapsed time before the division, so
            // fractions are kept; e.g. total 300, elapsed 0.1 and AoeDuration 3 give 10 per tick,
            // adding up to 300 once the ticks cover the whole duration.
            float fixedDamagePerTick = fixedDamageTotal * pElapsedTime / AoeDuration;
            float percentDamagePerTick = CalculateDamagePercentPerTick(percentDamageTotal, pElapsedTime, AoeDuration);
            foreach (IAttackableEntity target in pAffectingTargets)
            {
                ApplyMagicDamage(target, fixedDamagePerTick, percentDamagePerTick);
            }
        }
    }
}
