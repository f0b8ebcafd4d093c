/*
 * Defines fixed-layout message classes for battle checks, battle-player lookups and consortia
 * features: creating, joining, ranking, member lists, editing, buffs, voting, bosses, job setting
 * and join approvals. Each class is tagged through NetworkMsgAttr with a numeric ZenriTiaMsgTypeId
 * and uses sequential layout with one-byte packing, so its own fields follow declaration order
 * with no padding. Requests derive from BaseRequestMsg and responses from BaseMsg. Many requests
 * pair with a response whose id is one higher, such as 2204 and 2205. Text and lists travel as
 * fixed arrays sized by MarshalAs SizeConst, and each is allocated at that length by a constructor
 * or, inside structs, by Init.
 */
using System.Runtime.InteropServices;
using System;

//请不要随便修改此文件，以免回退产生问题
[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2011, IgnoreWhenInWeakConnection = true)]
public class MSG_REQUEST_CHECKBATTLETIME : BaseRequestMsg
{
    /// <summary>
    /// With Pack = 1, PassTime is followed directly by the four single-byte fields and then the
    /// three arrays, so changing the type or order of any field moves every later byte of the
    /// marshaled image.
    /// </summary>
    public int PassTime;

    public byte Version;

    /// <summary>
    /// SoldierLen, HeroLen and HeroLen2 are plain bytes kept apart from the arrays below, which
    /// always marshal all of their 20, 10 and 10 slots whatever these bytes hold.
    /// </summary>
    public byte SoldierLen;

    public byte HeroLen;

    public byte HeroLen2;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
    public MSG_CHECKBATTLESOLDIER[] SoldierData;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_CHECKBATTLEHERO[] HeroData;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_CHECKBATTLEHERO2[] HeroData2;

    /// <summary>
    /// The four reserve bytes still count toward the marshaled size, so removing them would shorten
    /// the message by four bytes.
    /// </summary>
    public sbyte Reserve1;

    public sbyte Reserve2;

    public sbyte Reserve3;

    public sbyte Reserve4;


    /// <summary>
    /// Allocates each array at exactly its SizeConst length. A ByValArray whose length differs from
    /// SizeConst cannot be marshaled, so any replacement array must keep the same length.
    /// </summary>
    public MSG_REQUEST_CHECKBATTLETIME()
    {
        this.SoldierData = new MSG_CHECKBATTLESOLDIER[20];
        this.HeroData = new MSG_CHECKBATTLEHERO[10];
        this.HeroData2 = new MSG_CHECKBATTLEHERO2[10];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2007)]
public class MSG_REQUEST_BATTLELAYHERO : BaseRequestMsg
{
    /// <summary>
    /// The class's own payload is one four-byte int.
    /// </summary>
    public int HeroIndexId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2008)]
public class MSG_REQUEST_GETBATTLERESOURCE : BaseRequestMsg
{
    /// <summary>
    /// DataLen is a separate int. The Data array after it always marshals all 32 slots, and the
    /// constructor allocates all 32.
    /// </summary>
    public int DataLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public MSG_REQUEST_GETBATTLERESOURCE_TEMP[] Data;
    public MSG_REQUEST_GETBATTLERESOURCE()
    {
        Data = new MSG_REQUEST_GETBATTLERESOURCE_TEMP[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)1017)]
public class MSG_REQUEST_BATTLEPLAYER : BaseRequestMsg
{
    /// <summary>
    /// Pairs with MSG_RESP_BATTLEPLAYER, whose id is one higher (1018) and which carries fields
    /// with the same three names.
    /// </summary>
    public long UserId;

    public long ObjUserId;

    public uint ReportId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)1018)]
public class MSG_RESP_BATTLEPLAYER : BaseMsg
{
    /// <summary>
    /// Because of Pack = 1, UserId sits at offset 4 of this class's fields, directly after
    /// ErrorCode, instead of at 8. The fields total 4+8+8+4+4+32+1 = 61 bytes.
    /// </summary>
    public int ErrorCode;

    public long UserId;

    public long ObjUserId;

    public int DbServerId;

    public uint ReportId;

    /// <summary>
    /// ConsortiaName is a fixed 32-byte buffer, so its marshaled size stays 32 bytes however much
    /// text it holds.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ConsortiaName;

    public byte ConsortiaHeadId;
    public MSG_RESP_BATTLEPLAYER()
    {
        this.ConsortiaName = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2204)]
