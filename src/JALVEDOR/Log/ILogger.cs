namespace JALVEDOR.Log
{
    /// <summary>
    /// Interface for a logger
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Whether messages of the given level are logged
        /// </summary>
        /// <param name="pLevel">The log level</param>
        bool IsLoggable(int pLevel);

        /// <summary>
        /// Logs the given arguments
        /// </summary>
        /// <param name="pArgs">The arguments to log</param>
        void Log(params string[] pArgs);

        /// <summary>
        /// Logs the given arguments with a level and a component
        /// </summary>
        /// <param name="pLevel">The log level</param>
        /// <param name="pComponent">The component that logs</param>
        /// <param name="pArgs">The arguments to log</param>
        void Log(int pLevel, string pComponent, params string[] pArgs);
    }
}
