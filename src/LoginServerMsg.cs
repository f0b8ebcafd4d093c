using System.Runtime.InteropServices;

/// <summary>
/// First message to the login server: who logs in and with which access key (UTF-8, NUL-padded).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 502)]
public class MSG_CLIENT_LOGINTOL : BaseMsg
{
    public long UserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = ZenriTiaMsgConstants.SESSIONKEY_LENGTH)]
    public byte[] SessionKey;

    public uint Version;

    public MSG_CLIENT_LOGINTOL()
    {
        this.SessionKey = new byte[ZenriTiaMsgConstants.SESSIONKEY_LENGTH];
    }
}

/// <summary>
/// The login server's answer on success: the game server to connect to (Ip NUL-terminated) and
/// the code that game server checks in MSG_CLIENT_LOGINTOG.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 504)]
public class MSG_LOGINSERVER_VALIDATE : BaseMsg
{
    public long UserId;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = ZenriTiaMsgConstants.AUTHENTICATION_CODE_LENTH)]
    public byte[] AuthenticationCode;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = ZenriTiaMsgConstants.IP_LENGTH)]
    public byte[] Ip;

    public int Port;

    public MSG_LOGINSERVER_VALIDATE()
    {
        this.AuthenticationCode = new byte[ZenriTiaMsgConstants.AUTHENTICATION_CODE_LENTH];
        this.Ip = new byte[ZenriTiaMsgConstants.IP_LENGTH];
    }
}

/// <summary>
/// The login server's error answer: 110 asks for an update, other non-zero codes refuse.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
[NetworkMsgAttr(ZenriTiaMsgTypeId = 533)]
public class MSG_CLIENT_LOGINTOLRESP : BaseMsg
{
    public int ErrorCode;
}
