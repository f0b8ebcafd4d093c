/*
 * Declares four hero response messages, for the hero grid count (1513), talent reset or rework
 * (1521), recruiting (1517) and reviving (1519). Their constructors are empty, so every field
 * starts at zero.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using ProtoBuf;

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1513)]
public class MSG_RESP_ADDHEROGRID : BaseMsg
{
    public MSG_RESP_ADDHEROGRID()
    {

    }
    //玩家当前包里冲锋英雄的格子数
    public byte ChargeHeroNum;     //1
  
}


//重置英雄的天赋 或改造英雄天赋
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1521)]
public class MSG_RESP_REFRESHHEROTALENT2 : BaseMsg
{
    public MSG_RESP_REFRESHHEROTALENT2()
    {

    }
    public int Type;           //0:表示重置所有天赋 1：表示改造一个天赋
    public int HeroIndexId;    //英雄IndexId
    /// <summary>
    /// With Pack = 1 the single-byte TalentId follows the two ints directly, for 9 bytes in all.
    /// </summary>
    public byte TalentId;      //要改变的天赋Id
}

//请求招募英雄的响应消息
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1517)]
public class MSG_RESP_TAKEHERO : BaseMsg
{
    public MSG_RESP_TAKEHERO()
    {

    }
    //招募到的英雄的Id
    public int HeroId;
    //英雄的天赋
    public int TalentId;
    public int HeroIndexId;
    
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1519)]
public class MSG_RESP_RELIVEHERO : BaseMsg
{
    public MSG_RESP_RELIVEHERO()
    {

    }
    //复活的英雄的indexid
    public int HeroIndexId;               //4
   
}
