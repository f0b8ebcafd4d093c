/*
 * Byte-packed value structs for mission stage and monster attack records covering buildings,
 * heroes, soldiers, stage ratings and soldier info. Sequential layout with Pack = 1 removes
 * padding, so field order and widths set the exact byte layout when these are marshalled to or
 * from raw bytes.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MonsterAttackHero
{
	/// <summary>
	/// With no padding this struct is 8 bytes: two ushorts (4) plus four bytes (4).
	/// </summary>
	public ushort HeroID;
	public ushort TalentID;
	public byte SkillLvl;
	public byte Level;
	public byte HeroIndexId;
	public byte Reserve;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MonsterAttackSoldier
{
	public byte SoldierID;
	public byte Level;
	public ushort Num;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MissionStageBuilding
{
	/// <summary>
	/// With no padding this struct is 12 bytes: int 4, three ushorts 6, two bytes 2.
	/// </summary>
	public int Storage;
	public ushort IndexId;
	public ushort PosX;
	public ushort PosY;
	public byte Level;
	public byte BuildingId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MissionStageHero
{
	public ushort BuildingIndexId;
	public short HeroId;
	public byte Level;
	public byte HeroIndexId;
	public byte SkillLevel;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MissionStageSoldier
{
	public ushort BuildingIndexId;
	public short SoldierId;
	public ushort Num;
	public byte Level;
	public sbyte Reserve;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MissionStageStatus
{
	public ushort MissionStageId;
	public byte Rating;
	public sbyte Reserve;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_SOLDIERINFO_TEMP
{
	public ushort Id;
	public ushort Num;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_SOLDIERLEVEL_TEMP
{
	public ushort SoldierId;
	public byte Level;
	public byte Reserve;
}
