/*
 * Defines fixed-layout message classes for a network protocol covering email notices, buildings,
 * walls, traps, soldiers and heroes. Each class carries a NetworkMsgAttrAttribute with a
 * ZenriTiaMsgTypeId number and derives from BaseRequestMsg for requests or BaseMsg for responses.
 * Each uses sequential layout with Pack = 1, so its fields follow one another in declaration order
 * with no padding bytes. Arrays are marked ByValArray with a SizeConst, and the constructors that
 * allocate them use exactly that length, so each such array always takes the same number of bytes
 * whatever the other fields hold. No two classes here share a type id, and many requests have a
 * response at the next number, such as 1300 and 1301.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The only field of its own is a 4-byte int. The constructor sets it to zero, which is also the
/// value a new int field already has.
/// </summary>
[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1112)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_NEWEMAILNOTICE : BaseMsg
{
    public int NewEmailCount;

    public MSG_RESP_NEWEMAILNOTICE()
    {
       NewEmailCount = 0;
    }
};

/// <summary>
/// Carries one 4-byte AutoId; the response with id 1106 starts with an AutoId int of the same size.
/// </summary>
[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1105)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_READEMAIL : BaseRequestMsg
{
    public int AutoId;

    public MSG_REQUEST_READEMAIL()
    {
       AutoId = 0;
    }
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1106)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_READEMAIL : BaseMsg
{
    public int AutoId;
    /// <summary>
    /// SizeConst = 256 fixes Content at 256 bytes inline after the 4-byte AutoId, 260 bytes in all.
    /// The message has no separate length field for Content.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)] 
    public byte[] Content;

    public MSG_RESP_READEMAIL()
    {
       AutoId = 0;
       // Allocates exactly SizeConst bytes so the array matches the fixed slot declared for it.
       Content = new byte[256];
    }
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1300)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_CREATEBUILD : BaseRequestMsg
{
    /// <summary>
    /// The packed payload is 16 bytes: BuildingId and IndexId take 4 each, PosX and PosY take 2
    /// each (0 to 65535), then QueueCreditFlag takes 4. Reordering or retyping any field shifts
    /// every later byte.
    /// </summary>
    public int BuildingId;
    public int IndexId;
    public ushort PosX;
    public ushort PosY;
    public int QueueCreditFlag;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1301)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_CREATEBUILD : BaseMsg
{
    /// <summary>
    /// The response adds LevelId and NeedTime and moves the positions to the end: four ints plus
    /// two ushorts make 20 bytes. Its order differs from the request's, so the two layouts are not
    /// interchangeable.
    /// </summary>
    public int BuildingId;
    public int LevelId;
    public int IndexId;
    public int NeedTime;
    public ushort PosX;
    public ushort PosY;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1305)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_CANCELBUILD : BaseRequestMsg
{
    public int IndexId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1306)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_CANCELBUILD : BaseMsg
{
    public int IndexId;
    /// <summary>
    /// ErrorCode is a signed byte (-128 to 127). Pack = 1 places it straight after IndexId, so the
    /// payload is 5 bytes, not 8.
    /// </summary>
    public sbyte ErrorCode;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1303)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_BUILDINFO : BaseMsg
{
    public MSG_RESP_BUILDINFO()
    {
        // Allocates all 60 slots and fills each with a new element, so the array matches SizeConst
        // and no slot is null.
        Data = new MSG_RESP_BUILDINFO_TEMP[60];
        for(int i = 0; i < 60; ++i)
            Data[i] = new MSG_RESP_BUILDINFO_TEMP();
        EndFlag = 0;
        DataLen = 0;
        UserId = 0;
    }
    /// <summary>
    /// Layout follows declaration order, not where the constructor sits. EndFlag (2), DataLen (2)
    /// and UserId (8) form a 12-byte header before the 60 entries.
    /// </summary>
    public short EndFlag;
    public short DataLen;
    public long UserId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
    public MSG_RESP_BUILDINFO_TEMP[] Data;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1313)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_MOVEBUILD : BaseRequestMsg
{
    /// <summary>
    /// Same shape as the 1314 response: IndexId (4), PosX (2), PosY (2), 8 bytes.
    /// </summary>
    public int IndexId;
    public ushort PosX;
    public ushort PosY;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1314)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_MOVEBUILD : BaseMsg
{
    public int IndexId;
    public ushort PosX;
    public ushort PosY;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1311)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_SPEEDBUILDING : BaseRequestMsg
{
    public int IndexId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1319)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_GAINRESBUILDING : BaseRequestMsg
{
    public int IndexId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1320)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_GAINRESBUILDING : BaseMsg
{
    /// <summary>
    /// Three ints, 12 bytes, led by the IndexId sent in request 1319.
    /// </summary>
    public int IndexId;
    public int Storage;
    public int AddValue;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1330)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_REPAIRBUILDCOMPLETE : BaseMsg
{
    public int IndexId;
    public int SpareTime;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1304)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_BUILDCOMPLETE : BaseMsg
{
    public int IndexId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1321)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_CHANGEBUILDING : BaseRequestMsg
{
    /// <summary>
    /// An 8-byte request; the 1322 response repeats both ints and appends LevelId, giving 12 bytes.
    /// </summary>
    public int InstanceIndexId;
    public int BuildingTypeId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1322)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_CHANGEBUILDING : BaseMsg
{
    public int InstanceIndexId;
    public int BuildingTypeId;
    public int LevelId;
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1323)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_FILLSTORAGECREDIT : BaseRequestMsg
{
    public int Type;
    public int Value;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1325)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_DELETEBUILDING : BaseRequestMsg
{
    /// <summary>
    /// IndexId then QueueCreditFlag, 8 bytes; CREATEBUILD also ends with a QueueCreditFlag int.
    /// </summary>
    public int IndexId;
    public int QueueCreditFlag;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1326)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_DELETEBUILDING : BaseMsg
{
    public int IndexId;
    public int NeedTime;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1327)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_DELBUILDCOMPLETE : BaseMsg
{
    public int IndexId;
    public int Credit;
}

/// <summary>
/// Adds no fields, so it differs from its base only by id 1328.
/// </summary>
[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1328)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_ADDBUILDINGQUEUE : BaseRequestMsg
{
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1329)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_ADDBUILDINGQUEUE : BaseMsg
{
    public int QueueCount;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1331)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_BUILDINGSHOPING : BaseRequestMsg
{
    public int Type;
    public int Id;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1332)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_BUILDINGSHOPING : BaseMsg
{
    public int Type;
    public int Id;
    public int ProtectTime;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1333)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_UPGRADEWALL : BaseRequestMsg
{
    /// <summary>
    /// Data always occupies 100 ushorts (200 bytes) after the 4-byte DataLen, 204 bytes in all.
    /// Nothing in this class ties DataLen's value to the array length.
    /// </summary>
    public int DataLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public ushort[] Data;
    
    public MSG_REQUEST_UPGRADEWALL()
    {
        // Allocates exactly SizeConst elements to fill the declared slot.
        Data = new ushort[100];
    }
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1334)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_UPGRADEWALL : BaseMsg
{
    /// <summary>
    /// The response mirrors the request's 204-byte layout under id 1334.
    /// </summary>
    public int DataLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public ushort[] Data;
    
    public MSG_RESP_UPGRADEWALL()
    {
        Data = new ushort[100];
    }
}

/// <summary>
/// A value-type entry of 8 packed bytes: BuildingIndexId (2), Reserve (2), HeroLen (1), HeroIndexId
/// (3). Because it is a struct, new MSG_BUILDINGBINDHERO() leaves HeroIndexId null until Init runs
/// on the storage itself.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_BUILDINGBINDHERO
{
    /// <summary>
    /// Assigns through this, so it changes only the variable, field or array element it is called
    /// on directly. Calling it on a copy, such as a local taken from an array, leaves the
    /// original's HeroIndexId null.
    /// </summary>
    internal void Init()
    {
        HeroLen         = 0;
        Reserve         = 0;
        BuildingIndexId = 0;
        // Exactly 3 bytes to match SizeConst. Init sets fields in a different order from their
        // declaration, which does not affect layout.
        HeroIndexId     = new byte[3];
    }
    
    public ushort  BuildingIndexId;
    public short   Reserve;
    public byte    HeroLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[]      HeroIndexId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1336)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_BUILDINGBINDHERO : BaseMsg
{
    public MSG_RESP_BUILDINGBINDHERO()
    {
        // Ten entries of 8 bytes make an 80-byte array after a 20-byte header (DataLen 4, UserId
        // 8, ObjUserId 8), 100 bytes of own fields.
        Data = new MSG_BUILDINGBINDHERO[10];
        for(int i = 0; i < 10; ++i)
        {
            Data[i] = new MSG_BUILDINGBINDHERO();
            // Data[i].Init() mutates the element in place because an array element is a variable.
            // The assignment above alone would leave HeroIndexId null.
            Data[i].Init();
        }
        DataLen = 0;
        UserId = 0;
        ObjUserId = 0;
    }
    public int DataLen;  
    public long  UserId;                  
    public long  ObjUserId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_BUILDINGBINDHERO[] Data;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1337)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_RESET_TRAP : BaseRequestMsg
{
    public int idPlayerBldg;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1338)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_RESET_TRAP : BaseMsg
{
    /// <summary>
    /// Returns idPlayerBldg plus a 4-byte Result, 8 bytes.
    /// </summary>
    public int idPlayerBldg;
    public int Result;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1410)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_SOLDIERLEVEL : BaseMsg
{
    public MSG_RESP_SOLDIERLEVEL()
    {
        // Allocates and fills all 100 slots, so none is null.
        Data = new MSG_RESP_SOLDIERLEVEL_TEMP[100];
        for(int i = 0; i < 100; ++i)
            Data[i] = new MSG_RESP_SOLDIERLEVEL_TEMP();

        UpgradeEndTime     = 0;
        UserId             = 0;
        ObjUserId          = 0;
        NeedTime           = 0;
        UpgradeSoldierId   = 0;
        DataLen            = 0;
    }
    /// <summary>
    /// The header is 28 bytes: UpgradeEndTime 4, UserId 8, ObjUserId 8, NeedTime 4,
    /// UpgradeSoldierId 2, DataLen 2. The two time fields are unsigned 32-bit (0 to 4294967295),
    /// and UpgradeSoldierId is signed 16-bit.
    /// </summary>
    public uint      UpgradeEndTime;  
    public long      UserId;          
    public long      ObjUserId;       
    public uint      NeedTime;        
    public short     UpgradeSoldierId;
    public ushort  DataLen;         

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public MSG_RESP_SOLDIERLEVEL_TEMP[] Data;      
}

/// <summary>
/// Adds no fields; id 1400 alone marks it.
/// </summary>
[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1400)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_SOLDIERINFO : BaseRequestMsg
{
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1401)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_SOLDIERINFO : BaseMsg
{
    /// <summary>
    /// Nested enums add no bytes to the message; their members take the implicit values 0 and 1.
    /// </summary>
    public enum PackingInfo
    {
        NotLastPack,
        LastPack
    };

    public enum MessageType
    {
        Regular,
        SpeedUp
    };

    public MSG_RESP_SOLDIERINFO()
    {
        Data = new MSG_RESP_SOLDIERINFO_TEMP[100];
    }

    /// <summary>
    /// The header is 16 bytes: BuildingIndexId 2, Type 1, EndPackFlag 1, UserId 8, DataLen 4,
    /// followed by 100 entries.
    /// </summary>
    public ushort BuildingIndexId;
    public sbyte          Type;
    public sbyte          EndPackFlag;
    public long           UserId;

    public int     DataLen;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 100)]
    public MSG_RESP_SOLDIERINFO_TEMP[]       Data;
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1408)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_BUILDSOLDIERINFO : BaseRequestMsg
{
    public int BuildingIndexId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1409)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_BUILDSOLDIERINFO : BaseMsg
{
    public MSG_RESP_BUILDSOLDIERINFO()
    {
        Data = new MSG_RESP_BUILDSOLDIERINFO_TEMP[20];
    }
    /// <summary>
    /// Two 4-byte ints form an 8-byte header ahead of a fixed 20-entry array.
    /// </summary>
    public int                          BuildingIndexId;
    public int                          DataLen;        
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    public MSG_RESP_BUILDSOLDIERINFO_TEMP[]     Data;         
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1403)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_CREATESOLDIER : BaseRequestMsg
{
    public MSG_REQUEST_CREATESOLDIER()
    {
        // SoldierNum defaults to 1, the only non-zero default among these constructors, so a
        // request whose SoldierNum is never set still carries 1. As an sbyte it tops out at 127.
        SoldierNum = 1;
    }
    /// <summary>
    /// The payload is 10 bytes: BuildingIndexId 4, SoldierId 4, SoldierNum 1, CreditFlag 1.
    /// </summary>
    public int   BuildingIndexId;    
    public int   SoldierId;          
    public sbyte SoldierNum;         
    public sbyte CreditFlag;         
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1404)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_CREATESOLDIER : BaseMsg
{
    /// <summary>
    /// Three ints and a trailing sbyte, 13 bytes with no padding.
    /// </summary>
    public int   BuildingIndexId;    
    public int   SoldierId;          
    public int   NeedTime;            
    public sbyte SoldierNum;         
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1405)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_CANCELSOLDIER : BaseRequestMsg
{
    public int   BuildingIndexId;    
    public int   SoldierId;          
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1406)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_CANCELSOLDIER : BaseMsg
{
    /// <summary>
    /// BuildingIndexId, SoldierId and NeedTime, 12 bytes.
    /// </summary>
    public int   BuildingIndexId;    
    public int   SoldierId;          
    public int   NeedTime;            
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1407)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_SOLDIERCOMPLETE : BaseMsg
{ 
    public int   BuildingIndexId;    
    public int   SoldierId;          
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1411)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_UPGRADESOLDIER : BaseRequestMsg
{ 
    public int     SoldierId;        
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1412)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_UPGRADESOLDIER : BaseMsg
{
    public int   SoldierId;          
    public int   NeedTime;            
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1413)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_UPGRADESOLDIERCOMPLETE : BaseMsg
{
    public int   SoldierId;          
}

/// <summary>
/// Adds no fields. Its id 1415 is declared ahead of 1414, and declaration order in this file plays
/// no part in the ids.
/// </summary>
[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1415)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_SPEEDUPGRADESOLDIER : BaseRequestMsg
{
}
[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1414)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_SPEEDSOLDIER : BaseRequestMsg
{ 
    public int   BuildingIndexId;    
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1416)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_DELETESOLDIER : BaseRequestMsg
{ 
    public int   BuildingIndexId;    
    public int   SoldierId;          
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1417)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_DELETESOLDIER : BaseMsg
{
    public int   BuildingIndexId;    
    public int   SoldierId;          
}

/// <summary>
/// Adds no fields; id 1500 alone marks it.
/// </summary>
[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1500)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_HEROINFO : BaseRequestMsg
{
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1502)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_CREATEHERO : BaseRequestMsg
{
    /// <summary>
    /// Values of Type for the common heroes (HeroConsts.Hero_Hire_Model Gold and Cred).
    /// </summary>
    public enum CreateType
    {
        COMMON_CHEAP = 0,
        COMMON_EXPENSIVE = 1,
    }

    /// <summary>
    /// Type is a 4-byte int even though CreateType defines only 0 and 1. Num is one unsigned byte
    /// (0 to 255), giving a 5-byte payload.
    /// </summary>
    public int     Type;
    public byte    Num;
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1510)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_EXCHANGEHEROCHIP : BaseRequestMsg
{
    public int          HeroId;
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1504)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_SETHEROBASE : BaseRequestMsg
{
    public int   BuildingIndexId;
    public int   HeroIndexId;

}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1506)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_UPGRADEHERO : BaseRequestMsg
{
    /// <summary>
    /// HeroIndexId 4, DelHeroLen 4, then always five ints (20 bytes), 28 bytes in all whatever
    /// DelHeroLen holds.
    /// </summary>
    public int      HeroIndexId;
    public uint     DelHeroLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public int[]    DelHeroIndexId;

    public MSG_REQUEST_UPGRADEHERO()
    {
        DelHeroIndexId = new int[5];
    }
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1508)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_UPGRADEHEROSTAR : BaseRequestMsg
{
    /// <summary>
    /// Same 28-byte layout as MSG_REQUEST_UPGRADEHERO under id 1508.
    /// </summary>
    public int      HeroIndexId;
    public uint     DelHeroLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public int[]    DelHeroIndexId;

    public MSG_REQUEST_UPGRADEHEROSTAR()
    {
        DelHeroIndexId = new int[5];
    }
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1512)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_ADDHEROGRID : BaseRequestMsg
{
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1520)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_REFRESHHEROTALENT2 : BaseRequestMsg
{
    public int Type;
    public int HeroIndexId;

}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1518)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_RELIVEHERO : BaseRequestMsg
{
    public int          HeroIndexId;
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1335)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_BUILDINGBINDHERO : BaseRequestMsg
{
    /// <summary>
    /// Data is a struct, so its 8 bytes sit inline in the message rather than being referenced.
    /// </summary>
    public MSG_BUILDINGBINDHERO Data;

    public MSG_REQUEST_BUILDINGBINDHERO()
    {
        Data = new MSG_BUILDINGBINDHERO();
        // This works because Data is a field. If Data became a property, Data.Init() would run on
        // a temporary copy and leave HeroIndexId null.
        Data.Init();
    }
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1501)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_HEROINFO : BaseMsg
{
    public MSG_RESP_HEROINFO()
    {
        // Allocates and fills all 60 slots. The header ahead of them is 20 bytes: DataLen 2,
        // PackNum 2, UserId 8, ObjUserId 8.
        Data = new MSG_RESP_HEROINFO_TEMP[60];
        for(int i = 0; i < 60; ++i)
            Data[i] = new MSG_RESP_HEROINFO_TEMP();
        DataLen = 0;
        PackNum = 0;
        UserId = 0;
        ObjUserId = 0;
    }

    public short      DataLen;  
    public short      PackNum;     
    public long  UserId;          
    public long  ObjUserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 60)]
    public MSG_RESP_HEROINFO_TEMP[]    Data;        
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1503)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_CREATEHERO : BaseMsg
{
    public MSG_RESP_CREATEHERO()
    {
        // Five filled entries follow DataLen (4) and Type (1). This Type is a byte, while the
        // request's Type is an int.
        Data = new MSG_RESP_HEROINFO_TEMP[5];
        for(int i = 0; i < 5; ++i)
            Data[i] = new MSG_RESP_HEROINFO_TEMP();
    }
    public int          DataLen;
    public byte     Type;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public MSG_RESP_HEROINFO_TEMP[]    Data;
};

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1505)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_SETHEROBASE : BaseMsg
{
    public int   BuildingIndexId;
    public int   HeroIndexId;

}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1507)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_UPGRADEHERO : BaseMsg
{
    public MSG_RESP_UPGRADEHERO()
    {
        DelHeroIndexId = new int[5];
        // Creates the single entry that sits inline after the five-int array, so the field does
        // not stay at its default.
        Data = new MSG_RESP_HEROINFO_TEMP();
    }

    public uint             DelHeroLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public int[]             DelHeroIndexId;
    public MSG_RESP_HEROINFO_TEMP    Data; 
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1509)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_UPGRADEHEROSTAR : BaseMsg
{
    public MSG_RESP_UPGRADEHEROSTAR()
    {
        // HeroIndexId, HeroId and DelHeroLen at 4 bytes each, then five ints: 32 bytes.
        DelHeroIndexId = new int[5];
    }

    public int   HeroIndexId;
    public int   HeroId;
    public uint  DelHeroLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public int[] DelHeroIndexId;
}

[NetworkMsgAttrAttribute(ZenriTiaMsgTypeId = 1511)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_EXCHANGEHEROCHIP : BaseMsg
{
    /// <summary>
    /// Three ints, 12 bytes, the first two named like the hero fields in MSG_RESP_UPGRADEHEROSTAR.
    /// </summary>
    public int   HeroIndexId;
    public int   HeroId;
    public int   TalentId;
}
