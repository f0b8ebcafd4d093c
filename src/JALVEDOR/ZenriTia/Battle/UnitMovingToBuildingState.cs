/*
 * Walks a unit to an attack point on a building and hands over to the AttackingBuilding state once
 * that point is within attack range. One of the Initialize methods sets the building, the attack
 * point and an optional desired target behind a wall. OnEnter then starts pathing, aimed at the
 * desired target when there is one. Arrival is reported by the path follower's OnTargetReached
 * event, which re-paths if the unit is still out of range. While moving, the state ends early if
 * the unit dies or if the building or the desired target is destroyed.
 */
namespace JALVEDOR.ZenriTia.Battle
{
    using System;
    using System.Collections.Generic;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.StateMachine;
    using JALVEDOR.StateMachine;

    public class UnitMovingToBuildingState : UnitMovingToTargetState
    {
        public BattleBuildingEntity BuildingTarget { get; protected set; }

        /// <summary>
        /// Subscribed to the path follower for the object's life and switched on only between
        /// OnEnter and OnExit.
        /// </summary>
        public ActionProxy targetReachedActionProxy;

        /// <summary>
        /// Set only by InitializeWithWall; both Initialize overloads clear it.
        /// </summary>
        protected IAttackableEntity desiredTarget;
        protected Point2D attackPoint;
        
        public UnitMovingToBuildingState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine) : base(pController, pMobileUnit, pMachine)
        {
            targetReachedActionProxy = new ActionProxy(OnTargetReachedEventHandler);
            targetReachedActionProxy.IsEnabled = false;
            Unit.PathFollower.OnTargetReached += targetReachedActionProxy.Invoke;
        }

        public override void Dispose()
        {
            if (Unit.PathFollower!= null)
            {
                Unit.PathFollower.OnTargetReached -= targetReachedActionProxy.Invoke;
            }
            
            base.Dispose();
        }
        
        /// <summary>
        /// No desired target, the attacker goes and hit and walls in the way or the aimed building  
        /// </summary>
        public void Initialize(BattleBuildingEntity pTarget)
        {
            BuildingTarget = pTarget;
          
            Rectangle targetArea = BuildingTarget.NonWalkableArea;
            // NonWalkableArea is relative to the building, so it is first shifted to map
            // coordinates: a relative top-left of (1,1) on a building at (20,30) becomes (21,31).
            targetArea.TopLeft = targetArea.TopLeft + BuildingTarget.TopLeftCoords;
            // A random point on the side of the area nearest the unit, drawn from the controller's
            // random source.
            attackPoint = BattleUtils.GetRandomTargetOnClosestSide(Unit.CurrentPosition, targetArea, Controller.Random);
            
            desiredTarget = null;
        }

        /// <summary>
        /// No desired target, the attacker goes and hit and walls in the way or the aimed building
        /// </summary>
        public void Initialize(BattleBuildingEntity pTarget, Point2D pAimedTile)
        {
            BuildingTarget = pTarget;
            attackPoint = pAimedTile;

            desiredTarget = null;
        }
        
        public virtual void InitializeWithWaypoint(BattleBuildingEntity pTarget, Point2D pWaypoint)
        {
            
        }

        /// <summary>
        /// The attacker want to hit the building (pTarget) because there is a Wall in between and it directly follows the path from wall to desiredTarget
        /// </summary>
        /// <param name="pTarget">The wall target</param>
        /// <param name="pDesiredTarget">The unit wish to hit</param>
        /// <param name="pAimedTile">The tile some tile in the wall being attacked</param>
        public void InitializeWithWall(BattleBuildingEntity pTarget, IAttackableEntity pDesiredTarget, Point2D pAimedTile)
        {
            BuildingTarget = pTarget;
            attackPoint = pAimedTile;

            desiredTarget = pDesiredTarget;
        }

        public override void OnEnter()
        {
            targetReachedActionProxy.IsEnabled = true;
            // If the unit is already in range, this goes straight to the attack state without
            // moving.
            RecalculatePathToBuilding();
         }

