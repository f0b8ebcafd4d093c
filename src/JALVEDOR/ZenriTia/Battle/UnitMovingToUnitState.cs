/*
 * Battle state in which a unit follows a path toward a target unit until it is close enough to
 * attack, then passes the target to the Hitting state. OnEnter builds the first path to
 * TargetUnit, which Initialize sets. OnProcess acts only when the unit can stop where it is. It
 * then checks, in this order: the unit's own death, the target's death, attack range, retaliation
 * against a unit that hit it, and finally a timed path recalculation. Hits arrive through
 * EntityWasHitEvent, and path-end events arrive through a proxy that is enabled only while this
 * state is active.
 */
using UnityEngine;
using System.Collections;
using JALVEDOR.ZenriTia.StateMachine;
using JALVEDOR.StateMachine;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Battle
{

    public class UnitMovingToUnitState : UnitMovingToTargetState
    {
        /// <summary>
        /// Measured in seconds of BattleUtils.Time.Time; this is the shortest time between two
        /// timed recalculations.
        /// </summary>
        private const float PATH_RECALCULATION_INTERVAL = 1.0f;
        private Point2D lastKnownTargetPosition;
        private float lastPositionTimestamp;
        /// <summary>
        /// Replaced on each regular hit. It is cleared at the end of every OnProcess that gets past
        /// the position check, so only hits since then count. A frame that exits early keeps the
        /// value.
        /// </summary>
        private AbstractBattleMobileUnit attackerSinceLastUpdate;

        /// <summary>
        /// Allows only one retaliation switch each time the state is entered. OnEnter resets it.
        /// </summary>
        private bool lockedOnTarget;
        private BattleSettingsData battleSettingsData;
        
        public AbstractBattleMobileUnit TargetUnit { get; private set; }
        
        public ActionProxy targetReachedActionProxy;

        private int times;
        
        public UnitMovingToUnitState( BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine )
            : base ( pController, pMobileUnit, pMachine )
        {
            // Both subscriptions are made once, here, and removed in Dispose.
            Unit.EntityWasHitEvent += OnBeingHit;
            DataContainer<BattleSettingsData> unityBattleSettingsContainer =  DataCenter.Instance.GetData<BattleSettingsData>(BattleSettingsData.BATTLE_SETTINGS);
            battleSettingsData = unityBattleSettingsContainer.Data;

            targetReachedActionProxy = new ActionProxy(OnTargetReachedEventHandler);
            targetReachedActionProxy.IsEnabled = false;

            Unit.PathFollower.OnTargetReached += targetReachedActionProxy.Invoke;
        }
        
        public override void Dispose()
        {
            Unit.EntityWasHitEvent -= OnBeingHit;
            if( Unit.PathFollower != null )
            {
                Unit.PathFollower.OnTargetReached -= targetReachedActionProxy.Invoke;
            }
            base.Dispose();
        }

        private void OnBeingHit( IAttackableEntity pEntityHit, Damage pDamage )
        {
            // Only regular damage triggers retaliation. An attacker that is not a mobile unit
            // becomes null and is ignored.
            if( pDamage.IsRegularDamage() )
            {
                attackerSinceLastUpdate = pDamage.AttackerEntity as AbstractBattleMobileUnit;
            }
        }

        public void Initialize( AbstractBattleMobileUnit pTarget )
        {
            TargetUnit = pTarget;
        }
        
        public override void OnEnter()
        {
            attackerSinceLastUpdate = null;
            lockedOnTarget = false;

            targetReachedActionProxy.IsEnabled = true;

            RecalculatePathToMobileUnit();
        }

        public override void OnProcess()
        {
            // While the unit cannot stop where it stands, nothing is checked, not even death.
            if( !BattleUtils.CanStopAtCurrentPosition( Unit ) )
            {
                return;
            }
            
            if(!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if(!TargetUnit.IsAlive)
            {
                OnTargetDestroyed();
            }
            else if( IsTargetInRange() )
            {
                // The path is stopped before the switch, so the unit does not keep walking while
                // in the Hitting state.
                Unit.PathFollower.Stop();
                PrepareToAttackTarget();
            }
            else if( attackerSinceLastUpdate != null && !lockedOnTarget && battleSettingsData.DoUnitsRetaliate )
            {
                TargetUnit = attackerSinceLastUpdate;
                attackerSinceLastUpdate = null;
                
                lockedOnTarget = true;
                // The recursive call re-runs the checks against the new target in the same frame.
                // Because lockedOnTarget is now true and attackerSinceLastUpdate is null, it
                // cannot switch again.
                OnProcess();
            }
            else
            {
                float currentTime = BattleUtils.Time.Time;
                // Example: a path built at t = 10 is checked again only after t = 11, and is
                // rebuilt then only if the target has moved.
                if( (currentTime - lastPositionTimestamp) > PATH_RECALCULATION_INTERVAL )
                {
                    if( CheckDistanceToTarget() )
                    {
                        // The timestamp is updated only when the distance check passes. Otherwise
                        // the check runs again next frame.
                        lastPositionTimestamp = currentTime;
                        if(TargetUnit.CurrentPosition != lastKnownTargetPosition)
                        {
                            RecalculatePathToMobileUnit();
                        }
                    }
                }
            }

            attackerSinceLastUpdate = null;
        }
        public override void OnExit()
        {
            base.OnExit();
            
            targetReachedActionProxy.IsEnabled = false;
            TargetUnit = null;
        }
        
        private bool CheckDistanceToTarget()
        {
            Point2D unitDistance = TargetUnit.CurrentPosition - Unit.CurrentPosition;
            float distanceMagnitudeSquared = unitDistance.MagnitudeSquared;
            float attackRangeSquared = Unit.Range * Unit.Range;
            
            float distanceTargetExploreSquared = (lastKnownTargetPosition - TargetUnit.CurrentPosition).MagnitudeSquared;
            
            // True when the unit is within about 2.24 times its Range, since 5 times the squared
            // range is used, or when the target has moved more than 6 units since the last path.
            // Example: Range 2 gives 16 < 4 * 5 = 20 at a distance of 4.
            return (distanceMagnitudeSquared < attackRangeSquared * 5.0f) ||
                (distanceTargetExploreSquared > 36);
        }

        private bool IsTargetInRange()
        {
            Point2D unitDistance = TargetUnit.CurrentPosition - Unit.CurrentPosition;
            float distanceMagnitudeSquared = unitDistance.MagnitudeSquared;
            float attackRangeSquared = Unit.Range * Unit.Range;
            // The test is strictly less than Range. OnTargetReachedEventHandler instead uses
            // BattleUtils.IsInAttackRange.
            return distanceMagnitudeSquared < attackRangeSquared;
        }

        private void PrintIfKeyPressed(KeyCode pKey, string pMessage)
        {
            if(Input.GetKey(pKey))
            {
                
            }
        }

        protected override void OnTargetReachedEventHandler()
        {
            bool targetIsInRange = BattleUtils.IsInAttackRange( Unit, TargetUnit );
            // The path can end out of range when the target has moved since the path was planned,
            // so a new path is built.
            if( !targetIsInRange )
            {
                RecalculatePathToMobileUnit();
                return;
            }

            PrepareToAttackTarget();
        }
        
        private void PrepareToAttackTarget()
        {
            // Skips the switch while the machine is already changing state, for example when
            // OnProcess runs during another transition.
            if( !Machine.IsChangingState )
            {
                Machine.ChangeToState( (int) UnitStateEnum.Hitting );
                UnitHittingUnitState hitState = (UnitHittingUnitState) Machine.GetState( (int) UnitStateEnum.Hitting );
                hitState.Initialize( TargetUnit );
            }
        }

        protected override void PathfindingSchedulerCallback( PathFinderScheduler.ScheduledPathFindingResult pResult )
        {
            base.PathfindingSchedulerCallback( pResult );
        }

        private void OnUnitDead()
        {
            Machine.ChangeToState( (int)UnitStateEnum.Dying );
        }

        private void OnTargetDestroyed()
        {
            Machine.ChangeToState( (int)UnitStateEnum.Idle );
        }
        
        private void RecalculatePathToMobileUnit()
        {
            // Saving the position and time restarts the recalculation interval and sets the
            // baseline that CheckDistanceToTarget compares against.
            lastKnownTargetPosition = TargetUnit.CurrentPosition;
            lastPositionTimestamp = BattleUtils.Time.Time;

            // The counter goes up before the path request and back down after it, so it is above 1
            // only if the request calls back into this method.
            times++;
            
            if (times >= 3)
            {

            }
            
            RecalculatePathToTarget(lastKnownTargetPosition, TargetUnit);

            times--;
        }

        private string GetBuildingDebugStringAtPosition( Point2D pPosition )
        {
            string buildingName = "unknown location";
            // Debug helper: names the building found at a grid position, or returns "unknown
            // location".
            Buildings.BattleBuildingEntity entityAtPosition = Unit.NavEnvironment.Grid.GetEntityAtPosition( pPosition ) as Buildings.BattleBuildingEntity;
            if( entityAtPosition != null )
            {
                buildingName = entityAtPosition.EntityData.Name;
            }
            
            return buildingName;
        }

        private string GetPointListAsString( System.Collections.Generic.IList<Point2D> pPointList )
        {
            string pointsString = string.Empty;
            foreach( Point2D point in pPointList )
            {
                pointsString += " " + point;
            }
            return pointsString;
        }

    }
}
