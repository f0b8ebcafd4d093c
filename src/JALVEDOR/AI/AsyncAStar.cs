/*
 * Splits the base A* search over several calls so that each call, such as once per frame, expands
 * only a limited number of nodes. Initialize resets the inherited open list, counters, caches and
 * storage, seeds the start node and stores the query in a private settings struct. PerformSearch
 * is then called repeatedly: each call runs the inherited SearchStep until its share of the
 * per-frame budget is used, the goal is found, the open list empties, or the per-search cap is
 * reached. IsProcessing and LastSearchResult report progress, and GetPath can read the best path
 * at any point.
 */
namespace JALVEDOR.AI
{
    public class AsyncAStar<NodeType> : AStar<NodeType>
    {
        public AsyncAStar(AStarStorage<NodeType> pStorage, int pNeighboursMax = 8, int pOpenListSize = 256)
            : base(pStorage, pNeighboursMax, pOpenListSize)
        {
            // Marks the searcher as finished before any query, so IsProcessing reads false until
            // Initialize runs.
            currentSettings.hasFinished = true;
        }

        public AStar<NodeType>.SearchResult LastSearchResult { get { return currentSettings.result; } }
        public bool IsProcessing { get { return ! currentSettings.hasFinished; } }
        public int NodesExpandedInLastFrameSearch { get; protected set; }

        /// <summary>
        /// Runs no search and always reports SR_PathNotFound; searches go through Initialize and
        /// PerformSearch.
        /// </summary>
        public override SearchResult SearchPath(NodeType p_start, NodeType p_goal,
                                AStarEnvironment<NodeType> p_environment, int p_nodesMax)
        {
            /// Use Initialize() and PerformSearch() instead for Async search.
            return AStar<NodeType>.SearchResult.SR_PathNotFound;
        }

        /// <summary>
        /// Must run before PerformSearch, because it clears the state that PerformSearch carries on
        /// from.
        /// </summary>
        public void Initialize(NodeType p_start, NodeType p_goal,
                                AStarEnvironment<NodeType> p_environment,
                                int pNodesMaxPerFrame, int p_nodesMax)
        {
            openlist.Clear();

            NodeClosedNum = 0;
            NodeVisitedNum = 0;

            storage.BeginNewQuery();

            neighboursCache.Clear();
            costsCache.Clear();

            currentSettings.start = p_start;
            currentSettings.goal = p_goal;
            currentSettings.environment = p_environment;
            currentSettings.maxNodesPerFrame = pNodesMaxPerFrame;
            currentSettings.maxNodesPerSearch = p_nodesMax;

            currentSettings.result = SearchResult.SR_PathNotFound;
            currentSettings.hasFinished = false;

            float heuristic = p_environment.HeuristicCost(p_start, p_goal);
            AStarNode node = storage.AddAStarNode(p_start, null, 0, heuristic, heuristic, true);
            PushInOpenList(node);

            BestNode = node;
        }

        /// <summary>
        /// pCurrentFrameExploredNodes counts nodes already spent this frame. For example, with
        /// maxNodesPerFrame 100 and 60 passed in, a still-running search stops after 40 steps.
        /// </summary>
        public void PerformSearch(int pCurrentFrameExploredNodes = 0)
        {
            NodesExpandedInLastFrameSearch = 0;

            bool hasExceededStepThreshold = false;
            StepState state = StepState.ST_Searching;

            // Keep doing steps until something interesting happens.
            while (state == StepState.ST_Searching && NodeClosedNum < currentSettings.maxNodesPerSearch)
            {
                state = SearchStep(currentSettings.environment, currentSettings.goal, neighboursCache, costsCache);
                NodeClosedNum++;
                NodesExpandedInLastFrameSearch++;

                // A step that found the goal or emptied the open list skips this break and
                // finishes, even when the budget is used up. If the budget and the per-search cap
                // are reached on the same step, the next call ends at once with SR_PartialPath.
                if (state == StepState.ST_Searching && NodesExpandedInLastFrameSearch + pCurrentFrameExploredNodes >= currentSettings.maxNodesPerFrame)
                {
                    hasExceededStepThreshold = true;
                    break;
                }
            }

            // This branch runs only when the loop ends for a reason other than the budget. State
            // is then mapped to a result as in the base SearchPath.
            if (!hasExceededStepThreshold)
            {
                currentSettings.hasFinished = true;

                /// Search has terminated.
                if (state == StepState.ST_Searching)
                {
                    currentSettings.result = SearchResult.SR_PartialPath;
                }
                else if (state == StepState.ST_Found)
                {
                    currentSettings.result = SearchResult.SR_PathFound;
                }
                else
                {
                    ///state == StepState.ST_NotFound
                    currentSettings.result = SearchResult.SR_PathNotFound;
                }
            }
        }

        private struct AsyncStarSettings
        {
            public NodeType start;
            public NodeType goal;
            public AStarEnvironment<NodeType> environment;

            public int maxNodesPerFrame;
            public int maxNodesPerSearch;

            public SearchResult result;
            public bool hasFinished;
        }

        private AsyncStarSettings currentSettings;
    }
}
