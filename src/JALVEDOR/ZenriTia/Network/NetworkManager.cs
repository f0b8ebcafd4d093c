/*
 * Drives the client's login to the game server in stages: authenticate, open the game connection,
 * send a login message, then handle the login response. InitConnection asks the auth manager to
 * authenticate. On success the auth data is stored and a connection is opened to the game server
 * address it carries. Once the connection is up, a login message built from that data is sent. The
 * login response either stores the session key, requests player info and starts pinging, or
 * reports failure. Failures at each stage go out through the notification center, and AuthData is
 * cleared. Player data changes are also watched so that a banned player's connection is closed.
 */
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.ZenriTia.Network
{
	public class NetworkManager
	{
		private static NetworkManager instance = null;

		private ZenriTiaServerConnection serverConnection = null;
		private JALVEDOR.NC.NotificationCenter notificationsCenter = null;
		private JALVEDOR.ZenriTia.Authentication.AuthManager authManager = null;
		/// <summary>
		/// Created on first read; the constructor's handler registrations and the banned-player
		/// subscription run at that moment.
		/// </summary>
		public static NetworkManager Instance
		{ 
			get{ 
				if(instance == null) instance = new NetworkManager(); 
				return instance; 
			}
		}
		
		/// <summary>
		/// Set only in ConnectToGameServer and cleared on connection failure or a failed login
		/// response. OnServerConnected and both failure handlers read it, so they rely on a
		/// connection having been started through ConnectToGameServer.
		/// </summary>
		public JALVEDOR.ZenriTia.Authentication.AuthManager.AuthData AuthData{ get; private set; }

		/// <summary>
		/// Returns long.MinValue as a marker when no auth data is held, for example before
		/// authentication succeeds or after a failed login.
		/// </summary>
		public long UserId {
			get {
				if(AuthData!=null)
					return AuthData.UserId;
				else 
					return long.MinValue;
			}
		}
		
		private string COMPONENT_NAME = "NetworkManager";
		
		// To Prevent Anyone from creating one.
		private NetworkManager()
		{
			authManager = JALVEDOR.ZenriTia.Authentication.AuthManager.Instance;
			serverConnection = ZenriTiaServerConnection.Instance;
			notificationsCenter = JALVEDOR.NC.NotificationCenter.Instance;
			
			// All three handlers use StateGame, the same state that ConnectToGameServer passes to
			// Connect, so they serve that game connection.
			serverConnection.RegisterOnConnectDelegate(OnServerConnected, ZenriTiaServerConnection.StateGame);
			serverConnection.RegisterOnConnectionFailedDelegate(OnConnectionFail, ZenriTiaServerConnection.StateGame);
			serverConnection.RegisterOnMessageReceivedDelegate<MSG_GAMESERVER_LOGINRESP>(OnMessageReceived_MSG_GAMESERVER_LOGINRESP, ZenriTiaServerConnection.StateGame);
			
			// DataCenter is not used to register as there arises a cyclic dependency of the NetworkManager with Player for updates.
			ServerTime.Initialize();

			RegisterForCheckingBannedPlayer();
		}

		private void RegisterForCheckingBannedPlayer()
		{
			JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.PlayerData> playerDataContainer =
				JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.PlayerData>(JALVEDOR.ZenriTia.SharedData.PlayerData.PLAYER_DATA_ID); // Mended: PlayerData has no NAME; its container key is PLAYER_DATA_ID.

			// Every change to the player data container runs CheckIfPlayerIsBanned with the new
			// data.
			playerDataContainer.OnDataChanged += CheckIfPlayerIsBanned;
		}

		private void CheckIfPlayerIsBanned(JALVEDOR.ZenriTia.SharedData.PlayerData pData)
		{
			// Evaluated on each data change, so Disconnect is requested again on every update
			// while IsBanned stays true.
			if(pData.IsBanned)
			{
				// This does not disconnect automatically. Manually disconnecting the connection. Otherwise keep alives continue.
				serverConnection.Disconnect();
			}
		}

		public void InitConnection()
		{
			// Connection work continues only inside the callback, which receives the auth data
			// together with an error code.
			authManager.AuthenticatePlayer(OnPlayerAuthenticatedCallback);
		}

		private void OnPlayerAuthenticatedCallback(JALVEDOR.ZenriTia.Authentication.AuthManager.AuthData pAuthData, JALVEDOR.ZenriTia.Authentication.AuthManager.ErrorCode pError)
		{
			// On None the flow goes straight to connecting. Any other code always sends a
			// disconnect notification tagged with the Login server. Only LoginServerError and
			// SOPServerError also send CONNECTION_FAILED; other codes send none.
			if(pError == AuthManager.ErrorCode.None) // Mended: the success code is None (there is no Success).
			{
				ConnectToGameServer(pAuthData);
			}
			else
			{
				NetworkConsts.ErrorInfo info = new NetworkConsts.ErrorInfo();
				info.Type = NetworkConsts.ErrorType.OnConnectError;
				info.SubType = NetworkConsts.ErrorSubType.ConnectionRefused;

				ZenriTiaNetworkConstants.ZenriTiaNetworkError networkErrorInfo = new ZenriTiaNetworkConstants.ZenriTiaNetworkError();
				networkErrorInfo.networkError = info;
				networkErrorInfo.server = ZenriTiaNetworkConstants.Server.Login;

				notificationsCenter.Notify<ZenriTiaNetworkConstants.ZenriTiaNetworkError>(GameConnectManagerNotification.MSG_GAME_DISCONNECT, networkErrorInfo);

				switch(pError)
				{
					case AuthManager.ErrorCode.LoginServerError:
						notificationsCenter.Notify<NetworkManagerNotification.ConnectionFailedInfo>(NetworkManagerNotification.CONNECTION_FAILED, 
						                                                                            NetworkManagerNotification.ConnectionFailedInfo.OnLoginServer);
						break;

					case AuthManager.ErrorCode.SOPServerError:
						notificationsCenter.Notify<NetworkManagerNotification.ConnectionFailedInfo>(NetworkManagerNotification.CONNECTION_FAILED, 
						                                                                            NetworkManagerNotification.ConnectionFailedInfo.OnSOPServer);
						break;
				}
			}
		}

		private void ConnectToGameServer(AuthManager.AuthData pAuthData)
		{
			// Any live connection is closed before the new auth data is stored and a new Connect
			// is issued.
			bool isConnected = serverConnection.IsConnected();
			
			if(isConnected)
			{
				serverConnection.Disconnect();
			}

			AuthData = pAuthData;

			SopDebugLog.Log("playeriggid:"+AuthData.UserId+ " will login game server");

			// Returns without waiting for the result; OnServerConnected or OnConnectionFail
			// continues the flow later.
			serverConnection.Connect(AuthData.GameServerIp, AuthData.GameServerPort, ZenriTiaServerConnection.StateGame);
		}

		private void OnServerConnected()
		{
			SopDebugLog.Log("player connect game server successful!");
			SopDebugLog.Log("player will login game server now!");

			MSG_CLIENT_LOGINTOG sendMsg = MsgFactory.Create<MSG_CLIENT_LOGINTOG>();

			// Identity fields come from the stored auth data; WebFlag is always 1.
			sendMsg.UserId = AuthData.UserId;
			// Mended: GameId is the placeholder "ANDROID_GAME_ID", on which Convert.ToUInt32 threw and
			// LOGINTOG was never sent; a non-numeric id now goes out as 0.
			uint gameId;
			sendMsg.GameId = uint.TryParse(SopGameProperty.GameId, out gameId) ? gameId : 0;
			sendMsg.Version = AuthData.Version;
			sendMsg.AuthenticationCode = AuthData.AuthenticationCode;
			sendMsg.WebFlag = 1;

			byte[] userBytes = System.Text.Encoding.UTF8.GetBytes(AuthData.AccessKey);
			
			// The UTF-8 bytes of AccessKey fill the start of SessionKey. Array.Copy throws if the
			// encoded key is longer than SessionKey, and then the message is not sent.
			System.Array.Copy(userBytes, sendMsg.SessionKey, userBytes.Length);

			serverConnection.SendMessage(sendMsg);
		}

		private void OnConnectionFail()
		{
			SopDebugLog.Log("player connect game server failed!");
			
			NetworkConsts.ErrorInfo info = new NetworkConsts.ErrorInfo();
			info.Type = NetworkConsts.ErrorType.OnConnectError;
			info.SubType = NetworkConsts.ErrorSubType.NotApplicable;

			ZenriTiaNetworkConstants.ZenriTiaNetworkError networkErrorInfo = new ZenriTiaNetworkConstants.ZenriTiaNetworkError();
			networkErrorInfo.networkError = info;
			networkErrorInfo.server = ZenriTiaNetworkConstants.Server.Game;

			notificationsCenter.Notify<ZenriTiaNetworkConstants.ZenriTiaNetworkError>(GameConnectManagerNotification.MSG_GAME_DISCONNECT, networkErrorInfo);

			NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, "NetworkManager.OnConnectionFail\n");
			// AuthData is logged before it is cleared below, which is why these two steps come in
			// this order.
			NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, AuthData.ToString());
			
			// From here until the next successful authentication, UserId returns long.MinValue.
			AuthData = null;
			notificationsCenter.Notify<NetworkManagerNotification.ConnectionFailedInfo>(NetworkManagerNotification.CONNECTION_FAILED, 
			                                                                            NetworkManagerNotification.ConnectionFailedInfo.OnGameServer);
		}

		private void OnMessageReceived_MSG_GAMESERVER_LOGINRESP(IMessage pMessage)
		{
			MSG_GAMESERVER_LOGINRESP msg = NetMsg.Cast<MSG_GAMESERVER_LOGINRESP>(pMessage);
			
			// LoginResult is an sbyte, so the success enum value is cast to sbyte for the
			// comparison.
			if(msg.LoginResult==(sbyte) GameServerLoginResult.EGLR_LOGIN_SUCCESS)
			{
				SopDebugLog.Log("player login game server successful!");

				notificationsCenter.Notify(NetworkManagerNotification.GAME_SERVER_CONNECTION_ESTABLISHED);

				// Key is read as a zero-terminated ASCII string. For example, a 32-byte Key
				// holding 20 text bytes and then zeros gives terminator 20 and a 20-character
				// session key; with no zero byte, all 32 bytes are used.
				int terminator = System.Array.IndexOf(msg.Key, (byte)0); // got to the first zero for the end of message

				if(terminator < 0) terminator = msg.Key.Length; // error, no terminator;

				AuthData.GameServerSessionKey = System.Text.Encoding.ASCII.GetString(msg.Key, 0, terminator);
				
				// First to request player info
				MSG_REQUEST_PLAYERINFO playerInfoMsg = MsgFactory.Create<MSG_REQUEST_PLAYERINFO>();
				// Still valid here, because AuthData is cleared only on the failure paths.
				playerInfoMsg.UserId = UserId;
				
				serverConnection.SendMessage(playerInfoMsg);
				// Pinging starts only after a successful login response, and after the player info
				// request has been passed to SendMessage.
				serverConnection.StartPingingServer();
			}
			else
			{
				SopDebugLog.Log("player login game server failed!");

				NetworkConsts.ErrorInfo info = new NetworkConsts.ErrorInfo();

				info.Type = NetworkConsts.ErrorType.OnConnectError;
				info.SubType = NetworkConsts.ErrorSubType.ConnectionRefused;

				ZenriTiaNetworkConstants.ZenriTiaNetworkError networkErrorInfo = new ZenriTiaNetworkConstants.ZenriTiaNetworkError();
				networkErrorInfo.networkError = info;
				networkErrorInfo.server = ZenriTiaNetworkConstants.Server.Game;

				// First Notification should only be for Server kicking the player.
				notificationsCenter.Notify<sbyte>(GameConnectManagerNotification.MSG_GAME_LOGIN_DISCONNECT, msg.LoginResult);

				// The login result is logged as its numeric value.
				NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, "NetworkManager.OnMessageReceived_MSG_GAMESERVER_LOGINRESP. Login Result is ", msg.LoginResult.ToString());
				NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, AuthData.ToString());

				notificationsCenter.Notify<NetworkManagerNotification.ConnectionFailedInfo>(NetworkManagerNotification.CONNECTION_FAILED, 
				                                                                            NetworkManagerNotification.ConnectionFailedInfo.OnGameServer);
				
				// Cleared last, after AuthData has been logged above.
				AuthData = null;
			}
		}
	}
}
