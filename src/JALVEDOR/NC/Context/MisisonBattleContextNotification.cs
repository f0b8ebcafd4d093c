/*
 * Holds the key sent when the mission battle context is disposed, formed from the context prefix
 * and a MissionBattleContext segment.
 */
using UnityEngine;


namespace JALVEDOR.NC.Context
{
    [NotificationKeyContainer]
    //用于存放MissionBattleContext的通知
    public static class MisisonBattleContextNotification
    {
        /// <summary>
        /// 通知前缀
        /// </summary>
        private const string PREFIX = NotificationConsts.CONTEXT + "MissionBattleContext.";

        /// <summary>
        /// 任务战斗场景被销毁的通知
        /// </summary>
        public const string MISSION_BATTLE_CONTEXT_DISPOSED = PREFIX + "MISSION_BATTLE_CONTEXT_DISPOSED";
    }
}
