using UnityEngine;


namespace JALVEDOR.NC.Context
{
    /// <summary>
    /// All of these keys share the BattleReplayContext prefix.
    /// </summary>
    [NotificationKeyContainer]
    //用于存放战斗回放Battle replay的通知
    public static class BattleReplayContextNotification
    {
        /// <summary>
        /// 通知前缀
        /// </summary>
        private const string PREFIX = NotificationConsts.CONTEXT + "BattleReplayContext.";

        /// <summary>
        /// 回放菜单已加载
        /// </summary>
        public const string MENU_LOADED = PREFIX + "MENU_LOADED";

        /// <summary>
        ///  请求退出战斗
        /// </summary>
        public const string REQUEST_EXIT = PREFIX + "REQUEST_EXIT";

        /// <summary>
        ///  战斗回放 请求加速
        /// </summary>
        public const string REQUEST_FAST_FORWARD = PREFIX + "REQUEST_FAST_FORWARD";

        /// <summary>
        ///  战斗回放速度发生变化
        /// </summary>
        public const string REPLAY_SPEED_HAS_CHANGED = PREFIX + "REPLAY_SPEED_HAS_CHANGED";

        /// <summary>
        ///  正在退出战斗
        /// </summary>
        public const string IS_EXITING = PREFIX + "IS_EXITING";

        /// <summary>
        ///  战斗时间发生变化
        /// </summary>
        public const string TIME_SECOND_INCREMENTED = PREFIX + "TIME_SECOND_INCREMENTED";

        /// <summary>
        ///  战斗时间更新
        /// </summary>
        public const string TIME_UPDATE = PREFIX + "TIME_UPDATE";

        /// <summary>
        /// 回放战斗结束
        /// </summary>
        public const string REPLAY_END_BATTLE = PREFIX + "REPLAY_END_BATTLE";

        /// <summary>
        /// 尝试进入回放
        /// </summary>
        public const string TRY_ENTER_REPLAY = PREFIX + "TRY_ENTER_REPLAY";

        /// <summary>
        /// 开始进入回放
        /// </summary>
        public const string REPLAY_ENTER_START = PREFIX + "REPLAY_ENTER_START";

        /// <summary>
        /// 完成进入回放
        /// </summary>
        public const string REPLAY_ENTER_COMPLETE = PREFIX + "REPLAY_ENTER_COMPLETE";

        /// <summary>
        /// 攻击方部署了英雄
        /// </summary>
        public const string ATTACKER_DEPLOYED = PREFIX + "ATTACKER_DEPLOYED";
        /// <summary>
        /// 守方部署了建筑
        /// </summary>
        public const string DEFENDER_DEPLOYED = PREFIX + "DEFENDER_DEPLOYED";

    }
}
