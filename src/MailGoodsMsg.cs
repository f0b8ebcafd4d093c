/*
 * Declares fixed-layout network messages for mail that carries goods. They are a request and
 * response listing mail entries, a claim request and reply keyed by AutoId, and a reply carrying
 * an error code, user id and agree flag. Sequential layout with Pack=1 removes padding, so field
 * order and sizes alone set each message's byte layout.
 */
using System;
using System.Runtime.InteropServices;
using JALVEDOR.Network;
using UnityEngine;

[NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)1117)]
[StructLayout(LayoutKind.Sequential, Pack=1)]
public class MSG_REQUEST_GOODSEMAILINFO : BaseRequestMsg
{
    public MSG_REQUEST_GOODSEMAILINFO()
    {
    }
}

/// <summary>
/// With Pack=1 each entry takes 256 + 4 + 6×4 + 1 + 3 = 288 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack=1)]
public struct MSG_RESP_GOODSEMAILINFO_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=256)]
    public byte[] Content;
    public uint DateTime;
    public int AutoId;
    public int Money;
    public int Credit;
    public int HonorPoint;
    public int HeroChip;
    public int Crystal;
    public sbyte Type;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
    public sbyte[] Reserve;
    /// <summary>
    /// A struct's default value leaves the ByValArray fields null, so Init has to run before an
    /// entry is marshalled.
    /// </summary>
    public void Init()
    {
        this.Content = new byte[256];
        this.Reserve = new sbyte[3];
    }

    public override string ToString()
    {
        return string.Format("[MSG_RESP_GOODSEMAILINFO_TEMP: Money={0}, Credit={1}, HonorPoint={2}, HeroChip={3}, Crystal={4}, Type={5}]", new object[] { this.Money, this.Credit, this.HonorPoint, this.HeroChip, this.Crystal, this.Type });
    }
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)1118)]
[StructLayout(LayoutKind.Sequential, Pack=1)]
public class MSG_RESP_GOODSEMAILINFO : BaseMsg
{
    public byte Reserve;
    public byte DataLen;
    public ushort EmailCount;
    /// <summary>
    /// Each message always lays out exactly three entries, and this class does not tie EmailCount
    /// or DataLen to the array.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
    public MSG_RESP_GOODSEMAILINFO_TEMP[] Data;
    public MSG_RESP_GOODSEMAILINFO()
    {
        this.Reserve = 0;
        this.DataLen = 0;
        this.EmailCount = 0;
        this.Data = new MSG_RESP_GOODSEMAILINFO_TEMP[3];
        for (int i = 0; i < 3; i++)
        {
            this.Data[i] = new MSG_RESP_GOODSEMAILINFO_TEMP();
            this.Data[i].Init();
        }
    }
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)1107)]
[StructLayout(LayoutKind.Sequential, Pack=1)]
public class MSG_REQUEST_CLAIMEMAILGOODS : BaseRequestMsg
{
    /// <summary>
    /// Identifies which mail entry to claim, matching AutoId in the listed entries.
    /// </summary>
    public int AutoId;
    public MSG_REQUEST_CLAIMEMAILGOODS()
    {
    }
}

[StructLayout(LayoutKind.Sequential, Pack=1), NetworkMsgAttr(ZenriTiaMsgTypeId=((ushort) 1108))]
public class MSG_RESP_CLAIMEMAILGOODS : BaseMsg
{
    public int ErrorCode;
    public int AutoId;
    public MSG_RESP_CLAIMEMAILGOODS()
    {
    }
}

[StructLayout(LayoutKind.Sequential, Pack=1), NetworkMsgAttr(ZenriTiaMsgTypeId=((ushort) 0x8f5))]
public class MSG_RESP_DEALCONSORTIAAUTHUSER : BaseMsg
{
    public int ErrorCode;
    public long UserId;
    public int Agree;
}
