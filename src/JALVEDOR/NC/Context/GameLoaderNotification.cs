/*
 * Notification keys for game loading, covering completion and progress changes, each a
 * compile-time string under the GameLoader segment of the context prefix.
 */
using UnityEngine;

namespace JALVEDOR.NC.Context
{
    /// <summary>
    /// Tagged like the other context key classes.
    /// </summary>
    [NotificationKeyContainer]
    public static class GameLoaderNotification
    {
        /// <summary>
        /// 通知前缀
        /// </summary>
        private const string PREFIX = NotificationConsts.CONTEXT + "GameLoader.";
        /// <summary>
        /// 加载完成
        /// </summary>
        public const string FINISHED = PREFIX + "FINISHED";
        /// <summary>
        /// 加载进度改变
        /// </summary>
        public const string LOAD_PERCENT_CHANGED = PREFIX + "PERCENT_CHANGED";
    }
}
