namespace JALVEDOR.CC
{
	/// <summary>
	/// The racing reward table of each arena.
	/// </summary>
	public enum ArenaType
	{
		FightClub = 0,
	}
}
