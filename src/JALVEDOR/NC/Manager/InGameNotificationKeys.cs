/*
 * Defines string keys, grouped into one static class per game area: buildings, daily login, game
 * menu, gangs, gift boxes, heroes, mail, mission and PvP battles, network, player view, ranking,
 * traps and wall rows. Most keys are the class's private PREFIX joined to the constant's own name,
 * so the same constant name in two classes still gives two different strings. A few constants
 * leave out PREFIX and are bare names. Some classes also nest small structs, and one nests an
 * enum, that group related values. There are no methods and no shared state, only constants and
 * type declarations.
 */
using JALVEDOR.CC.Manager;

namespace JALVEDOR.NC.Manager
{
	/// <summary>
	/// Of the classes in this file, only this one and PlayerViewContextNotification carry the
	/// NotificationKeyContainer attribute. Decide deliberately whether a new container should carry
	/// it too.
	/// </summary>
	[NotificationKeyContainer]
	public static class BuildingManagerNotification
	{
		/// <summary>
		/// Each key below is PREFIX plus its own name, so it stays distinct from keys in other
		/// containers. For example, HERO_KILLED here becomes
		/// "JALVEDOR.NC.Manager.Building.HERO_KILLED".
		/// </summary>
		private const string PREFIX = "JALVEDOR.NC.Manager.Building.";

		/// <summary>
		/// Notification for completing processing of buildings in startup state
		/// </summary>
		public const string STARTUP_BUILDINGS_LOADED = PREFIX + "STARTUP_BUILDINGS_LOADED";
		/// <summary>
		/// Built like the others, so this key is
		/// "JALVEDOR.NC.Manager.Building.PLAYER_BASE_FULLY_LOADED". A key is only its string:
		/// renaming the constant leaves the key unchanged, while editing the literal changes it.
		/// </summary>
		public const string PLAYER_BASE_FULLY_LOADED = PREFIX + "PLAYER_BASE_FULLY_LOADED";
		public const string PLAYER_BASE_ARMY_CAMPS_LOADED = PREFIX + "PLAYER_BASE_ARMY_CAMPS_LOADED";
		/// <summary>
		/// Value type holding a building's index, data, level, remaining upgrade time, transform
		/// and top-left grid corner. Assigning it copies the fields, but transform is a Unity
		/// object reference, so every copy still points at the same scene object.
		/// </summary>
		public struct BuildingInfo
		{
			public int indexId;
			public JALVEDOR.ZenriTia.Data.BaseBuildingData data;
			public int level;
			public int remainingUpgradeTime;
            public UnityEngine.Transform transform;
            public Point2D topLeftCoords;
        }
        
        /// <summary>
        /// Like BuildingInfo but without upgrade time or grid corner, and with a camera added.
        /// transform and gameCamera are both Unity object references, so all copies of the struct
        /// share them.
        /// </summary>
        public struct FactoryBuildingInfo
        {
            public int indexId;
            public JALVEDOR.ZenriTia.Data.BaseBuildingData data;
            public int level;
            public UnityEngine.Transform transform;
            public UnityEngine.Camera gameCamera;
        }

        public const string DO_CREATE_GHOST_BUILDING = PREFIX + "DO_CREATE_GHOST_BUILDING";
		public const string DO_CREATE_GHOST_BUILDING_WITH_POSITION = PREFIX + "DO_CREATE_GHOST_BUILDING_WITH_POSITION";
		public const string DO_UPGRADE_BUILDING = PREFIX + "DO_UPGRADE_BUILDING";
        /// <summary>
        /// Unlike its neighbours, this value is the bare name without PREFIX. Its key is exactly
        /// "SENT_UPGRADE_BUILDING_MESSAGE_TO_SERVER", so it would equal any other constant anywhere
        /// that uses the same bare string.
        /// </summary>
        public const string SENT_UPGRADE_BUILDING_MESSAGE_TO_SERVER = "SENT_UPGRADE_BUILDING_MESSAGE_TO_SERVER";
        public const string DO_CANCEL_BUILDING = PREFIX + "DO_CANCEL_BUILDING";
		public const string DO_SPEED_BUILDING = PREFIX + "DO_SPEED_BUILDING";
		public const string DO_SELL_BUILDING = PREFIX + "DO_SELL_BUILDING";
		public const string DO_DELETE_BUILDING = PREFIX + "DO_DELETE_BUILDING";
		public const string DO_CONFIRM_GHOST_BUILDING = PREFIX + "DO_CONFIRM_GHOST_BUILDING";
		public const string DO_CANCEL_GHOST_BUILDING = PREFIX + "DO_CANCEL_GHOST_BUILDING";
		public const string DO_ADD_WORKER = PREFIX + "DO_ADD_WORKER";
		public const string SHOW_DEFEND_AREA = PREFIX + "SHOW_DEFEND_AREA";
		public const string DO_TOWER_SWAP = PREFIX + "DO_TOWER_SWAP";
		public const string DO_DESELECT = PREFIX + "DO_DESELECT";

