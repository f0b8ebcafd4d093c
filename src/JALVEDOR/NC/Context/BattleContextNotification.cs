/*
 * Notification key strings for battle context events, built from the NotificationConsts.CONTEXT
 * prefix plus a "BattleContext." segment.
 */
using UnityEngine;

namespace JALVEDOR.NC.Context
{
    /// <summary>
    /// Marks the class with NotificationKeyContainer, like the other context key classes.
    /// </summary>
    [NotificationKeyContainer]
    //用于存放BattleContext的通知
    public static class BattleContextNotification
    {
        /// <summary>
        /// 通知前缀
        /// </summary>
        private const string PREFIX = NotificationConsts.CONTEXT + "BattleContext.";

        /// <summary>
        /// 逻辑场景中战斗菜单被加载
        /// </summary>
        public const string LOGIC_BATTLEMENU_LOADED = PREFIX + "LOGIC_BATTLEMENU_LOADED";

        /// <summary>
        /// 摧毁建筑
        /// </summary>
        public const string BUILDING_DESTROYED = PREFIX + "BUILDING_DESTROYED";

        //英雄已经部署
        public const string HERO_DEPLOYED = "HERO_DEPLOYED";
    }
}
