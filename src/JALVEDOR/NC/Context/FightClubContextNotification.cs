namespace JALVEDOR.NC.Context
{
    /// <summary>
    /// All of these keys share the FightClubContext prefix.
    /// </summary>
    [NotificationKeyContainer]
    public static class FightClubContextNotification
    {
        /// <summary>
        /// 通知前缀
        /// </summary>
        private const string PREFIX = NotificationConsts.CONTEXT + "FightClubContext.";

        /// <summary>
        /// Called when the most recent entered fight club context is valid.
        /// </summary>
        public const string ENTER = PREFIX + "ENTER";
        /// <summary>
        /// Called when an existing fight club context is exited.
        /// </summary>
        public const string EXIT = PREFIX + "EXIT";
        /// <summary>
        /// Called when deployment position picked.
        /// </summary>
        public const string DEPLOYMENT_POSITION_PICKED = PREFIX + "DEPLOYMENT_POSITION_PICKED";
        /// <summary>
        /// Called when deploy hero.
        /// </summary>
        public const string DEPLOY = PREFIX + "DEPLOY";
        /// <summary>
        /// Called when DEPLOY complete.
        /// </summary>
        public const string DEPLOY_SUCCESS = PREFIX + "DEPLOY_SUCCESS";
        /// <summary>
        /// Called when select different hero.
        /// </summary>
        public const string SELECT_ITEM = PREFIX + "DEPLOY_ITEM";
        /// <summary>
        /// Called when clear deployment.
        /// </summary>
        public const string CLEAR_DEPLOYMENT = PREFIX + "CLEAR_DEPLOYMENT";
        /// <summary>
        /// Called when save deployment.
        /// </summary>
        public const string SAVE_DEPLOYMENT = PREFIX + "SAVE_DEPLOYMENT";
        /// <summary>
        /// Called when start fight.
        /// </summary>
        public const string START_FIGHT = PREFIX + "START_FIGHT";
        /// <summary>
        /// 竞速Request for racing task infomation.
        /// </summary>
        public const string REQUEST_RACING_INFO = PREFIX + "REQUEST_RACING_INFO";
        /// <summary>
        /// 竞速Send data to server about ending battle.
        /// </summary>
        public const string REQUEST_RACING_BATTLE = PREFIX + "REQUEST_RACING_BATTLE";
        /// <summary>
        /// 竞速Request extra battle number.
        /// </summary>
        public const string REQUEST_RACING_ADD_BATTLE_NUM = PREFIX + "REQUEST_RACING_ADD_BATTLE_NUM";
        /// <summary>
        /// Called when fight club server data received.
        /// </summary>
        public const string SERVER_DATA_RECEIVED = PREFIX + "SERVER_DATA_RECEIVED";
        /// <summary>
        /// Called when start battle.
        /// </summary>
        public const string START_BATTLE = PREFIX + "START_BATTLE";
        /// <summary>
        /// Called when end battle.
        /// </summary>
        public const string END_BATTLE = PREFIX + "END_BATTLE";
        /// <summary>
        /// Called when ready to end battle.
        /// </summary>
        public const string PRE_END_BATTLE = PREFIX + "PRE_END_BATTLE";
        /// <summary>
        /// Called when exit battle.
        /// </summary>
        public const string EXIT_BATTLE = PREFIX + "EXIT_BATTLE";
        /// <summary>
        /// Called when battle ended.
        /// </summary>
        public const string BATTLE_ENDED = PREFIX + "BATTLE_ENDED";
        /// <summary>
        /// Called when battle result window opened.
        /// </summary>
        public const string BATTLE_RESULT_WINDOW_OPENED = PREFIX + "BATTLE_RESULT_WINDOW_OPENED";
        /// <summary>
        /// Called when end battle camera focused.
        /// </summary>
        public const string END_BATTLE_CAMERA_FOCUSED = PREFIX + "END_BATTLE_CAMERA_FOCUSED";
        /// <summary>
        /// Called when fight club load finished.
        /// </summary>
        public const string LOADED = PREFIX + "LOADED";
        /// <summary>
        /// Called when fight club become visible (full screen).
        /// </summary>
        public const string VISIBLE = PREFIX + "VISIBLE";
        /// <summary>
        /// Called when the environment is loaded.
        /// </summary>
        public const string ENVIRONMENT_LOADED = PREFIX + "ENVIRONMENT_LOADED";
        /// <summary>
        /// Called when the environment is loaded and the spawn locations are set.
        /// </summary>
        public const string SPAWN_LOCATIONS_SETUP = PREFIX + "SPAWN_LOCATIONS_SETUP";
        /// <summary>
        /// Called when the logic scene is loaded.
        /// </summary>
        public const string LOGIC_SCENE_LOADED = PREFIX + "LOGIC_SCENE_LOADED";
        /// <summary>
        /// Called when the logic scene ground collider is loaded.
        /// </summary>
        public const string LOGIC_SCENE_GROUND_COLLIDER_LOADED = PREFIX + "LOGIC_SCENE_GROUND_COLLIDER_LOADED";
        /// <summary>
        /// Called when the main camera in the logic scene for the fight club context is loaded.
        /// </summary>
        public const string LOGIC_SCENE_CAMERA_LOADED = PREFIX + "LOGIC_SCENE_CAMERA_LOADED";
        /// <summary>
        /// Called when the fight club menu is loaded.
        /// </summary>
        public const string MENU_LOADED = PREFIX + "MENU_LOADED";
        /// <summary>
        /// Called when all the heroes are in the loading queue in fight club context.
        /// </summary>
        public const string ALL_HEROES_IN_LOADING_QUEUE = PREFIX + "ALL_HEROES_IN_LOADING_QUEUE";
        /// <summary>
        /// 竞速关卡发生变化
        /// </summary>
        public const string STAGE_ADVANCED = PREFIX + "STAGE_ADVANCED";
    }
}
