/*
 * Moves and turns a Transform tile by tile along a queue of grid points, driven by
 * UpdateMonoBehaviour rather than by Unity's own Update. Setting Path copies the points in and
 * pops the next tile. Each update recomputes CurrentTile from the world position, advances
 * NextTile when it is reached, rotates toward targetRotation, and translates forward only once
 * facing it. UpdateTargetForward turns NextTile into the world targetPosition and targetRotation,
 * and events report starting, entering each tile, arriving and every update.
 */
using System;
using System.Diagnostics;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Buildings;
using UnityEngine;


/// <summary>
/// This script must be attached to an object that is controllable by a path, it handles its position and rotation
/// to match a list of points. Mostly used for combat units and preview buildings.
/// </summary>
[DisallowMultipleComponent]
public class PathFollower : MonoBehaviour, JALVEDOR.Util.IUpdatableJalvedorBehaviour
{

    public event Action OnTargetReached;
    public event Action OnStartMoving;
    /// <summary>
    /// Fires each time CurrentTile reaches NextTile during an update, before the queue advances.
    /// </summary>
    public event Action OnEnterTile;
    public event Action OnUpdate;

    private AStarList<Point2D> path = new AStarList<Point2D>();
    private Point2D nextTile;
    private Grid grid;
    private Vector3 targetPosition;
    private Quaternion targetRotation;
    private Transform transformCached;
    private JALVEDOR.DeltaTimeTracker deltaTime;

    public float Speed { get; set; }
    public float RotationSpeed { get; set; }

    /// <summary>
    /// Set or get the list of points to follow. Note that the first element is ignored given that is the origin of
    /// the path the <see cref="PathFollower"/> is in.
    /// </summary>
    public AStarList<Point2D> Path
    {
        get
        {
            return path;
        }
        
        set
        {
            // Stop clears any old route first, so a null or empty value leaves the follower
            // stopped without raising an event.
            Stop();

            if(value == null || value.Count == 0)
            {
                return;
            }


            for(int i = 0; i < value.Count; ++i)
            {
                // Copies element by element, so the caller's list can be reused after the
                // assignment.
                path.Add(value[i]);
            }

            // Assigning through the setter runs UpdateTargetForward, which skips queued tiles
            // equal to CurrentTile and sets the world target and rotation.
            NextTile = path.Pop();

            // A route that ends where the follower already stands raises OnTargetReached at once
            // instead of OnStartMoving.
            if(!IsTargetReached)
            {

                if(OnStartMoving != null)
                {
                    OnStartMoving();
                }
            }

            else if(OnTargetReached != null)
            {
                OnTargetReached();
            }
        }
    }

    public Point2D CurrentTile { get; private set; }

    public Point2D NextTile
    {
        get
        {
            return nextTile;
        }

        private set
        {
            nextTile = value;
            // Every NextTile assignment recomputes the world target, so targetPosition never lags
            // behind the tile.
            UpdateTargetForward();
        }
    }


    public Grid Grid
    {
        get
        {
            return grid;
        }

        set
        {
            grid = value;
            // Needs Awake to have cached the transform; afterwards the follower idles on the tile
            // under it, with NextTile equal to CurrentTile.
            CurrentTile = GridUtil.WorldPointToTileCoord(transformCached.position, this.Grid);
            NextTile = CurrentTile;
        }
    }


    /// <summary>
    /// True once the queue is empty and the last popped tile is the one the object stands on.
    /// </summary>
    public bool IsTargetReached { get { return path.Count == 0 && IsNextTileReached; } }
    public bool IsNextTileReached { get { return CurrentTile == nextTile; } }



    private void Awake()
    {
        this.transformCached = this.transform;

        // Preload elements to avoid fly-weight
        // Reserved capacity limits reallocation while paths are copied in.
        path.Reserve(42);

        // Preload values so there is not a flicker visible for a frame.
        CurrentTile = new Point2D();
        nextTile = CurrentTile;

        this.targetPosition = this.transformCached.position;
        this.targetRotation = this.transformCached.rotation;

        // Default values
        this.Speed = 1.5f;
        this.RotationSpeed = 360.0f;

        this.deltaTime = new JALVEDOR.DeltaTimeTracker(0.1f);
    }

    private void OnDestroy()
    {
    }

    private void OnEnable()
    {
        this.deltaTime.Reset();
    }
    
    public bool IsEnabled
    {
        get
        {
            return this.gameObject.activeInHierarchy &&
                   this.enabled;
        }
    }

    public void UpdateMonoBehaviour(JALVEDOR.ITime pTime)
    {
        this.deltaTime.Update(pTime);
        if (!IsTargetReached)
        {
            // CurrentTile is recomputed from the world position on each update, and
            // NextTileReached runs as soon as that position maps to NextTile.
            this.CurrentTile = GridUtil.WorldPointToTileCoord(transformCached.position, this.Grid);
            
            if (IsNextTileReached)
            {
                NextTileReached();
            }
        }
       
        // Checked again because NextTileReached may just have emptied the route.
        if (!IsTargetReached)
        {
            this.UpdateFacing();
            // Move forward only when facing the target
            bool facingTarget = IsFacingTarget();
            if (facingTarget)
            {
                this.MoveForward();
            }
        }

        // OnUpdate fires on every call, whether or not the follower is moving.
        if (OnUpdate != null)
        {
            OnUpdate();
        }
    }

