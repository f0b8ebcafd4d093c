/*
 * Moves a unit toward a building but lets heroes take priority: on each process tick, the first
 * live hero in TargetHeros is chosen as a mobile-unit target, and only when there is none does the
 * base movement logic run. InitializeWithWaypoint sets the building, the waypoint and an attack
 * point at the footprint corner nearest the unit, so it must run before the unit moves. Path
 * requests pass the waypoint as their first point until the unit is closer to the goal than the
 * waypoint is. After that, they pass the unit's current position instead.
 */
namespace JALVEDOR.ZenriTia.FightClub
{
    using System.Collections.Generic;
    using JALVEDOR.ZenriTia.AI;
    using JALVEDOR.ZenriTia.Battle;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.StateMachine;

    public class FightClubMovingToBuildingState : UnitMovingToBuildingState
    {
        /// <summary>
        /// Set by InitializeWithWaypoint and read by SchedulePathToTarget on every path request.
        /// </summary>
        protected Point2D waypoint;

        public FightClubMovingToBuildingState(BattleController pController,
            AbstractBattleMobileUnit pMobileUnit,
            StateMachine<int> pMachine)
            : base(pController, pMobileUnit, pMachine)
        {
            this.TargetHeros = new List<FightClubMobileUnit>();
        }

        public List<FightClubMobileUnit> TargetHeros { get; private set; }

        public void AddTargetHero(FightClubMobileUnit pHero)
        {
            this.TargetHeros.Add(pHero);
        }

        public override void OnProcess()
        {
            // Null and dead entries are skipped in list order; returning after the first match
            // keeps base.OnProcess from running on the same tick.
            if ((null != TargetHeros) && (TargetHeros.Count > 0))
            {
                foreach (FightClubMobileUnit target in TargetHeros)
                {
                    if ((null != target) && target.IsAlive)
                    {
                        this.OnMobileUnitTargetSelected(target);
                        return;
                    }
                }
            }

            base.OnProcess();
        }

        public override void InitializeWithWaypoint(BattleBuildingEntity pTarget, Point2D pWaypoint)
        {
            this.BuildingTarget = pTarget;
            this.waypoint = pWaypoint;

            // The non-walkable area is shifted by the building's TopLeftCoords before the corner
            // search, so the corner is compared in the same space as the unit's position.
            Rectangle nonWalkableRect = this.BuildingTarget.NonWalkableArea;
            nonWalkableRect.TopLeft = nonWalkableRect.TopLeft + this.BuildingTarget.TopLeftCoords;

            int closestCornerIndex;
            this.attackPoint = BattleUtils.GetClosestCorner(this.Unit.CurrentPosition, nonWalkableRect, out closestCornerIndex);
            this.desiredTarget = null;
        }

        protected override void SchedulePathToTarget(Point2D pTargetTile)
        {
            // Cancelling first stops an older pending job from delivering its path through the
            // shared callback after this request is made.
            this.CancelPathFindingJob();

            bool hasPastWaypoint = FightClubMovingToBuildingState.HasPastWaypoint(this.Unit.CurrentPosition, this.waypoint, pTargetTile);
            Point2D firstMoveStepTarget = hasPastWaypoint ? this.Unit.CurrentPosition : this.waypoint;

            this.lastPathFindingJobId = this.Controller.PathFinderScheduler.SchedulePathFinding(firstMoveStepTarget,
                                                                             pTargetTile,
                                                                             this.Unit.NavEnvironment,
                                                                             this.PathfindingSchedulerCallback);
        }

        private static bool HasPastWaypoint(Point2D pCurrentPosition, Point2D pWayPoint, Point2D pGoal)
        {
            Point2D wayPointToGoal = pGoal - pWayPoint;
            float distToGoalFromWaypointSq = wayPointToGoal.MagnitudeSquared;

            Point2D currentPositionToGoal = pGoal - pCurrentPosition;
            float distToGoalSq = currentPositionToGoal.MagnitudeSquared;

            // Squared distances are compared, which gives the same ordering as real distances
            // without a square root. For example, with goal (10,0), waypoint (4,0) and unit (6,0),
            // 16 < 36, so the waypoint counts as passed. Only distance to the goal is compared,
            // not direction.
            bool hasPassedWayPoint = distToGoalSq < distToGoalFromWaypointSq;
            return hasPassedWayPoint;
        }
    }
}
