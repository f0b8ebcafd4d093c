/*
 * Provides A* node records for every grid tile from one array allocated up front, indexed row by
 * row as y * width + x. Instead of clearing nodes between searches, each node is stamped with the
 * query ID it was last written in. BeginNewQuery bumps that ID, so every older node reads as
 * absent from GetAStarNode until AddAStarNode rewrites it.
 */
using JALVEDOR.AI;

namespace JALVEDOR.ZenriTia.AI
{
    public class NavGridStorage : AStarStorage<Point2D>
    {
        private int gridWidth;
        private NavGridAStarNode[] nodeStorage;

        private uint CurrentQueryID { get; set; }

        public NavGridStorage(Point2D pGridSize)
        {
            this.CurrentQueryID = 0;

            this.gridWidth = pGridSize.x;
            this.nodeStorage = new NavGridAStarNode[pGridSize.x * pGridSize.y];

            for (int i = 0; i < pGridSize.y; ++i)
            {
                for (int j = 0; j < pGridSize.x; ++j)
                {
                    int index = i * this.gridWidth + j;
                    this.nodeStorage[index] = new NavGridAStarNode();
                    this.nodeStorage[index].MapNode = new Point2D(j, i);
                    // Every node starts at ID 0, the same value as CurrentQueryID, so until the
                    // first BeginNewQuery all of them read as existing.
                    this.nodeStorage[index].QueryId = CurrentQueryID;
                }
            }
        }

        private int GetStorageIndex(Point2D pNode)
        {
            // Assumes 0 <= x < width and an in-grid y; on a 4-wide grid, (1, 2) maps to index 9.
            return pNode.y * this.gridWidth + pNode.x;
        }

        public void BeginNewQuery()
        {
            ++this.CurrentQueryID;
        }

        public Point2D GetMapNode(AStarNode pAStarNode)
        {
            NavGridAStarNode navGridAStarNode = pAStarNode as NavGridAStarNode;
            return navGridAStarNode.MapNode;
        }

        public AStarNode GetAStarNode(Point2D pNode)
        {
            NavGridAStarNode navGridAStarNode = this.nodeStorage[this.GetStorageIndex(pNode)];
            // A node stamped by an earlier query is treated as not yet visited, which resets the
            // whole grid in constant time.
            return this.CurrentQueryID == navGridAStarNode.QueryId ? navGridAStarNode : null;
        }

        public AStarNode AddAStarNode(Point2D pNode, AStarNode pParent, float pG, float pH, float pF, bool pOpen)
        {
            // Reuses the preallocated record and overwrites every field, so a search allocates no
            // nodes.
            NavGridAStarNode navGridAStarNode = this.nodeStorage[this.GetStorageIndex(pNode)];
            navGridAStarNode.Parent = pParent;

            navGridAStarNode.G = pG;
            navGridAStarNode.H = pH;
            navGridAStarNode.F = pF;
            navGridAStarNode.Open = pOpen;
            navGridAStarNode.QueryId = this.CurrentQueryID;

            return navGridAStarNode;
        }
    }
}
