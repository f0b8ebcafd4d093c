using System;
using System.Runtime.InteropServices;

/// <summary>
/// Pack = 1 with sequential layout leaves no padding, so field order and types must match the
/// server's packed structure byte for byte; inserting, removing or reordering a field shifts every
/// later offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 507)]
public class MSG_DBSERVER_ROLEINFO : BaseMsg
{ //507
	public int ReadPackNum;    //每次获得邮件时的读取数量
	public long				UserId;					// 角色ID
	public long 			ObjUserId;				//其它玩家ID

	/// <summary>
	/// Always marshalled as exactly 32 bytes, whatever the name's length.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public Byte[]			Name;                  // 角色关联账户名
	public int				Popularity;				// 人气
	public int				Credit;				    // 声望
	public int				Money;				    // 金币
	public int				HonorPoint;				// 荣誉点
	public int				Crystal;				// 水晶
	public uint				Exp;				    // 经验
	//角色状态参数
	public uint				Mutetime;			    //禁言时间
	public uint				LogoutTime;				//角色退出时间
	public uint             LevelTime;              //角色本次等级持续时间
	/// <summary>
	/// For example, 1000 saved plus 500 unsaved troops at 2500 gives 1000 + 500 * 0.25 = 1125.
	/// </summary>
	public ushort			BattleResPer;			//每一场战斗可恢复兵力的折算比，计算公式：已保存兵力 + 未保存兵力*（该字段/10000）
	/// <summary>
	/// Holds its two bytes in the layout, so later fields keep their offsets.
	/// </summary>
	public short			Reserve;
	public byte				Head;					// 角色头像
	public byte				Level;					// 角色等级
	public byte				BanFlag;				//角色禁止状态（注意：不要与玩家角色状态搞混了，这个字段是内部程序判断变量）
	public byte				SpDay;					//SP次数最后刷新的时间
	public uint				BattlePower;			//战斗力，只在玩家下线后记录
	public byte				GmFlag;                 //是否为Gm,0，非Gm；非0，是Gm
	public byte				BuildingQueue;			//建筑队列数量
	public byte				ChargeHeroNum;			//每日收徒的次数
	public byte				RacingNum;              // 每日竞技场免费挑战次数
	public uint				RacingRewardTime;       // 上次领取竞技场奖励的时间
	public int   			HeroChip;              //英雄碎片 
	public uint				ProtectEndTime;			//角色进入保护状态的结束时间（秒）
	public ushort			DeathSoldierCount;		//今日被击败兵力数
	public byte				MissionStageNum;		//每日游历免费扫荡的次数
	public byte				FreeHeroNum;			//每日获取免费英雄的次数
	public uint				MissionStageRefreshTime;//游历次数刷新的时间
	public int				HonorHeroNum;			//荣跑商所得荣誉点
	public uint				RacingRefreshTime;      // 上一次竞技场时间刷新的时间  
	public int				Guide;					// 引导状态标志
	public long				ServerTime;             //服务器时间
	public uint				CashRewardInfo;			// 记录累计消费的每日状态信息 bit[0-3]存储是否已领取奖励，bit[4-5]存储当前位置，bit[6-17]存储每日奖励物品的ID，bit[18-31]存储最近一次消费时间
	public float			Dollar;					//总充值
	public int				DollarCredit;			//收费点
	public int				DayDollarCredit;		//每天充值收费点
	public byte				m_ShopStatus;			//月卡和永久卡状态
	public uint				HeroExpTime;       // 检查是否过期
	public int				ConsortiaWealth;    //军团财富值
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
	public byte[]			ConsortiaBufId; // 生产加成的id
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
	public byte[]			ConsortiaBufNum; // 生产加成的百分比
	public uint				StopChatEndTime;    //禁言结束时间
	public ushort			MonsterAttackID;    //试炼场挑战ID
	public byte				MonsterAttackNum;    //试炼场剩余挑战次数
	public uint				MonsterAttackRefreshTime;    //试炼场刷新时间 	
	public byte				WeakNetSwitch; //网络状态
	public byte				ReputationGainAward;//声望领取补偿开关
	public int				ReputaionGainBattlePower;//声望领取补偿战力
	public ushort			BigBadBossLevel;    //上次攻打斩关boss的等级
	public byte				BigBadBossNum;    //每日斩关BOSS剩余挑战次数
	public uint				BigBadBossRefreshTime;    //斩关BOSS刷新时间	

	/// <summary>
	/// Allocates each fixed array at its SizeConst length, so a new message already has its full
	/// wire size.
	/// </summary>
	public MSG_DBSERVER_ROLEINFO()
	{
		Name = new Byte[32];
		ConsortiaBufId = new Byte[4];
		ConsortiaBufNum = new Byte[4];
	}
}
