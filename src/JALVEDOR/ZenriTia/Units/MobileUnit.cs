/*
 * Wraps a unit's scene object and drives its animation from PathFollower events. The constructor
 * collects the PathFollower, MeshAnimator, MeshAnimatorEvent and BlobShadow components and adds
 * and initializes a SubtargetLocator. MoveToTile asks the shared pathfinder for a route from the
 * current tile and hands it to the follower. Entering a wall tile measures the wall run, freezes
 * the walk clip on its middle frame, hides the shadow and, on each follower update, lifts the unit
 * along an arc. The first non-wall tile ends the jump and restores the start height.
 */
namespace JALVEDOR.ZenriTia.Units
{
    using System;
    using System.Collections.Generic;
    using JALVEDOR.Animation;
    using JALVEDOR.AI;
    using JALVEDOR.ZenriTia.Asset;
    using JALVEDOR.ZenriTia.AI;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.SharedData;
    using UnityEngine;

    public class MobileUnit
    {
        protected PathFollower pathFollower;
        protected MeshAnimator meshAnimator;
        protected MeshAnimatorEvent meshAnimatorEvent;

        /// <summary>
        /// Horizontal length of the current jump, used as the diameter of the arc in GetJumpHeight.
        /// </summary>
        private float jumpDistance;
        /// <summary>
        /// Its y is the ground height that the arc is measured from and restored to.
        /// </summary>
        private Vector3 positionAtJumpStart;
        private BlobShadow shadow;

        public const string IDLE_ANIMATION_NAME = "Idle";
        public const string WALK_ANIMATION_NAME = "Walk";
        /// <summary>
        /// A jump reuses the walk clip, held on a single frame.
        /// </summary>
        public const string JUMP_ANIMATION_NAME = WALK_ANIMATION_NAME;

        public MobileUnit(GameObject pSceneObject, Grid pGroundGrid)
        {
            SceneObject = pSceneObject;
            this.pathFollower = SceneObject.GetComponent<PathFollower>();
            // Event wiring happens only when the component exists; MoveToTile, Stop, Activate and
            // CurrentPosition all need it.
            if (this.pathFollower != null)
            {
                this.pathFollower.Grid = pGroundGrid;
                this.pathFollower.OnStartMoving += this.OnPathStartMoving;
                this.pathFollower.OnTargetReached += this.OnPathTargetReached;
                this.pathFollower.OnEnterTile += this.OnTileEntered;
                this.pathFollower.OnUpdate += this.OnUpdate;
            }

            this.meshAnimator = this.SceneObject.GetComponent<MeshAnimator>();
            this.meshAnimatorEvent = this.SceneObject.GetComponent<MeshAnimatorEvent>();

            // AddMissingComponent reuses an existing SubtargetLocator, and Initialize returns at
            // once if that one is already loaded.
            SubtargetLocator subtargets = NGUITools.AddMissingComponent<SubtargetLocator>(SceneObject);
            subtargets.Initialize();

            this.Subtargets = subtargets;
            
            shadow = SceneObject.GetComponent<BlobShadow>();
        }

        public int UniqueUnitId
        {
            get
            {
                return this.SceneObject.GetInstanceID();
            }
        }

        public GameObject SceneObject { get; protected set; }

        public Point2D CurrentPosition
        {
            get
            {
                return this.pathFollower.CurrentTile;
            }
        }

        public ISubtargets Subtargets { get; private set; }

        public PathFollower PathFollower
        {
            get
            {
                return this.pathFollower;
            }
        }

        public MeshAnimator MeshAnimator
        {
            get
            {
                return this.meshAnimator;
            }
        }

        public MeshAnimatorEvent MeshAnimatorEvent
        {
            get
            {
                return this.meshAnimatorEvent;
            }
        }

        protected bool IsJumping { get; private set; }

        /// <summary>
        /// Only deactivation has an effect here, stopping the path; activation is left to
        /// overrides.
        /// </summary>
        public virtual void Activate(bool pActivate)
        {
            if (!pActivate)
            {
                this.pathFollower.Stop();
            }
        }