public class MSG_REQUEST_CREATECONSORTIA : BaseRequestMsg
{
    /// <summary>
    /// Name (32 bytes) and Proclaim (256 bytes) are fixed buffers, which makes this class's own
    /// fields 8+32+256+4+1 = 301 bytes.
    /// </summary>
    public long UserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] Proclaim;

    public int LimitBattlePower;

    public byte HeadId;

    public MSG_REQUEST_CREATECONSORTIA()
    {
        this.Name = new byte[32];
        this.Proclaim = new byte[256];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2205)]
public class MSG_RESP_CREATECONSORTIA : BaseMsg
{
    /// <summary>
    /// Repeats the request's Name, Proclaim, LimitBattlePower and HeadId with the same types and
    /// sizes, and adds ConsortiaId and two rank ids.
    /// </summary>
    public int ErrorCode;

    public long UserId;

    public int ConsortiaId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] Proclaim;

    public int LimitBattlePower;

    public byte HeadId;

    public int WealthRankId;

    public int BattlePowerRankId;
    public MSG_RESP_CREATECONSORTIA()
    {
        this.Name = new byte[32];
        this.Proclaim = new byte[256];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2216)]
public class MSG_REQUEST_JOINCONSORTIA : BaseRequestMsg
{

    /// <summary>
    /// MSG_REQUEST_JOINCONSORTIA2 has the same two fields in the same order. Only the type ids,
    /// 2216 and 2228, tell the two messages apart.
    /// </summary>
    public long UserId;

    public int ConsortiaId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2217)]
public class MSG_RESP_JOINCONSORTIA : BaseMsg
{
    public int ErrorCode;

    public long UserId;

    public int CoolingTime;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2228)]
public class MSG_REQUEST_JOINCONSORTIA2 : BaseRequestMsg
{

    public long UserId;

    public int ConsortiaId;


}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2229)]
public class MSG_RESP_JOINCONSORTIA2 : BaseMsg
{
    /// <summary>
    /// Same layout as MSG_RESP_JOINCONSORTIA, 4+8+4 = 16 bytes. The two are distinguished only by
    /// ids 2217 and 2229.
    /// </summary>
    public int ErrorCode;

    public long UserId;

    public int CoolingTime;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2257)]
public class MSG_RESP_CONSORTIACHATBRO : BaseMsg
{
    /// <summary>
    /// This response has no ErrorCode. Its fields total 4+8+8+32+32+256+4+4+4+1+1+1+1+2+1 = 359
    /// bytes, and BufferId is a two-byte short placed between single bytes, which Pack = 1 allows.
    /// </summary>
    public int ConsortiaId;

    public long UserId;

    public long ConsortiaLeaderId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ConsortiaLeader;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] Proclaim;

    public int ThrowWealth;

    public int Wealth;

    public uint LimitBattlePower;

    public byte Type;

    public byte HeadId;

    public byte Level;

    public byte Reserve;

    public short BufferId;

    public byte Job;

    public MSG_RESP_CONSORTIACHATBRO()
    {
        this.Name = new byte[32];
        this.ConsortiaLeader = new byte[32];
        this.Proclaim = new byte[256];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2214)]
public class MSG_REQUEST_CONSORTIADELMEMBER : BaseRequestMsg
{
    public long UserId;

    public long DelUserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2215)]
public class MSG_RESP_CONSORTIADELMEMBER : BaseMsg
{
    public int ErrorCode;

    public long UserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2241)]
public class MSG_REQUEST_RANKCONSORTIA : BaseRequestMsg
{
    public long UserId;

    public int Type;

    public int PageId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] SearchName;

    /// <summary>
    /// Allocating SearchName here keeps it at its declared 32 bytes even when no search text is
    /// set.
    /// </summary>
    public MSG_REQUEST_RANKCONSORTIA()
    {
        this.SearchName = new byte[32];
    }
}

/// <summary>
/// One ranking row of 32+32+4+4+4+4+4+1+1+1+1 = 88 bytes. In a default instance both name arrays
/// are null until Init allocates them, which is why MSG_RESP_RANKCONSORTIA calls Init on every row.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_RANKCONSORTIA_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ConsortiaName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public int ConsortiaId;

    public int ConsortiaRankId;

    public uint Wealth;

    public int BattlePower;

    public int LimitBattlePower;

    public byte Level;

    public byte Member;

    public byte MaxMember;

    public byte HeadId;

    /// <summary>
    /// Assigns new 32-byte buffers and replaces any arrays already present, so calling Init again
    /// discards their contents.
    /// </summary>
    public void Init()
    {
        this.ConsortiaName = new byte[32];
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2242)]
public class MSG_RESP_RANKCONSORTIA : BaseMsg
{
    public long UserId;

