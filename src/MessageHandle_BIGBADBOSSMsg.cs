/*
 * Declares the boss-fight messages: a fight request carrying a level and a type (1850), three
 * responses giving info, heroes and status (1851 to 1853), and a card request and response for the
 * treasure reward (1854, 1855). Pack = 1 keeps each field at its noted byte width with no gaps
 * between them.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using ProtoBuf;

//讨伐保护者请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1850)]
public class MSG_REQUEST_BIG_BAD_BOSS_FIGHT : BaseRequestMsg
{
    public ushort BigBadBossLevel;             //2
    public byte BigBadBossType;                //1
}

//讨伐保护者信息响应1
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1851)]
public class MSG_RESP_BIG_BAD_BOSS_INFO : BaseMsg
{
    public ushort BigBadBossLevel;                //2
    public ushort BigBadBossNum;                  //2
    public uint BigBadBossRefreshTime;           //4
    /// <summary>
    /// This trailing single byte brings the fields to 9 bytes: 2 + 2 + 4 + 1.
    /// </summary>
    public byte Reserver ;                        //1
}

//讨伐保护者信息响应2
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1852)]
public class MSG_RESP_BIG_BAD_BOSS_HERO : BaseMsg
{
    public ushort Reserver;                    //2  
    public byte Reserve2;                     //1
    public byte DataLen;                       //1
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
    public BigBadBossHero[] Data;

    /// <summary>
    /// Only allocates the 50-slot array at its SizeConst length; no element constructor runs here,
    /// so each slot holds its type's default until filled.
    /// </summary>
    public MSG_RESP_BIG_BAD_BOSS_HERO()
    {
        Data = new BigBadBossHero[50];
    }
}

//讨伐保护者信息响应3
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1853)]
public class MSG_RESP_BIG_BAD_BOSS_STATUS : BaseMsg
{
    public ushort BigBadBossLevel;         //2
    public byte BigBadBossStatus;          //1
    public byte BigBadBossReward;          //1
    public uint BigBadBossBattleTime;     //4
}

//宝库开启请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1854)]
public class MSG_REQUEST_BIG_BAD_BOSS_REWARD : BaseRequestMsg
{
    public byte CardID;                  //1
}

//宝库开启响应
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1855)]
public class MSG_RESP_BIG_BAD_BOSS_REWARD : BaseMsg
{
    public ushort BigBadBossLevelv;          //2
    public ushort PrizesID;        //2
    public uint PrizesNum;         //4
    public byte CardID;        //1
}
