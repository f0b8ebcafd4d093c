/*
 * Notification key strings for battle kill statistics, each joined at compile time from a prefix
 * built on NotificationConsts.MANAGER.
 */
using UnityEngine;


namespace JALVEDOR.NC.Battle
{
    /// <summary>
    /// 战斗模式消息中心.
    /// </summary>
    public static class BattleSettingsNotification
    {
        /// <summary>
        /// Notification prefix.
        /// </summary>
        private const string PREFIX = NotificationConsts.MANAGER + "BattleSettings.";

        /// <summary>
        /// Kill your enemies ! Report the statistics.
        /// </summary>
        public const string KILL_ATTACKING_SOLDIERS = PREFIX + "KILL_ATTACKING_SOLDIERS";

        /// <summary>
        /// The defender, hero and building keys follow the same pattern: the shared prefix followed
        /// by the constant's own name.
        /// </summary>
        public const string KILL_DEFENDING_SOLDIERS = PREFIX + "KILL_DEFENDING_SOLDIERS";

        public const string KILL_ATTACKING_HEROS= PREFIX + "KILL_ATTACKING_HEROS";

        public const string KILL_DEFENDING_HEROS= PREFIX + "KILL_DEFENDING_HEROS";

        public const string KILL_DEFENDING_BUILDINGS= PREFIX + "KILL_DEFENDING_BUILDINGS";
    }
}
