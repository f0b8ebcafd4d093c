/*
 * Value pair naming which currency an achievement level pays and how much.
 */
namespace JALVEDOR.ZenriTia.Data
{
	public struct AchievementReward
	{
		public enum CurrencyType
		{
			Cash = 0,
			Honor = 1,
			Shard = 2,
			None = 3
		}

		public CurrencyType Currency { get; set; }

		public int Amount { get; set; }
	}
}
