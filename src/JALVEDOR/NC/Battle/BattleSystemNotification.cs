using UnityEngine;

namespace JALVEDOR.NC.Battle
{
    /// <summary>
    /// 战斗消息中心.
    /// </summary>
    public static class BattleSystemNotification
    {
        /// <summary>
        /// Notification prefix.
        /// </summary>
        private const string PREFIX = NotificationConsts.MANAGER + "BattleSystem.";

        /// <summary>
        /// A hero deployed his talent.
        /// </summary>
        public const string HERO_FIRED_TALENT = PREFIX + "HERO_FIRED_TALENT";

        /// <summary>
        /// A hero deployed his skill.
        /// </summary>
        public const string HERO_FIRED_SKILL = PREFIX + "HERO_FIRED_SKILL";
    }
}