    public int Type;

    public int PageId;

    public int ConsortiaCount;

    /// <summary>
    /// DataLen is its own int. Data always marshals ten 88-byte rows, 880 bytes, whatever DataLen
    /// holds.
    /// </summary>
    public int DataLen;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_RESP_RANKCONSORTIA_TEMP[] Data;
    public MSG_RESP_RANKCONSORTIA()
    {
        this.Data = new MSG_RESP_RANKCONSORTIA_TEMP[10];
        // Array elements are variables, so Data[i].Init() changes the stored struct in place.
        // Copying an element into a local and calling Init there would leave the array's name
        // buffers null.
        for (int i = 0; i < 10; i++)
        {
            this.Data[i] = default(MSG_RESP_RANKCONSORTIA_TEMP);
            this.Data[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2202)]
public class MSG_REQUEST_CONSORTIAPROCLAIM : BaseRequestMsg
{
    public long UserId;

    public int ConsortiaId;

}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2203)]
public class MSG_RESP_CONSORTIAPROCLAIM : BaseMsg
{
    public int ConsortiaId;

    public long UserId;

    public long ConsortiaLeadUserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ConsortiaLeadName;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] Proclaim;

    public MSG_RESP_CONSORTIAPROCLAIM()
    {
        this.ConsortiaLeadName = new byte[32];
        this.Proclaim = new byte[256];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2210)]
public class MSG_REQUEST_EDITCONSORTIA : BaseRequestMsg
{
    /// <summary>
    /// LimitBattlePower is unsigned here and in MSG_RESP_CONSORTIACHATBRO but a signed int in both
    /// create messages. All take four bytes, so values from 0 to int.MaxValue read the same either
    /// way.
    /// </summary>
    public long UserId;

    public uint LimitBattlePower;

    public byte HeadId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] Proclaim;

    /// <summary>
    /// Proclaim starts as 256 zero bytes and HeadId as 0 until the caller overwrites them.
    /// </summary>
    public MSG_REQUEST_EDITCONSORTIA()
    {
        this.Proclaim = new byte[256];
        this.HeadId = 0;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2211)]
public class MSG_RESP_EDITCONSORTIA : BaseMsg
{
    public int ErrorCode;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2206)]
public class MSG_REQUEST_CONSORTIAMYSELF : BaseRequestMsg
{
    public long UserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2207)]
public class MSG_RESP_CONSORTIAMYSELF : BaseMsg
{
    /// <summary>
    /// The fields total 420 bytes: four ids of 4+8+8+8, the text buffers of 32, 256 and 32, three
    /// ints, two shorts, four bytes, the 40-byte BufferInfo, two bytes, a short and two ints.
    /// </summary>
    public int ConsortiaId;

    public long UserId;

    public long ConsortiaUserId;

    public long BattlePower;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] Proclaim;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ConsortiaLead;

    public int SortId;

    public int Wealth;

    public int LimitBattlePower;

    public short MemberCount;

    public short MaxMemberCount;

    public byte HeadId;

    public byte Level;

    public byte Job;

    /// <summary>
    /// BufferLen is a single byte kept apart from BufferInfo, which always marshals its full 40
    /// bytes.
    /// </summary>
    public byte BufferLen;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
    public byte[] BufferInfo;

    public byte ShowVoteFlag;

    public byte OpenConsortiaBoss;

    public short Reserve;

    public int BossRankHonor;

    public int BattlePowerSortId;
    /// <summary>
    /// Allocates the four buffers at their declared lengths of 32, 32, 256 and 40 bytes.
    /// </summary>
    public MSG_RESP_CONSORTIAMYSELF()
    {
        this.BossRankHonor = 0;
        this.SortId = 0;
        this.Name = new byte[32];
        this.ConsortiaLead = new byte[32];
        this.Proclaim = new byte[256];
        this.BufferInfo = new byte[40];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2208)]
public class MSG_REQUEST_CONSORTIAMEMBER : BaseRequestMsg
{
    public long UserId;

    public int PageId;

    public int ConsortiaId;

    public int Type;

}


