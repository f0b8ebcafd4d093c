/*
 * Holds process-wide network defaults as static properties that code in this assembly can change
 * through internal setters and other code can only read. ServerConnection reads Logger from here
 * for each of its log calls.
 */
using JALVEDOR.Log;

namespace JALVEDOR.Network
{
    public static class NetworkSettings
    {

        static NetworkSettings()
        {
            ConnectionTimeout = 10000;
            ReadBufferSize = 512;
            WriteBufferSize = 512;
            // Logger starts as a DummyLogger instance, so it is non-null before any code sets it,
            // and the Logger calls in ServerConnection need no null check.
            Logger = new DummyLogger();
            ReadWriteSleepTime = 100;
            KeepAliveInactivity = 1000;
            KeepAliveInterval = 1000;
            SetKeepAlive = false;
            PingerInterval = 10.0f;
            PingerResponseWait = 8.0f;
        }

        public static int ConnectionTimeout { get; internal set; }
        public static int ReadBufferSize { get; internal set; }
        public static int WriteBufferSize { get; internal set; }

        public static int ReadWriteSleepTime { get; internal set; }

        public static uint KeepAliveInterval { get; internal set; }
        public static uint KeepAliveInactivity { get; internal set; }
        public static bool SetKeepAlive { get; internal set; }

        public static float PingerInterval { get; internal set; }
        public static float PingerResponseWait { get; internal set; }

        public static ILogger Logger { get; internal set; }
    }
}
