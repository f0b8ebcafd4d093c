/*
 * When started, reduces incoming damage for every living allied soldier, with no range filter, and
 * then tells the graphic which targets were affected.
 */
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.Skill;
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.Magic
{
    public class ProtectionGangMagic : BattleMagic
    {
        private static readonly MagicID ID = MagicID.GANG_PROTECTION;

        protected AStarList<IAttackableEntity> targetList;

        /// <summary>
        /// The constructor replaces this value with the DamageSusceptibility attribute.
        /// </summary>
        private float damageReceiveRatio = 0.5f; // default 50%.
        /// <summary>
        /// Passed as the modifier duration in place of a short finite time, so the reduction lasts
        /// 1,000,000 units of the modifier's time.
        /// </summary>
        private const float PERMANENT = 1000000f;

        public ProtectionGangMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper)
        {
            targetList = AllocateTargetingBuffer();
            Graphics = new BattleMagicGraphic(ID);
            damageReceiveRatio = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.DamageSusceptibility);
        }

        public override void StartMagic(Point2D pPosition)
        {
            base.StartMagic(pPosition);

            TargetingHelper.GetAvailableTargets(targetList, TargetPhysicalTypeFlags.Soldiers, TargetFactionFlags.ALLIES, EntityLivingStateFlags.ALIVE);

            foreach (AbstractBattleMobileUnit target in targetList)
            {
                // The modifier is multiplicative, so a ratio of 0.5 halves the damage each soldier
                // takes.
                target.AttributeModifier.ModifyAttributeMultiplicatively(AttributeType.DamageSusceptibility, damageReceiveRatio, PERMANENT);
            }

            Graphics.OnTargetsAffected(targetList);
        }
    }
}
