using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.AI
{
    /// <summary>
    /// A* node bound to one grid tile; NavGridStorage keeps one per tile and marks the live ones
    /// with the id of the current query.
    /// </summary>
    public class NavGridAStarNode : AStarNode
    {
        /// <summary>
        /// The tile this node stands for.
        /// </summary>
        public Point2D MapNode { get; set; }

        /// <summary>
        /// Id of the query that last wrote this node.
        /// </summary>
        public uint QueryId { get; set; }
    }
}
