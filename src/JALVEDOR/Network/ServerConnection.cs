/*
 * Wraps a SocketConnection with a pair of byte queues and turns its raw callbacks into
 * message-level events. SendMessage writes outgoing messages into sendBuffer, and OnDataReceived
 * uses the supplied IMessageProcessor to cut complete messages out of receiveBuffer, raising
 * OnMessageReceived for each one. Socket errors are split into connect failures and disconnects.
 * Every event is raised inside a try block whose exceptions are logged rather than passed back to
 * the socket layer. Connect and Reconnect clear both queues before the socket is started.
 */
namespace JALVEDOR.Network
{
    public class ServerConnection
    {
        private const string COMPONENT_NAME = "ServerConnection";

        private SocketConnection    socketConnection;
        private ByteQueue           sendBuffer;
        private ByteQueue           receiveBuffer;

        /// <summary>
        /// Each event below starts with an empty handler, so raising it with no subscribers never
        /// throws a NullReferenceException.
        /// </summary>
        public delegate void MessageReceivedDelegate(IMessage pMessage, ServerConnection pConn);

        public delegate void ConnectionSuccessDelegate(ServerConnection pConn);

        public delegate void ConnectionFailedDelegate(ServerConnection pConn, NetworkConsts.ErrorInfo pErrInfo);

        /// <summary>
        /// Message received event.
        /// </summary>
        public event MessageReceivedDelegate OnMessageReceived  = (pMsg, pConn) => { };

        /// <summary>
        /// Is fired when server is connected.
        /// </summary>
        public event ConnectionSuccessDelegate OnServerConnected = (pConn) => { };

        /// <summary>
        /// Is fired when is disconnected from the server.
        /// </summary>
        public event ConnectionFailedDelegate OnServerDisconnected  = (pConn, pErrInfo) => { };
      
        /// <summary>
        /// Is fired when a connection fails.
        /// </summary>
        public event ConnectionFailedDelegate OnConnectionFailed = (pConn, pErrInfo) => { };

        /// <summary>
        /// The two queue instances are handed to SocketConnection and also kept here, so this class
        /// and the socket connection share one sendBuffer and one receiveBuffer. The three
        /// callbacks are bound once, for the life of this object.
        /// </summary>
        public ServerConnection(IMessageProcessor pMessageProcessor)
        {
            this.MessageProcessor = pMessageProcessor;

            this.sendBuffer     = new ByteQueue();
            this.receiveBuffer  = new ByteQueue();
            this.socketConnection = new SocketConnection(receiveBuffer, sendBuffer);
            this.socketConnection.OnErrorCallback += OnErrorCallback;
            this.socketConnection.OnDataReceivedCallback += OnDataReceived;
            this.socketConnection.OnConnectionEstablishedCallback += OnServerConnectedCallback;
        }

        public IMessageProcessor MessageProcessor
        {
            get;
            private set;
        }

        public string ServerIp
        {
            get { return socketConnection.ServerIp; }
        }

        public int ServerPort
        {
            get { return socketConnection.ServerPort; }
        }

        /// <summary>
        /// Holds the caller's object stored by Connect. It is unrelated to
        /// socketConnection.ConnectionState, which is what IsConnected and IsTryingToConnect read.
        /// </summary>
        public object ConnectionState
        {
            get;
            private set;
        }

        /// <summary>
        /// Drops all queued outgoing and unread incoming bytes, then returns whatever
        /// SocketConnection.Reconnect reports.
        /// </summary>
        public bool Reconnect()
        {
            sendBuffer.Clear();
            receiveBuffer.Clear();
            return socketConnection.Reconnect();
        }

        /// <summary>
        /// pState is stored even when Connect fails. The queues are cleared first, as in Reconnect.
        /// </summary>
        public void Connect(string pIpAddress, int pPort, object pState = null)
        {
            ConnectionState = pState;
            // Mended: the queues were cleared after the connect began, so the first message of a
            // connect that completed at once (its callback sends on this thread) was wiped.
            sendBuffer.Clear();
            receiveBuffer.Clear();
            socketConnection.Connect(pIpAddress, pPort);
        }

        public void Disconnect()
        {
            socketConnection.Disconnect();
        }

        /// <summary>
        /// True only while the socket state is exactly Connected; ConnectionStarted is reported by
        /// IsTryingToConnect instead.
        /// </summary>
        public bool IsConnected()
        {
            return socketConnection.ConnectionState == SocketConnection.State.Connected;
        }

        public bool IsTryingToConnect()
        {
            return socketConnection.ConnectionState == SocketConnection.State.ConnectionStarted;
        }

        /// <summary>
        /// OnConnectError goes to OnConnectionFailed; every other type, including Unknown and
        /// StreamError, goes to OnServerDisconnected. The extra argument is not used.
        /// </summary>
        private void OnErrorCallback(NetworkConsts.ErrorInfo pErrInfo, object extra)
        {
            try
            {
                if (pErrInfo.Type == NetworkConsts.ErrorType.OnConnectError)
                {
                    OnConnectionFailed(this, pErrInfo);
                }
                else
                {
                    OnServerDisconnected(this, pErrInfo);
                }
            }
            catch (System.Exception ex)
            {
                // A throwing handler is logged as three entries (context, message, stack trace)
                // and swallowed, so the exception does not return into SocketConnection.
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, "Exception caught at OnErrorCallback delegate call.");
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, ex.Message);
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, ex.StackTrace);
            }
        }

        private void OnServerConnectedCallback()
        {
            try
            {
                OnServerConnected(this);
            }
            catch (System.Exception ex)
            {
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, "Exception caught at OnServerConnected delegate call.");
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, ex.Message);
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, ex.StackTrace);
            }
        }

        /// <summary>
        /// Drains every complete message now in receiveBuffer, not just one, because a single read
        /// may carry several. A partial message stays queued until HasMessage reports it complete
        /// on a later call. pAmount is not used.
        /// </summary>
        private void OnDataReceived(int pAmount)
        {
            try
            {
                while (MessageProcessor.HasMessage(receiveBuffer))
                {
                    IMessage msg = MessageProcessor.ReadMessageFromQueue(receiveBuffer);

                    if (msg != null)
                    {
                        OnMessageReceived(msg, this);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // If a handler throws, the loop ends here, and any messages still in receiveBuffer
                // wait for the next data callback.
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, "Exception caught at OnDataReceived delegate call.");
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, ex.Message);
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, ex.StackTrace);
            }
        }

        /// <summary>
        /// Only appends the message's bytes to sendBuffer; sending them is left to the
        /// SocketConnection that shares that queue. A null pMessage throws at GetTypeId when Error
        /// logging is on, otherwise at WriteToByteQueue.
        /// </summary>
        public void SendMessage(IMessage pMessage)
        {
            // The IsLoggable check avoids building the ID string when Error-level logging is off.
            if (NetworkSettings.Logger.IsLoggable(JALVEDOR.Log.LogLevel.Error))
            {
                NetworkSettings.Logger.Log(JALVEDOR.Log.LogLevel.Error, COMPONENT_NAME, "Message with ID ", pMessage.GetTypeId().ToString(), " was written to the queue.");
            }
            pMessage.WriteToByteQueue(sendBuffer);
        }
    }
}