        public bool MoveToTile(Point2D pTargetTile, AStarEnvironment<Point2D> pEnvironment)
        {
            bool result = false;

            // Stopping first means the search below starts from the tile the follower currently
            // occupies.
            this.pathFollower.Stop();

            AStar<Point2D>.SearchResult resultCode = NavGridPathfinderManager.Instance.FindPath(this.pathFollower.CurrentTile, pTargetTile, pEnvironment);

            // Any other search result leaves the unit stopped and returns false.
            if (resultCode == AStar<Point2D>.SearchResult.SR_PathFound)
            {                
                this.pathFollower.Path = NavGridPathfinderManager.Instance.GetPath(0.0f, pTargetTile, this.pathFollower.Grid);
                result = true;
            }

            return result;
        }

        /*
         * Animation Handling
         */
        protected virtual void OnPathTargetReached()
        {
            this.meshAnimator.Play(IDLE_ANIMATION_NAME, true);
        }

        protected virtual void OnPathStartMoving()
        {
            this.meshAnimator.Play(WALK_ANIMATION_NAME, true);
        }

        public virtual void UpdateMaterial(Material pMaterial)
        {
            Renderer renderer = this.SceneObject.GetComponent<Renderer>();
            renderer.material = pMaterial;
        }

        public virtual void Stop()
        {
            this.PathFollower.Stop();
            this.meshAnimator.Play(IDLE_ANIMATION_NAME, true);
        }

        protected virtual void OnTileEntered()
        {
            // A wall tile starts a jump or, during one, is ignored; a non-wall tile ends any jump
            // in progress.
            BuildingEntity wall = this.GetTileAsWall(this.pathFollower.CurrentTile);
            if (wall != null)
            {
                this.WallTileEntered(wall);
            }
            else if (this.IsJumping)
            {
                this.EndJump();
            }
        }

        private BuildingEntity GetTileAsWall(Point2D pTile)
        {
            BuildingEntity wall = null;

            IGridEntity entity = this.pathFollower.Grid.GetEntityAtPosition(pTile);
            if (entity != null)
            {
                BuildingEntity building = entity as BuildingEntity;
                // Walls are recognised by a building data ID equal to the WALL non-interactive
                // type.
                if (building != null && building.EntityData.ID == (int)BuildingSharedData.NonInteractiveBuildingType.WALL)
                {
                    wall = building;
                }
            }

            return wall;
        }

        protected virtual void WallTileEntered(BuildingEntity pWall)
        {
            // Consecutive wall tiles do not restart the jump, so the arc covers the whole wall run
            // measured on entry.
            if (!this.IsJumping)
            {
                float jumpDistance = this.GetJumpDistance();
                this.StartJump(jumpDistance);
            }
        }

        /*
         * Calculates how much distance the unit traveled between the last known tile that was not a wall
         * and the current position (which is also a wall)
         */
        protected float GetJumpDistance()
        {
            BuildingEntity wall = this.GetTileAsWall(this.pathFollower.CurrentTile);

            Point2D firstTile = this.pathFollower.CurrentTile; //First tile we encountered that is a wall
            Point2D lastTile = firstTile; //The tile we last checked
            IList<Point2D> path = this.pathFollower.Path;
            float distance = this.pathFollower.Grid.TileSize.x; //Extra tile distance to compensate for black wall sprites taking up a whole tile.
            // Walks the path from its last entry back toward the first while tiles are walls,
            // adding one step per tile. For example, with tile width 1, a last path entry that is
            // a wall straight beside the current tile and a non-wall entry before it, the result
            // is 1 (extra) + 0 (the first pass compares the current tile with itself) + 1 = 2.
            for (int i = path.Count - 1; i >= 0 && wall != null; i--)
            {
                float distanceBetweenTiles = this.DistanceBetweenTiles(lastTile, firstTile);
                distance += distanceBetweenTiles;
                lastTile = firstTile;
                firstTile = path[i];

                wall = this.GetTileAsWall(firstTile);
            }

            return distance;
        }

        private float DistanceBetweenTiles(Point2D pTile1, Point2D pTile2)
        {
            float distance = 0.0f;

            //Same tile
            if (pTile1.x == pTile2.x && pTile1.y == pTile2.y)
            {
                distance = 0.0f; //Same tile
            }
            //Horizontal distance or vertical distance is zero
            else if (pTile1.x == pTile2.x || pTile1.y == pTile2.y)
            {
                distance = this.pathFollower.Grid.TileSize.x;
            }
            //Diagonal
            else
            {
                distance = this.pathFollower.Grid.TileSize.x * (float)Math.Sqrt(2.0);
            }

            return distance;
        }

