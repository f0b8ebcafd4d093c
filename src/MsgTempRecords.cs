using System.Runtime.InteropServices;

/// <summary>
/// One building of MSG_RESP_BUILDINFO (24 bytes). SpareTime is the seconds left on a build or
/// upgrade; for a hero base Storage carries the IndexId of the hero stationed there.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_BUILDINFO_TEMP
{
    public int BuildingId;
    public int LevelId;
    public int IndexId;
    public int SpareTime;
    public int Storage;
    public ushort PosX;
    public ushort PosY;
}

/// <summary>
/// One soldier kind in an army camp's training queue (12 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_BUILDSOLDIERINFO_TEMP
{
    public int Id;
    public int Num;
    public int NeedTime;
}

/// <summary>
/// One hero (20 bytes). DeathEndTime is the seconds left until the hero revives.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_HEROINFO_TEMP
{
    public ushort HeroId;
    public ushort TalentId;
    public int IndexId;
    public uint Exp;
    public uint SkillExp;
    public uint DeathEndTime;
}

/// <summary>
/// One magic and its level (8 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_MAGICINFO_TEMP
{
    public int MagicId;
    public int LevelId;
}

/// <summary>
/// One friend's online state (18 bytes); GameServerId 255 means offline.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_FRIENDSTATUS_TEMP
{
    public long Friend;
    public int GameServerId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public byte[] Reseve;
}

/// <summary>
/// Resources taken from one building in a battle (8 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_REQUEST_GETBATTLERESOURCE_TEMP
{
    public int BuildingIndexId;
    public int Value;
}

/// <summary>
/// One soldier's stats in MSG_REQUEST_CHECKBATTLETIME (8 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_CHECKBATTLESOLDIER
{
    public byte SoldierId;
    public byte Level;
    public ushort Attack;
    public ushort HP;
    public byte Range;
    public byte Attack_Speed;
}

/// <summary>
/// One hero's levels in MSG_REQUEST_CHECKBATTLETIME (3 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_CHECKBATTLEHERO
{
    public byte HeroIndexId;
    public byte Level;
    public byte SkillLevel;
}

/// <summary>
/// One hero's scaled stats in MSG_REQUEST_CHECKBATTLETIME (8 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_CHECKBATTLEHERO2
{
    public ushort Attack;
    public ushort HP;
    public byte Attack_Grow;
    public byte HP_Grow;
    public byte Move_Speed;
    public byte Range;
}

/// <summary>
/// Best time of one wave (4 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_MONSTER_ATTACK_BEST_RECORD_TEMP
{
    public uint BestRecord;
}

/// <summary>
/// A hero's experience total after the reward (8 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_MONSTER_REWARD_HERO_EXP_TEMP
{
    public int HeroIndexId;
    public int Exp;
}

/// <summary>
/// A boss hero (7 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BigBadBossHero
{
    public ushort HeroID;
    public ushort TalentID;
    public byte SkillLvl;
    public byte Level;
    public byte HeroIndexId;
}
