/*
 * Every key follows the pattern "JALVEDOR.NC.Manager.<ClassName>.<KEY>", the form
 * NotificationConsts.MANAGER begins. Some are written out in full and some are built from a
 * private PREFIX. All are const strings.
 */
namespace JALVEDOR.NC.Manager
{
	/// <summary>
	/// Short key containers named after the manager that listens, as CostPromptPopup and the debug
	/// menu name them (NC.Manager.Player.DO_BUY_PROTECTION ...). Each key is the literal its
	/// listener uses.
	/// </summary>
	[NotificationKeyContainer]
	public static class Building
	{
		/// <summary>
		/// This key is written in full rather than built from NotificationConsts.MANAGER. The
		/// string must stay exactly as the listener spells it.
		/// </summary>
		public const string DO_SPEED_BUILDING = "JALVEDOR.NC.Manager.Building.DO_SPEED_BUILDING";
	}

	[NotificationKeyContainer]
	public static class Player
	{
		/// <summary>
		/// This is the same prefix string PlayerManagerNotification uses, so these DO_BUY_* keys
		/// and GOLD_SPENT share one name space. A key name declared in both classes would be a
		/// single key.
		/// </summary>
		private const string PREFIX = "JALVEDOR.NC.Manager.Player.";

		public const string DO_BUY_GOLD_WITH_GEMS = PREFIX + "DO_BUY_GOLD_WITH_GEMS";
		public const string DO_BUY_MANA_WITH_GEMS = PREFIX + "DO_BUY_MANA_WITH_GEMS";
		public const string DO_BUY_PROTECTION = PREFIX + "DO_BUY_PROTECTION";
	}

	[NotificationKeyContainer]
	public static class Magic
	{
		public const string MAGIC_SPEED_UPGRADE_MAGIC = "JALVEDOR.NC.Manager.Magic.MAGIC_SPEED_UPGRADE_MAGIC";
	}

	[NotificationKeyContainer]
	public static class ArmyCamp
	{
		/// <summary>
		/// The prefix ends with a dot, so ARMY_CAMP_SPEED_SOLDIERS becomes
		/// "JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS".
		/// </summary>
		private const string PREFIX = "JALVEDOR.NC.Manager.ArmyCamp.";

		public const string ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS = PREFIX + "ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS";
		public const string ARMY_CAMP_SPEED_SOLDIERS = PREFIX + "ARMY_CAMP_SPEED_SOLDIERS";
	}

	[NotificationKeyContainer]
	public static class TrainingCenter
	{
		/// <summary>
		/// The constant names already start with TRAINING_CENTER_, so that text appears twice in
		/// each full key.
		/// </summary>
		private const string PREFIX = "JALVEDOR.NC.Manager.TrainingCenter.";

		public const string TRAINING_CENTER_UPGRADE_SOLDIER = PREFIX + "TRAINING_CENTER_UPGRADE_SOLDIER";
		public const string TRAINING_CENTER_SPEED_UPGRADE_SOLDIER = PREFIX + "TRAINING_CENTER_SPEED_UPGRADE_SOLDIER";
	}

	[NotificationKeyContainer]
	public static class TrapManager
	{
		public const string REARM_ALL_TRAPS = "JALVEDOR.NC.Manager.TrapManager.REARM_ALL_TRAPS";
	}

	[NotificationKeyContainer]
	public static class MissionManager
	{
		/// <summary>
		/// The class name and the key name both say MissionManager, so a listener must match the
		/// full repeated spelling.
		/// </summary>
		public const string MISSION_MANAGER_RESET_MISSION_COUNT = "JALVEDOR.NC.Manager.MissionManager.MISSION_MANAGER_RESET_MISSION_COUNT";
	}

	[NotificationKeyContainer]
	public static class Tutorial
	{
		public const string TUTORIAL_SKIP_ALL = "JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL";
	}
}