        public override void OnProcess()
        {
            // While the unit is on a tile where it cannot stop, every check, death included, waits
            // until it reaches one.
            bool isTransitionalTile = !BattleUtils.CanStopAtCurrentPosition(Unit);

            if (isTransitionalTile)
            {
                return;
            }

            if (!Unit.IsAlive)
            {
                OnUnitDead();
            }
            else if (IsTargetDestroyed())
            {
                OnTargetDestroyed();
            }
        }
        
        public override void OnExit()
        {
            // base.OnExit runs first, and then arrivals stop being handled.
            base.OnExit();
            targetReachedActionProxy.IsEnabled = false;
        }

        private bool IsTargetDestroyed()
        {
            bool desiredTargetDestroyed = desiredTarget != null && desiredTarget.CurrentHealth <= 0;
            return BuildingTarget.IsDestroyed || desiredTargetDestroyed;
        }

        protected override void OnTargetReachedEventHandler()
        {
            // Reaching the end of the path does not guarantee range, so the unit re-paths until
            // attackPoint is in range.
            if (!BattleUtils.IsInAttackRange(Unit, attackPoint))
            {
                RecalculatePathToAttackPoint();
            }
            else if (!Machine.IsChangingState)
            {
                // Skipped while Machine.IsChangingState is set, so no second transition is
                // requested while one is already under way.
                Machine.ChangeToState((int) AttackerState.AttackingBuilding);
                UnitHittingBuildingState nextState = Machine.GetState((int) AttackerState.AttackingBuilding) as UnitHittingBuildingState;

                // The three-argument overload is used even when desiredTarget is null, in which
                // case it behaves like the two-argument one.
                nextState.Initialize(BuildingTarget, desiredTarget, attackPoint);
            }
        }

        protected void OnUnitDead()
        {
            Machine.ChangeToState((int) AttackerState.Dying);
        }

        protected void OnTargetDestroyed()
        {
            // A desired target that is still alive is taken up once its wall falls; otherwise the
            // unit returns to Deployed.
            bool needsToAttackDesiredTarget = desiredTarget != null && desiredTarget.CurrentHealth > 0;

            if (needsToAttackDesiredTarget)
            {
                BattleUtils.PrepareToAttackDesiredTarget(Machine, desiredTarget);
            }
            else
            {
                Machine.ChangeToState((int) AttackerState.Deployed);
            }
        }

        protected void RecalculatePathToBuilding()
        {
            if (BattleUtils.IsInAttackRange(Unit, attackPoint))
            {
                OnTargetReachedEventHandler();
            }
            else
            {
                RecalculatePathToAttackPoint();
            }
        }

        protected void RecalculatePathToAttackPoint()
        {
            // The desired target, or the building when there is none, is passed with attackPoint
            // to the base class's path calculation.
            IAttackableEntity finalTarget = desiredTarget ?? BuildingTarget;
            RecalculatePathToTarget(attackPoint, finalTarget);
        }

        public override void FillDebugStateData(StateDebugData pDebugData)
        {
            pDebugData.AddData("Target", BuildingTarget.EntityData.Name);
            pDebugData.AddData("Target Health", BuildingTarget.CurrentHealth.ToString());
            pDebugData.AddData("Desired", desiredTarget != null ? BattleUtils.GetAttackableEntityDebugName(desiredTarget) : "none");
            pDebugData.AddData("Desired Health", desiredTarget != null ? desiredTarget.CurrentHealth.ToString() : "NA");
            pDebugData.AddData("Aiming tile ", attackPoint.ToString());
        }

        protected string GetPointListAsString(IList<Point2D> pPointList)
        {
            // Each point is prefixed with a space; an empty list gives an empty string.
            string list = string.Empty;
            foreach (var point in pPointList)
            {
                list += " " + point;
            }

            return list;
        }
    }
}
