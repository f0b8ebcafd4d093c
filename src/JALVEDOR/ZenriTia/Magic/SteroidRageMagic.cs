/*
 * When started, raises the attacking power of every living allied unit, with no range filter, and
 * then notifies the graphic of the affected targets.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Buildings;
using UnityEngine;
using JALVEDOR.ZenriTia.Soldier;
using JALVEDOR.Ash;
using JALVEDOR.Util.ListExtensions;

namespace JALVEDOR.ZenriTia.Magic
{
    public class SteroidRageMagic : BattleMagic
    {
        private static readonly MagicID ID = MagicID.STEROID_RAGE;
        protected float damagePercentBuff;
        protected AStarList<IAttackableEntity> targetList;

        public SteroidRageMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper)
        {
            Graphics = new BattleMagicGraphic(ID);
            damagePercentBuff = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.AddAttack);
            targetList = AllocateTargetingBuffer();
        }

        public override void StartMagic(Point2D pPosition)
        {
            TargetingHelper.GetAvailableTargets(targetList, TargetPhysicalTypeFlags.Units, TargetFactionFlags.ALLIES, EntityLivingStateFlags.ALIVE);

            foreach (AbstractBattleMobileUnit target in targetList)
            {
                // The buff size comes from the AddAttack attribute, and -1 is passed as the
                // duration instead of a positive time.
                target.AttributeModifier.ModifyAttribute(AttributeType.AttackingPower, damagePercentBuff, -1f);
            }

            // The buff is applied before base.StartMagic runs. OnTargetsAffected comes last so the
            // graphic receives the filled list.
            base.StartMagic(pPosition);
            Graphics.OnTargetsAffected(targetList);
        }
    }
}
