//==============================
/**@brief Class defining a grid tile */
//==============================
public class GridTile
{
	public GridTile()
	{
		// A new tile starts walkable, empty and outside any defend zone.
		Reset();
	}

	//Member Setter/Getter
	/// <summary>
	/// Whether tile is walkable or not
	/// </summary>
	public bool Walkable { get; set; }
	/// <summary>
	/// Whether tile is a surrending defendable or not?
	/// </summary>
	public bool IsDefendArea { get; set; }
	/// <summary>
	/// The instance that tile is attached with.
	/// <para> It can be: building, mission </para>
	/// </summary>
	public IGridEntity EntityInstance { get; set; }

	public void Reset()
	{
		// This is the single source of the default tile state, shared by construction and
		// Grid.Clear.
		Walkable = true;
		EntityInstance = null;
		IsDefendArea = false;
	}
}
