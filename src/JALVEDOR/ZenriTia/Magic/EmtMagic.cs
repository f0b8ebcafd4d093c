/*
 * Revives one dead allied hero. The selection checks require a dead, non-defender allied hero.
 * PreStartMagic picks the hero and starts the graphic. StartMagic, handed to the graphic as its
 * callback, restores health, returns the hero to Idle and grants timed damage immunity. TargetHero
 * carries the chosen hero from PreStartMagic to StartMagic, so StartMagic depends on an earlier
 * PreStartMagic call.
 */
using System;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.AI;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Skill;

namespace JALVEDOR.ZenriTia.Magic
{
    public class EmtMagic : BattleMagic
    {
        private static readonly MagicID ID = MagicID.EMT;
        protected float percentHealRestore;
        protected int invincibleTime;

        public BattleHeroAttackerMobileUnit TargetHero
        {
            get;
            private set;
        }

        public EmtMagic(MagicDataItem stats, TargetingHelper pTargetingHelper, JALVEDOR.Util.JalvedorBehaviourUpdateGroup pUpdater)
            : base(ID, stats, pTargetingHelper)
        {
            Graphics = new BattleMagicGraphic(ID);
            percentHealRestore = stats.GetAttribute<float>(MagicDataItem.MagicAttribute.RestorationBlood);
            invincibleTime = stats.GetAttribute<int>(MagicDataItem.MagicAttribute.InvincibleTime);

            targetList = AllocateTargetingBuffer();
        }

        /// <summary>
        /// Scratch buffer shared by CheckMagic and PreStartMagic; both clear it before querying, so
        /// its contents hold only until the next query.
        /// </summary>
        protected AStarList<IAttackableEntity> targetList;

        public override bool CheckMagic(Point2D pGridPoint)
        {
            targetList.Clear();
            // must have heroes to choose from
            TargetingHelper.GetAvailableTargets(targetList, TargetPhysicalTypeFlags.Heroes, TargetFactionFlags.ALLIES, EntityLivingStateFlags.DEAD);
            if (targetList.Count <= 0)
            {
                OverScreenText.Clear();
                OverScreenText.Push(TextHelper.GetText(34186), OverScreenText.Intention.Error);
                return false;
            }

            return true;
        }

        public override bool CheckMagic(BattleHeroMobileUnit pTarget)
        {
            // A living hero is refused with the same on-screen error as an empty hero list, while
            // a defender is refused without any message.
            if (pTarget.IsAlive)
            {
                OverScreenText.Clear();
                OverScreenText.Push(TextHelper.GetText(34186), OverScreenText.Intention.Error);
                return false;
            }

            if (pTarget.IsDefender)
            {
                return false;
            }

            return true;
        }

        public override void PreStartMagic(Point2D pPosition)
        {
            GridPosition = pPosition;
            WorldPosition = GridUtil.TileCoordToWorldPoint(pPosition, TargetingHelper.Grid);
            targetList.Clear();
            // Dead allied heroes are ordered by distance to the cast tile, so index 0 is the
            // closest one; when there are none, no hero is chosen and the graphic is not started.
            TargetingHelper.GetAvailableTargetsClosestFirst(targetList, TargetPhysicalTypeFlags.Heroes, TargetFactionFlags.ALLIES, EntityLivingStateFlags.DEAD, pPosition);
            if (targetList.Count > 0)
            {
                BattleHeroMobileUnit hero = targetList[0] as BattleHeroMobileUnit;
                PreStartMagic(hero);
            }
        }

        public override void PreStartMagic(BattleHeroMobileUnit pTarget)
        {
            TargetHero = pTarget as BattleHeroAttackerMobileUnit;
            Graphics.PreStartMagic(WorldPosition, GridAOE, StartMagic, TargetHero.SceneObject.transform.position);
        }

        public override void StartMagic(Point2D pPosition)
        {
            base.StartMagic(pPosition);

            // A fraction of max health is restored; e.g. a max of 2000 with a factor of 0.5 gives
            // 1000.
            float restoredHealthAmount = TargetHero.MaxHealth * percentHealRestore;
            TargetHero.UpdateHealth(restoredHealthAmount);
            TargetHero.StateMachine.ChangeToState(BattleHeroMobileUnit.HeroStateType.Idle);
            // Multiplying DamageSusceptibility by zero for invincibleTime means the hero takes no
            // damage for that period.
            TargetHero.AttributeModifier.ModifyAttributeMultiplicatively(AttributeType.DamageSusceptibility, 0f, invincibleTime);
            NotificationCenter.Instance.Notify<int>("HERO_REVIVED_BY_MAGIC", TargetHero.HeroServerIndexId);
        }
    }
}
