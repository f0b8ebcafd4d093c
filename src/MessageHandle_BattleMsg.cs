/*
 * Declares the battle messages: the finish report sent to the server (1019) and its result (1020),
 * and two requests for ending a battle early from the attacking or defending side (2000, 2001). It
 * also declares an empty begin-battle request (2009), which is told apart only by its type id.
 */
using System;
using System.Runtime.InteropServices;


//完成本次战斗后反馈给服务器
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1019)]
public class MSG_REQUEST_FINISHBATTLE : BaseRequestMsg
{
    public long UserId;                      //8
    public long ObjUserId;                   //8
    public uint ProtectEndTime;              //4
}

//完成战斗后服务器给客户端返回
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1020)]
public class MSG_RESP_FINISHBATTLE : BaseMsg
{
    /// <summary>
    /// Allocates the three arrays at exactly their SizeConst lengths of 256, 10 and 10.
    /// </summary>
    public MSG_RESP_FINISHBATTLE()
    {
        Content = new sbyte[256];
        LayHeroIndexId = new byte[10];
        LayHeroExp = new uint[10];
    }

    public byte WinFlag;           //1
    public sbyte FinishFlag;        //1
    public sbyte LayHeroLen;        //1
    public sbyte Reserve;              //1

	//回放Id   只有用铜钱采集才有
    public uint ReportId;         //4
    public int HeroExp;                //4

    public int HeroChip;               //4
    public int Money;                  //4
    public int Crystal;                //4
    public int AttackerWinPoint;                //4

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public sbyte[] Content;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] LayHeroIndexId;  //英雄的IndexId

    /// <summary>
    /// These two bytes after the 10-byte LayHeroIndexId bring the offset to 296, so LayHeroExp
    /// starts at an even position. The whole field list spans 336 bytes.
    /// </summary>
    public short Reserve2;     //2

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public uint[] LayHeroExp;      //阵亡部队获取的经验
}

//中途结束战斗时发送的消息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 2000)]
public class MSG_REQUEST_ATTACKERBATTLELOSING : BaseRequestMsg
{
    public int TargetId;          //4
    public int Type;              //4
    public int Id;                //4
}

//中途结束战斗时发送的消息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 2001)]
public class MSG_REQUEST_DEFENDERBATTLELOSING : BaseRequestMsg
{
    public int BuildingIndexId;    //4
    public int Type;              //4
    public int Id;                //4
}


//在战场上发送此消息告诉服务器开始战斗,同时把消息发过去
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 2009)]
public class MSG_REQUEST_BEGINBATTLE : BaseRequestMsg
{

}
