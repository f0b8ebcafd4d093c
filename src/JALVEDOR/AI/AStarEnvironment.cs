using System.Collections.Generic;

namespace JALVEDOR.AI
{
	/// <summary>
	/// Describes the search space used by the A* algorithm.
	/// </summary>
	public interface AStarEnvironment<NodeType>
	{
		/// <summary>
		/// A* can return a longer path if this overestimates the real remaining cost.
		/// </summary>
		float HeuristicCost(NodeType pNode, NodeType pGoal);

		bool GoalReached(NodeType pNode, NodeType pGoal);

		/// <summary>
		/// The two output collections are filled in step, so the cost at index i belongs to the
		/// neighbour at index i.
		/// </summary>
		void GetNeighbours(NodeType pNode, NodeType pParent, NodeType pGoal, ICollection<NodeType> pNeighboursOUT, ICollection<float> pCostsOUT);
	}
}
