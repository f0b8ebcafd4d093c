/*
 * Drives a battle unit toward a target tile by scheduling asynchronous pathfinding and reacting to
 * the result in a callback. SchedulePathToTarget cancels any pending job before it requests a new
 * one, and it keeps the job id so OnExit and later requests can cancel it. When the callback gets
 * a non-empty, acceptable path, ground units first check it for a wall. A wall diverts the unit to
 * OnWallTargetSelected instead of following the path, and an empty path is treated as arrival.
 */
using System;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.Core;
using JALVEDOR.StateMachine;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JALVEDOR.ZenriTia.Battle
{
  public abstract class UnitMovingToTargetState : BattleState
  {
    /// <summary>
    /// Holds -1 when no job is pending, and a scheduler id while a request is outstanding.
    /// </summary>
    protected int                               lastPathFindingJobId;
    protected BattleBuildingEntity              lastDetectedWallOnPath;
    protected IAttackableEntity                 mt;

    protected abstract void OnTargetReachedEventHandler();

    public UnitMovingToTargetState(BattleController pController, AbstractBattleMobileUnit pMobileUnit, StateMachine<int> pMachine)
        : base(pController, pMobileUnit, pMachine)
    {
      lastPathFindingJobId          = -1;
      lastDetectedWallOnPath        = null;
    }

    public override void OnEnter()
    {
    }

    public override void OnProcess()
    {
    }

    public override void OnExit()
    {
      // Stopping and cancelling here keeps a path from a previous state from being applied after
      // the state is left.
      this.Unit.Stop();
      CancelPathFindingJob();
    }

    protected virtual bool IsAffectedByWalls()
    {
      return Unit.MoveType == UnitType.Ground; // if it is a ground unit
    }

    protected virtual void CancelPathFindingJob()
    {
      // The guard avoids cancelling with the -1 value that marks no pending job.
      if( lastPathFindingJobId >= 0 )
      {
        Controller.PathFinderScheduler.CancelJob(lastPathFindingJobId);
        lastPathFindingJobId = -1;
      }
    }

    protected virtual void SchedulePathToTarget(Point2D pTargetTile)
    {
      // Only one job per state is tracked, so an older request is cancelled before its id is
      // overwritten.
      CancelPathFindingJob();

      lastPathFindingJobId = 
        Controller.PathFinderScheduler.SchedulePathFinding(
          Unit.CurrentPosition, 
          pTargetTile, 
          Unit.NavEnvironment,
          PathfindingSchedulerCallback);
    }

    protected virtual void RecalculatePathToTarget(Point2D pTargetTile, IAttackableEntity pDesiredTarget)
    {
      Unit.Stop();

      mt = pDesiredTarget;
      SchedulePathToTarget(pTargetTile);
    }

    protected virtual void PathfindingSchedulerCallback(PathFinderScheduler.ScheduledPathFindingResult pResult)
    {
      // Cleared first so a later cancel does not target a job that has already finished.
      lastPathFindingJobId = -1; // Free this job.

      /* Callbacks come sometime after jobs have died. */
      if( Machine == null || Unit == null || Unit.PathFollower == null )
      {
        return;
      }
      if( Machine.IsChangingState )
      {
        return;
      }

      AStarList<Point2D> path = pResult.Path;

      // An empty path means the unit needs no further steps, so it counts as arrival rather than
      // failure.
      if (path.Count > 0)
      {
        // A one-point path that starts and ends at the unit is kept only when the search reports
        // SR_PathFound.
        bool acceptablePath = IsAcceptablePath(pResult.Result, path);

        if (acceptablePath)
        {
          bool pathModified = false;
          if (IsAffectedByWalls())
          {
            pathModified = CheckForWall(path);
          }

          // When a wall was found, the path is not assigned, because the wall handler takes over.
          if( !pathModified )
          {
            Unit.PathFollower.Path = path;
          }
        }
      }
      else
      {
        //Reached destination.
        OnTargetReachedEventHandler();
      }
    }

    protected bool IsAcceptablePath(AStar<Point2D>.SearchResult result, AStarList<Point2D> path)
    {
      bool singlePointPath = (path.Count == 1 && path[0] == Unit.CurrentPosition); 
      bool accept = !singlePointPath || result == AStar<Point2D>.SearchResult.SR_PathFound;

      return accept;
    }

    protected bool CheckForWall(AStarList<Point2D> pPath)
    {
      bool wallFound = false;

      // A result of 0 or -1 is ignored, so a wall at the first path point does not trigger wall
      // handling.
      int indexOfWall = IndexOfWall(pPath, Unit.NavEnvironment.Grid);
      if (indexOfWall > 0)
      {
        BattleBuildingEntity wall = Unit.NavEnvironment.Grid.GetEntityAtPosition(pPath[indexOfWall]) as BattleBuildingEntity;
        // Meeting the same wall on consecutive checks raises the grid's wall cost cap before the
        // wall is handled again.
        if (wall == lastDetectedWallOnPath)
        {
          Unit.NavEnvironment.IncreaseWallCostCap();
        }
        lastDetectedWallOnPath = wall;
        Point2D wallLocation = pPath[indexOfWall];

        OnWallTargetSelected(wall, wallLocation, mt);

        wallFound = true;
      }

      return wallFound;
    }

    protected int IndexOfWall(IList<Point2D> pPath, Grid pGrid)
    {
      // The scan runs backward, so the wall closest to the end of the path is found. In a 5-point
      // path with walls at indices 1 and 3, the result is 3. With no wall, the loop ends at -1.
      int indexOfWall = pPath.Count - 1;

      for(; indexOfWall >= 0; indexOfWall--)
      {
        Point2D p = pPath[indexOfWall];

        IGridEntity occupier = pGrid.GetEntityAtPosition(p);

        if( occupier != null )
        {
          BattleBuildingEntity be = occupier as BattleBuildingEntity;
          if( be != null && be.EntityData.ID == 13 /*13 is a wall*/)
          {
            break;
          }
        }
      }

      return indexOfWall;
    }

    protected string GetPointListAsString(IList<Point2D> pPointList)
    {
      string text = string.Empty;
      // Each point gets a leading space, so the text starts with a space for a non-empty list.
      foreach(Point2D p in pPointList)
      {
        text += " " + p;
      }
      return text;
    }
  }
}
