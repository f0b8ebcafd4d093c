/*
 * Pairs a network error with the server, login or game, where it occurred.
 */
using JALVEDOR.Network;

internal static class ZenriTiaNetworkConstants
{
    public enum Server
    {
        Login,
        Game,
    }

    public struct ZenriTiaNetworkError
    {
        public NetworkConsts.ErrorInfo networkError;
        public Server server;
    }
}
