using JALVEDOR.NC;



namespace JALVEDOR.ZenriTia.Hero
{
	#region 

	/// <summary>
	/// Hero-wide limits and defaults; HERO_SHARE_DATA_ID is the key for the hero shared data.
	/// </summary>
	public class HeroConsts
	{
		public const string HERO_SHARE_DATA_ID = "JALVEDOR.SharedData.HeroData";
		/// <summary>
		/// 默认英雄
		/// </summary>
		public const int HERO_DEFAULT_ID = 441;
		//吞噬最大数量
		public const int MAX_DEVOURS_HERO_NUM = 5;
		/// <summary>
		/// 招募所雇佣英雄的最大数量
		/// </summary>
		public const int HERO_RECRUIT_MAX_NUM = 3;
		/// <summary>
		/// 最大hero英雄数（初始）
		/// </summary>
		public const int MAX_CREATEHERONUM = 5;
		/// <summary>
		/// 钱招募的英雄时间
		/// </summary>
		public const int HERO_DEADTIME_1 = 10;
		/// <summary>
		/// 缴货招募的英雄时间
		/// </summary>
		public const int HERO_DEADTIME_2 = 15;
		/// <summary>
		/// 技能增加的最大值
		/// </summary>
		public const int MAX_LEVELS_PER_SKILLS = 9;
		/// <summary>
		/// 天赋增加的最大值
		/// </summary>
		public const int MAX_LEVELS_PER_TALENT = 5;
		/// <summary>
		/// 英雄天赋ID为无效值时
		/// </summary>
		public const int INVALID_TALENT_ID = 1;

		/// <summary>
		/// 招募新英雄的类型
		/// </summary>
		public enum Hero_Hire_Model
		{
			/// <summary>
			/// 钱招募一般英雄
			/// </summary>
			Gold = 0,
			/// <summary>
			/// 缴货招募一般英雄
			/// </summary>
			Cred,
			/// <summary>
			/// 钱招募boss英雄
			/// </summary>
			Coin,
		}
	}
	#endregion
}
