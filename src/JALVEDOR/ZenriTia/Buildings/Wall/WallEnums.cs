namespace JALVEDOR.ZenriTia.Buildings.Wall
{
	/// <summary>
	/// Possible directions of a wall alignment.
	/// </summary>
	public enum RowDirection
	{
		/// <summary>
		/// Invalid is 0, so a direction that is never set counts as invalid.
		/// </summary>
		Invalid,
		Vertical,
		Horizontal
	}

	/// <summary>
	/// Possible directions of a wall adjacency.
	/// </summary>
	public enum WallAdjacency
	{
		East,
		West,
		North,
		South
	}
}
