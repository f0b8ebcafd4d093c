/*
 * Declares the mission stage messages: a stage info request and response keyed by MissionStageId,
 * and the list of passed stages. The buildings, soldiers and heroes of a stage each arrive in a
 * separate message (1804 to 1806). A request and response pair raises the number of claimable
 * stages.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using ProtoBuf;

//任务关卡信息请求
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1800)]
public class MSG_REQUEST_MISSIONSTAGE_INFO : BaseRequestMsg
{
    public int MissionStageId;
}

//任务关卡信息响应
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1801)]
public class MSG_RESP_MISSIONSTAGE_INFO : BaseMsg
{
    public int MissionStageId;
}

//已通过的任务关卡信息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1803)]
public class MSG_RESP_PASS_MISSIONSTAGE : BaseMsg
{
    public int DataLen;                     //4
    public long UserId;                     //8
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 125)]
    public MissionStageStatus[] Data;

    /// <summary>
    /// Allocates the 125-slot array at its SizeConst length without constructing each entry.
    /// </summary>
    public MSG_RESP_PASS_MISSIONSTAGE()
    {
        Data = new MissionStageStatus[125];
    }
}


//任务关卡建筑信息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1804)]
public class MSG_RESP_MISSIONSTAGE_BUILDING : BaseMsg
{
    /// <summary>
    /// EndFlag and DataLen are ushort here, while the soldier message declares the same pair as
    /// short. Both take 2 bytes, giving a 4-byte header before the array.
    /// </summary>
    public ushort EndFlag;
    public ushort DataLen;                     //2
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
    public MissionStageBuilding[] Data;

    /// <summary>
    /// Being private, this constructor cannot be called with new from outside the class; it sizes
    /// Data at 80 slots.
    /// </summary>
    private MSG_RESP_MISSIONSTAGE_BUILDING()
    {
        Data = new MissionStageBuilding[80];
    }
}

//任务关卡士兵信息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1805)]
public class MSG_RESP_MISSIONSTAGE_SOLDIER : BaseMsg
{
    public short EndFlag;
    public short DataLen;                     //2
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
    public MissionStageSoldier[] Data;

    public MSG_RESP_MISSIONSTAGE_SOLDIER()
    {
        Data = new MissionStageSoldier[120];
    }
}

//任务关卡英雄信息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1806)]
public class MSG_RESP_MISSIONSTAGE_HERO : BaseMsg
{
    /// <summary>
    /// A 4-byte count, unlike the 2-byte counts in the building and soldier messages.
    /// </summary>
    public uint DataLen;                     //4
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
    public MissionStageHero[] Data;

    public MSG_RESP_MISSIONSTAGE_HERO()
    {
        Data = new MissionStageHero[80];
    }
}

//增加可领取关卡数量
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1807)]
public class MSG_REQUEST_ADD_MISSIONSTAGE_NUM : BaseRequestMsg
{
    
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1808)]
public class MSG_RESP_ADD_MISSIONSTAGE_NUM : BaseMsg
{
    public int MissionStageNum;
    public uint MissionStageRefreshTime;
}