		/// <summary>
		/// The keys from here through BUILDING_MODEL_CHANGED follow the PREFIX rule, for example
		/// "JALVEDOR.NC.Manager.Building.BUILDING_DELETED".
		/// </summary>
		public const string BUILDING_SELECTED = PREFIX + "BUILDING_SELECTED";
		public const string BUILDING_DESELECTED = PREFIX + "BUILDING_DESELECTED";
		public const string BUILDING_MOVED = PREFIX + "BUILDING_MOVED";
		public const string BUILDING_COMPLETED = PREFIX + "BUILDING_COMPLETED";
		public const string BUILDING_CANCELLED = PREFIX + "BUILDING_CANCELLED";
		public const string BUILDING_DELETED = PREFIX + "BUILDING_DELETED";
		public const string BUILDING_INIT = PREFIX + "BUILDING_INIT";
		public const string BUILDING_MODEL_CHANGED = PREFIX + "BUILDING_MODEL_CHANGED";

		public const string REQUEST_CREATE_BUILDING = PREFIX + "REQUEST_CREATE_BUILDING";
		public const string REQUEST_REPAIR_BUILDING = PREFIX + "REQUEST_REPAIR_BUILDING";
		public const string REQUEST_REPAIR_COMPLETED_BUILDING = PREFIX + "REQUEST_REPAIR_COMPLETED_BUILDING";
		public const string REQUEST_UPGRADE_BUILDING = PREFIX + "REQUEST_UPGRADE_BUILDING";
		public const string REQUEST_DELETE_BUILDING = PREFIX + "REQUEST_DELETE_BUILDING";

		/// <summary>
		/// Becomes "JALVEDOR.NC.Manager.Building.HERO_KILLED". That is a different string from
		/// HeroManagerNotification.HERO_KILLED, which is the bare "HERO_KILLED", so the two
		/// constants share a name but not a key.
		/// </summary>
		public const string HERO_KILLED = PREFIX + "HERO_KILLED";

		/// <summary>
		/// Pairs a ghost building's transform with a flag for whether its current position is
		/// valid. A default instance has a null transform and false.
		/// </summary>
		public struct GhostBuildingInfo
        {
            public UnityEngine.Transform transform;
			public bool isValidPosition;
        }

		public const string GHOST_BUILDING_VALID_POSITION_UPDATE = PREFIX + "GHOST_BUILDING_VALID_POSITION_UPDATE";
		public const string GHOST_BUILDING_INSTANTIATED = PREFIX + "GHOST_BUILDING_INSTANTIATED";
        public const string FACTORY_READY_TO_COLLECT = PREFIX + "FACTORY_READY_TO_COLLECT";
        public const string FACTORY_RESOURCES_COLLECTED = PREFIX + "FACTORY_RESOURCES_COLLECTED";
        public const string FACTORY_RESOURCES_COLLECTION_REQUEST = PREFIX + "FACTORY_RESOURCES_COLLECTION_REQUEST";
        public const string REFRESH_DATA_FACTORIES_READY_TO_COLLECT = PREFIX + "REFRESH_DATA_FACTORIES_READY_TO_COLLECT";

        // Tower Swap Notifications
        public const string DO_CREATE_BUILDING = PREFIX + "DO_CREATE_BUILDING";

        /// <summary>
        /// Groups a building instance id, the TowerType chosen from TowerTypeSwapSection, and a
        /// flag for paying with gems.
        /// </summary>
        public struct TowerSwapInfo
        {
            public int BuildingInstanceId;
            public JALVEDOR.ZenriTia.UI.TowerTypeSwapSection.TowerType DesiredTowerType;
            public bool UseGems;
        }

