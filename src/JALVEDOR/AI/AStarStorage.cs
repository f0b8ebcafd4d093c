namespace JALVEDOR.AI
{
	/// <summary>
	/// Stores the nodes visited by an A* query.
	/// </summary>
	public interface AStarStorage<NodeType>
	{
		/// <summary>
		/// Call this before each search so nodes left over from the previous query are not reused.
		/// </summary>
		void BeginNewQuery();

		NodeType GetMapNode(AStarNode p_aStarNode);

		AStarNode GetAStarNode(NodeType p_node);

		/// <summary>
		/// f is normally g plus h, and p_open says whether the node goes straight into the open
		/// set.
		/// </summary>
		AStarNode AddAStarNode(NodeType p_node, AStarNode p_parent, float p_g, float p_h, float p_f, bool p_open);
	}
}
