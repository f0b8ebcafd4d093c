/// A* Search
/// 
/// The A* search algorithm can approximate an optimal path from any source node to a destination node.
///
/// AStar works on user data. Keep in mind "node" always refers to AStar-specific stuff and
/// "element" always refers to the user-supplied data.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JALVEDOR.AI
{
    /// Implementation of an A* heuristic search algorithm.
    /// 
    /// AStar is generic and therefore can work with any node type. To perform a path search you must
    /// supply a provider for common functions and a provider for custom node functions.
    public class AStar<NodeType>
    {
        #region Variables

        protected AStarStorage<NodeType> storage;

        /// Storage for our open nodes, sorted on estimated total path cost.
        protected PriorityQueue<AStarNode> openlist;

        /// Cache of open nodes for less GC.
        protected AStarList<NodeType> neighboursCache;

        /// Cache of open node costs for less GC.
        protected AStarList<float> costsCache;

        #endregion
	
	
        #region Construction

        /// Constructor. Since Lists in C# have no reserve function, by telling them at construction-time
        /// how much objects they should be able to hold, we avoid double allocations or runtime allocations.
        public AStar(AStarStorage<NodeType> pStorage, int pNeighboursMax = 8, int pOpenListSize = 256)
        {
            // Counters start at zero so they read sensibly before any search has run.
            NodeClosedNum = 0;
            NodeVisitedNum = 0;

            storage = pStorage;

            // Open list.
            openlist = new PriorityQueue<AStarNode>(pOpenListSize);

            // Cache for neighbours.
            neighboursCache = new AStarList<NodeType>();
            neighboursCache.Reserve(pNeighboursMax);

            // Cache for neighbours' costs.
            costsCache = new AStarList<float>();
            costsCache.Reserve(pNeighboursMax);
        }
        #endregion

        #region Methods
	
        /// Search for a path from start to goal, using no more than the specified number of search steps.
        /// 
        /// Methods used in p_environment: GetNeighbours(), HeuristicCost() and GoalReached().
        /// 
        /// The algorithm terminates early when the goal is reached and return SR_PathFound; if no path could
        /// be located it will return SR_PathNotFound after the entire search space has been traversed. In both cases
        /// you will be allowed to query the route using GetPath();
        /// 
        /// If the search function has to take more steps than p_nodesMax to complete, then it will stop and
        /// return SR_PartialPath; the best path found so far can then be queried using GetPath().
        public virtual AStar<NodeType>.SearchResult SearchPath(NodeType p_start, NodeType p_goal,
                                       AStarEnvironment<NodeType> p_environment, int p_nodesMax)
        {
            // Everything from the previous query is discarded; a search always starts fresh.
            openlist.Clear();

            NodeClosedNum = 0;
            NodeVisitedNum = 0;

            storage.BeginNewQuery();

            neighboursCache.Clear();
            costsCache.Clear();

            float heuristic = p_environment.HeuristicCost(p_start, p_goal);
            // The start node has G = 0, so its F equals its heuristic.
            AStarNode node = storage.AddAStarNode(p_start, null, 0, heuristic, heuristic, true);
            PushInOpenList(node);

            // BestNode starts at the start node, so GetPath returns at least the start even if
            // nothing is expanded.
            BestNode = node;

            StepState state = StepState.ST_Searching;

            // Keep doing steps until something interesting happens.
            while (state == StepState.ST_Searching && NodeClosedNum < p_nodesMax)
            {
                state = SearchStep(p_environment, p_goal, neighboursCache, costsCache);
                // Counts every step, including the one that reaches the goal, so p_nodesMax caps
                // expansions; with p_nodesMax of 0 the result is a partial path.
                NodeClosedNum++;
            }

            if (state == StepState.ST_Searching)
            {
                return SearchResult.SR_PartialPath;
            }
            else if (state == StepState.ST_Found)
            {
                return SearchResult.SR_PathFound;
            }
            else
            {
                return SearchResult.SR_PathNotFound;
            }
        }

        /// Produces the best path found so far, even if we are in the middle of the search.
        public void GetPath(IList<NodeType> p_pathOUT)
        {
            p_pathOUT.Clear();

            // Walks parent links from the best node back to the start, so the list comes out goal
            // first and start last.
            for (AStarNode node = BestNode; node != null; node = node.Parent)
            {
                NodeType element = (NodeType)storage.GetMapNode(node);
                p_pathOUT.Add(element);
            }
        }

        #endregion
	
	
        #region Internal Construction

        public enum SearchResult
        {			
            SR_PathNotFound,
            SR_PartialPath,
            SR_PathFound,
        };

        protected enum StepState
        {			
            ST_Searching,
            ST_Found,
            ST_NotFound,
        };

        #endregion
	
	
        #region Internal Methods
			
        protected AStar<NodeType>.StepState SearchStep(AStarEnvironment<NodeType> p_environment, NodeType p_goal,
		AStarList<NodeType> p_neighboursCache, AStarList<float> p_costsCache)
        {
            // An empty open list means every reachable node has been closed without reaching the
            // goal.
            if (openlist.Count == 0)
            {
                return StepState.ST_NotFound;
            }
		
            // Take the node with the smallest F value from the openlist.
            AStarNode p = PopFromOpenList();

            p.Open = false;
            NodeType current = (NodeType)storage.GetMapNode(p);

            // Is it the goal yet?
            if (p_environment.GoalReached(current, p_goal))
            {
                BestNode = p;
                return StepState.ST_Found;
            }

            AStarNode p2 = p.Parent;
            // For the start node there is no parent, so the current element stands in as its own
            // parent.
            NodeType realParent = (p2 != null ? (NodeType)storage.GetMapNode(p2) : current);

            p_neighboursCache.Clear();
            p_costsCache.Clear();

            // Get neighbours for this particular position.
            p_environment.GetNeighbours(current, realParent, p_goal, p_neighboursCache, p_costsCache);

            // For each neighbouring node...
            for (int i = 0, costsIndex = 0; i < p_neighboursCache.Count && costsIndex < p_costsCache.Count; i++, costsIndex++)
            {
                NodeVisitedNum++;

                // F = G + H
                // G = movement cost so far
                // H = estimated movement cost left to get to the goal
                float g = p.G + p_costsCache[costsIndex];

                NodeType neighbour = p_neighboursCache[i];

                // This function returns the node if it exists and null otherwise
                AStarNode neighbourNode = storage.GetAStarNode(neighbour);

                if (neighbourNode == null)
                {
                    /// This neighbour node has not yet been added to the list, so add it.

                    // Heuristic value: estimated cost to the goal from this node.
                    float h = p_environment.HeuristicCost(neighbour, p_goal);

                    neighbourNode = storage.AddAStarNode(neighbour, p, g, h, g + h, true);

                    PushInOpenList(neighbourNode);
                }
                else if (neighbourNode.G > g)
                {
                    /// This neighbor node has already been added to the list. However, we can make a better
                    /// path to get here via this node.

                    // Only have to update these if we make a better path.
                    // All other information derives from the above three variables.
                    neighbourNode.G = g;
                    neighbourNode.F = neighbourNode.H + g; // F = H + G ... since we changed G, F changes as well.
                    neighbourNode.Parent = p;

                    // A closed node with a better path is pushed again, so a node may be expanded
                    // more than once.
                    if (neighbourNode.Open)
                    {
                        OpenNodeUpdated(neighbourNode);
                    }
                    else
                    {
                        PushInOpenList(neighbourNode);
                    }
                }
            }

            // If this is the closest node to the goal we've found so far, record it in case we don't find a path.
            if (p.H < BestNode.H)
            {
                // Closest to goal so far, so keep track of it in case we don't find a path.
                BestNode = p;
            }

            return StepState.ST_Searching;
        }

        protected AStarNode PopFromOpenList()
        {
            AStarNode result = openlist.Pop();
            return result;
        }

        // Push a node in the open list.
        protected void PushInOpenList(AStarNode p_node)
        {
            openlist.Push(p_node);
        }

        // The node F(n) value has been updated (must be decreased), let's fix the binary heap.
        protected void OpenNodeUpdated(AStarNode p_node)
        {
            // Optimized version that causes less realloc's by assuming that our F-value has decreased.
            openlist.BubbleUpItem(p_node);
        }

        #endregion
	
	
        #region Properties

        public AStarNode BestNode { get; protected set; } // Natural best path of search, or best so far if we are still in the middle of searching.
        public uint NodeClosedNum { get; protected set; }
        public uint NodeVisitedNum { get; protected set; }// Objects examined thus far in search.

        #endregion
    }
}
