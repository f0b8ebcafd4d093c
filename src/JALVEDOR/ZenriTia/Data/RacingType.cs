namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// Type of a racing reward table: 0 is the arena reward by rank.
	/// </summary>
	public enum RacingType
	{
		ARENA = 0,
		RANK_CHANGE = 1,
	}
}
