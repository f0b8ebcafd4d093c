/*
 * Declares the magic messages: an info request and response, an upgrade request with its response
 * and completion notice, a speed-up request, and a buy request and response. The info response
 * carries the most data: the current upgrade, up to 10 completed magic ids and a 20-entry detail
 * array.
 */
using UnityEngine;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1603)]
public class MSG_REQUEST_MAGICINFO : BaseRequestMsg
{
    public MSG_REQUEST_MAGICINFO()
    {
    }
}

//魔法信息的响应消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1604)]
public class MSG_RESP_MAGICINFO : BaseMsg
{
	//构造函数
    public MSG_RESP_MAGICINFO()
    {
        // Both arrays get their full SizeConst lengths, and each of the 20 detail slots is filled.
        // The zeroing that follows leaves the message in the no-upgrade state that UpgradeEndTime
        // = 0 stands for.
        CompleteMagic = new int[10];
		//申请空间
        Data = new MSG_RESP_MAGICINFO_TEMP[20];
        for (int i = 0; i < 20; ++i)
        {
            Data[i] = new MSG_RESP_MAGICINFO_TEMP();
        }
        DataLen = 0;
        UpgradeEndTime = 0;
        UserId = 0;
        NeedTime = 0;
        UpgradeMagicId = 0;
        CompleteMagicLen = 0;
    }

    //魔法的升级结束时间，如果为0，表示没有升级魔法
    public uint UpgradeEndTime;

    /// <summary>
    /// Follows the 4-byte UpgradeEndTime with no padding under Pack = 1.
    /// </summary>
    public long UserId;


    //升级魔法的加速消耗信息
    public int NeedTime;
    //正在升级的魔法Id
    public int UpgradeMagicId;

    //已经完成升级的魔法的个数
    public int CompleteMagicLen;
    //已经完成升级的魔法Id
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public int[] CompleteMagic;//数组大小最大为10
    
    //后面数据信息的个数
    public int DataLen;
    //后面数据部分，以20为单位，一次发送
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    public MSG_RESP_MAGICINFO_TEMP[] Data;
}

//升级魔法的请求消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1600)]
public class MSG_REQUEST_UPGRADEMAGIC : BaseRequestMsg
{

    //请求升级的魔法的Id
    public int magicID;
}
//升级魔法的响应消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1601)]
public class MSG_RESP_UPGRADEMAGIC : BaseMsg
{

    
    //升级的魔法的Id
    public int magicID;
    //升级魔法所花时间
    public int needTime;
}
//加速Magic升级请求消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1607)]
public class MSG_REQUEST_SPEEDUPGRADEMAGIC : BaseRequestMsg {
    /// <summary>
    /// Carries no fields, so the request is told apart only by type id 1607.
    /// </summary>
    public MSG_REQUEST_SPEEDUPGRADEMAGIC()
	{

	}
}

//Magic升级完成响应消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1602)]
public class MSG_RESP_UPGRADEMAGICCOMPLETE : BaseMsg
{
    
    //魔法的Id
    public int magicID;
}

//购买魔法块的请求消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1605)]
public class MSG_REQUEST_BUYMAGICPROPS : BaseRequestMsg
{

    //请求购买升级的魔法的Id
    public int magicID;
}


//购买魔法块的响应消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1606)]
public class MSG_RESP_BUYMAGICPROPS : BaseMsg
{
    
    //升级的魔法的Id
    public int magicID;

}
