using UnityEngine;

namespace JALVEDOR.NC.Manager
{
    /// <summary>
    /// 战斗报告消息中心
    /// </summary>
    public static class BattleReportManagerNotification
    {
        /// <summary>
        /// 消息前缀
        /// </summary>
        private const string PREFIX = NotificationConsts.MANAGER + "BattleReport.";

		/// <summary>
		/// 向服务器申请邮件信息数据
		/// </summary>
		public const string BATTLE_REPORT_REQUEST_EMAILINFO = PREFIX + "BATTLE_REPORT_REQUEST_EMAILINFO";

		/// <summary>
		/// 获取了邮件信息
		/// </summary>
		public const string BATTLE_REPORT_RESPONSE_EMAILINFO = PREFIX + "BATTLE_REPORT_RESPONSE_EMAILINFO";

		/// <summary>
		/// 向服务器申请读邮件内容信息
		/// </summary>
		public const string BATTLE_REPORT_REQUEST_READEMAIL = PREFIX + "BATTLE_REPORT_REQUEST_READEMAIL";

		/// <summary>
		/// 申请读邮件内容信息
		/// </summary>
		public const string BATTLE_REPORT_RESPONSE_READEMAIL = PREFIX + "BATTLE_REPORT_RESPONSE_READEMAIL";


		/// <summary>
		/// 完成查看一场战斗结果
		/// </summary>
		public const string BATTLE_REPORT_FINISHED_VIEWING_RESULTS = PREFIX + "BATTLE_REPORT_FINISHED_VIEWING_RESULTS";
    }
}
