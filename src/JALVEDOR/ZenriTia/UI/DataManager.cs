namespace JALVEDOR.ZenriTia.UI
{
	using JALVEDOR.ZenriTia.Data;

	/// <summary>
	/// Building type ids as the target following meters name them; each value is the id of the
	/// same type in BuildingDataBag.BuildingType, so they compare against a building's type id.
	/// </summary>
	public static class DataManager
	{
		public enum BuildingTypes
		{
			Barrack = BuildingDataBag.BuildingType.Barrack,
			GoldMine = BuildingDataBag.BuildingType.GoldMine,
			ManaMine = BuildingDataBag.BuildingType.ManaMine,
			GoldStorage = BuildingDataBag.BuildingType.GoldVault,
			ManaStorage = BuildingDataBag.BuildingType.ManaVault,
		}
	}
}
