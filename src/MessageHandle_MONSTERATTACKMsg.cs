/*
 * Declares the monster attack messages: an info request answered by four responses for general
 * info, soldiers, heroes and status (1831 to 1834), and a card request and response for the
 * treasure reward. It also covers hero experience rewards, a ranking request and response, and a
 * personal best record request and response. The rank entry struct also turns its name bytes into
 * display text, which is the only logic here beyond array allocation.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Text;
using ProtoBuf;

//副本信息请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1830)]
public class MSG_REQUEST_MONSTER_ATTACK_INFO : BaseRequestMsg
{
    public ushort MonsterAttackID;              //2
    public byte MonsterAttackType;              //1
    public byte RequestType;                    //1
}

//副本信息响应1
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1831)]
public class MSG_RESP_MONSTER_ATTACK_INFO : BaseMsg
{
    public uint MonsterAttackRefreshTime;         //4
    public ushort MonsterAttackNum;        //2
    public ushort MonsterAttackID;         //2
    public byte MonsterAttackType;         //1
    public byte Reserver;                  //1
}

//副本信息响应2
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1832)]
public class MSG_RESP_MONSTER_ATTACK_SOLDIER : BaseMsg
{
    public ushort Reserve;                     //2
    public byte MsgNum;                      //1
    public byte DataLen;                     //1
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public MonsterAttackSoldier[] Data;

    /// <summary>
    /// Allocates the 100 slots without constructing entries, so each element holds its type's
    /// default until filled.
    /// </summary>
    public MSG_RESP_MONSTER_ATTACK_SOLDIER()
    {
        Data = new MonsterAttackSoldier[100];
    }
}

//副本信息响应3
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1833)]
public class MSG_RESP_MONSTER_ATTACK_HERO : BaseMsg
{
    public ushort Reserve;                     //2
    public byte Reserve2;                      //1
    public byte DataLen;                     //1
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
    public MonsterAttackHero[] Data;

    public MSG_RESP_MONSTER_ATTACK_HERO()
    {
        Data = new MonsterAttackHero[50];
    }
}

//副本信息响应4
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1834)]
public class MSG_RESP_MONSTER_ATTACK_STATUS : BaseMsg
{
    public ushort MonsterAttackID;         //2
    public byte MonsterAttackType;         //1
    public byte Status;                    //1
    public byte Reward;                    //1
    /// <summary>
    /// Under Pack = 1 the 4-byte BattleTime starts right after three 1-byte fields, at offset 5.
    /// </summary>
    public uint BattleTime;                //4
}

//宝库开启请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1835)]
public class MSG_REQUEST_MONSTER_ATTACK_REWARD : BaseRequestMsg
{
    public byte CardID;                  //1
}

//宝库开启响应
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1836)]
public class MSG_RESP_MONSTER_ATTACK_REWARD : BaseMsg
{
    /// <summary>
    /// Fields total 15 bytes: three 2-byte ids, two 4-byte values and a 1-byte CardID.
    /// </summary>
    public ushort MonsterAttackID;         //2
    public ushort ID;                      //2
    public ushort ID2;                     //2
    public uint Num;                       //4
    public uint Num2;                      //4
    public byte CardID;                    //1
}



//英雄经验奖励
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1840)]
public class MSG_RESP_MONSTER_REWARD_HERO_EXP : BaseMsg
{
    public int DataLen;                     //4
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
    public MSG_RESP_MONSTER_REWARD_HERO_EXP_TEMP[] Data;

    /// <summary>
    /// Like the mission building constructor, this one is private; it sizes Data at 50 slots.
    /// </summary>
    private MSG_RESP_MONSTER_REWARD_HERO_EXP()
    {
        Data = new MSG_RESP_MONSTER_REWARD_HERO_EXP_TEMP[50];
    }
}

//战骨排行信息请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1838)]
public class MSG_REQUEST_MONSTER_ATTACK_RANK : BaseRequestMsg
{
    public long UserId;                       //8
    public ushort MonsterAttackID;            //2
    public byte MonsterAttackType;            //1
    public byte RequestType;                  //1
}

/// <summary>
/// Each rank entry is 44 bytes: a 32-byte name buffer, the 8-byte UserId and a 4-byte Value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_MONSTER_ATTACK_RANK_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;                    //32
    public long UserId;                    //8
    public uint Value;                     //4

    /// <summary>
    /// Starts from the UserId as text and replaces it with the UTF-8 decoding of Name whenever Name
    /// is non-null and non-empty. For example, UserId 1001 with a null Name gives "1001". The whole
    /// array is decoded, so any zero bytes padding a short name stay in the returned string as NUL
    /// characters.
    /// </summary>
    public string GetDisplayName()
    {
        string sRet = UserId.ToString();
        if (null!=Name&&Name.Length > 0)
        {
            sRet = Encoding.UTF8.GetString(Name);
        }

        return sRet;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1839)]
public class MSG_RESP_MONSTER_ATTACK_RANK : BaseMsg
{
    /// <summary>
    /// Ten 44-byte entries follow a 12-byte header of UserId, MonsterAttackID, RankType and
    /// DataLen, for 452 bytes in all.
    /// </summary>
    public long UserId;                       //8
    public ushort MonsterAttackID;            //2
    public byte RankType;                     //1
    public byte DataLen;                      //1
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_RESP_MONSTER_ATTACK_RANK_TEMP[] Data;
}

//战骨个人最佳战绩
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1841)]
public class MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD : BaseRequestMsg
{
    public long UserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1842)]
public class MSG_RESP_MONSTER_ATTACK_BEST_RECORD : BaseMsg
{
    /// <summary>
    /// DataLen sits before the 2-byte MonsterAttackID, which therefore starts at offset 9 under
    /// Pack = 1; the header is 11 bytes.
    /// </summary>
    public long UserId;                      //8
    public byte DataLen;                     //1
    public ushort MonsterAttackID;           //2
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public MSG_RESP_MONSTER_ATTACK_BEST_RECORD_TEMP[] Data;
}