/// <summary>
/// One member row of 32+4+4+8+4+1+1+1+1 = 56 bytes, so the ten-row array in
/// MSG_RESP_CONSORTIAMEMBER takes 560 bytes. Init must run before the row is marshaled, because
/// Name is null in a default instance.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_CONSORTIAMEMBER_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public int BattlePower;

    public int ThrowHeroChip;

    public long UserId;

    public int ThrowCredit;

    public byte SortGameServerId;

    public byte LogoutDay;

    public byte GameServerId;

    public byte Job;

    public void Init()
    {
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2209)]
public class MSG_RESP_CONSORTIAMEMBER : BaseMsg
{
    public int MemberCount;

    public long UserId;

    public int PageId;

    public int ConsortiaId;

    public int DataLen;

    public int Type;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_RESP_CONSORTIAMEMBER_TEMP[] Data;
    /// <summary>
    /// The constructor is private, so code outside the class can create this response only through
    /// reflection. It allocates ten rows and gives each one a 32-byte Name in place.
    /// </summary>
    private MSG_RESP_CONSORTIAMEMBER()
    {
        this.Data = new MSG_RESP_CONSORTIAMEMBER_TEMP[10];
        for (int i = 0; i < 10; i++)
        {
            this.Data[i] = default(MSG_RESP_CONSORTIAMEMBER_TEMP);
            this.Data[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2212)]
public class MSG_REQUEST_CONSORTIAPRESENT : BaseRequestMsg
{

    public long UserId;

    public int Type;

    public int Value;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2221)]
public class MSG_REQUEST_CONSORTIAGIVEN : BaseRequestMsg
{
    public long UserId;

    public long ObjUserId;

}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2230)]
public class MSG_REQUEST_CONSORTIAUPGRADE : BaseRequestMsg
{
    public long UserId;

    public int Type;

    public int BufferId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2225)]
public class MSG_REQUEST_CONSORTIABUYBUFFER : BaseRequestMsg
{
    /// <summary>
    /// Shares UserId, Type and BufferId with MSG_REQUEST_CONSORTIAUPGRADE and adds Num. The
    /// response with id 2226 has Type and BufferId fields as well.
    /// </summary>
    public long UserId;

    public int Type;

    public int BufferId;

    public int Num;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2226)]
public class MSG_RESP_CONSORTIABUYBUFFER : BaseMsg
{
    public int ErrorCode;

    public long UserId;

    public int Type;

    public int BufferId;

    public int BufferNum;

    public int ConsortiaBufferNum;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2223)]
public class MSG_REQUEST_CONSORTIABUYBUFFERINFO : BaseRequestMsg
{

    public long UserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2224)]
public class MSG_RESP_CONSORTIABUYBUFFERINFO : BaseMsg
{
    public long UserId;

    public int BufferId;

    public int Num;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2277)]
public class MSG_REQUEST_CONSORTIAVOTE : BaseRequestMsg
{
    /// <summary>
    /// The request (2277) and the response (2278) carry the same two longs, 16 bytes of fields
    /// each.
    /// </summary>
    public long UserId;

    public long VoteUserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2278)]
public class MSG_RESP_CONSORTIAVOTE : BaseMsg
{
    public long UserId;

    public long VoteUserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2275)]
public class MSG_REQUEST_CONSORTIAVOTEINFO : BaseRequestMsg
{
    public long UserId;

    public int PageId;
}

/// <summary>
/// One vote row of 32+8+4+4+2+2 = 52 bytes, so the ten-row Data array of MSG_RESP_CONSORTIAVOTEINFO
/// takes 520 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_CONSORTIAVOTEINFO_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public long UserId;

    public int BattlePower;

    public int ThrowWealth;

    public short VoteCount;

    public short Reserve;

    public void Init()
    {
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2276)]
public class MSG_RESP_CONSORTIAVOTEINFO : BaseMsg
{
    public int MemberCount;

    public long UserId;

    public int PageId;

    public int SpareVoteTime;

    public int VoteFlag;

    public int DataLen;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_RESP_CONSORTIAVOTEINFO_TEMP[] Data;
    /// <summary>
    /// Private like the member-list constructor. It fills all ten rows and runs Init on each.
    /// </summary>
    private MSG_RESP_CONSORTIAVOTEINFO()
    {
        this.Data = new MSG_RESP_CONSORTIAVOTEINFO_TEMP[10];
        for (int i = 0; i < 10; i++)
        {
            this.Data[i] = default(MSG_RESP_CONSORTIAVOTEINFO_TEMP);
            this.Data[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2282)]
public class MSG_REQUEST_OPENCONSORTIABOSS : BaseRequestMsg
{
    public long UserId;

    public int BossId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2284)]
public class MSG_REQUEST_CONSORTIABOSSINFO : BaseRequestMsg
{

