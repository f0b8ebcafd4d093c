namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// The Type of a mission battle in the dungeon data.
	/// </summary>
	public enum MissionType
	{
		REGULAR = 1,
		BOSS = 2,
	}
}
