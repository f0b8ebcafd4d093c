/*
 * Makes allied units near the target point immune to damage for the magic's duration. StartMagic
 * gathers live allied units within GridAOE and caps them at invincibleUnitCount. It sets each
 * one's damage susceptibility multiplier to zero for AoeDuration and then tells the graphics which
 * units were affected.
 */
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.Util;
using JALVEDOR.Util.ListExtensions;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Magic
{
    public class BulletProofMagic : BattleMagic
    {
        private static readonly MagicID ID = MagicID.BULLET_PROOF;

        protected AStarList<IAttackableEntity> targetList;
        /// <summary>
        /// Upper bound on how many allies are protected per cast.
        /// </summary>
        protected int invincibleUnitCount;

        public BulletProofMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper)
        {
            targetList = AllocateTargetingBuffer();
            Graphics = new BattleMagicGraphic(ID);
            invincibleUnitCount = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.InvincibleUnit);
        }

        public override void StartMagic(Point2D pPosition)
        {
            base.StartMagic(pPosition);

            TargetingHelper.GetAvailableTargets(targetList, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ALLIES, EntityLivingStateFlags.ALIVE);

            targetList.FastRemoveUnless(IsInRange);

            // Keeps the first invincibleUnitCount entries in the order the list was built, not the
            // closest ones; with 8 allies in range and a count of 5, the first 5 are protected.
            targetList.Truncate(invincibleUnitCount);


            for (int i = 0, n = targetList.Count; i < n; ++i)
            {
                // A DamageSusceptibility multiplier of 0, applied for AoeDuration, scales incoming
                // damage to zero for the length of the effect.
                IAttackableEntity hero = targetList[i];

                (hero as AbstractBattleMobileUnit).AttributeModifier.ModifyAttributeMultiplicatively(AttributeType.DamageSusceptibility, 0f/*invincible*/, AoeDuration/* magicTime*/);
            }

            Graphics.OnTargetsAffected(targetList);
        }
    }
}
