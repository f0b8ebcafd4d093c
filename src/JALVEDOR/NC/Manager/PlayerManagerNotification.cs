namespace JALVEDOR.NC.Manager
{
	/// <summary>
	/// Player keys and the gold-spending payload. Every key carries the string its listeners
	/// spell as a literal.
	/// </summary>
	[NotificationKeyContainer]
	public static class PlayerManagerNotification
	{
		private const string PREFIX = "JALVEDOR.NC.Manager.Player.";

		public const string GOLD_SPENT = PREFIX + "GOLD_SPENT";
		public const string DO_INCREASE_WORKERS = PREFIX + "DO_INCREASE_WORKERS";
		/// <summary>
		/// Listened to by PlayerBaseResourceManager under the building prefix, so it keeps that
		/// spelling here.
		/// </summary>
		public const string FACTORY_RESOURCES_COLLECTION_REQUEST = "JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTION_REQUEST";

		/// <summary>
		/// What the gold (gems) of a GOLD_SPENT notification bought. CollectGold is 0: the building menu's
		/// collect button is made with 0 for a gold mine and shows the cash icon for CollectGold.
		/// </summary>
		public enum ProductPurchasedWithGold
		{
			CollectGold,
			BuilderRecruit,
			BuildingUpgradeCost,
			BuildingUpgradeTimer,
			ObstacleRemoveCost,
			ObstacleRemoveTime,
			TowerEvolution,
			BackUpCost,
			BackUpUpgradeCost,
			BackUpUpgradeTimer,
			SoldierRecruitCost,
			SoldierRecruitTimer,
			SoldierUpgradeCost,
			SoldierUpgradeTimer,
			BossRecruit,
			BossReviveTimer,
			BossSlot,
			BossTalentReroll,
			TrapRearm,
			TrapMultipleRearm,
			Cash,
			Juice,
			Protection,
			MissionAttempts,
			StartPvp,
		}

		/// <summary>
		/// Payload of GOLD_SPENT.
		/// </summary>
		public struct GoldSpentData
		{
			public int goldQuantity;
			public bool isSoftCurrencyAlternative;
			public ProductPurchasedWithGold product;
			public string context;
		}
	}
}
