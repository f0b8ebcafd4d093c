/// A* Search
///
/// The A* search algorithm can approximate an optimal path from any source node to a destination node.
///
/// This version of A* is generic, handling any type of object, the A* code does not assume a grid based game.
///
/// AStar works on user data. Keep in mind "node" always refers to AStar-specific stuff and
/// "element" always refers to the user-supplied data.

using System;

namespace JALVEDOR.AI
{
	/// AStarNode is the container used inside AStar.
	public class AStarNode : IComparable<AStarNode>
	{
        #region Construction

        public AStarNode()
        {
            Open = false;
            Parent = null;
            F = 0;
            H = 0;
            G = 0;
        }
        /// <summary>
        /// Argument order is F, H, G, while AddAStarNode takes G, H, F.
        /// </summary>
        public AStarNode(float p_f, float p_h, float p_g, bool p_open, AStarNode p_parent)
        {
            F = p_f;
            H = p_h;
            G = p_g;
            Open = p_open;
            Parent = p_parent;
        }
        #endregion
        #region Methods

        /// <summary>
        /// A null other compares as smaller; ordering uses F only, so nodes with equal F compare as
        /// equal.
        /// </summary>
        public int CompareTo(AStarNode p_other)
        {
            if (p_other == null)
            {
                return 1;
            }

            return F.CompareTo(p_other.F);
        }
        #endregion
        #region Properties

        // F(n) = H(n) + G(n)
        // H(n) is the heuristic value of state n: Estimated cost to goal (Also called h score).
        // G(n) is the cumulative cost from the start state to state n. (Also called g score).
        // F(n) is the estimated total cost of path through state n to the goal. (Also called f score).
        public float F { get; set; } // The estimated cost.
        public float H { get; set; } // heuristic value of state n
        public float G { get; set; } // Cumulative cost.

        /// <summary>
        /// True while the node sits in the open list.
        /// </summary>
        public bool Open { get; set; }
        public AStarNode Parent { get; set; } // The node on the best path to this node so far.

        #endregion
    }
}
