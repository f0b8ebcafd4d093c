/*
 * Damages living enemy buildings other than walls inside the area on each tick of
 * InteractiveBattleMagic. The configured fixed and percent totals are spread over AoeDuration in
 * proportion to elapsed time, the same scheme as the unit damage-over-time magic but aimed at
 * buildings.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.AI;
using JALVEDOR.Util.ListExtensions;

namespace JALVEDOR.ZenriTia.Magic
{
    public class RiotStormMagic : InteractiveBattleMagic
    {
        private static readonly MagicID ID = MagicID.RIOT_STORM;
        private float percentDamageTotal;
        private float fixedDamageTotal;

        public RiotStormMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper, pUpdater)
        {
            // The int attribute is widened into a float field, so the per-tick division below
            // keeps its fractions.
            fixedDamageTotal = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedBuildAssault);
            percentDamageTotal = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.BuildAssault);
            Graphics = new BattleMagicGraphic(ID);
        }

        protected override void OnTick(float pElapsedTimeSinceLastTick, AStarList<IAttackableEntity> pAffectingTargets)
        {
            TargetingHelper.GetAvailableTargets(pAffectingTargets, TargetPhysicalTypeFlags.BuildingsExceptWalls, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE);
            pAffectingTargets.FastRemoveUnless(IsInRange);
            // E.g. total 200, elapsed 0.25 and AoeDuration 5 give 10 damage to each target this
            // tick.
            float damagePerTick = fixedDamageTotal * pElapsedTimeSinceLastTick / AoeDuration;
            float percentPerTick = CalculateDamagePercentPerTick(percentDamageTotal, pElapsedTimeSinceLastTick, AoeDuration);
            foreach (IAttackableEntity target in pAffectingTargets)
            {
                ApplyMagicDamage(target, damagePerTick, percentPerTick);
            }
        }
    }
}
