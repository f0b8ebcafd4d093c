namespace JALVEDOR.Log
{
    /// <summary>
    /// Logger that writes to the engine's debug log the levels its mask lets through, each line
    /// tagged with the component name. Built with no arguments it logs nothing.
    /// </summary>
    public class DummyLogger : ILogger
    {
        private readonly uint levelMask;
        private readonly string component;

        public DummyLogger() : this(0, string.Empty, 0)
        {
        }

        /// <param name="pLevelMask">Bit n set writes level n; uint.MaxValue writes all, 0 none.</param>
        /// <param name="pComponent">Name written in front of each line.</param>
        /// <param name="pColorFlags">Console colour of the lines; the debug log has none, so unused.</param>
        public DummyLogger(uint pLevelMask, string pComponent, int pColorFlags)
        {
            levelMask = pLevelMask;
            component = pComponent;
        }

        public bool IsLoggable(int pLevel)
        {
            return (levelMask & (1u << pLevel)) != 0;
        }

        public void Log(params string[] pArgs)
        {
            if (levelMask != 0)
            {
                Write(component, pArgs);
            }
        }

        public void Log(int pLevel, string pComponent, params string[] pArgs)
        {
            if (IsLoggable(pLevel))
            {
                Write(pComponent, pArgs);
            }
        }

        private static void Write(string pComponent, string[] pArgs)
        {
            UnityEngine.Debug.Log("[" + pComponent + "] " + string.Concat(pArgs));
        }
    }
}
