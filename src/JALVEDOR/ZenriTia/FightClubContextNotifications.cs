using JALVEDOR.NC.Context;

namespace JALVEDOR.ZenriTia
{
    /// <summary>
    /// The fight club context keys as the fight club context and its manager name them; the same
    /// strings as FightClubContextNotification, which the screens and replay code use.
    /// </summary>
    [JALVEDOR.NC.NotificationKeyContainer]
    public static class FightClubContextNotifications
    {
        public const string ENTER = FightClubContextNotification.ENTER;
        public const string EXIT = FightClubContextNotification.EXIT;
        public const string LOADED = FightClubContextNotification.LOADED;
        public const string VISIBLE = FightClubContextNotification.VISIBLE;
        public const string START_BATTLE = FightClubContextNotification.START_BATTLE;
        public const string PRE_END_BATTLE = FightClubContextNotification.PRE_END_BATTLE;
        public const string END_BATTLE_CAMERA_FOCUSED = FightClubContextNotification.END_BATTLE_CAMERA_FOCUSED;
        public const string ENVIRONMENT_LOADED = FightClubContextNotification.ENVIRONMENT_LOADED;
        public const string LOGIC_SCENE_LOADED = FightClubContextNotification.LOGIC_SCENE_LOADED;
        public const string LOGIC_SCENE_GROUND_COLLIDER_LOADED = FightClubContextNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED;
        public const string LOGIC_SCENE_CAMERA_LOADED = FightClubContextNotification.LOGIC_SCENE_CAMERA_LOADED;
        public const string MENU_LOADED = FightClubContextNotification.MENU_LOADED;
        public const string ALL_HEROES_IN_LOADING_QUEUE = FightClubContextNotification.ALL_HEROES_IN_LOADING_QUEUE;
    }
}
