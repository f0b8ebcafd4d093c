/*
 * Runs a reconnect-and-relogin cycle over an existing ServerConnection after the game server link
 * drops. StartWeakConnection hooks the connection's connect, failure and disconnect events and a
 * game-state handler for the weak-login response, then calls Reconnect. A successful connect sends
 * a login request with the user id and session key, and the server's reply decides the outcome.
 * Failed connects are retried at least three seconds apart, bounded by attempt count and elapsed
 * time. Each ending path runs CleanUp before invoking the callback with true and the server's
 * sequence id, or with false and -1.
 */
using System;
using System.Timers;
using JALVEDOR;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.Network;
using DC = JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Network
{
    public class ZenriTiaWeakConnection
    {
        /// <summary>
        /// TryReconnect checks both limits before each attempt, and reaching either one ends the
        /// cycle as a failure.
        /// </summary>
        public const int WEAK_CONNECTION_MAX_COUNT = 10;
        public const int WEAK_CONNECTION_MAX_TIME = 30; // Seconds until weak connection times out
        #region Properties

        /// <summary>
        /// Stays true from StartWeakConnection until CleanUp. While it is set, the server
        /// connection skips sending requests directly and ignores its own connect and
        /// connection-failed events.
        /// </summary>
        public bool IsDuringWeakConnection { get; private set; }

        #endregion

        #region Variables

        private Action<bool, int> weakConnectionCallback;
        private ServerConnection connection;

        // States for reconnection control.
        private int reconnectionCount;
        /// <summary>
        /// The start time is measured against WEAK_CONNECTION_MAX_TIME. lastReconnectionTime
        /// records when the latest Reconnect was issued and sets the spacing between retries.
        /// </summary>
        private DateTime reconnectionStartTime;
        private DateTime lastReconnectionTime;
        /// <summary>
        /// Created only when a retry has to wait, and disposed in the handler when it fires.
        /// </summary>
        private System.Timers.Timer timer;

        LoggingSettingsData loggingSettings;

        #endregion

        public ZenriTiaWeakConnection()
        {
            this.IsDuringWeakConnection = false;
            DC.DataContainer<LoggingSettingsData> dataContainer = DC.DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
            this.loggingSettings = dataContainer.Data;
        }

        #region Weak Connection Methods

        /// <summary>
        /// The handlers added here are removed only in CleanUp, so every start has to end through a
        /// success or failure path before the next start.
        /// </summary>
        public void StartWeakConnection(ServerConnection pConnection, Action<bool, int> pWeakConnectionCallback)
        {
            this.connection = pConnection;
            this.weakConnectionCallback = pWeakConnectionCallback;

            this.reconnectionCount = 0;
            this.reconnectionStartTime = DateTime.UtcNow;
            this.IsDuringWeakConnection = true;

            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_WEAKNETLOGIN>(this.OnMessageReceived_MSG_RESP_WEAKNETLOGIN, ZenriTiaServerConnection.StateGame);

            this.connection.OnConnectionFailed += this.OnConnectionFailedCallback;
            this.connection.OnServerConnected += this.OnConnectCallback;
            this.connection.OnServerDisconnected += this.OnDisconnectedCallback;

            this.TryReconnect();
        }

        /// <summary>
        /// An attempt already in flight is not cancelled; this only makes the next TryReconnect
        /// check fail and report failure.
        /// </summary>
        public void StopWeakConnection()
        {
            this.reconnectionCount = WEAK_CONNECTION_MAX_COUNT;
        }

        #endregion

        #region Private Methods

        private void ReTryReconnect()
        {
            ++this.reconnectionCount;

            // If the last attempt was 1.2 s ago, then 1.2 < 3 and a 3000 ms timer starts, so the
            // wait is a full 3 s and not the 1.8 s remainder. If it was 5 s ago, the retry happens
            // at once.
            float reconnectionTimerTime = (float)(DateTime.UtcNow - this.lastReconnectionTime).TotalSeconds;
            float minimumTimeElapsedBetweenReconnections = 3f;

            if (reconnectionTimerTime < minimumTimeElapsedBetweenReconnections)
            {
                reconnectionTimerTime = minimumTimeElapsedBetweenReconnections;

                this.timer = new System.Timers.Timer(reconnectionTimerTime * 1000.0f);
                this.timer.Elapsed += this.TryReconnect;
                this.timer.Start();
            }
            else
            {
                this.TryReconnect();
            }
        }

        /// <summary>
        /// Used to attempt reconnection to game server 
        /// </summary>
        /// <param name="source"> Timer object </param>
        /// <param name="e"> elapsed event args </param>
        private void TryReconnect(object source, ElapsedEventArgs e)
        {
            // Runs on a System.Timers pool thread, not on the Unity main thread.
            this.timer.Stop();
            this.timer.Dispose();
            this.TryReconnect();
        }

        private void TryReconnect()
        {
            // With a count of 9 and 12 s elapsed, Reconnect is issued again. Once the count
            // reaches 10 or 30 s have passed, the cycle fails.
            if (this.reconnectionCount < WEAK_CONNECTION_MAX_COUNT && (DateTime.UtcNow - this.reconnectionStartTime).TotalSeconds < WEAK_CONNECTION_MAX_TIME)
            {
                this.connection.Reconnect();
                this.lastReconnectionTime = DateTime.UtcNow;
            }
            else
            {
                this.OnWeakConnectionFailed();
            }
        }

        private void WeakConnectionLogin()
        {
            if (this.connection.IsConnected())
            {
                MSG_REQUEST_WEAKNETLOGIN msg = new MSG_REQUEST_WEAKNETLOGIN();
                // If the auth record or its session key is missing, the cycle fails instead of
                // sending a login request.
                if (NetworkManager.Instance.AuthData != null && NetworkManager.Instance.AuthData.GameServerSessionKey != null)
                {
                    msg.UserId = NetworkManager.Instance.AuthData.UserId;
                    byte[] sessionKeyValue = System.Text.Encoding.ASCII.GetBytes(NetworkManager.Instance.AuthData.GameServerSessionKey);
                    // Copies the ASCII bytes into the message's key buffer starting at index 0,
                    // and later bytes of that buffer keep their existing values.
                    System.Array.Copy(sessionKeyValue, msg.SessionKey, sessionKeyValue.Length);
                    this.connection.SendMessage(msg);
                }
                else
                {
                    this.OnWeakConnectionFailed();
                }
            }
        }

        #endregion

        #region Callbacks

        private void OnConnectCallback(ServerConnection pConn)
        {
            this.WeakConnectionLogin();
        }

        private void OnConnectionFailedCallback(ServerConnection pConn, NetworkConsts.ErrorInfo pErrInfo)
        {
            this.ReTryReconnect();
        }

        private void OnDisconnectedCallback(ServerConnection pConn, NetworkConsts.ErrorInfo pErrInfo)
        {
            this.OnWeakConnectionFailed();
        }

        private void OnMessageReceived_MSG_RESP_WEAKNETLOGIN(IMessage pMessage)
        {
            MSG_RESP_WEAKNETLOGIN weakNetLoginMsg = NetMsg.Cast<MSG_RESP_WEAKNETLOGIN>(pMessage);
            // A nonzero code drops the connection before reporting failure, so the caller starts
            // from a disconnected link.
            if (weakNetLoginMsg.ErrorCode != 0)
            {
                this.connection.Disconnect();
                this.OnWeakConnectionFailed();
            }
            else
            {
                this.CleanUp();
                if (this.weakConnectionCallback != null)
                {
                    // This seqId becomes the resend base: the server connection resends only
                    // buffered requests with larger ids and continues numbering after it.
                    this.weakConnectionCallback.Invoke(true, (int)weakNetLoginMsg.seqId);
                }
            }
        }

        private void OnWeakConnectionFailed()
        {
            this.CleanUp();
            if (this.weakConnectionCallback != null)
            {
                this.weakConnectionCallback(false, -1);
            }
        }

        private void CleanUp()
        {
            this.connection.OnConnectionFailed -= this.OnConnectionFailedCallback;
            this.connection.OnServerConnected -= this.OnConnectCallback;
            this.connection.OnServerDisconnected -= this.OnDisconnectedCallback;
            this.IsDuringWeakConnection = false;
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_WEAKNETLOGIN>(this.OnMessageReceived_MSG_RESP_WEAKNETLOGIN);
        }

        #endregion
    }
}