        /// <summary>
        /// Holds only an int id and a bool. A copy of this struct shares nothing with the original.
        /// </summary>
        public struct TransactionInfo
        {
        	public int buildingId;
        	public bool useGems;
        }
    }

	/// <summary>
	/// Not marked NotificationKeyContainer. Its prefix repeats the full class name, so keys read
	/// like "JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_REQUEST_CLAIM".
	/// </summary>
	public static class DailyLoginManagerNotification
	{
		private const string PREFIX = "JALVEDOR.NC.Manager.DailyLoginManagerNotification.";

		public const string DAILYLOGIN_REQUEST_SELECT = PREFIX + "DAILYLOGIN_REQUEST_SELECT";
		public const string DAILYLOGIN_REQUEST_CLAIM = PREFIX + "DAILYLOGIN_REQUEST_CLAIM";
		public const string DAILYLOGIN_RESPONSE_CLAIM = PREFIX + "DAILYLOGIN_RESPONSE_CLAIM";
	}

    /// <summary>
    /// The prefix ends in "Player.", not a name taken from this class, so a key reads
    /// "JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_MENU".
    /// </summary>
    public static class GameMenuManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Player.";

        public const string ANDROID_DEVICE_MENU = PREFIX + "ANDROID_DEVICE_MENU";
        public const string ANDROID_DEVICE_ESCAPE = PREFIX + "ANDROID_DEVICE_ESCAPE";
    }

    /// <summary>
    /// GANG_RESP_MEMBER_LIST here becomes "JALVEDOR.NC.Manager.GangManager.GANG_RESP_MEMBER_LIST".
    /// It is distinct from the constant of the same name in RankingManagerNotification.
    /// </summary>
    public static class GangManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.GangManager.";

        public const string GANG_REQUEST_CREATE = PREFIX + "GANG_REQUEST_CREATE";
        public const string GANG_REQUEST_NOTICE = PREFIX + "GANG_REQUEST_NOTICE";
        public const string GANG_REQUEST_MEMBER_LIST = PREFIX + "GANG_REQUEST_MEMBER_LIST";
        public const string GANG_RESP_MEMBER_LIST = PREFIX + "GANG_RESP_MEMBER_LIST";
        public const string GANG_REQUEST_APPLICANT_LIST = PREFIX + "GANG_REQUEST_APPLICANT_LIST";
        public const string GANG_RESP_APPLICANT_LIST = PREFIX + "GANG_RESP_APPLICANT_LIST";

        public const string GANG_PROCESS_APPLICANT_ACCEPT = PREFIX + "GANG_PROCESS_APPLICANT_ACCEPT";
        public const string GANG_PROCESS_APPLICANT_REJECT = PREFIX + "GANG_PROCESS_APPLICANT_REJECT";
        public const string GANG_RESP_PROCESS_APPLICANT = PREFIX + "GANG_RESP_PROCESS_APPLICANT";

        public const string GANG_REQUEST_EDIT = PREFIX + "GANG_REQUEST_EDIT";
        public const string GANG_RESP_EDIT = PREFIX + "GANG_RESP_EDIT";

        public const string GANG_REQUEST_DONATION = PREFIX + "GANG_REQUEST_DONATION";
        public const string GANG_REQUEST_DEL_MEMBER = PREFIX + "GANG_REQUEST_DEL_MEMBER";
        public const string GANG_RESP_DEL_MEMBER = PREFIX + "GANG_RESP_DEL_MEMBER";

        public const string GANG_REQUEST_JOIN2 = PREFIX + "GANG_REQUEST_JOIN2";
        public const string GANG_RESP_JOIN2 = PREFIX + "GANG_RESP_JOIN2";

        public const string GANG_REQUEST_UPGRADE = PREFIX + "GANG_REQUEST_UPGRADE";

        public const string GANG_REQUEST_SET_JOB = PREFIX + "GANG_REQUEST_SET_JOB";
        public const string GANG_RESP_SET_JOB = PREFIX + "GANG_RESP_SET_JOB";

        public const string GANG_REQUEST_GIVEN = PREFIX + "GANG_REQUEST_GIVEN";

        public const string GANG_REQUEST_BUY_FLAG_INFO = PREFIX + "GANG_REQUEST_BUY_FLAG_INFO";
        public const string GANG_REQUEST_BUY_FLAG = PREFIX + "GANG_REQUEST_BUY_FLAG";
        public const string GANG_RESP_BUY_FLAG = PREFIX + "GANG_RESP_BUY_FLAG";

        public const string GANG_REQUEST_RANK = PREFIX + "GANG_REQUEST_RANK";
        public const string GANG_RESP_RANK = PREFIX + "GANG_RESP_RANK";

        public const string GANG_REQUEST_SEARCH = PREFIX + "GANG_REQUEST_SEARCH";
    }

    /// <summary>
    /// GIFTBOX_REQUEST_REWARD and its longer variants below are all separate strings. A key only
    /// equals another key when the whole string matches.
    /// </summary>
    public static class GiftBoxManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.GiftBox.";
		
        public const string GIFTBOX_REQUEST_REWARD = PREFIX + "GIFTBOX_REQUEST_REWARD";
		public const string GIFTBOX_REQUEST_REWARD_HERO_NEED_MOREROOM = PREFIX + "GIFTBOX_REQUEST_REWARD_HERO_NEED_MOREROOM";

		public const string GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT = PREFIX + "GIFTBOX_REQUEST_REWARD_LINK_GOOGLEACCOUNT";
		public const string GIFTBOX_REQUEST_REWARD_LINK_GAMECENTER = PREFIX + "GIFTBOX_REQUEST_REWARD_LINK_GAMECENTER";
		public const string GIFTBOX_REQUEST_REWARD_FREE_GOLD = PREFIX + "GIFTBOX_REQUEST_REWARD_FREE_GOLD";
        public const string GIFTBOX_REQUEST_REWARD_ITEM = PREFIX + "GIFTBOX_REQUEST_REWARD_ITEM";
		
		public const string GIFTBOX_REQUEST_REWARD_FIVE_STAR = PREFIX + "GIFTBOX_REQUEST_REWARD_FIVE_STAR";
		public const string GIFTBOX_RESPONSE_REWARD_FIVE_STAR = PREFIX + "GIFTBOX_RESPONSE_REWARD_FIVE_STAR";

        public const string GIFTBOX_DESTROYED_ON_LOGIN = PREFIX + "GIFTBOX_DESTROYED_ON_LOGIN";

        public const string GIFTBOX_REQUEST_BUY_GOLD = PREFIX + "GIFTBOX_REQUEST_BUY_GOLD";

        public const string GIFTBOX_GAIN_BUILDING = PREFIX + "GIFTBOX_GAIN_BUILDING";
    }

    public static class HeroManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.HeroManager.";

        public const string REQUST_HERO_LIST = PREFIX + "REQEUST_HERO_LIST";
        public const string RECEIVED_HERO_LIST = PREFIX + "RECEIVED_HERO_LIST";
        public const string HERO_RESPONSE_CREATEHERO = PREFIX + "HERO_RESPONSE_CREATEHERO";
        /// <summary>
        /// The value uses "HERO_MSG_REQUEST_CREATEHERO" rather than the constant's name. Reach the
        /// key through this constant, because rebuilding it from the name gives a different string.
        /// </summary>
        public const string HERO_REQUEST_CREATEHERO = PREFIX + "HERO_MSG_REQUEST_CREATEHERO";
        public const string HERO_REQUEST_REROLL_TALENT = PREFIX + "HERO_REQUEST_REROLL_TALENT";
        public const string HERO_RESPONSE_REROLL_TALENT = PREFIX + "HERO_RESONSE_REROLL_TALENT";
        public const string HERO_REQUEST_CONFIRM_REROLL_TALENT = PREFIX + "HERO_REQUEST_CONFIRM_REROLL_TALENT";
        public const string HERO_RESPONSE_CONFIRM_REROLL_TALENT = PREFIX + "HERO_RESPONSE_CONFIRM_REROLL_TALENT";
        public const string HERO_REQUEST_ISLOCK_HERO = PREFIX + "HERO_REQUEST_ISLOCK_HERO";
        public const string HERO_RESPONSE_ISLOCK_HERO = PREFIX + "HERO_RESONSE_ISLOCK_HERO";
        public const string HERO_REQUEST_CONSUME_HERO = PREFIX + "HERO_REQUEST_CONSUME_HERO";
        public const string HERO_RESPONSE_CONSUME_HERO = PREFIX + "HERO_RESONSE_CONSUME_HERO";
        public const string HERO_REQUEST_REVIVE_HERO = PREFIX + "HERO_REQUEST_REVIVE_HERO";
        public const string HERO_REQUEST_UPGRADESTAR_HERO = PREFIX + "HERO_REQUEST_UPGRADESTAR_HERO";
        public const string HERO_REQUEST_BUILDING_BIND_HERO = PREFIX + "HERO_REQUEST_BUILDING_BIND_HERO";

        public const string HERO_REQUEST_ADD_NEW_HERO_GRID = PREFIX + "HERO_REQUEST_ADD_NEW_HERO_GRID";
        public const string HERO_RESPONSE_ADD_NEW_HERO_GRID = PREFIX + "HERO_RESPONSE_ADD_NEW_HERO_GRID";

        public const string HERO_REQUEST_SET_BASE = PREFIX + "HERO_REQUEST_SET_BASE";

        /// <summary>
        /// Groups one consuming hero id with an array of consumed ids and a separate count. Nothing
        /// here keeps the count equal to the array length. The array is a reference shared by all
        /// copies of the struct, and it is null in a default instance.
        /// </summary>
        public struct HeroMeal
        {
            public int consumingHeroIndexId;
            public int[] consumedHeroIndexId;
            public int consumedHeroCount;
            public bool shouldSkillLevelUp;
        }

        /// <summary>
        /// A bare string without PREFIX, as are HERO_REVIVED and HERO_REVIVE_TIMER_STARTED below.
        /// HERO_REVEALED at the end uses PREFIX again.
        /// </summary>
        public const string HERO_KILLED = "HERO_KILLED";

        /// <summary>
        /// Triggered when the hero should be brought to life on the 
        /// server side
        /// </summary>
        public const string HERO_REVIVED = "HERO_REVIVED";

        /// <summary>
        /// Triggered when the timer should start running on the server side
        /// </summary>
        public const string HERO_REVIVE_TIMER_STARTED = "HERO_REVIVE_TIMER_STARTED";
        /// <summary>
        /// Triggered when hero units are no longer cloaked on the client side
        /// </summary>
        public const string HERO_REVEALED = PREFIX + "HERO_REVEALED";
    }

    public static class MailBoxManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.MailBoxManager.";

        /// <summary>
        /// The value ends in "MAILBOX_RELOAD_LIST_OF_MAILS", which is worded differently from the
        /// constant name.
        /// </summary>
        public const string MAILBOX_RELOAD_MESSAGE_LIST = PREFIX + "MAILBOX_RELOAD_LIST_OF_MAILS";
        public const string MAILBOX_CLAIM_MESSAGE_ASSET = PREFIX + "MAILBOX_CLAIM_MESSAGE_ASSET";
    }

    public static class MissionBattleNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.MissionBattle.";

        /// <summary>
        /// MISSION_BATTLE_FINISH and MISSION_BATTLE_HAS_FINISHED are two separate keys, not aliases
        /// of one another.
        /// </summary>
        public const string MISSION_BATTLE_FINISH = PREFIX + "MISSION_BATTLE_FINISH";
        public const string MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER = PREFIX + "MISSION_BATTLE_SELECT_UNDEPLOYED_SOLDIER";
        public const string MISSION_BATTLE_SELECT_UNDEPLOYED_HERO = PREFIX + "MISSION_BATTLE_SELECT_UNDEPLOYED_HERO";
        public const string MISSION_BATTLE_SELECT_DEPLOYED_SOLDIER = PREFIX + "MISSION_BATTLE_SELECT_DEPLOYED_SOLDIER";
        public const string MISSION_BATTLE_SELECT_DEPLOYED_HERO = PREFIX + "MISSION_BATTLE_SELECT_DEPLOYED_HERO";
        public const string MISSION_BATTLE_SELECT_MAGIC = PREFIX + "MISSION_BATTLE_SELECT_MAGIC";
        public const string MISSION_BATTLE_HAS_FINISHED = PREFIX + "MISSION_BATTLE_HAS_FINISHED";
        public const string MISSION_BATTLE_HAS_STARTED = PREFIX + "MISSION_BATTLE_HAS_STARTED";
        public const string MISSION_BATTLE_HAS_OPENED = PREFIX + "MISSION_BATTLE_HAS_OPENED";
    }

    public static class NetworkManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Network.";

        /// <summary>
        /// The members have no explicit values, so they get 0, 1 and 2 in declaration order.
        /// Reordering or inserting members changes the number of every member after the change.
        /// </summary>
        public enum ConnectionFailedInfo
		{
			OnSOPServer,
			OnLoginServer,
			OnGameServer
		}

        public const string NETWORK_UNREACHABLE = PREFIX + "NETWORK_UNREACHABLE";
        public const string CONNECTION_FAILED = PREFIX + "CONNECTION_FAILED";
		/// At this point all we know is that we're able to establish a connection to
		/// the game server, meaning it's up and running; the engine may still need
		/// to do extra steps like re-download player data (already in progress)
        public const string GAME_SERVER_CONNECTION_ESTABLISHED = PREFIX + "GAME_SERVER_CONNECTION_ESTABLISHED";
    }

    public static class PVPBattleNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.PVPBattle.";

        /// <summary>
        /// Groups the start time, opponent id, name and reputation, and whether a specific opponent
        /// was picked. opponentName is a string reference and is null in a default instance.
        /// opponentReputation is unsigned, so it cannot be negative.
        /// </summary>
        public struct PvpBattleHasOpenedParams
        {
            public int battleStartTime;
            public long opponentId;
            public string opponentName;
            public bool wasSpecificOpponentChosen;
            public uint opponentReputation;
        }

        /// <summary>
        /// PVP_BATTLE_FINISH and PVP_BATTLE_HAS_FINISHED are separate keys, just like their
        /// mission-battle counterparts.
        /// </summary>
        public const string PVP_BATTLE_FINISH = PREFIX + "PVP_BATTLE_FINISH";
        public const string PVP_BATTLE_SELECT_SOLDIER = PREFIX + "PVP_BATTLE_SELECT_SOLDIER";
        public const string PVP_BATTLE_SELECT_HERO = PREFIX + "PVP_BATTLE_SELECT_HERO";
        public const string PVP_BATTLE_SELECT_MAGIC = PREFIX + "PVP_BATTLE_SELECT_MAGIC";
        public const string PVP_BATTLE_HAS_FINISHED = PREFIX + "PVP_BATTLE_HAS_FINISHED";
        public const string PVP_BATTLE_HAS_STARTED = PREFIX + "PVP_BATTLE_HAS_STARTED";
        public const string PVP_BATTLE_HAS_OPENED = PREFIX + "PVP_BATTLE_HAS_OPENED";
        public const string PVP_NEXT_OPPONENT_REQUESTED = PREFIX + "PVP_NEXT_OPPONENT_REQUESTED";
        public const string PVP_BATTLE_ATTACK_FAIL = PREFIX + "PVP_BATTLE_ATTACK_FAIL";
        public const string PVP_BATTLE_DESTROY_UI = PREFIX + "PVP_BATTLE_DESTROY_UI";
    }
    
    [NotificationKeyContainer]
	public static class PlayerViewContextNotification
	{
		/// <summary>
		/// This prefix uses the Context path instead of Manager, so keys read like
		/// "JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED".
		/// </summary>
		private const string PREFIX = "JALVEDOR.NC.Context.PlayerViewContext.";

		public const string MENU_LOADED = PREFIX + "MENU_LOADED";
		/// <summary>
		/// The value ends in "BUILDING_LOADED" while the constant is named BUILDINGS_LOADED. Refer
		/// to the constant rather than retyping the string.
		/// </summary>
		public const string BUILDINGS_LOADED = PREFIX + "BUILDING_LOADED";
		public const string PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME = PREFIX + "PLAYERVIEW_CONTEXT_REQUEST_RETURN_HOME";
		public const string PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE = PREFIX + "PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE";
		public const string PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE = PREFIX + "PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE";
		public const string PLAYERVIEW_CONTEXT_REQUEST_ATTACK_ANOTHER_PLAYER_FROM_PLAYER_VIEW = PREFIX + "PLAYERVIEW_CONTEXT_REQUEST_ATTACK_ANOTHER_PLAYER_FROM_PLAYER_VIEW";
		/// <summary>
		/// This and the next constant are bare strings without PREFIX, so their keys are exactly
		/// the names shown.
		/// </summary>
		public const string PLAYERVIEW_REVENGE_ATTACK_ATTEMPTED = "PLAYERVIEW_REVENGE_ATTACK_ATTEMPTED";
		public const string PLAYERVIEW_PLAYER_CHOSE_TO_DEACTIVATE_SHIELD = "PLAYERVIEW_PLAYER_CHOSE_TO_DEACTIVATE_SHIELD";
	}

    public static class RankingManagerNotification
    {
        private const string PREFIX = "JALVEDOR.NC.Manager.Ranking.";

        public const string RANKING_REQUEST_RANKINFO = PREFIX + "RANKING_REQUEST_RANKINFO";
        public const string RANKING_REQUEST_RANKINFO_NUMBER = PREFIX + "RANKING_REQUEST_RANKINFO_NUMBER";
        public const string RANKING_REQUEST_MEMBER_LIST = PREFIX + "RANKING_REQUEST_MEMBER_LIST";
        /// <summary>
        /// This and GANG_REQUEST_RANK reuse names from GangManagerNotification but take the Ranking
        /// prefix. The keys therefore differ: "JALVEDOR.NC.Manager.Ranking.GANG_REQUEST_RANK"
        /// versus "JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_RANK".
        /// </summary>
        public const string GANG_RESP_MEMBER_LIST = PREFIX + "GANG_RESP_MEMBER_LIST";
        public const string GANG_REQUEST_RANK = PREFIX + "GANG_REQUEST_RANK";
        public const string RANKING_REQUEST_VIEW_GANG = PREFIX + "RANKING_REQUEST_VIEW_GANG";

        public const string RANKING_REQUEST_RANKING_GANGDATA = PREFIX + "RANKING_REQUEST_RANKING_GANGDATA";
        public const string RANKING_REQUEST_GANG_LIST = PREFIX + "RANKING_REQUEST_GANG_LIST";
    }

	public static class TrapManagerNotification
	{
		/// <summary>
		/// Keys read like "JALVEDOR.NC.Manager.TrapManager.REARM_ALL_TRAPS".
		/// </summary>
		private const string PREFIX = "JALVEDOR.NC.Manager.TrapManager.";

		/// To notify the TrapManager that it must rearm all the traps inside the player's base
		public const string REARM_ALL_TRAPS = PREFIX + "REARM_ALL_TRAPS";

		/// To notify the TrapManager that the monobehaviour from a trap, has rearmed
		public const string TRAP_REARMED = PREFIX + "TRAP_REARMED";

		/// To notify the TrapManager that a trap building has been triggered
		public const string BATTLE_TRAP_TRIGGERED = PREFIX + "BATTLE_TRAP_TRIGGERED";
	}
	
	public static class WallRowManagerNotification
	{
		private const string PREFIX = "JALVEDOR.NC.Manager.WallRowManager.";
		
        // Requests
		public const string DO_SELECT_WALL_ROW = PREFIX + "DO_SELECT_WALL_ROW";
		public const string DO_ROTATE_WALL_ROW = PREFIX + "DO_ROTATE_WALL_ROW";
		public const string DO_UPGRADE_WALL_ROW = PREFIX + "DO_UPGRADE_WALL_ROW";
		
        // Responses
		public const string WALL_ROW_SELECTED = PREFIX + "WALL_ROW_SELECTED";
		public const string WALL_ROW_DESELECTED = PREFIX + "WALL_ROW_DESELECTED";
		public const string WALL_ROW_UPGRADED = PREFIX + "WALL_ROW_UPGRADED";
		
        /// <summary>
        /// Wraps a single int array of wall row levels. The array is a reference, so copies of the
        /// struct see the same elements, and a default WallRowInfo holds null.
        /// </summary>
        public struct WallRowInfo
        {
        	public int[] wallRowLevels;
        }
	}
}
