namespace JALVEDOR.ZenriTia.UI
{
	public class Constant
	{
		/// <summary>
		/// Building ids of the game data; debris ids start at STUMP_DEBRIS.
		/// </summary>
		public enum Building
		{
			MONEY_MINE = 4,
			MANA_MINE = 5,
			STUMP_DEBRIS = 201,
		}
	}
}
