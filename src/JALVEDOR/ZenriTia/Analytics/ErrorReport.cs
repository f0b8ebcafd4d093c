namespace JALVEDOR.ZenriTia.Analytics
{
    /// <summary>
    /// Log levels of error reports (ILogger takes an int).
    /// </summary>
    public static class ErrorReport
    {
        public static class LogType
        {
            public const int Fatal = 0;
        }
    }
}
