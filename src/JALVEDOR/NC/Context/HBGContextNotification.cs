using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.NC.Context
{
	/// <summary>
	/// The HBG keys themselves are spelled as literals ("JALVEDOR.NC.Context.HBGContex.*") by their
	/// senders and listeners; this class holds the payload of SHOW_RESULT.
	/// </summary>
	[NotificationKeyContainer]
	public static class HBGContextNotification
	{
		/// <summary>
		/// Result of one HBG battle, filled by HBGBattleManager and shown by HBGBattleMenu. A
		/// struct, so each listener gets its own copy.
		/// </summary>
		public struct ResultData
		{
			public HBGMode curMode;
			public bool isWin;
			public bool newRecord;
			public int totalPlayTime;
			public int trophy;
			public int earnBossGems;
			public int earnCash;
			public int earnExp;
			public int earnJuice;
			public int earnStreetCredit;
			public int earnGold;
			public int earnBossId;
			public bool earnBoss;
		}
	}
}
