/*
 * Runs a timed mist that freezes enemy units and heals allied units within GridAOE. On each tick,
 * OnTick fills the shared target buffer twice. The first pass freezes in-range enemies not yet in
 * appliedTargetSet. The second pass heals every in-range ally by an amount scaled by the elapsed
 * time.
 */
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.Util;
using JALVEDOR.Util.ListExtensions;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
    public class AngelMistMagic : TickingBattleMagic
    {
        private static readonly MagicID ID = MagicID.ANGEL_MIST;

        protected int fixedHealPerTick;
        protected float percentHealPerTick;

        /// <summary>
        /// Holds CheckIfNotYetAffected as one delegate built in the constructor, so every tick
        /// reuses it for FastRemoveUnless instead of converting the method group again.
        /// </summary>
        private Func<IAttackableEntity, bool> NotYetAffected;
        /// <summary>
        /// Enemies this instance has already frozen; entries are only added here, so an enemy is
        /// frozen once rather than on every tick.
        /// </summary>
        protected HashSet<IAttackableEntity> appliedTargetSet;

        protected int freezeTime;

        public AngelMistMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper, pUpdater)
        {
            Graphics = new BattleMagicGraphic(ID);
            appliedTargetSet = new HashSet<IAttackableEntity>();
            freezeTime = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.Freeze);
            fixedHealPerTick = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.FixedBlood);
            percentHealPerTick = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.RestorationBlood);
            NotYetAffected = CheckIfNotYetAffected;
        }

        private bool CheckIfNotYetAffected(IAttackableEntity pEntity)
        {
            return !appliedTargetSet.Contains(pEntity);
        }

        protected override void OnTick(float pElapsedTime, AStarList<IAttackableEntity> pAffectingTargets)
        {
            TargetingHelper.GetAvailableTargets(pAffectingTargets, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ENEMIES, EntityLivingStateFlags.ALIVE);

            pAffectingTargets.FastRemoveUnless(IsInRange);
            // Filters by range first and then drops already-frozen enemies, leaving only new
            // enemies in the circle.
            pAffectingTargets.FastRemoveUnless(NotYetAffected);
            
            for (int i = 0, n = pAffectingTargets.Count; i < n; ++i)
            {
                IAttackableEntity target = pAffectingTargets[i];
                (target as AbstractBattleMobileUnit).ReceiveComaSpell(freezeTime);
                appliedTargetSet.Add(target);
            }
            

            // The same buffer is reused for the allied pass, so it is emptied first.
            pAffectingTargets.Clear();
            TargetingHelper.GetAvailableTargets(pAffectingTargets, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ALLIES, EntityLivingStateFlags.ALIVE);

            pAffectingTargets.FastRemoveUnless(IsInRange);

            for (int i = 0, n = pAffectingTargets.Count; i < n; ++i)
            {
                IAttackableEntity target = pAffectingTargets[i];
                ApplyHealing(target, pElapsedTime);
            }
        }

        private void ApplyHealing(IAttackableEntity pTarget, float pElapsedTime)
        {
            // Healing scales with maximum health and elapsed time: MaxHealth 500, percent 0.02,
            // fixed 10 and 0.5 elapsed give (500 × 0.02 + 10) × 0.5 = 10.
            float healAmount = (pTarget.MaxHealth * percentHealPerTick + fixedHealPerTick) * pElapsedTime;

            pTarget.UpdateHealth(healAmount);
        }
    }
}
