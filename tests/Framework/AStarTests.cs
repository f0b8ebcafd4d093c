/*
 * Checks the generic A* search on a small square grid that is both its node storage and its
 * environment. Grid keeps two inverse maps between cells and AStarNodes, cleared when each query
 * begins, and supplies a Manhattan-distance heuristic and unit-cost moves to in-bounds cells that
 * are not walls. One test expects the shortest route around a partial wall; the other expects no
 * path when the wall is closed, a best node nearest the goal, and a partial path when the search
 * budget runs out.
 */
using System.Collections.Generic;
using JALVEDOR.AI;
using Xunit;

namespace Tests.Framework
{
    /// <summary>The generic A* over a small 4-connected grid with walls.</summary>
    public class AStarTests
    {
        /// <summary>
        /// The same Grid object is passed to the AStar constructor as storage and to SearchPath as
        /// environment.
        /// </summary>
        private sealed class Grid : AStarStorage<(int, int)>, AStarEnvironment<(int, int)>
        {
            private readonly HashSet<(int, int)> walls;
            private readonly int size;
            /// <summary>
            /// AddAStarNode writes both maps, so GetMapNode can recover the cell of any node the
            /// search returns.
            /// </summary>
            private readonly Dictionary<(int, int), AStarNode> nodes = new Dictionary<(int, int), AStarNode>();
            private readonly Dictionary<AStarNode, (int, int)> cells = new Dictionary<AStarNode, (int, int)>();

            public Grid(int pSize, params (int, int)[] pWalls) { size = pSize; walls = new HashSet<(int, int)>(pWalls); }

            /// <summary>
            /// The second test reuses one AStar with a different grid, so both maps must be emptied
            /// here or nodes from the earlier query would be found again.
            /// </summary>
            public void BeginNewQuery() { nodes.Clear(); cells.Clear(); }
            public (int, int) GetMapNode(AStarNode pNode) => cells[pNode];
            /// <summary>
            /// Null means no node has been added for this cell in the current query.
            /// </summary>
            public AStarNode GetAStarNode((int, int) pCell) => nodes.TryGetValue(pCell, out var n) ? n : null;
            public AStarNode AddAStarNode((int, int) pCell, AStarNode pParent, float pG, float pH, float pF, bool pOpen)
            {
                // The AStarNode constructor takes F, H, G, the reverse of this method's G, H, F
                // parameter order.
                var node = new AStarNode(pF, pH, pG, pOpen, pParent);
                nodes[pCell] = node;
                cells[node] = pCell;
                return node;
            }

            /// <summary>
            /// Manhattan distance: (0,0) to (4,0) gives 4, and with unit-cost moves it never
            /// exceeds the true cost.
            /// </summary>
            public float HeuristicCost((int, int) a, (int, int) b) => System.Math.Abs(a.Item1 - b.Item1) + System.Math.Abs(a.Item2 - b.Item2);
            public bool GoalReached((int, int) a, (int, int) b) => a == b;
            public void GetNeighbours((int, int) c, (int, int) parent, (int, int) goal, ICollection<(int, int)> outCells, ICollection<float> outCosts)
            {
                foreach (var d in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
                {
                    var n = (c.Item1 + d.Item1, c.Item2 + d.Item2);
                    // Keeps coordinates within 0 to size-1 on both axes and drops wall cells.
                    if (n.Item1 < 0 || n.Item2 < 0 || n.Item1 >= size || n.Item2 >= size || walls.Contains(n)) continue;
                    outCells.Add(n);
                    outCosts.Add(1f);
                }
            }
        }

        [Fact]
        public void FindsShortestPathAroundWall()
        {
            // Wall at x = 2 for y = 0..3: the only way through is (2,4).
            var grid = new Grid(5, (2, 0), (2, 1), (2, 2), (2, 3));
            var star = new AStar<(int, int)>(grid, 4, 64);

            Assert.Equal(AStar<(int, int)>.SearchResult.SR_PathFound, star.SearchPath((0, 0), (4, 0), grid, 1000));

            var path = new List<(int, int)>();
            star.GetPath(path);
            // GetPath fills the list from the goal back to the start.
            Assert.Equal((4, 0), path[0]);              // goal first
            Assert.Equal((0, 0), path[path.Count - 1]); // start last
            Assert.Contains((2, 4), path);
            // Start (0,0) to the gap (2,4) takes 2+4=6 steps, the gap to (4,0) another 6, so G is
            // 12 and the path holds 13 cells.
            Assert.Equal(12f, star.BestNode.G);
            Assert.Equal(13, path.Count);
        }

        [Fact]
        public void ClosedOffGoalIsNotFoundAndBudgetGivesPartialPath()
        {
            // The fifth wall cell closes the gap, so no cell with x above 1 is reachable.
            var closed = new Grid(5, (2, 0), (2, 1), (2, 2), (2, 3), (2, 4));
            var star = new AStar<(int, int)>(closed, 4, 64);
            Assert.Equal(AStar<(int, int)>.SearchResult.SR_PathNotFound, star.SearchPath((0, 0), (4, 0), closed, 1000));
            // The best node so far is the reachable cell nearest the goal.
            var best = new List<(int, int)>();
            star.GetPath(best);
            // Among reachable cells (x at most 1), (1,0) has the lowest heuristic to (4,0): 3,
            // against 3+y for (1,y).
            Assert.Equal((1, 0), best[0]);

            var open = new Grid(5);
            // A budget of 3 against a goal 8 steps away stops the search before it arrives.
            Assert.Equal(AStar<(int, int)>.SearchResult.SR_PartialPath, star.SearchPath((0, 0), (4, 4), open, 3));
        }
    }
}
