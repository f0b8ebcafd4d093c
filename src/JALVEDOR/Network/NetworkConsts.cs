namespace JALVEDOR.Network
{

    /// <summary>
    /// Error categories passed to the connection failure and disconnect events.
    /// </summary>
    public class NetworkConsts
    {
        /// <summary>
        /// ServerConnection raises OnConnectionFailed for OnConnectError and OnServerDisconnected
        /// for every other type, Unknown included.
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// Unknown error type.
            /// </summary>
            Unknown = 0,

            /// <summary>
            /// Error occurred on connection phase.
            /// </summary>
            OnConnectError,

            /// <summary>
            /// Error occurred on stream read or write.
            /// </summary>
            StreamError,
        }

        public enum ErrorSubType
        {
            /// <summary>
            /// Not applicable sub-type for user.
            /// </summary>
            NotApplicable = 0,

            /// <summary>
            /// Timeout occurred when trying to connect.
            /// </summary>
            ConnectionTimeout,

            /// <summary>
            /// An error occurred when trying to connect.
            /// </summary>
            ConnectionError,

            /// <summary>
            /// When trying to connect, already connected.
            /// </summary>
            AlreadyConnected,

            /// <summary>
            /// Server refused the connection.
            /// </summary>
            ConnectionRefused,

            /// <summary>
            /// Client side messages have been dropped.
            /// </summary>
            DroppedClientSideMessages,

            /// <summary>
            /// The connection has been dropped due to read errors.
            /// </summary>
            ReadError,

            /// <summary>
            /// The connection has been dropped due to write errors.
            /// </summary>
            WriteError
        }

        /// <summary>
        /// Payload of the error events. The setters are internal, so only this library fills it in.
        /// A default instance has type Unknown, subtype NotApplicable, zero queued messages and a
        /// null Context.
        /// </summary>
        public struct ErrorInfo
        {
            public ErrorSubType SubType { get; internal set; }
            public ErrorType Type { get; internal set; }
            public int MessagesInQueue { get; internal set; }
            public string Context { get; internal set; }
        }
    }
}
