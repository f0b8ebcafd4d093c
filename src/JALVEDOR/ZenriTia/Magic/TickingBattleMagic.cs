/*
 * Runs an area magic as fixed 0.75-second ticks. The constructor registers it with an update group
 * and Dispose unregisters it. StartMagic fires one tick at once; each later update fires the ticks
 * that are due within AoeDuration, then ends the magic or refreshes its graphics. Each tick clears
 * one reused target buffer and lets the subclass fill it before the graphics get it.
 */
using System;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.Util;
using UnityEngine;
namespace JALVEDOR.ZenriTia.Magic
{
    public abstract class TickingBattleMagic : BattleMagic, IUpdatableJalvedorBehaviour
    {
        protected const float TICK_INTERVAL = 0.75f;
        /// <summary>
        /// Cleared at the start of every tick, so it only holds the latest tick's targets.
        /// </summary>
        private readonly AStarList<IAttackableEntity> lastAffectedTargets = AllocateTargetingBuffer();
        private float lastTickTime;
        protected float StartTime;
        private readonly JalvedorBehaviourUpdateGroup magicUpdater;
        protected TickingBattleMagic(
            MagicID pMagicID,
            MagicDataItem pMagicStats,
            TargetingHelper pTargetingHelper,
            JalvedorBehaviourUpdateGroup pUpdater
            )
            : base(pMagicID, pMagicStats, pTargetingHelper)
        {
            magicUpdater = pUpdater;
            magicUpdater.AddMonoBehaviour(this);
        }

        public override void Dispose()
        {
            base.Dispose();
            magicUpdater.RemoveMonoBehaviour(this);
        }

        public override void StartMagic(Point2D pPosition)
        {
            base.StartMagic(pPosition);
            // This tick fires before the start time is stamped, so it counts at offset zero.
            ProcessTick(TICK_INTERVAL);
            lastTickTime = BattleUtils.Time.Time;
            StartTime = lastTickTime;
        }

        public bool IsEnabled { get { return IsPlaying; } }

        public virtual void UpdateMonoBehaviour(ITime pTime)
        {
            Func<float, float> incrTickTime = lastTick => lastTick + TICK_INTERVAL;
            float currentTime = pTime.Time;
            // With AoeDuration 3 and start 0, ticks fire at 0, 0.75, 1.5 and 2.25; the one at 3.0
            // is not under the duration.
            while(currentTime >= incrTickTime(lastTickTime) && incrTickTime(lastTickTime)-StartTime < AoeDuration)
            {
                lastTickTime = incrTickTime(lastTickTime);
                ProcessTick(TICK_INTERVAL);
            }
            // This is true in the same update that fires the last tick, so the magic ends right
            // after it.
            if(incrTickTime(lastTickTime)-StartTime >= AoeDuration)
            {
                EndMagic();
            }
            else
            {
                Graphics.UpdateMagic(WorldPosition);
            }
        }

        protected virtual void EndMagic()
        {
            Graphics.EndMagic();
            OnMagicEnd();
        }

        protected abstract void OnTick(float pElapsedTimeSinceLastTick, AStarList<IAttackableEntity> pAffectingTargetsThisTick);

        private void ProcessTick(float pElapsedTimeSinceLastTick)
        {
            lastAffectedTargets.Clear();
            OnTick(pElapsedTimeSinceLastTick, lastAffectedTargets);
            Graphics.OnTargetsAffected(lastAffectedTargets);
        }

        public static float CalculateDamagePercentPerTick(float pPercentDamageTotal, float pTickDuration, float pTotalMagicDuration)
        {
            // The per-tick fraction compounds: (1 - result) raised to total/tick equals 1 - total,
            // so 0.5 over 3 s in 0.75 s ticks gives about 0.159.
            return 1f-Mathf.Pow(1f-pPercentDamageTotal, pTickDuration/pTotalMagicDuration);
        }
    }
}
