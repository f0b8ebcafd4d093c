namespace JALVEDOR.ZenriTia.Data
{
	/// <summary>
	/// The currency codes of the cost prompt.
	/// </summary>
	public enum SoftCurrency
	{
		Gold = 0,
		Mana = 1,
		Gem = 2,
		Shard = 3,
	}
}
