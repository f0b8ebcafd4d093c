/*
 * Base for battle magics: it keeps a target centre in grid and world form, and a tile radius of
 * GridAOE. PreStartMagic stores the centre and passes StartMagic to the graphics as the callback
 * that begins the effect. StartMagic marks the magic as playing, and OnMagicEnd clears that flag
 * and raises OnMagicEnded. Subclasses filter targets with the cached IsInRange predicate. They
 * deal damage through ApplyMagicDamage, which adds a fraction of current health to a flat amount.
 */
using System;
using UnityEngine;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.Util;

namespace JALVEDOR.ZenriTia.Magic
{
    public abstract class BattleMagic : IDisposable
    {
        public event Action<BattleMagic> OnMagicEnded;

        /// <summary>
        /// Effect radius in tiles; IsInRangePredicate compares squared distances against 7 × 7 =
        /// 49.
        /// </summary>
        protected readonly int GridAOE = 7;

        public MagicID MagicID { get; private set; }

        protected IBattleMagicGraphics Graphics;
        protected MagicDataItem MagicStats;
        protected float AoeDuration;
        protected Vector3 WorldPosition;
        protected Point2D GridPosition;

        protected TargetingHelper TargetingHelper;
        protected LoggingSettingsData LoggingSettingsData { get; private set; }

        /// <summary>
        /// Cached delegate for IsInRangePredicate, so subclasses can pass it to list filters
        /// without creating a delegate per call.
        /// </summary>
        protected Func<IAttackableEntity, bool> IsInRange;

        public bool IsPlaying { get;protected set; }

        protected BattleMagic(MagicID pMagicID, MagicDataItem pMagicStats, TargetingHelper pTargetingHelper)
        {
            MagicID = pMagicID;
            MagicStats = pMagicStats;
            // The duration attribute is read as an int and stored as a float, then passed to the
            // graphics as the effect length.
            AoeDuration = pMagicStats.GetAttribute<int>(MagicDataItem.MagicAttribute.MagicTime);
            TargetingHelper = pTargetingHelper;
            IsInRange = IsInRangePredicate;
            var loggingSettings = DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
            LoggingSettingsData = loggingSettings.Data;
        }

        protected static AStarList<IAttackableEntity> AllocateTargetingBuffer()
        {
            return new AStarList<IAttackableEntity>(500);
        }

        public virtual void Preload()
        {
            Graphics.Preload();
        }

        /// <summary>
        /// Ground targeting is accepted by default; the hero overload refuses by default, so a
        /// hero-targeted magic must override it.
        /// </summary>
        public virtual bool CheckMagic(Point2D pGridPoint)
        {
            return true;
        }

        public virtual bool CheckMagic(BattleHeroMobileUnit pTarget)
        {
            return false;
        }

        /// <summary>
        /// Stores the centre in both forms before the graphics start, because StartMagic and the
        /// range checks read these fields.
        /// </summary>
        public virtual void PreStartMagic(Point2D pPosition)
        {
            GridPosition = pPosition;
            WorldPosition = GridUtil.TileCoordToWorldPoint(pPosition, TargetingHelper.Grid, false, Vector3.zero);

            Graphics.PreStartMagic(WorldPosition, GridAOE, StartMagic);
        }

        public virtual void PreStartMagic(BattleHeroMobileUnit pTarget)
        {
            Point2D targetPosition = pTarget.CurrentPosition;
            PreStartMagic(targetPosition);
        }

        public virtual void StartMagic()
        {
            StartMagic(GridPosition);
        }

        /// <summary>
        /// The base ignores pPosition and starts the graphics at the WorldPosition stored by
        /// PreStartMagic.
        /// </summary>
        public virtual void StartMagic(Point2D pPosition)
        {
            Graphics.StartMagic(WorldPosition, GridAOE, AoeDuration);
            IsPlaying = true;
        }

        protected virtual void OnMagicEnd()
        {
			IsPlaying = false;

            if (OnMagicEnded != null)
            {
                OnMagicEnded(this);
            }
        }

        public virtual int GetInputType()
        {
            return 0;
        }

        public virtual void Dispose()
        {
            Graphics.Dispose();
        }

        private bool IsInRangePredicate(IAttackableEntity pTarget)
        {
            // Taking MagnitudeSquared as the sum of squared offsets, a target 4 and 5 tiles away
            // gives 16 + 25 = 41 ≤ 49 and is in range, while 5 and 5 gives 50 and is not.
            int gridRosion = (pTarget.CurrentPosition - GridPosition).MagnitudeSquared;
            return GridAOE * GridAOE >= gridRosion;
        }

        protected static Damage FormDamage(float pDirectDamage, float pHPDamagePercent, IAttackableEntity pTarget)
        {
            // Damage is the flat amount plus a fraction of current health, not maximum health: 50
            // fixed and 0.1 on 300 current health give 80.
            return new Damage(pDirectDamage + pHPDamagePercent * pTarget.CurrentHealth, DamageSourceCategory.Magic, AttackType.Magic, DamageType.Skill, null);
        }

        protected void ApplyMagicDamage(IAttackableEntity pTarget, float pFixedDamage, float pHPDamagePercent)
        {
            Damage damage = FormDamage(pFixedDamage, pHPDamagePercent, pTarget);

            pTarget.ReceiveDamage(damage);
        }
    }
}
