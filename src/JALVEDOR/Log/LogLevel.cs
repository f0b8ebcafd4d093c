namespace JALVEDOR.Log
{
    /// <summary>
    /// Level bits for ILogger.IsLoggable and ILogger.Log.
    /// </summary>
    public static class LogLevel
    {
        public const int Error = 1;
    }
}
