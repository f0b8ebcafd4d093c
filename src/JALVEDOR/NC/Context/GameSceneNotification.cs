using UnityEngine;

namespace JALVEDOR.NC.Context
{
    [NotificationKeyContainer]
    public static class GameSceneNotification
    {
        /// <summary>
        /// This enum tells listeners of SETTING_CHANGED which setting changed.
        /// </summary>
        public enum SettingOption
        {
            Music,
            Sound,
            Language,
        }

        /// <summary>
        /// 通知前缀
        /// </summary>
        private const string PREFIX = NotificationConsts.CONTEXT + "GameScene.";

        /// <summary>
        /// 逻辑场景中主菜单被加载
        /// </summary>
        public const string LOGIC_MAINMENU_LOADED = PREFIX + "LOGIC_MAINMENU_LOADED";

        /// <summary>
        /// 游戏场景开始了
        /// </summary>
        public const string STARTED = PREFIX + "STARTED";

        /// <summary>
        /// 保存 菜单状态 
        /// </summary>
        public const string SAVED_MENU_STATE = PREFIX + "SAVED_MENU_STATE";
        
        /// <summary>
        /// 按钮被点击
        /// </summary>
        public const string BUTTON_CLICKED = PREFIX + "BUTTON_CLICKED";

        /// <summary>
        /// 设置改变了
        /// </summary>
        public const string SETTING_CHANGED = PREFIX + "SETTING_CHANGED";

        /// <summary>
        /// 进入了主菜单
        /// </summary>
        public const string MENU_ENTERED = PREFIX + "MENU_ENTERED";

        /// <summary>
        /// 观察别人的堡垒
        /// </summary>
        public const string ENEMY_BASE_VIEWED = PREFIX + "ENEMY_BASE_VIEWED";

		/// <summary>
		/// 清理掉没有使用的资源，一般是从战斗场景返回的时候
		/// </summary>
		public const string CLEANUP_UNUSED_ASSETS = PREFIX + "CLEANUP_UNUSED_ASSETS";
    }
}
