namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// Sides of a selected building on the base grid, in the order its move arrows are turned
	/// (each 90 degrees further about the vertical axis from the left-pointing arrow). LEFT is
	/// toward negative x, DOWN toward positive z. NONE counts the sides.
	/// </summary>
	public enum Direction
	{
		LEFT,
		DOWN,
		RIGHT,
		UP,
		NONE
	}
}
