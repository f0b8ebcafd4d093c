/*
 * Defines fixed-layout message classes and the structs nested inside them, and tags each class
 * with a numeric ZenriTiaMsgTypeId through NetworkMsgAttr. Every type here uses sequential layout
 * with one-byte packing. When marshaled, their fields therefore sit in declaration order with no
 * padding, and the size of each type's own fields is the plain sum of the field sizes. Inline
 * arrays are declared as ByValArray with a SizeConst. Constructors and the structs' Init methods
 * allocate those arrays at their declared lengths, including arrays inside nested struct elements,
 * so a freshly built message is ready to fill and marshal.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// With Pack = 1 the fields below occupy 8 + 25 + 128 + 4 × 4 + 4 = 181 bytes in declaration order;
/// resizing or reordering any of them shifts every later offset.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 503)]
public class MSG_CLIENT_LOGINTOG : BaseMsg
{
    public long UserId;

    /// <summary>
    /// SizeConst fixes the marshaled length at 25 bytes, so the array has to hold exactly 25
    /// elements when marshaled, which the constructor provides.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]
    public byte[] AuthenticationCode;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] SessionKey;

    public uint Version;

    public uint GameId;

    public uint ClientSign;

    public uint ClientSign2;

    public int WebFlag;

    /// <summary>
    /// Allocates both byte buffers at their SizeConst lengths so a new instance can be marshaled
    /// without further setup; the numeric fields are set to zero explicitly.
    /// </summary>
    public MSG_CLIENT_LOGINTOG()
    {
        this.WebFlag = 0;
        this.AuthenticationCode = new byte[25];
        this.SessionKey = new byte[128];
        this.UserId = 0L;
        this.Version = 0;
        this.GameId = 0;
        this.ClientSign = 0;
        this.ClientSign2 = 0;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 505)]
public class MSG_GAMESERVER_LOGINRESP : BaseMsg
{
    /// <summary>
    /// LoginResult, WebKey and Reserve take 1 + 1 + 2 bytes, so one-byte packing puts UserId at
    /// offset 4 and Key at offset 12, for 24 bytes of own fields.
    /// </summary>
    public sbyte LoginResult;

    public byte WebKey;

    public ushort Reserve;

    public long UserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
    public byte[] Key;

    public MSG_GAMESERVER_LOGINRESP()
    {
        this.Key = new byte[12];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1016)]
public class MSG_REQUEST_CLIENTINITOVER : BaseRequestMsg
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1005)]
public class MSG_REQUEST_PLAYERINFO : BaseRequestMsg
{
    public long UserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 536, IgnoreWhenInWeakConnection = true)]
public class MSG_REQUEST_WEAKNETLOGIN : BaseMsg
{
    public long UserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] SessionKey;

    /// <summary>
    /// Allocates SessionKey at the 128 bytes its SizeConst declares; UserId keeps its default of
    /// zero.
    /// </summary>
    public MSG_REQUEST_WEAKNETLOGIN()
    {
        this.SessionKey = new byte[128];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 537)]
public class MSG_RESP_WEAKNETLOGIN : BaseMsg
{
    public int ErrorCode;
    public int seqId;

    public MSG_RESP_WEAKNETLOGIN()
    {
        // seqId starts at -1 rather than the default 0 until a value is assigned.
        this.seqId = -1;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1000)]
public class MSG_REQUEST_CREATEROLE : BaseRequestMsg
{
    public long UserId;

    /// <summary>
    /// Name sits at offset 8 after UserId, with Head and Gender following at offsets 40 and 41, for
    /// 42 bytes of own fields.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public byte Head;

    public byte Gender;

    public MSG_REQUEST_CREATEROLE()
    {
        this.Head = 0;
        this.Gender = 0;
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1001)]
public class MSG_RESP_CREATEROLE : BaseMsg
{
    /// <summary>
    /// Values of ErrorCode.
    /// </summary>
    public enum Result : byte
    {
        /// <summary>
        /// The byte underlying type matches ErrorCode, so a cast between them loses nothing; a byte
        /// outside 0 to 2 still casts but matches none of these names.
        /// </summary>
        SUCCESS = 0,
        DISALLOWEDWORD = 1,
        NAMEREPEAT = 2,
    }

    /// <summary>
    /// UserId takes 8 bytes and the four single bytes after it bring Name to offset 12, for 8 + 4 +
    /// 32 = 44 bytes in total.
    /// </summary>
    public long UserId;

    public byte ErrorCode;

    public byte Head;

    public byte Gender;

    public byte Reserve;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public MSG_RESP_CREATEROLE()
    {
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1003, IgnoreWhenInWeakConnection = true)]
public class MSG_REQUEST_ACTIVE : BaseRequestMsg
{
    public int SeqId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1004)]
public class MSG_RESP_ACTIVE : BaseMsg
{
    public long ServerTime;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1006)]
public class MSG_RESP_UPDATE_MONEY : BaseMsg
{
    /// <summary>
    /// With Pack = 1, dwMoney starts at offset 1 directly after btMoneyType rather than at offset
    /// 4, making these fields 5 bytes instead of 8.
    /// </summary>
    public byte btMoneyType;
    public uint dwMoney;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1007)]
public class MSG_RESP_CHARGESUCCEEDTOPLAYER : BaseMsg
{
    public int premiumCurrency;
    /// <summary>
    /// userId sits at offset 4, right after the 4-byte premiumCurrency, instead of being moved to
    /// an 8-byte boundary, because of the one-byte packing.
    /// </summary>
    public long userId;
    public float moneyInUsd;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1010)]
public class MSG_REQUEST_RANKINFO : BaseRequestMsg
{
    public long UserId;
    public int Type;
    public int PageId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1011)]
public class MSG_RESP_RANKINFO : BaseMsg
{
    public int Type;
    public long UserId;
    public int PageId;
    public int UserCount;
    public int DataLen;
    /// <summary>
    /// Always 10 entries of 88 bytes each (880 bytes) when marshaled; the array's size does not
    /// change with DataLen or UserCount.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public MSG_RANKUSERINFO[] Data;

    /// <summary>
    /// Each element is assigned and then initialised through its array slot, so Init writes its
    /// buffers into the stored struct; calling Init on a copy held in a local variable would leave
    /// the array element with null buffers.
    /// </summary>
    public MSG_RESP_RANKINFO()
    {
        this.Type = 0;
        this.UserId = 0L;
        this.PageId = 0;
        this.UserCount = 0;
        this.DataLen = 0;
        this.Data = new MSG_RANKUSERINFO[10];
        for (int i = 0; i < 10; i++)
        {
            this.Data[i] = new MSG_RANKUSERINFO();
            this.Data[i].Init();
        }
    }
}

/// <summary>
/// Occupies 32 + 32 + 8 + 4 + 4 + 4 + 1 + 1 + 2 = 88 bytes when marshaled; as a struct it has no
/// constructor, so both name arrays stay null until Init runs.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RANKUSERINFO
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] ConsortiaName;

    public long UserId;
    public int ConsortiaId;
    public int BattlePower;
    public int MissionStageRating;
    public byte Status;
    public byte ConsortiaHeardId;
    public short Reserve2;

    /// <summary>
    /// Resets every numeric field to zero and gives both names fresh 32-byte buffers that match
    /// SizeConst.
    /// </summary>
    internal void Init()
    {
        this.UserId = 0L;
        this.ConsortiaId = 0;
        this.BattlePower = 0;
        this.MissionStageRating = 0;
        this.Status = 0;
        this.ConsortiaHeardId = 0;
        this.Reserve2 = 0;
        this.Name = new byte[32];
        this.ConsortiaName = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1702)]
public class MSG_REQUEST_RACINGINFO : BaseRequestMsg
{
    public long UserId;
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1712), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_ADDRACINGNUM : BaseRequestMsg
{
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1713), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_ADDRACINGNUM : BaseMsg
{
    public int RacingNum;
    public uint RacingRefreshTime;
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1703), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESP_RACINGINFO : BaseMsg
{
    /// <summary>
    /// The fields before the arrays take 4 + 4 + 4 + 1 + 1 + 1 + 1 + 4 + 8 = 28 bytes; the arrays
    /// add 6 × 6, 5 × 88 and 3 × 52 bytes, 660 bytes in all.
    /// </summary>
    public uint RankId;

    public uint RacingRewardTime;

    public int RewardValue;

    public byte RacingNum;

    /// <summary>
    /// HeroLen, EnemyLen and ReportLen are single bytes separate from the arrays, whose marshaled
    /// lengths stay at 6, 5 and 3 entries whatever these counts hold.
    /// </summary>
    public byte HeroLen;

    public byte EnemyLen;

    public byte ReportLen;

    public uint RacingRefreshTime;

    public long UserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public MSG_RacingHeroInfo[] HeroData;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public MSG_RacingEnemyInfo[] EnemyData;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public MSG_RacingReportInfo[] ReportData;

    /// <summary>
    /// Builds all three arrays at their SizeConst lengths and runs Init on each element in place;
    /// MSG_RacingEnemyInfo.Init in turn allocates its own six-entry hero array, so the whole nested
    /// tree is allocated after construction.
    /// </summary>
    public MSG_RESP_RACINGINFO()
    {
        this.HeroData = new MSG_RacingHeroInfo[6];
        for (int i = 0; i < this.HeroData.Length; i++)
        {
            this.HeroData[i] = new MSG_RacingHeroInfo();
            this.HeroData[i].Init();
        }

        this.EnemyData = new MSG_RacingEnemyInfo[5];
        for (int j = 0; j < this.EnemyData.Length; j++)
        {
            this.EnemyData[j] = new MSG_RacingEnemyInfo();
            this.EnemyData[j].Init();
        }

        this.ReportData = new MSG_RacingReportInfo[3];
        for (int k = 0; k < this.ReportData.Length; k++)
        {
            this.ReportData[k] = new MSG_RacingReportInfo();
            this.ReportData[k].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RacingHeroInfo
{
    /// <summary>
    /// Six bytes when marshaled: the 2-byte HeroId followed by four single-byte fields.
    /// </summary>
    public short HeroId;

    public byte TalentId;

    public byte Level;

    public byte Pos;

    public byte SkillLevel;

    /// <summary>
    /// Sets only TalentId and SkillLevel, with SkillLevel starting at 1 rather than 0; HeroId,
    /// Level and Pos keep their current values, which are zero for a fresh element.
    /// </summary>
    internal void Init()
    {
        this.TalentId = 0;
        this.SkillLevel = 1;
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RacingEnemyInfo
{
    /// <summary>
    /// Occupies 8 + 4 + 4 + 2 + 1 + 1 + 32 + 6 × 6 = 88 bytes when marshaled, which is why the
    /// racing info message reserves 5 × 88 bytes for enemies.
    /// </summary>
    public long UserId;

    public uint BattlePower;

    public uint RankId;

    public short HeadHeroid;

    public byte HeroLen;

    public byte BuildingLevel;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public MSG_RacingHeroInfo[] HeroData;

    /// <summary>
    /// Allocates the name buffer and a nested six-entry hero array, initialising each hero in place
    /// so its SkillLevel starts at 1.
    /// </summary>
    internal void Init()
    {
        this.Name = new byte[32];
        this.HeroData = new MSG_RacingHeroInfo[6];
        for (int i = 0; i < this.HeroData.Length; i++)
        {
            this.HeroData[i] = new MSG_RacingHeroInfo();
            this.HeroData[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RacingReportInfo
{
    /// <summary>
    /// Twenty bytes of 4-byte integer fields come before the 32-byte name, 52 bytes in total.
    /// </summary>
    public uint ReportId;
    public int Type;
    public uint Time;
    public int ReportDate;
    public int RankChange;

    [ MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    /// <summary>
    /// Only the name buffer needs allocating, because the integer fields are already zero in a
    /// fresh element.
    /// </summary>
    internal void Init()
    {
        this.Name = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1704)]
public class MSG_REQUEST_RACINGBATTLE : BaseRequestMsg
{
    public long UserId;
    public long ObjUserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1705)]
public class MSG_RESP_RACINGBATTLE : BaseMsg
{
    public int ErrorCode;
    public long UserId;
    public uint ReportId;
    public uint ReportTime;
    public long ObjUserId;
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1700), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_UPDATERACINGHERO : BaseRequestMsg
{
    public long UserId;
    public int DataLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public MSG_RacingHeroInfo[] Data;

    /// <summary>
    /// Uses the same in-place initialisation as the racing responses, so a request built with new
    /// carries six initialised hero entries whatever DataLen is set to.
    /// </summary>
    public MSG_REQUEST_UPDATERACINGHERO()
    {
        this.Data = new MSG_RacingHeroInfo[6];
        for (int i = 0; i < this.Data.Length; i++)
        {
            this.Data[i] = new MSG_RacingHeroInfo();
            this.Data[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1706)]
public class MSG_REQUEST_RACINGAWARD : BaseRequestMsg
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1), NetworkMsgAttr(ZenriTiaMsgTypeId = 1707)]
public class MSG_RESP_RACINGAWARD : BaseMsg
{
    public uint RacingRewardTime;
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1711), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_RACINGBATTLEEND : BaseRequestMsg
{
    public long UserId;

    public long ObjUserId;

    public int WinFlag;

    public uint ReportId;
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1710), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_RACINGREPORT : BaseRequestMsg
{
    private long UserId;
    private uint ReportId;
    private uint ReportDate;
    private int Type;

    private MSG_REQUEST_RACINGREPORT()
    {
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1709)]
public class MSG_RESP_RACINGHERO : BaseMsg
{
    /// <summary>
    /// Private fields still take their place in the marshaled layout, so HeroLen and UserId precede
    /// Data here.
    /// </summary>
    private int HeroLen;
    private long UserId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public MSG_RacingHeroInfo[] Data;

    public MSG_RESP_RACINGHERO()
    {
        this.Data = new MSG_RacingHeroInfo[6];
        for (int i = 0; i < this.Data.Length; i++)
        {
            this.Data[i] = new MSG_RacingHeroInfo();
            this.Data[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1015)]
public class MSG_REQUEST_CHOOSEPLAYER : BaseRequestMsg
{
    public long UserId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1021)]
public class MSG_REQUEST_UPDATEGUIDE : BaseRequestMsg
{
    public long UserId;
    public int Guide;
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1026), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_GAINREPUTATIONREWARD : BaseRequestMsg
{
    public byte RequestType;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1027)]
public class MSG_RESP_GAINREPUTATIONREWARD : BaseMsg
{
    public byte Status;
    public uint CurrentLevel;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1012)]
public class MSG_REQUEST_CHAT : BaseRequestMsg
{
    public long UserId;
    public long ObjUserId;
    public int ConsortiaId;
    public int Type;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] Content;

    /// <summary>
    /// ConsortiaId defaults to -1 rather than 0; the name and content buffers are allocated at 32
    /// and 64 bytes to match their SizeConst.
    /// </summary>
    public MSG_REQUEST_CHAT()
    {
        this.ConsortiaId = -1;
        this.Name = new byte[32];
        this.Content = new byte[64];
    }
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1025), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_RESPONSE_CHAT : BaseMsg
{
    /// <summary>
    /// Same own fields as MSG_REQUEST_CHAT with a leading 4-byte SeqId, so each field after it sits
    /// 4 bytes further along.
    /// </summary>
    public int SeqId;
    public long UserId;
    public long ObjUserId;
    public int ConsortiaId;
    public int Type;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] Content;

    public MSG_RESPONSE_CHAT()
    {
        this.ConsortiaId = -1;
        this.Name = new byte[32];
        this.Content = new byte[64];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1013)]
public class MSG_REQUEST_GETWORLDCHAT : BaseRequestMsg
{
    public int ChatId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_GETWORLDCHAT_TEMP
{
    /// <summary>
    /// 112 bytes when marshaled: 8 + 4 + 4 + 32 + 64.
    /// </summary>
    public long UserId;
    public uint ChatTime;
    public int Reserve;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] Content;

    internal void Init()
    {
        this.Name = new byte[32];
        this.Content = new byte[64];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1014)]
public class MSG_RESP_GETWORLDCHAT : BaseMsg
{
    public int ChatId;

    public int DataLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
    public MSG_RESP_GETWORLDCHAT_TEMP[] Data;

    /// <summary>
    /// The array starts out holding default structs, so Init can be called on each slot without
    /// assigning new first; it writes the buffers straight into the array element.
    /// </summary>
    public MSG_RESP_GETWORLDCHAT()
    {
        this.Data = new MSG_RESP_GETWORLDCHAT_TEMP[9];
        for (int i = 0; i < 9; i++)
        {
            this.Data[i].Init();
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1210)]
public class MSG_RESP_FRIENDDB : BaseMsg
{
    /// <summary>
    /// Three single-byte counts precede UserId, which with one-byte packing starts at offset 3 of
    /// these fields.
    /// </summary>
    public byte DataLen;

    public byte EnemyLen;

    public byte BlackListLen;

    public long UserId;

    /// <summary>
    /// 0x1e is 30, matching the lengths allocated in the constructor; each list occupies 240 bytes
    /// whatever DataLen or BlackListLen report.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x1e)]
    public long[] Data;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x1e)]
    public long[] BlackList;

    public MSG_RESP_FRIENDDB()
    {
        this.Data = new long[30];
        this.BlackList = new long[30];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1205)]
public class MSG_RESP_FRIENDLIST : BaseMsg
{
    public byte DataLen;
    public byte Type;
    public short Reserve;
    public long UserId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public FriendChatUserInfo[] Data;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] ConsortiaHeadId;

    /// <summary>
    /// Each friend entry gets UserId and ConsortiaId of -1 and two 32-byte name buffers written
    /// directly into its array slot; ConsortiaHeadId is sized at 10 like Data.
    /// </summary>
    public MSG_RESP_FRIENDLIST()
    {
        this.Data = new FriendChatUserInfo[10];
        for (int i = 0; i < 10; i++)
        {
            this.Data[i].UserId = -1L;
            this.Data[i].ConsortiaId = -1;
            this.Data[i].Name = new byte[32];
            this.Data[i].ConsortiaName = new byte[32];
        }

        this.ConsortiaHeadId = new byte[10];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1200)]
public class MSG_REQUEST_ADDFRIEND : BaseRequestMsg
{
    public int Type;
    public long ObjUserId;
}

[NetworkMsgAttr(ZenriTiaMsgTypeId = 1208), StructLayout(LayoutKind.Sequential, Pack = 1)]
public class MSG_REQUEST_FRIENDSTATUS : BaseRequestMsg
{
    public int Type;
    /// <summary>
    /// Two ints come before UserId, so the 30 eight-byte ids in Friend start 16 bytes into these
    /// fields and take 240 bytes.
    /// </summary>
    public int FriendLen;
    public long UserId;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x1e)]
    public long[] Friend;

    public MSG_REQUEST_FRIENDSTATUS()
    {
        this.Friend = new long[30];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1209)]
public class MSG_RESP_FRIENDSTATUS : BaseMsg
{
    /// <summary>
    /// Type and FriendLen are 2-byte shorts here, while the request declares them as ints, so
    /// UserId sits at offset 4 rather than 8 in this message's own fields.
    /// </summary>
    public short Type;

    public short FriendLen;

    public long UserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x1e)]
    public MSG_RESP_FRIENDSTATUS_TEMP[] Friend;

    public MSG_RESP_FRIENDSTATUS()
    {
        this.Friend = new MSG_RESP_FRIENDSTATUS_TEMP[30];
        for (int i = 0; i < 6; i++)
        {
            this.Friend[i].Reseve = new byte[6];
        }
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1102)]
public class MSG_REQUEST_EMAILINFO : BaseRequestMsg
{
    public int PageId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MSG_RESP_EMAILINFO_TEMP
{
    /// <summary>
    /// 112 bytes when marshaled: two 32-byte strings, two longs, seven 4-byte integers and four
    /// single bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Title;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Name;

    public long DateTime;

    public long SrcUserId;

    public int AutoId;

    public int Money;

    public int Credit;

    public int HonorPoint;

    public int HeroChip;

    public int Crystal;

    public uint ReportId;

    public byte Type;

    public byte ReadFlag;

    public byte WinFlag;

    public byte Reserve;

    /// <summary>
    /// AutoId starts at -1 while every other numeric field is zeroed, and both text buffers are
    /// allocated at 32 bytes.
    /// </summary>
    internal void Init()
    {
        this.DateTime = 0L;
        this.SrcUserId = 0L;
        this.AutoId = -1;
        this.Money = 0;
        this.Credit = 0;
        this.HonorPoint = 0;
        this.HeroChip = 0;
        this.Crystal = 0;
        this.ReportId = 0;
        this.Type = 0;
        this.ReadFlag = 0;
        this.WinFlag = 0;
        this.Reserve = 0;
        this.Name = new byte[32];
        this.Title = new byte[32];
    }
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 1103)]
public class MSG_RESP_EMAILINFO : BaseMsg
{
    /// <summary>
    /// PageId, DataLen and EmailCount fill 4 bytes, followed by six 112-byte entries, for 676 bytes
    /// of own fields.
    /// </summary>
    public byte PageId;

    public byte DataLen;

    public ushort EmailCount;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public MSG_RESP_EMAILINFO_TEMP[] Data;

    /// <summary>
    /// The six entries are assigned and initialised in place, so each one carries AutoId -1 and
    /// allocated text buffers.
    /// </summary>
    public MSG_RESP_EMAILINFO()
    {
        this.PageId = 0;
        this.DataLen = 0;
        this.EmailCount = 0;
        this.Data = new MSG_RESP_EMAILINFO_TEMP[6];
        for (int i = 0; i < 6; i++)
        {
            this.Data[i] = new MSG_RESP_EMAILINFO_TEMP();
            this.Data[i].Init();
        }
    }
}
