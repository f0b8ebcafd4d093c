namespace JALVEDOR.ZenriTia.Units
{
    using JALVEDOR.ZenriTia.AI;
    using JALVEDOR.ZenriTia.Battle;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.Data;
    using UnityEngine;

    /// <summary>
    /// A unit of the player's base that belongs to a building (a soldier of an army camp, the hero
    /// of a hero base): it walks from one random walkable tile of its building to another, idling a
    /// few seconds at each, until it is deactivated or disposed.
    /// </summary>
    public class BuildingBoundMobileUnit : MobileUnit
    {
        private const float MIN_IDLE_SECONDS = 1.0f;
        private const float MAX_IDLE_SECONDS = 4.0f;

        private BuildingEntity buildingEntity;
        private readonly NavGridEnvironment navEnvironment;
        private bool isActive = true;
        private float nextWalkTime = -1.0f;

        public BuildingBoundMobileUnit(GameObject pSceneObject, Grid pGroundGrid, BuildingEntity pBuildingEntity, int pMoveSpeed, UnitType pMoveType)
            : base(pSceneObject, pGroundGrid)
        {
            this.buildingEntity = pBuildingEntity;

            NavGridEnvironment.Mode mode = pMoveType == UnitType.Air ? NavGridEnvironment.Mode.Flying : NavGridEnvironment.Mode.Defence;
            this.navEnvironment = new NavGridEnvironment(pGroundGrid, mode, pMoveSpeed * AbstractBattleMobileUnit.MOVING_SPEED_MULTIPLIER);

            if (this.pathFollower != null)
            {
                this.pathFollower.Speed = pMoveSpeed * AbstractBattleMobileUnit.MOVING_SPEED_MULTIPLIER;
                this.pathFollower.RotationSpeed = pMoveSpeed * AbstractBattleMobileUnit.ROTATION_SPEED_MULTIPLIER;
                this.pathFollower.OnUpdate += this.OnFollowerUpdate;
                PathFollowerController.AddPathFollower(this.pathFollower);
            }

            this.UpdatePath();
        }

        public bool IsDisposed { get; private set; }

        public override void Activate(bool pActivate)
        {
            base.Activate(pActivate);
            this.isActive = pActivate;
            if (pActivate)
            {
                this.UpdatePath();
            }
        }

        /// <summary>
        /// Binds the unit to pBuildingEntity (its building moved or was replaced) and, when
        /// pUpdatePath is set, sends it walking there. False without a building.
        /// </summary>
        public bool UpdateGridEntity(BuildingEntity pBuildingEntity, bool pUpdatePath)
        {
            if (pBuildingEntity == null)
            {
                return false;
            }

            this.buildingEntity = pBuildingEntity;
            if (pUpdatePath)
            {
                this.UpdatePath();
            }
            return true;
        }

        public void UpdateGridEntity(BuildingEntity pBuildingEntity)
        {
            this.UpdateGridEntity(pBuildingEntity, true);
        }

        /// <summary>
        /// Walks to a new random walkable tile of the building (the grid may have changed); the unit
        /// stays idle where it is when there is no path.
        /// </summary>
        public void UpdatePath()
        {
            if (this.IsDisposed || !this.isActive || this.pathFollower == null || this.buildingEntity == null)
            {
                return;
            }

            this.nextWalkTime = -1.0f;
            Point2D target = GridUtil.GetRandomBuildingWalkableTile(this.buildingEntity);
            if (!this.pathFollower.Grid.IsInsideGrid(target) || !this.MoveToTile(target, this.navEnvironment))
            {
                this.ScheduleNextWalk();
            }
        }

        public void StopMoving()
        {
            if (this.pathFollower != null)
            {
                this.pathFollower.Stop();
            }
            this.nextWalkTime = -1.0f;
        }

        public void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }

            this.IsDisposed = true;
            if (this.pathFollower != null)
            {
                this.pathFollower.OnUpdate -= this.OnFollowerUpdate;
                PathFollowerController.RemovePathFollower(this.pathFollower);
            }
            this.buildingEntity = null;
        }

        protected override void OnPathTargetReached()
        {
            if (this.meshAnimator != null)
            {
                base.OnPathTargetReached();
            }
            this.ScheduleNextWalk();
        }

        protected override void OnPathStartMoving()
        {
            if (this.meshAnimator != null)
            {
                base.OnPathStartMoving();
            }
        }

        private void ScheduleNextWalk()
        {
            this.nextWalkTime = Time.time + Random.Range(MIN_IDLE_SECONDS, MAX_IDLE_SECONDS);
        }

        private void OnFollowerUpdate()
        {
            if (this.nextWalkTime >= 0 && Time.time >= this.nextWalkTime)
            {
                this.UpdatePath();
            }
        }
    }
}
