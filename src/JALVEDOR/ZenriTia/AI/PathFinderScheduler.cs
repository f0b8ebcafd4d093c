/*
 * Runs queued A* requests a slice at a time so that pathfinding is spread over frames.
 * SchedulePathFinding takes a pooled SchedulingInfo, gives it an increasing job ID and queues it.
 * Update, called once per frame, either starts the next valid job or continues the current one on
 * an AsyncAStar that has its own NavGridStorage. When a job finishes and fewer than 512 nodes have
 * been expanded in that Update, the next job starts in the same frame. On completion the job's
 * callback receives the result, with the path in a reused list, and its record returns to the
 * pool.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Buildings;
using UnityEngine;


namespace JALVEDOR.ZenriTia.AI
{
   
    /// <summary>
    /// This class handles multiple path finding request and performs it during multiple frames, processing a maximun number of nodes that per frame.
    /// </summary>
    public class PathFinderScheduler
    {
        #region inner classes

        /// <summary>
        /// WaitingJob is the enum's default value, so a new scheduler begins by looking for a job.
        /// </summary>
        private enum InternalState
        {
            WaitingJob, ExecutingJob
        }
        
        /// <summary>
        /// Pooled request record; isValid is how a cancellation reaches a job that is still waiting
        /// in the queue.
        /// </summary>
        private class SchedulingInfo
        {
            public Point2D startPoint;
            public Point2D endPoint;
            public NavGridEnvironment environment;
            public Action<ScheduledPathFindingResult> resultCallback;
            public string debugInfo;
            public int jobId;
            public bool isValid;
        }

        /// <summary>
        /// Immutable struct, passed to the callback/listeners when a path find request has been processed
        /// </summary>
        public struct ScheduledPathFindingResult
        {
            public ScheduledPathFindingResult(Point2D pStart, Point2D pEnd, AStar<Point2D>.SearchResult pResult,
                global::AStarList<Point2D> pPath, int pJobId)
            {
                StartPoint = pStart;
                EndPoint = pEnd;
                Result = pResult;
                Path = pPath;
                JobId = pJobId;
            }

            public Point2D StartPoint
            {
                get;
                private set;
            }

            public Point2D EndPoint
            {
                get;
                private set;
            }

            public AStar<Point2D>.SearchResult Result
            {
                get;
                private set;
            }

            public global::AStarList<Point2D> Path
            {
                get;
                private set;
            }

            public int JobId
            {
                get;
                private set;
            }
        }

        #endregion
                       
        /// <summary>
        /// The pool grows by this many records each time it runs dry.
        /// </summary>
        private const int POOL_PRELOADING_COUNT = 128;

        private const int MAX_NODES_EXPLORED_PER_SEARCH = 1024;
        private const int MAX_NODES_EXPLORED_PER_FRAME = 512;
        
        /// <summary>
        /// Pending requests in arrival order; records leave here and go back to schedulingInfoPool
        /// once they have run or been discarded.
        /// </summary>
        private Queue<SchedulingInfo> schedulingQueue = new Queue<SchedulingInfo>();
        private Queue<SchedulingInfo> schedulingInfoPool = new Queue<SchedulingInfo>();

        private AsyncAStar<Point2D> asyncAstar;
        private global::AStarList<Point2D> pathCache;
        private NavGridStorage aStarStorage;

        /// <summary>
        /// IDs start at 0 and go up by one for each scheduled request.
        /// </summary>
        private int scheduledJobCount;

        private InternalState internalState;
        private SchedulingInfo currentSchedulingInfo;
        /// <summary>
        /// Nodes expanded so far in the current Update, summed across every job run in it; Update
        /// resets it to 0.
        /// </summary>
        private int currentExpandedNodes = 0;

        private int currentFrameSearchNumber;

        public PathFinderScheduler(Grid pGrid)
        {
            this.aStarStorage = new NavGridStorage(new Point2D(pGrid.Size.x, pGrid.Size.y));
            this.asyncAstar = new AsyncAStar<Point2D>(this.aStarStorage, 8, 256);
            this.pathCache = new global::AStarList<Point2D>();
            this.pathCache.Reserve(MAX_NODES_EXPLORED_PER_FRAME);

            this.scheduledJobCount = 0;
        }

        private void PreloadPool()
        {
            for (int i = 0; i < POOL_PRELOADING_COUNT; ++i)
            {
                this.schedulingInfoPool.Enqueue(new SchedulingInfo());
            }
        }

        private SchedulingInfo GetSchedulingInfo()
        {
            // The pool starts empty, so the first request fills it with 128 records; it only grows
            // and is never trimmed.
            if (this.schedulingInfoPool.Count <= 0)
            {
                this.PreloadPool();
            }

            return this.schedulingInfoPool.Dequeue();
        }

        private void ReturnSchedulingInfo(SchedulingInfo pSchedulingInfo)
        {
            // Clears the references so pooled records do not hold on to environments or callbacks.
            pSchedulingInfo.debugInfo = null;
            pSchedulingInfo.environment = null;
            pSchedulingInfo.resultCallback = null;
            this.schedulingInfoPool.Enqueue(pSchedulingInfo);
        }

        public int SchedulePathFinding(Point2D pStart, Point2D pGoal, NavGridEnvironment pEnvironment,
            Action<ScheduledPathFindingResult> pResultCallback)
        {
            var info = this.GetSchedulingInfo();
            info.startPoint = pStart;
            info.endPoint = pGoal;
            info.environment = pEnvironment;
            info.resultCallback = pResultCallback;
            // The ID is read before the counter moves, so the first job is 0; the caller keeps it
            // for CancelJob and to match ScheduledPathFindingResult.JobId.
            info.jobId = this.scheduledJobCount;
            info.isValid = true;
            info.debugInfo = null;

            this.scheduledJobCount++;

            this.schedulingQueue.Enqueue(info);
            return info.jobId;
        }

        public void CancelJob(int pJobId)
        {
            // Searches only the queue, so the job Update has already taken is not found and keeps
            // running; a cancelled queued job is later skipped by GetNextJob without its callback
            // being called.
            foreach (var schedulingInfo in this.schedulingQueue)
            {
                if (schedulingInfo.jobId == pJobId)
                {
                    schedulingInfo.isValid = false;
                    break;
                }
            }
        }

        private SchedulingInfo GetNextJob()
        {
            // This is a big performance improvement.
            // Imagine that it was already 512 nodes explored and we have provided 200 invalidate requests.
            // This will cause at least 200 frames to process requests and reset the state machine without any progress.
            SchedulingInfo scheduleInfo = null;
            // Returns null when the queue is empty or holds only cancelled jobs, which go straight
            // back to the pool.
            while (this.schedulingQueue.Count > 0)
            {
                scheduleInfo = this.schedulingQueue.Dequeue();

                // Ignore invalid searches
                if (!scheduleInfo.isValid)
                {
                    this.ReturnSchedulingInfo(scheduleInfo);
                    scheduleInfo = null;
                }

                else
                {
                    break;
                }
            }

            return scheduleInfo;
        }

        /// <summary>
        /// You must call this method once per frame for this class to be able to process path finding requests
        /// </summary>
        public void Update()
        {
            // Resetting here gives every Update a fresh node count and search count.
            this.currentExpandedNodes = 0;
            this.currentFrameSearchNumber = 0;

            switch (internalState)
            {
                case InternalState.ExecutingJob:
                    PerformExecutionState();
                    break;

                case InternalState.WaitingJob:
                    PerformWaitingJobState();
                    break;
                    
            }
        }

        private void PerformWaitingJobState()
        {
            this.currentSchedulingInfo = this.GetNextJob();

            if (this.currentSchedulingInfo != null)
            {
                this.asyncAstar.Initialize(this.currentSchedulingInfo.startPoint, this.currentSchedulingInfo.endPoint,
                    this.currentSchedulingInfo.environment, MAX_NODES_EXPLORED_PER_FRAME,
                    MAX_NODES_EXPLORED_PER_SEARCH);
                // The state switches before the first slice runs, so a job that does not finish
                // now is resumed by the next Update.
                this.internalState = InternalState.ExecutingJob;

                // Try to exectue this job, we start a new job in this frame
                this.PerformExecutionState();
            }
        }

        private void PerformExecutionState()
        {
            if (this.currentSchedulingInfo.isValid)
            {
                // Passes the nodes already spent in this Update; NodesExpandedInLastFrameSearch
                // then adds this slice's work to the frame total.
                this.asyncAstar.PerformSearch(this.currentExpandedNodes);

                this.currentExpandedNodes += this.asyncAstar.NodesExpandedInLastFrameSearch;

                if (!this.asyncAstar.IsProcessing)
                {
                    // The callback runs before the record goes back to the pool, because it reads
                    // the record's points, ID and callback.
                    PrepareSchedulingCallback(this.currentSchedulingInfo);
                    ReturnSchedulingInfo(this.currentSchedulingInfo);
                    this.internalState = InternalState.WaitingJob;
                    this.currentFrameSearchNumber++;

                    // Use the spare nodes to search for other path finding request.
                    if (this.currentExpandedNodes < MAX_NODES_EXPLORED_PER_FRAME)
                    {
                        // This recursion chains jobs within one frame: each finished job can start
                        // the next until the frame total reaches 512 or no valid job remains. For
                        // example, a job that finishes after 200 nodes leaves room, so a second
                        // job starts at once.
                        this.PerformWaitingJobState();
                    }
                }
            }

            // Again, we can waste a lot of frame processing different path finding request that are invalidated.
            else
            {
                // A record flagged invalid is dropped without a callback, and the next Update
                // fetches a fresh job.
                this.internalState = InternalState.WaitingJob;
                ReturnSchedulingInfo(currentSchedulingInfo);
            }
        }

        private void PrepareSchedulingCallback(SchedulingInfo pSchedulingInfo)
        {
            if (pSchedulingInfo.isValid)
            {
                // pathCache is one list shared by all jobs, so the Path in a result is overwritten
                // when the next job completes, possibly within the same Update; callbacks that
                // keep it must copy it.
                this.pathCache.Clear();
                this.asyncAstar.GetPath(this.pathCache);

                var path = this.pathCache;
                var result = this.asyncAstar.LastSearchResult;

                this.FireAsserts(pSchedulingInfo, path, result);
                var resultCallback = new ScheduledPathFindingResult(pSchedulingInfo.startPoint, pSchedulingInfo.endPoint,
                    result, path, pSchedulingInfo.jobId);

                // The caller's callback runs synchronously inside Update.
                pSchedulingInfo.resultCallback(resultCallback);
            }
        }

        /// <summary>
        /// Checks asserts depending on path finding query results
        /// </summary>
        private void FireAsserts(SchedulingInfo pSchedulingInfo, AStarList<Point2D> pPathFound,
            AStar<Point2D>.SearchResult pSearchResult)
        {
        }

        private static string GetDebugInfoAboutPosition(Point2D pPoint, Grid pGrid)
        {
            string info = string.Empty;

            if (pGrid.IsInsideGrid(pPoint))
            {
                BattleBuildingEntity entity = pGrid.GetEntityAtPosition(pPoint) as BattleBuildingEntity;

                if (entity != null)
                {
                    info = "Building at position is " + entity.EntityData.Name;
                }

                else
                {
                    info = "No building at position";
                }
            }

            else
            {
                info = "Point is ouside the grid.";
            }

            return info;
        }
    }
}
