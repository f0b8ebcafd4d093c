/*
 * Holds the string keys that name notifications, grouped in nested static classes that each carry
 * the NotificationKeyContainer attribute. Every key is a compile-time constant, so a sender and a
 * listener meet only when they use the same text. The Player and TrainingCenter groups build their
 * keys from a private prefix plus the key's own name; for example, CREATE_ROLE becomes
 * "JALVEDOR.NC.Manager.Player.CREATE_ROLE". The remaining groups spell each key in full.
 */
namespace JALVEDOR.ZenriTia
{
    /// <summary>
    /// Keys grouped by the part of the game that sends or listens to them. Each key is the literal
    /// that the other side of it spells.
    /// </summary>
    public static class NotificationNames
    {
        [JALVEDOR.NC.NotificationKeyContainer]
        public static class NamesPlayer
        {
            /// <summary>
            /// Changing this prefix changes every key in this class at once. Any listener that
            /// spells the full literal text would then stop matching.
            /// </summary>
            private const string PREFIX = "JALVEDOR.NC.Manager.Player.";

            public const string CREATE_ROLE = PREFIX + "CREATE_ROLE";
            public const string CREATE_ROLE_RESPONSE = PREFIX + "CREATE_ROLE_RESPONSE";
            public const string DO_INCREASE_WORKERS = PREFIX + "DO_INCREASE_WORKERS";
            public const string DO_BUY_GOLD_WITH_GEMS = PREFIX + "DO_BUY_GOLD_WITH_GEMS";
            public const string DO_BUY_MANA_WITH_GEMS = PREFIX + "DO_BUY_MANA_WITH_GEMS";
            public const string DO_BUY_PROTECTION = PREFIX + "DO_BUY_PROTECTION";
        }

        [JALVEDOR.NC.NotificationKeyContainer]
        public static class NamesTrainingCenter
        {
            /// <summary>
            /// Same pattern as the player group: prefix plus the key's own name, for example
            /// "JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_UPGRADE_SOLDIER".
            /// </summary>
            private const string PREFIX = "JALVEDOR.NC.Manager.TrainingCenter.";

            public const string TRAINING_CENTER_UPGRADE_SOLDIER = PREFIX + "TRAINING_CENTER_UPGRADE_SOLDIER";
            public const string TRAINING_CENTER_SPEED_UPGRADE_SOLDIER = PREFIX + "TRAINING_CENTER_SPEED_UPGRADE_SOLDIER";
        }

        [JALVEDOR.NC.NotificationKeyContainer]
        public static class NamesGameScene
        {
            /// <summary>
            /// Spelled in full, so renaming this key means editing this whole literal.
            /// </summary>
            public const string CLEANUP_UNUSED_ASSETS = "JALVEDOR.NC.Context.GameScene.CLEANUP_UNUSED_ASSETS";
        }

        [JALVEDOR.NC.NotificationKeyContainer]
        public static class NamesEnvironment
        {
            public const string ENVIRONMENT_LOADED = "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED";
        }

        [JALVEDOR.NC.NotificationKeyContainer]
        public static class NamesPlayerView
        {
            public const string MENU_LOADED = "JALVEDOR.NC.Context.PlayerViewContext.MENU_LOADED";
        }
    }
}
