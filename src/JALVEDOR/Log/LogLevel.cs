namespace JALVEDOR.Log
{
    /// <summary>
    /// Level numbers for ILogger.IsLoggable and ILogger.Log; a logger's mask has bit n for level n.
    /// </summary>
    public static class LogLevel
    {
        public const int Error = 1;
    }
}
