/*
 * Declares the fixed-layout network messages for achievement tasks, activity tasks, cash rewards
 * and the daily login award. Each message class is tagged through NetworkMsgAttr with a
 * ZenriTiaMsgTypeId from 1900 to 1913. Pack = 1 removes padding, so fields sit back to back in
 * declaration order at the widths the trailing size notes give. Where a constructor exists, it
 * sizes each array at its SizeConst length before the message is filled.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using ProtoBuf;

//成就信息请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1900)]
public class MSG_REQUEST_ACHIEVEMENTINFO : BaseRequestMsg
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1901)]
public class MSG_RESP_ACHIEVEMENTINFO : BaseMsg
{
    /// <summary>
    /// Fills all 100 slots with new AchievementTask instances so Data matches the ByValArray
    /// length. When a structure is written out, an embedded array whose length differs from
    /// SizeConst is rejected.
    /// </summary>
    public MSG_RESP_ACHIEVEMENTINFO()
    {
        UserId = 0;
        DataLen = 0;
        Data = new AchievementTask[100];
        for (int i = 0; i < 100; ++i)
            Data[i] = new AchievementTask();
    }
    /// <summary>
    /// UserId follows DataLen directly, 4 bytes in, with no alignment gap.
    /// </summary>
    public int DataLen;                     //4
    public long UserId;                     //8
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public AchievementTask[] Data;
}



//副本任务信息更新
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1904)]
public class MSG_RESP_UPDATEACHIEVEMENT : BaseMsg
{
    public AchievementTask Data;
}

//副本领取奖励请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1902)]
public class MSG_REQUEST_GAINACHIEVEMENTAWARD : BaseRequestMsg
{
    public int TaskId;
}

////////////////////////////////////////
//活动任务

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1907)]
public class MSG_RESP_ACTIVETASKINFO : BaseMsg
{
    /// <summary>
    /// Only builds the 100-slot array, so DataLen and UserId keep their default of zero.
    /// </summary>
    public MSG_RESP_ACTIVETASKINFO()
    {
        Data = new AchievementTask[100];
		for(int i=0;i<100;++i)
			Data[i] = new AchievementTask();
    }
    public int DataLen;                     //4
    public long UserId;                     //8
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public AchievementTask[] Data;
}

/// <summary>
/// One 200-byte entry: 32 + 128 bytes of buffers, four 4-byte uints, four 1-byte fields and 20
/// reserved bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_ACTIVETASKCOMMENT_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;                     //32

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] Comment;                  //128

    public uint MaxNum;                     //4
    public uint Credit;                     //4
    public uint HeroChip;                   //4
    public uint Honor;                      //4

    /// <summary>
    /// Declared as char yet marshalled as one byte, because a sequential layout with no CharSet set
    /// defaults to ANSI characters.
    /// </summary>
    public char Hide;                       //1
    public byte OrderID;                    //1
    public byte TaskId;                     //1
    public byte MarkID;                     //1

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    public byte[] Reserve;                     //20

    /// <summary>
    /// The struct's default constructor leaves all three arrays null, so Init must run before
    /// marshalling to give them their SizeConst lengths.
    /// </summary>
    public void Init()
    {
        Name = new byte[32];
        Comment = new byte[128];
        Reserve = new byte[20];
    }
};

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1910)]
public class MSG_RESP_ACTIVETASKCOMMENT : BaseMsg
{
    /// <summary>
    /// Init is called through the array element, so it sets up the stored struct rather than a
    /// copy.
    /// </summary>
    public MSG_RESP_ACTIVETASKCOMMENT()
    {
        Data = new MSG_RESP_ACTIVETASKCOMMENT_TEMP[5];
        for (int i = 0; i < 5; ++i)
        {
            Data[i] = new MSG_RESP_ACTIVETASKCOMMENT_TEMP();
            Data[i].Init();
        }
    }
    /// <summary>
    /// Five 200-byte entries after this 4-byte field make 1004 bytes of fields.
    /// </summary>
    public int DataLen;                     //4
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public MSG_RESP_ACTIVETASKCOMMENT_TEMP[] Data;
}

//完成活动任务请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1911)]
public class MSG_REQUEST_COMPLETEACTIVETASK : BaseRequestMsg
{
    public int TaskId;                     //4
}

//副本领取奖励请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1908)]
public class MSG_REQUEST_GAINACTIVETASKAWARD : BaseMsg
{
    public int TaskId;                     //4
}

//活动任务信息更新
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1909)]
public class MSG_RESP_UPDATEACTIVETASK : BaseMsg
{
	public MSG_RESP_UPDATEACTIVETASK()
	{
		Data = new AchievementTask();
	}
    public AchievementTask Data;
}

//5.1.3领取现金奖励请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1905)]
public class MSG_REQUEST_GAINCASHAWARD : BaseRequestMsg
{
    public byte Type;          //1      
    public byte Id;             //1
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1906)]
public class MSG_RESP_GAINCASHAWARD : BaseMsg
{
    public uint CashRewardInfo;     //4
}


//每日登陆请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1912)]
public class MSG_REQUEST_GAINDAILYAWARD : BaseRequestMsg
{

}

//每日登陆信息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1913)]
public class MSG_RESP_GAINDAILYAWARD : BaseMsg
{
    public byte ContinueLoginDay;               //0为已经领取  1-6表示今天是第几天
    public byte LoginGainAward;                //1为可领取物品 2为可领取英雄
    public int HeroId;                         //登陆领取英雄Id
}
