/*
 * Holds one lazily created, process-wide A* engine for the nav grid plus one reusable output list.
 * Init creates the storage and engine, so it must run before FindPath, GetPath or AStarEngine give
 * a working engine. FindPath runs a search; GetPath then fills the shared list from the engine,
 * trims it with GetRangeBasedPath and returns that same list on every call.
 */
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.AI
{
    public class NavGridPathfinderManager
    {
        private static NavGridPathfinderManager instance;

        private global::AStarList<Point2D> pathCache;
        private NavGridStorage aStarStorage;
        private AStar<Point2D> aStarEngine;

        private NavGridPathfinderManager()
        {
            this.pathCache = new global::AStarList<Point2D>();
            this.pathCache.Reserve(512);
        }

        public static NavGridPathfinderManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NavGridPathfinderManager();
                }

                return instance;
            }
        }

        public void Init(Point2D pGridSize)
        {
            this.aStarStorage = new NavGridStorage(pGridSize);
            this.aStarEngine = new AStar<Point2D>(this.aStarStorage, 8, 256);
        }

        public AStar<Point2D> AStarEngine
        {
            get
            {
                return this.aStarEngine;
            }
        }

        public AStar<Point2D>.SearchResult FindPath(Point2D pStart, Point2D pGoal, AStarEnvironment<Point2D> pEnvironment)
        {
            AStar<Point2D>.SearchResult result = aStarEngine.SearchPath(pStart, pGoal, pEnvironment, 1024);
            return result;
        }

        public static void GetRangeBasedPath(AStarList<Point2D> pOutput, float pRange, Point2D pTarget, Grid pGrid)
        {
            if (pOutput.Count > 0)
            {
                // Squares the range once so it can be compared with squared distances without
                // taking a square root.
                pRange = pRange * pRange;
                int i;
                // Scans from the last entry toward the first and stops at the first point that is
                // within range of pTarget and is not an intact battle wall; if no point qualifies,
                // i ends at -1.
                for (i = pOutput.Count - 1; i >= 0; i--)
                {
                    var point = pOutput[i];
                    var deltaVector = pTarget - point;
                    float value = deltaVector.MagnitudeSquared;
                    var isCurrentIntactWall = NavGridEnvironmentUtil.IsIntactBattleWall(point, pGrid);

                    if (value < pRange && !isCurrentIntactWall)
                        break;
                }

                // Reversing, removing i entries from the tail and reversing back drops the first i
                // entries: with 6 points and i = 2, entries 2 to 5 remain in their order. When i
                // is 0 or -1 the list is left unchanged.
                if (i > 0)
                {
                    pOutput.Reverse();
                    int countSave = pOutput.Count;
                    for (int j = countSave - 1; j >= countSave - i; --j)
                    {
                        pOutput.RemoveAt(pOutput.Count - 1);
                    }
                    pOutput.Reverse();
                }
            }
        }

        public global::AStarList<Point2D> GetPath(float pRange, Point2D pTarget, Grid pGrid)
        {
            // Clearing first matters because the same list is handed out on every call; a caller
            // that keeps a result must copy it before the next GetPath.
            this.pathCache.Clear();
            this.aStarEngine.GetPath(this.pathCache);

            GetRangeBasedPath(this.pathCache, pRange, pTarget, pGrid);

            return this.pathCache;
        }
    }
}