    private void MoveForward()
    {
        // Distance for this step; with Speed 1.5 and a DeltaTime of 0.04 it is 0.06.
        float speed = this.deltaTime.DeltaTime * this.Speed;
        // Update target vector
        Vector3 targetVector = this.targetPosition - this.transformCached.position;

        // Target reached
        if (speed * speed > targetVector.sqrMagnitude)
        {
            // Clamps the step to the remaining distance so the object stops on the target instead
            // of passing it; with 0.05 left, a 0.06 step becomes 0.05.
            speed = targetVector.magnitude;
        }

        Vector3 currentMovement = new Vector3(0.0f, 0.0f, speed);
        // Moves along local Z, which points at the target because movement waits for
        // IsFacingTarget.
        this.transformCached.Translate(currentMovement, Space.Self);
    }

    private void NextTileReached()
    {
        if (OnEnterTile != null)
        {
            OnEnterTile();
        }

        // OnTargetReached fires once per arrival: afterwards IsTargetReached holds, and
        // UpdateMonoBehaviour stops calling this method.
        if (IsTargetReached)
        {
            if (OnTargetReached != null)
            {
                OnTargetReached();
            }

            return;
        }

        NextTile = path.Pop();
    }

    [Conditional("UNITY_EDITOR")]
    [ContextMenu("Debug Reach Code")]
    private void DebugReachCode()
    {
        // Runs the game at ten times speed from the editor context menu; the Conditional attribute
        // removes calls to it unless UNITY_EDITOR is defined.
        Time.timeScale = 10;
    }

    private void UpdateTargetForward()
    {
        while (IsNextTileReached && path.Count != 0)
        {
            // Writes the field rather than NextTile, so skipping tiles the object already stands
            // on does not re-enter this method.
            nextTile = path.Pop();
        }

        // Before Awake there is no cached transform, so only the tile is updated and the world
        // target waits.
        if (transformCached == null)
        {
            return;
        }

        targetPosition = GridUtil.TileCoordToWorldPoint(NextTile, Grid);
        // Fix height
        targetPosition.y = transformCached.position.y;

        // Calculate rotation only on horizontal plane (Y)
        Vector3 vec = targetPosition - transformCached.position;
        vec.y = 0;// Fix Y axis.

        // LookRotation needs a non-zero direction; when the target is level with the object and at
        // the same spot, the previous rotation is kept.
        if (vec.sqrMagnitude > 0)
        {
            targetRotation = Quaternion.LookRotation(vec, Vector3.up);
        }
    }

    public void FocusPoint(Point2D pPoint)
    {
        Vector3 pos = GridUtil.TileCoordToWorldPoint(pPoint, this.Grid);

        Vector3 forward = pos - this.transformCached.position;

        // Sets the facing directly, including any height difference, without touching
        // targetRotation, so UpdateFacing turns back toward the route on the next moving update.
        this.transformCached.forward = forward;
    }

    private bool IsFacingTarget()
    {
        Quaternion rotation = this.transformCached.rotation;
        // Unity's Vector3 equality is approximate, so this becomes true once RotateTowards has
        // brought the rotation to the target within that tolerance.
        bool facingTarget = rotation.eulerAngles == this.targetRotation.eulerAngles;
        return facingTarget;
    }

    private void UpdateFacing()
    {
        Quaternion current = this.transformCached.rotation;
        // Turns at most DeltaTime times RotationSpeed degrees per call; at 360 and 0.04 that is
        // 14.4 degrees.
        Quaternion next = Quaternion.RotateTowards(current, this.targetRotation, this.deltaTime.DeltaTime * this.RotationSpeed);

        this.transformCached.rotation = next;
    }

    /// <summary>
    /// Stops the current destination
    /// </summary>
    public void Stop()
    {
        // CurrentTile, nextTile and both targets are reset to the present position, so the
        // follower neither moves nor turns until a new Path is set.
        path.Clear();

        if(this.transformCached != null)
        {
            this.CurrentTile = GridUtil.WorldPointToTileCoord(transformCached.position, this.Grid);
        }
        
        nextTile = CurrentTile;

        if(this.transformCached != null)
        {
            this.targetPosition = this.transformCached.position;
            this.targetRotation = this.transformCached.rotation;
        }
    }

    public void SetPosition(Point2D pNewGridPosition)
    {
        this.transformCached.position = GridUtil.TileCoordToWorldPoint(pNewGridPosition, this.Grid);
        // Stop runs after the transform moves, so CurrentTile and the targets come from the new
        // spot.
        this.Stop();
    }

    private void OnDrawGizmos()
    {
        if (!Application.isPlaying || this.Grid == null)
        {
            return;
        }

        Gizmos.color = Color.green;
        // Draws the tiles still queued in enumeration order, then links the last of them to
        // NextTile and the object to NextTile.
        var enumerator = this.Path.GetEnumerator();
        var nextPosition = GridUtil.TileCoordToWorldPoint(this.NextTile, this.Grid);

        if (enumerator.MoveNext())
        {
            var previous = GridUtil.TileCoordToWorldPoint(enumerator.Current, this.Grid);
            Gizmos.DrawSphere(previous, 0.25f);

            while (enumerator.MoveNext())
            {
                var current = GridUtil.TileCoordToWorldPoint(enumerator.Current, this.Grid);
                Gizmos.DrawLine(previous, current);
                Gizmos.DrawSphere(current, 0.25f);

                previous = current;
            }

            Gizmos.DrawLine(previous, nextPosition);
        }

        Gizmos.DrawSphere(nextPosition, 0.25f);
        Gizmos.DrawLine(transformCached.position, nextPosition);
    }
}
