/// <summary>
/// Gathers compile-time limits (buffer lengths, list capacities and counts) with enumerations for
/// goods mail types, mail claim results and the kinds of units counted in battle losses. It holds
/// no state and runs no code; everything here is a constant or an enum.
/// </summary>
internal static class ZenriTiaMsgConstants
{
    //MafiaModule
    public enum GoodsEmailType
    {
        /// <summary>
        /// Each value is set explicitly, so the numbers stay fixed if members are reordered or new
        /// ones are inserted.
        /// </summary>
        Ordinary = 0,
        BattleReport = 1,
        TencentReport = 2,
        TencentUserBan = 3,
        OperationsResource = 4,
        OperationsBoss = 5,
        StartPack = 6,
        SpecificBoss = 7,
    }

    public const int SESSIONKEY_LENGTH = 128;
    public const int MAX_NAME = 32;
    public const int CHAT_MESSAGE = 64;
    public const int MAX_WORLDCHATNUM = 9;
    public const int AUTHENTICATION_CODE_LENTH = 25;
    public const int IP_LENGTH = 16;
    public const int MAX_FRIENDNUM = 30;
    public const int MAX_ENEMYNUM = 30;
    public const int MAX_DESKEYLENGTH = 12;

    public const int MAX_COMPLETESOLDIERKIND = 100;
    public const int MAX_BUILDSOLDIERQUEUE = 20;
    public const int MAX_MAGICNUM = 10;
    public const int MAX_MAGICKIND = 20;
    public const int MAX_BUILDINGBINDHERO = 3;
    public const int MAX_BUYCONSORTIABUF = 4;

    public const int MAX_ALLRESBUILDING = 32;

    //建筑总数 32+28 = 60
    public const int MAX_BUILDING_COUNT = 60;//这个值和Cofig.cfg的"A40000载入的建筑数量"配置值是一样的
    public const int MAX_WALL_UPDATE_COUNT = 100;

    public const int MAX_UPGRADEHERODELNUM = 5;
    public const int MAX_UPGRADEHEROSTARNUM = 5;
    public const int MAX_CREATEHERONUM = 5;

    public const int MAX_MISSION_BUILDING_COUNT = 80;
    public const int MAX_MISSION_SOLDIER_COUNT = 120;
    /// <summary>
    /// Sum of seven other limits: 10 + 20 + 20 + 60 + 5 + 5 + 5 = 125, so raising any of them, such
    /// as MAX_BUILDING_COUNT, raises this total as well.
    /// </summary>
    public const int MAX_MISSION_COUNT = MAX_MAGICNUM + MAX_MAGICKIND + MAX_BUILDSOLDIERQUEUE + MAX_BUILDING_COUNT + MAX_UPGRADEHERODELNUM + MAX_UPGRADEHEROSTARNUM + MAX_CREATEHERONUM;
    public const int MAX_MISSION_HERO_COUNT = 80;
    public const int MAX_MEMO = 256;
    public const int MAX_HEROBASENUM = 10;
    public const int MAX_RANKING_COUNT = 10;
    public const int MAX_EMAIL_COUNT = 6;
    public const int MAX_GOODSEMAILINFO_COUNT = 3;
    public const int MAX_RACINGHERONUM = 6;
    public const int MAX_RACINGENEMYNUM = 5;
    public const int MAX_RACINGREPORTNUM = 3;
    public const int MAX_RACINGBATTLECHANCEMAXNUM = 5;
    public const int RACINGBATTLECHANCEFEE = 50;
    public const int MAX_CONSORTIARANKING_COUNT = 10;

    public const int MAX_CONSORTIAMEMBER_COUNT = 10;
    public const int MAX_CONSORTIAVOTEINFO_COUNT = 10;
    public const int MAX_CONSORTIABOSSINF_COUNT = 10;
    public const int MAX_CONSORTIAAUTHUSER_COUNT = 10;
    public const int MAX_CONSORTIABUFFER = 40;
    public const int ACTIVETASKCOMMENT_LENGTH = 128;
    public const int MAX_ACHIEVEMENTCOUNT = 100;
    public const int MSG_RESP_ACTIVETASKCOMMENT_TEMP_COUNT = 5;
    public const int MAX_HBG_WAVE_COUNT = 100;

    //专服数量
    public const int MAX_GAMESERVERLIST = 60;

    /// <summary>
    /// Multiplying a fixed-point integer by this gives its real value; for example 2500 becomes
    /// 0.25 and 10000 becomes 1.0.
    /// </summary>
    public const float FIXED_POINT_TO_FLOAT_MULTIPLIER = 0.0001f;		//定点数/实型数比值范围0-10000
    public const int CHECKBATTLETIME_SOLDIER_LEN = 20;
    public const int MONSTER_ATTACK_SOLDIER_COUNT = 100;
    public const int MONSTER_ATTACK_HERO_COUNT = 50;
    public const int BIG_BAD_BOSSES_COUNT = 50;

    public enum GoodsEmailCaimErrorType
    {
        /// <summary>
        /// Values are explicit, and zero means the goods can be claimed, which is also the default
        /// value of this enum.
        /// </summary>
        Success = 0,            //可以领取
        NoRoom = 1,             //位置不够无法领取
        Expired = 2,            //已过期
    }
    /// <summary>
    /// Members take implicit values in declaration order, Soldier 0 through ConsortiaBuffer 3, so
    /// inserting or moving a member shifts the numbers after it.
    /// </summary>
    public enum BattleLostAttackUnitType
    {
	    //attack unit
        Soldier,
        Hero,
        Magic,		//暂时只计算法爆弹
        ConsortiaBuffer,		//战术包
    }
    
    public enum BattleLostDefendUnitType
    {
	    //defend
        Soldier,
        Hero,
        Building,
        /// <summary>
        /// Only this member is set explicitly, so Soldier, Hero and Building take 0, 1 and 2, and
        /// the value 3 has no member here.
        /// </summary>
        Trap = 4,	        //防守陷阱
    }
}