        protected virtual void StartJump(float pJumpDistance)
        {
            this.IsJumping = true;

            this.jumpDistance = pJumpDistance;
            this.positionAtJumpStart = this.SceneObject.transform.position;

            Range<int> frameInterval = this.GetJumpAnimationFrameInterval();
            this.meshAnimator.PlayRange(JUMP_ANIMATION_NAME, false, frameInterval.start, frameInterval.end);

            if (this.shadow != null)
            {
                // The shadow stays hidden while the unit is airborne and is shown again in
                // EndJump.
                this.shadow.ShadowObject.SetActive(false);
            }
        }

        protected virtual void EndJump()
        {
            this.IsJumping = false;
            // Snapping y back to the start height removes any leftover arc offset.
            this.RemoveJumpHeight();

            this.meshAnimator.Play(WALK_ANIMATION_NAME, true);

            if (this.shadow != null)
            {
                this.shadow.ShadowObject.SetActive(true);
            }
        }

        private void RemoveJumpHeight()
        {
            this.SceneObject.transform.position = new Vector3(this.SceneObject.transform.position.x, this.positionAtJumpStart.y, this.SceneObject.transform.position.z);
        }

        private Range<int> GetJumpAnimationFrameInterval()
        {
            Range<int> range = new Range<int>();

            MeshAnimation animation = this.meshAnimator.AnimationGroup.GetAnimation(JUMP_ANIMATION_NAME);
            // Start and end are both the middle frame, so the pose is frozen; a 24-frame clip
            // plays only frame 12.
            range.start = animation.FrameCount / 2;
            range.end = range.start;

            return range;
        }

        /// <summary>
        /// Raised by the PathFollower's OnUpdate event, so height changes only while the follower
        /// updates.
        /// </summary>
        private void OnUpdate()
        {
            this.HandleJumpHeight();           
        }

        private void HandleJumpHeight()
        {
            if (this.IsJumping)
            {
                Vector3 worldPosition = this.SceneObject.transform.position;

                //Project position down to plane at the height our jump started at.
                Vector3 projectedPosition = new Vector3(worldPosition.x, this.positionAtJumpStart.y, worldPosition.z);
                // The y is flattened first, so the current height does not count toward progress.
                float distanceToStart = Vector3.Distance(projectedPosition, this.positionAtJumpStart);

                float jumpHeightDistance = this.GetJumpHeight(distanceToStart, this.jumpDistance);
                float height = this.positionAtJumpStart.y + jumpHeightDistance;
                this.SceneObject.transform.position = new Vector3(worldPosition.x, height, worldPosition.z);
            }
        }

        /// <summary>
        /// Traces a semicircle: with radius r = jump/2 and progress d, height = sqrt(r² − (r −
        /// d)²). For jump 4 and d 1, r = 2 gives sqrt(4 − 1) ≈ 1.73, at scale 1. For jump 2 and d
        /// 1, r = 1 gives height 1, doubled to 2 because r &lt; 2. Progress beyond the jump clamps
        /// to 0.
        /// </summary>
        private float GetJumpHeight(float pDistanceToStart, float pJumpDistance)
        {
            //Get the height from "the ground" of the jump
            float jumpHeight = pJumpDistance * 0.5f;
            float halfDistance = Math.Abs(jumpHeight - pDistanceToStart);

            float pSquared = (jumpHeight * jumpHeight);
            float hSquared = (halfDistance * halfDistance);
            float distSquared = pSquared - hSquared;

            //Don't let the unit go into the ground if its got rounding issues
            distSquared = Math.Max(0, distSquared);

            float height = (float)Math.Sqrt(distSquared);

            float heightScale = jumpHeight < 2.0f ? 2.0f : 1.0f; //Large walls are too large for full scale, so slightly less than the scaling we normally do.
            float visualHeight = height * heightScale;

            float returnHeight = visualHeight;
            return returnHeight;
        }

        public void WarpToGround()
        {
            Vector3 worldPosition = this.SceneObject.transform.position;
            // Sets y to zero, not to the jump start height.
            this.SceneObject.transform.position = new Vector3(worldPosition.x, 0.0f, worldPosition.z);
        }
        protected BlobShadow GetShadow()
        {
            return this.shadow;
        }

        private struct Range<T>
        {
            public T start;
            public T end;
        }
    }
}
