using System;
using System.Collections.Generic;
using JALVEDOR.Network;
using UnityEngine;
using INetworkMsgProcessor = JALVEDOR.Network.IMessageProcessor;
using NetworkConsts = JALVEDOR.Network.NetworkConsts;
using NetworkErrorInfo = JALVEDOR.Network.NetworkConsts.ErrorInfo;
using NetworkErrorType = JALVEDOR.Network.NetworkConsts.ErrorType;
using ServerConnection = JALVEDOR.Network.ServerConnection;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Network
{

    /// <summary>
    /// Single connection to the login and game servers. Messages arrive on a network thread and are
    /// queued, then dispatched to listeners from Update on the main thread.
    /// </summary>
    public class ZenriTiaServerConnection : MonoBehaviour
    {
        /// <summary>
        /// Must equal the number of NetworkState instances built in the static constructor, because
        /// their Ids index every per-state array.
        /// </summary>
        private const int NetworkStateCount = 2;
        /// <summary>
        /// When the resend buffer reaches this size the oldest request is dropped, so at most 99
        /// requests stay buffered after each send.
        /// </summary>
        private const int MAX_SENT_MSG_QUEUE_COUNT = 100;

        #region Static

        /// <summary>
        /// Static, so it is shared by every instance. Connect and a successful weak reconnection
        /// both reset it.
        /// </summary>
        private static int seqId;

        /// <summary>
        /// Last sent message sequence id, that was dropped for client side sending buffer overflow.
        /// </summary>
        /// <remarks> The weak connection mechanism relies on knowing which was the last sent message that was discarded so it can know if it is safe to resend the buffered ones. If lastDiscardedMessageSeqId does not indicate an existing sequence id (-1) and its a lesser number than the first buffered message id, weak connection is discarded so on reconnection the player starts a new session, loosing the current network context. </remarks> 
        private int lastDiscardedMessageSeqId;
        /// <summary>
        /// Manages reconnection after a game-server link drops. While it is active, requests are
        /// buffered but not sent.
        /// </summary>
        private ZenriTiaWeakConnection weakConnection;

        #region Singleton

        private static ZenriTiaServerConnection instance;

        #endregion

        #endregion

        #region Delegates

        /// <summary>
        /// Notification delegate for connection related updates
        /// </summary>
        public delegate void WrapperConnectionDelegate();

        #endregion

        #region Variables

        private WrapperConnectionDelegate[] OnConnectPerStateDelegate;
        private WrapperConnectionDelegate[] OnDisconnectPerStateDelegate;
        private WrapperConnectionDelegate[] OnConnectionFailedPerStateDelegate;

        private ServerConnection connection;
        private ServerPinger serverPinger;

        /// <summary>
        /// One dictionary per NetworkState Id, keyed by message type, so the same message type can
        /// have different listeners on each server.
        /// </summary>
        private Dictionary<Type, Action<IMessage>>[] msgReceivedDelegateMap;

        private struct MessageQueueEntry
        {
            public NetworkState state;
            public IMessage msg;
            public MessageQueueEntry(NetworkState pState, IMessage pMsg)
            {
                this.state = pState;
                this.msg = pMsg;
            }
        }

        /// <summary>
        /// Written on the network thread and read in Update, so every access is done under a lock
        /// on the queue itself.
        /// </summary>
        private Queue<MessageQueueEntry> messageQueue;
        /// <summary>
        /// Requests kept for resending after a weak reconnection, oldest first.
        /// </summary>
        private Queue<BaseRequestMsg> sentRequestMsgs;

        #endregion

        #region Properties

        #region Networking

        /// <summary>
        /// Ip address of our server
        /// </summary>
        private string ServerIp
        {
            get
            {
                return this.connection.ServerIp;
            }
        }

        /// <summary>
        /// Port for connection with our server
        /// </summary>
        private int ServerPort
        {
            get
            {
                return this.connection.ServerPort;
            }
        }

        #endregion

        #region State

        public static NetworkState StateLogin { get; private set; }
        public static NetworkState StateGame { get; private set; }
        public static NetworkState[] StateArray { get; private set; }
        #endregion

        public static ZenriTiaServerConnection Instance
        {
            get
            {
                // Created on first access and parented under a permanent object. Outside play mode
                // it returns null and no GameObject is made.
                if (object.ReferenceEquals(instance, null))
                {
                    if (!Application.isPlaying)
                    {
                        return null;
                    }
                    GameObject go = new GameObject("_ServerConnection");
                    instance = go.AddComponent<ZenriTiaServerConnection>();
                    instance.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
                }
                return instance;
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Ids 0 and 1 double as array indexes and are cast to ZenriTiaNetworkConstants.Server in
        /// OnDisconnection.
        /// </summary>
        static ZenriTiaServerConnection()
        {
            StateArray = new NetworkState[NetworkStateCount];

            StateLogin = new NetworkState("LoginServer", 0);
            StateArray[StateLogin.Id] = StateLogin;

            StateGame = new NetworkState("GameServer", 1);
            StateArray[StateGame.Id] = StateGame;
        }

        /// <summary>
        /// Called on component initialization
        /// </summary>
        private void Awake()
        {
            MsgRegistry.Create();
            //set the message processor to ZenriTiaMessageProcessor, which parses all the messages from server and sends them to the EventManager to route them
            INetworkMsgProcessor messageProcessor = new ZenriTiaMessageProcessor();

            //set the server
            this.connection = new ServerConnection(messageProcessor);

            this.msgReceivedDelegateMap = new Dictionary<Type, Action<IMessage>>[NetworkStateCount];
            this.OnConnectPerStateDelegate = new WrapperConnectionDelegate[NetworkStateCount];
            this.OnDisconnectPerStateDelegate = new WrapperConnectionDelegate[NetworkStateCount];
            this.OnConnectionFailedPerStateDelegate = new WrapperConnectionDelegate[NetworkStateCount];

            // Every slot starts with a no-op delegate, so the per-state delegates can be invoked
            // without a null check.
            WrapperConnectionDelegate defaultDelegate = delegate(){ /* Empty by default */ };
            for (int i = 0; i < NetworkStateCount; i++)
            {
                this.msgReceivedDelegateMap[i] = new Dictionary<Type, Action<IMessage>>();
                this.OnConnectPerStateDelegate[i] = defaultDelegate;
                this.OnDisconnectPerStateDelegate[i] = defaultDelegate;
                this.OnConnectionFailedPerStateDelegate[i] = defaultDelegate;
            }

            this.connection.OnMessageReceived += this.OnMessageReceivedCallback;
            this.connection.OnConnectionFailed += this.OnConnectionFailedCallback;
            this.connection.OnServerConnected += this.OnConnectCallback;
            this.connection.OnServerDisconnected += this.OnDisconnectedCallback;
            this.serverPinger = new ServerPinger();
            this.serverPinger.DisconnectionDetectedCallback += this.OnPingerDisconnectionDetected;

            this.messageQueue = new Queue<MessageQueueEntry>();

            // With seqId at 1, a last discarded id of 0 marks "nothing dropped yet", so the check
            // against the server's id passes.
            seqId = 1;
            this.lastDiscardedMessageSeqId = seqId - 1;
            this.weakConnection = new ZenriTiaWeakConnection();
            this.sentRequestMsgs = new Queue<BaseRequestMsg>();
        }

        /// <summary>
        /// Called when the application quits
        /// </summary>
        private void OnApplicationQuit()
        {
            if (this.IsConnected())
            {
                this.Disconnect();
            }

            DestroyImmediate(this.gameObject);
        }

        #endregion

        #region Connection

        /// <summary>
        /// Connects to the specified address with the specified port
        /// </summary>
        /// <param name="pIpAddress">IP address to connect to.</param>
        /// <param name="pPort">Destination port.</param>
        public void Connect(string pIpAddress, int pPort, NetworkState pState)
        {
            // Every new session numbers its requests from 1.
            seqId = 1; 
            this.lastDiscardedMessageSeqId = seqId - 1;
            this.sentRequestMsgs.Clear();
            this.connection.Connect(pIpAddress, pPort, pState);
        }

        public void Disconnect()
        {
            this.StopPingingServer();
            this.connection.Disconnect();
        }

        public bool IsConnected()
        {
            return this.connection != null && this.connection.IsConnected();
        }

        public bool IsTryingToConnect()
        {
            return this.connection != null && this.connection.IsTryingToConnect();
        }

        #region Connection Delegates

        /// <summary>
        /// Registers an on connect delegate for this connection
        /// </summary>
        /// <param name="pDelegate">Delegate to register</param>
        public void RegisterOnConnectDelegate(WrapperConnectionDelegate pDelegate, NetworkState pState = null)
        {
            this.RegisterConnectionDelegate(this.OnConnectPerStateDelegate, pDelegate, pState);
        }

        /// <summary>
        /// Unregisters an on connect delegate for this connection
        /// </summary>
        /// <param name="pDelegate">Delegate to unregister</param>
        public void UnregisterOnConnectDelegate(WrapperConnectionDelegate pDelegate)
        {
            this.UnregisterConnectionDelegate(this.OnConnectPerStateDelegate, pDelegate);
        }

        /// <summary>
        /// Registers an on disconnect delegate for this connection
        /// </summary>
        /// <param name="pDelegate">Delegate to register</param>
        public void RegisterOnDisconnectDelegate(WrapperConnectionDelegate pDelegate, NetworkState pState = null)
        {
            this.RegisterConnectionDelegate(this.OnDisconnectPerStateDelegate, pDelegate, pState);
        }

        /// <summary>
        /// Unregisters an on disconnect delegate for this connection
        /// </summary>
        /// <param name="pDelegate">Delegate to unregister</param>
        public void UnregisterOnDisconnectDelegate(WrapperConnectionDelegate pDelegate)
        {
            this.UnregisterConnectionDelegate(this.OnDisconnectPerStateDelegate, pDelegate);
        }

        /// <summary>
        /// Registers an on connection failed delegate for this connection.
        /// </summary>
        /// <param name="pDelegate">Delegate to register.</param>
        public void RegisterOnConnectionFailedDelegate(WrapperConnectionDelegate pDelegate, NetworkState pState = null)
        {
            this.RegisterConnectionDelegate(this.OnConnectionFailedPerStateDelegate, pDelegate, pState);
        }

        /// <summary>
        /// Unregisters an on connection failed delegate for this connection.
        /// </summary>
        /// <param name="pDelegate">Delegate to unregister.</param>
        public void UnregisterOnConnectionFailedDelegate(WrapperConnectionDelegate pDelegate)
        {
            this.UnregisterConnectionDelegate(this.OnConnectionFailedPerStateDelegate, pDelegate);
        }

        /// <summary>
        /// Registers a new connection related delegate
        /// </summary>
        /// <param name="pStoredDelegateArray">Delegate array to store the new delegate</param>
        /// <param name="pNewDelegate">Newly registered delegate</param>
        /// <param name="pState">State to register it for, or null to register for all</param>
        private void RegisterConnectionDelegate(WrapperConnectionDelegate[] pStoredDelegateArray, WrapperConnectionDelegate pNewDelegate, NetworkState pState)
        {
            // A null state registers the delegate for every state.
            if(pState == null)
            {
                for(int i = 0; i < pStoredDelegateArray.Length; i++)
                {
                    pStoredDelegateArray[i] += pNewDelegate;
                }
            }
            else
            {
                pStoredDelegateArray[pState.Id] += pNewDelegate;
            }
        }

        /// <summary>
        /// Unregisters a previously registered connection related delegate
        /// </summary>
        /// <param name="pStoredDelegateArray">Delegate array to remove the delegate from</param>
        /// <param name="pNewDelegate">Delegate being removed</param>
        private void UnregisterConnectionDelegate(WrapperConnectionDelegate[] pStoredDelegateArray, WrapperConnectionDelegate pNewDelegate)
        {
            // Removes the delegate from every state, whichever state it was registered for.
            for(int i = 0; i < pStoredDelegateArray.Length; i++)
            {
                pStoredDelegateArray[i] -= pNewDelegate;
            }
        }

        #endregion

        #endregion

        #region Ping

        /// <summary>
        /// Starts checking server periodically with Ping request
        /// </summary>
        public void StartPingingServer()
        {
            this.serverPinger.Run();
        }

        private void NotifyDisconnectMessage(ZenriTiaNetworkConstants.ZenriTiaNetworkError pErrInfo)
        {
            NC.NotificationCenter.Instance.Notify<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", pErrInfo);
        }

        /// <summary>
        /// Stops checking server periodically with Ping request
        /// </summary>
        public void StopPingingServer()
        {
            this.serverPinger.Stop();
        }

        /// <summary>
        /// The pinger decides the link is dead. The socket is closed here, and weak reconnection is
        /// then started directly instead of waiting for the disconnect callback.
        /// </summary>
        private void OnPingerDisconnectionDetected(ServerPinger pPinger)
        {
            if ( this.connection.ConnectionState != null && this.connection.IsConnected() )
            {
                this.connection.Disconnect();

                this.weakConnection.StartWeakConnection(this.connection, this.OnWeakConnectionCallback);

                string currentContextName = GameContext.GameContextManager.Instance.GetCurrentContentName();
                NC.NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_WEAK_CONNECTION_DETECTED", currentContextName);
            }
        }

        #endregion

        #region Weak Connection

        private void OnWeakConnectionCallback(bool pIsSuccessed, int pWeakConnectionSeqId)
        {
            DC.DataContainer<LoggingSettingsData> loggingSettingsData = DC.DataCenter.Instance.GetData<LoggingSettingsData>(LoggingSettingsData.DEBUG_LOGGING);
            LoggingSettingsData loggingSettings = loggingSettingsData.Data;

            if (pIsSuccessed)
            {
                this.AttemptToResendMessagesBufferedFromWeakConnection(pWeakConnectionSeqId, loggingSettings);
            }
            else
            {
                this.OnWeakConnectionFailed(NetworkConsts.ErrorSubType.ConnectionTimeout);
            }
        }

        private void AttemptToResendMessagesBufferedFromWeakConnection(int pWeakConnectionSeqId, LoggingSettingsData pLoggingSettingsData)
        {
            // The list is copied and the queue cleared first, because SendMessage below enqueues
            // the resent requests again.
            List<BaseRequestMsg> auxiliarMsgList = new List<BaseRequestMsg>(this.sentRequestMsgs);
            this.sentRequestMsgs.Clear();
            // seqId should always continue the sequence from last request.
            seqId = pWeakConnectionSeqId + 1;

            // If a request later than the last one the server processed was dropped from the
            // buffer, the gap cannot be refilled, so the session is treated as lost. For example,
            // if the server reports 40 but request 45 was discarded, the reconnection fails.
            if (this.lastDiscardedMessageSeqId > pWeakConnectionSeqId)
            {
                this.OnWeakConnectionFailed(NetworkConsts.ErrorSubType.DroppedClientSideMessages);
            }
            else
            {
                this.ResendMessagesBufferedFromWeakConnection(pWeakConnectionSeqId, pLoggingSettingsData, auxiliarMsgList);
            }
        }

        private void ResendMessagesBufferedFromWeakConnection(int pWeakConnectionSeqId, LoggingSettingsData pLoggingSettingsData, List<BaseRequestMsg> pAuxiliarMsgList)
        {
            // Everything up to the server's id is acknowledged, so older drops no longer matter.
            this.lastDiscardedMessageSeqId = pWeakConnectionSeqId;

            int resendMsgCount = 0;
            foreach(BaseRequestMsg msg in pAuxiliarMsgList)
            {
                // The server already handled every request up to pWeakConnectionSeqId, so only
                // later ones are resent. They get fresh seqIds continuing from
                // pWeakConnectionSeqId + 1.
                if (msg.seqId > pWeakConnectionSeqId)
                {
                    this.SendMessage(msg);
                    ++resendMsgCount;
                }
            }

            this.StartPingingServer();

            string currentContextName = GameContext.GameContextManager.Instance.GetCurrentContentName();
            NC.NotificationCenter.Instance.Notify<int, string>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_WEAK_CONNECTION_RECOVERED", resendMsgCount, currentContextName);
        }

        /// <summary>
        /// Reported as an ordinary disconnection of the current state, with the count of requests
        /// still buffered.
        /// </summary>
        private void OnWeakConnectionFailed(NetworkConsts.ErrorSubType pErrorSubType)
        {
            NetworkState networkState = this.connection.ConnectionState as NetworkState;
            this.OnDisconnectPerStateDelegate[networkState.Id]();

            var errInfo = new NetworkErrorInfo();
            errInfo.Type = NetworkErrorType.OnConnectError;
            errInfo.SubType = pErrorSubType;
            errInfo.MessagesInQueue = this.sentRequestMsgs.Count;
            string currentContextName = GameContext.GameContextManager.Instance.GetCurrentContentName();
            errInfo.Context = currentContextName;
            this.OnDisconnection(networkState, errInfo);
        }

        #endregion

        #region Msg Delegates

        /// <summary>
        /// Registers on response delegate
        /// </summary>
        /// <typeparam name="T">Type of the response message</typeparam>
        /// <param name="pDelegate">Delegate to register</param>
        public void RegisterOnMessageReceivedDelegate<T>(Action<IMessage> pDelegate, NetworkState pState = null)
        {
            Type delegateType = typeof(T);

            if (pState != null)
            {
                this.RegisterOnMessageReceivedDelegate(pDelegate, delegateType, pState);
            }
            else
            {
                foreach (var state in StateArray)
                {
                    this.RegisterOnMessageReceivedDelegate(pDelegate, delegateType, state);
                }
            }
        }

        /// <summary>
        /// Registers on response delegate for the specified server type.
        /// </summary>
        /// <typeparam name="T">Type of the response message</typeparam>
        /// <param name="pDelegate">Delegate to register.</param>
        public void RegisterOnGameServer<T>(Action<IMessage> pDelegate)
        {
            Type delegateType = typeof(T);
            RegisterOnMessageReceivedDelegate(pDelegate, delegateType, ZenriTiaServerConnection.StateGame);
        }

        /// <summary>
        /// Delegates are combined per type, so registering the same delegate twice means it is
        /// invoked twice.
        /// </summary>
        private void RegisterOnMessageReceivedDelegate(Action<IMessage> pDelegate, Type pDelegateType, NetworkState state)
        {
            Action<IMessage> msgDelegate = null;

            if (this.msgReceivedDelegateMap[state.Id].ContainsKey(pDelegateType))
            {
                msgDelegate = this.msgReceivedDelegateMap[state.Id][pDelegateType];
                msgDelegate += pDelegate;
            }
            else
            {
                msgDelegate = pDelegate;
            }

            this.msgReceivedDelegateMap[state.Id][pDelegateType] = msgDelegate;
        }

        /// <summary>
        /// Unregisters on response delegate
        /// </summary>
        /// <typeparam name="T">Type of the response message</typeparam>
        /// <param name="pDelegate">Delegate to unregister</param>
        public void UnregisterOnMessageReceivedDelegate<T>(Action<IMessage> pDelegate)
        {
            Type delegateType = typeof(T);
            Action<IMessage> msgDelegate = null;

            foreach (var map in this.msgReceivedDelegateMap)
            {
                if (map.ContainsKey(delegateType))
                {
                    msgDelegate = map[delegateType];
                    // After the last delegate is removed the key remains with a null value, which
                    // Update skips.
                    msgDelegate -= pDelegate;
                    map[delegateType] = msgDelegate;
                }
            }
        }

        #endregion

        #region Messages

        /// <summary>
        /// Sends a message to the server
        /// </summary>
        /// <param name="msg">Message to send</param>
        public void SendMessage(BaseMsg msg)
        {
            this.connection.SendMessage(msg);
        }

        /// <summary>
        /// Sends a message to the server (to be used only for requests)
        /// </summary>
        /// <param name="msg">Message to send</param>
        public void SendMessage(BaseRequestMsg msg)
        {
            // Update request msg seqId.
            msg.seqId = seqId;
            ++seqId;

            if (!this.weakConnection.IsDuringWeakConnection)
            {
                this.connection.SendMessage(msg);
            }

            // Message types flagged in MsgRegistry are sent but never buffered, so they are not
            // resent after a reconnection.
            if (!MsgRegistry.IgnoreWhenInWeakConnection(msg.typeId))
            {
                // Enqueue.
                this.sentRequestMsgs.Enqueue(msg);

                // Check if Queue is full, remove oldest msg if so.
                if (this.sentRequestMsgs.Count >= MAX_SENT_MSG_QUEUE_COUNT)
                {
                    BaseRequestMsg removedMsg = this.sentRequestMsgs.Dequeue();
                    this.lastDiscardedMessageSeqId = removedMsg.seqId;
                }
            }
        }

        #endregion

        #region Callbacks

        private void OnMessageReceivedCallback(IMessage pMessage, ServerConnection pConn)
        {
            // Runs on the receiving thread, before queueing, so every received message counts as a
            // sign the link is alive.
            this.serverPinger.MessageReceived(pMessage);

            // Enqueue the reception of this event so it will get processed later from the main thread
            NetworkState pState = pConn.ConnectionState as NetworkState;
            lock (this.messageQueue)
            {
                this.messageQueue.Enqueue(new MessageQueueEntry(pState, pMessage));
            }
        }

        void Update()
        {
            // Listeners run while the lock is held, so messages arriving meanwhile wait until
            // dispatch finishes.
            lock(this.messageQueue)
            {
                while(this.messageQueue.Count > 0)
                {
                    MessageQueueEntry entry = this.messageQueue.Dequeue();
                    // Dispatch is by the registered type for the message id, not by the runtime
                    // type of the message object.
                    Type msgType = MsgRegistry.GetType((ushort)entry.msg.GetTypeId());

                    // Mended: an unregistered id (null type) made ContainsKey throw, ending the loop.
                    if (msgType != null && this.msgReceivedDelegateMap[entry.state.Id].ContainsKey(msgType))
                    {
                        Action<IMessage> msgDelegate = this.msgReceivedDelegateMap[entry.state.Id][msgType];

                        if (msgDelegate != null)
                        {
                            msgDelegate(entry.msg);
                        }
                    }
                }
            }
        }

        private void OnDisconnectedCallback(ServerConnection pConn, NetworkErrorInfo pErrInfo)
        {
            this.StopPingingServer();
            // If the disconnection was from the gameServer, start the weak connection mechanism to attempt a transparatnt reconnection to the server.
            if (pConn.ConnectionState == ZenriTiaServerConnection.StateGame)
            {
                if (!this.weakConnection.IsDuringWeakConnection)
                {
                    this.weakConnection.StartWeakConnection(this.connection, this.OnWeakConnectionCallback);
                }
            }
            else
            {
                NetworkState networkState = pConn.ConnectionState as NetworkState;
                this.OnDisconnectPerStateDelegate[networkState.Id]();
                this.OnDisconnection(networkState, pErrInfo);
            }
        }

        private void OnConnectionFailedCallback(ServerConnection pConn, NetworkErrorInfo pErrInfo)
        {
            this.StopPingingServer();
            // Failures during reconnection attempts are handled by the weak connection's own retry
            // logic.
            if (this.weakConnection.IsDuringWeakConnection)
            {
                return;
            }
            NetworkState networkState = pConn.ConnectionState as NetworkState;
            // Mended: this runs on a socket thread; the login handlers now run on the main thread.
            JALVEDOR.Util.MonoBehaviourUtility.Instance.RunOnMainThread(() => {
            this.OnConnectionFailedPerStateDelegate[networkState.Id]();
            this.OnDisconnection(networkState, pErrInfo);
            });
        }

        private void OnDisconnection(NetworkState pState, NetworkErrorInfo pErrInfo)
        {
            var errInfo = new ZenriTiaNetworkConstants.ZenriTiaNetworkError();
            errInfo.networkError = pErrInfo;
            errInfo.server = (ZenriTiaNetworkConstants.Server)pState.Id;
            this.NotifyDisconnectMessage(errInfo);
        }

        private void OnConnectCallback(ServerConnection pConn)
        {
            // A reconnect is not reported as a fresh connect, so listeners do not restart their
            // login flow.
            if (this.weakConnection.IsDuringWeakConnection)
            {
                return;
            }
            NetworkState networkState = pConn.ConnectionState as NetworkState;
            // Mended: this runs on a socket thread; the login handlers now run on the main thread.
            JALVEDOR.Util.MonoBehaviourUtility.Instance.RunOnMainThread(() => this.OnConnectPerStateDelegate[networkState.Id]());
        }

        #endregion

        /// <summary>
        /// Equality and hashing use only Id.
        /// </summary>
        public class NetworkState
        {
            internal NetworkState(string pName, int pId)
            {
                this.Name = pName;
                this.Id = pId;
            }

            public string Name { get; private set; }
            public int Id { get; private set; }

            public override bool Equals(object obj)
            {
                if (obj is NetworkState)
                {
                    NetworkState state = (NetworkState)obj;
                    return state.Id == this.Id;
                }
                return false;
            }

            public override int GetHashCode()
            {
                return this.Id;
            }
        }
    }
}