    public long UserId;
}

/// <summary>
/// One boss-rank row of 32+4+4+8 = 48 bytes. Ten rows make 480 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_CONSORTIABOSSINFO_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public int BattlePower;

    public int AttackHP;

    public long UserId;

    public void Init()
    {
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2285)]
public class MSG_RESP_CONSORTIABOSSINFO : BaseMsg
{
    public int BossHP;

    public long UserId;

    public int OpenTime;

    public int SpareTime;

    /// <summary>
    /// BossId is one byte here and in MSG_RESP_ENTERCONSORTIABOSS, but an int in the open and
    /// attack requests. A value above 255 sent in those requests cannot come back unchanged in
    /// these responses.
    /// </summary>
    public byte BossId;

    /// <summary>
    /// BossRankLen is a separate byte. BossRankData always marshals all ten rows, after the
    /// two-byte Reserve.
    /// </summary>
    public byte BossRankLen;

    public short Reserve;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_RESP_CONSORTIABOSSINFO_TEMP[] BossRankData;
    private MSG_RESP_CONSORTIABOSSINFO()
    {
        this.BossRankData = new MSG_RESP_CONSORTIABOSSINFO_TEMP[10];
        for (int i = 0; i < 10; i++)
        {
            this.BossRankData[i] = default(MSG_RESP_CONSORTIABOSSINFO_TEMP);
            this.BossRankData[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2286)]
public class MSG_REQUEST_ENTERCONSORTIABOSS : BaseRequestMsg
{
    public long UserId;


}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2287)]
public class MSG_RESP_ENTERCONSORTIABOSS : BaseMsg
{
    public int BossHP;

    public long UserId;

    public byte BossId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2288)]
public class MSG_REQUEST_ATTACKCONSORTIABOSSHP : BaseRequestMsg
{
    public long UserId;

    public int BossHP;

    public int BossId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2289)]
public class MSG_RESP_CONSORTIABOSSAWARD : BaseMsg
{
    public int Honor;

    public long UserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2219)]
public class MSG_REQUEST_CONSORTIASETJOB : BaseRequestMsg
{
    /// <summary>
    /// Job and Type are single bytes after the two longs. MSG_RESP_CONSORTIASETJOB repeats the same
    /// four fields after its ErrorCode.
    /// </summary>
    public long UserId;

    public long ObjUserId;

    public byte Job;

    public byte Type;

}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2220)]
public class MSG_RESP_CONSORTIASETJOB : BaseMsg
{
    public int ErrorCode;

    public long UserId;

    public long ObjUserId;

    public byte Job;

    public byte Type;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2290)]
public class MSG_REQUEST_CONSORTIAAUTHUSER : BaseRequestMsg
{
    public long UserId;

    public int PageId;
}

/// <summary>
/// One row of 48 bytes: the 32-byte Name, the long UserId, BattlePower as an unsigned int and a
/// four-byte Reserve.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_CONSORTIAAUTHUSER_TEMP
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public long UserId;

    public uint BattlePower;

    public int Reserve;

    public void Init()
    {
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2291)]
public class MSG_RESP_CONSORTIAAUTHUSER : BaseMsg
{
    public int DataLen;

    public long UserId;

    public int PageId;

    public int UserCount;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_RESP_CONSORTIAAUTHUSER_TEMP[] Data;
    /// <summary>
    /// Unlike the member, vote and boss list responses, this constructor is public. It still fills
    /// all ten rows and runs Init on each.
    /// </summary>
    public MSG_RESP_CONSORTIAAUTHUSER()
    {
        this.Data = new MSG_RESP_CONSORTIAAUTHUSER_TEMP[10];
        for (int i = 0; i < 10; i++)
        {
            this.Data[i] = default(MSG_RESP_CONSORTIAAUTHUSER_TEMP);
            this.Data[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = (ushort)2292)]
public class MSG_REQUEST_DEALCONSORTIAAUTHUSER : BaseRequestMsg
{
    /// <summary>
    /// Agree is a full four-byte int rather than a byte, giving 8+8+4 = 20 bytes of fields.
    /// </summary>
    public long UserId;

    public long ObjUserId;

    public int Agree;
}
