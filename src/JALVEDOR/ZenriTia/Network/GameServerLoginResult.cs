namespace JALVEDOR.ZenriTia.Network
{
    /// <summary>
    /// MSG_GAMESERVER_LOGINRESP.LoginResult; any other value is a refused login.
    /// </summary>
    public enum GameServerLoginResult : sbyte
    {
        EGLR_LOGIN_SUCCESS = 0,
    }
}
