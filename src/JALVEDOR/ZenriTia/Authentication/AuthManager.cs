/*
 * Signs the player in to a login server and hands back the game server details. AuthenticatePlayer
 * stores the caller's delegate and connects in the login state, and OnServerConnected sends the
 * player id and access key. A validate reply is turned into AuthData, the connection is dropped
 * and the delegate gets the data, while a failed connection reports LoginServerError instead. SOP
 * notifications refresh the player id, access key and server address between attempts. The single
 * instance, created on first use of Instance, holds sopPlayerInfo, loginServerInfo and
 * authenticationData, which these steps read and overwrite in turn.
 */
namespace JALVEDOR.ZenriTia.Authentication
{
	using System.Collections.Generic;
	using JALVEDOR.DebugComponent;
	using JALVEDOR.Language;
	using JALVEDOR.Network;
	using JALVEDOR.SOP;
	using JALVEDOR.NC;
	using JALVEDOR.Tools;
	using JALVEDOR.UI;
	using JALVEDOR.UTILS;
	using System;
	using JALVEDOR.ZenriTia.SharedData;
	using JALVEDOR.ZenriTia.Network;
	using JALVEDOR.ZenriTia.Sale;
	using JALVEDOR.ZenriTia.Analytics;
	using Chartboost;

	public class AuthManager
	{
		public delegate void PlayerAuthenticatedDelegate(AuthData pAuthData, ErrorCode pError);

		public enum ErrorCode
		{
			None,
			LoginServerError,
			SOPServerError,
		}

		public const string PUBLIC_KEY = "YOUR_PUBLIC_KEY";
		public const string USER_ID_CHANGED = "USER_ID_CHANGED";

		private static AuthManager instance;

		private ZenriTiaServerConnection serverConnection;

		/// <summary>
		/// A struct held in a field, so the assignments to its properties below change the stored
		/// value in place; if it were a property, those assignments would not compile.
		/// </summary>
		private LoginServerInfo loginServerInfo;
		private AuthData authenticationData;
		private SOPPlayerAuthInfo sopPlayerInfo;

		/// <summary>
		/// A public multicast delegate: AuthenticatePlayer adds to it, and the connection-fail and
		/// validate handlers invoke it.
		/// </summary>
		public PlayerAuthenticatedDelegate onPlayerAuthenticatedCallback;

		public struct SOPPlayerAuthInfo
		{
			public long IGGID
			{
				get;
				internal set;
			}
			
			public string AccessKey
			{
				get;
				internal set;
			}
			
			public string PlatformUid
			{
				get;
				internal set;
			}
		}

		private bool pPlayerNeedToLoginNow;

		public class AuthData
		{
			public string GameServerIp
			{
				get;
				internal set;
			}

			public int GameServerPort
			{
				get;
				internal set;
			}

			public string GameServerSessionKey
			{
				get;
				internal set;
			}

			private long userId;
			public long UserId
			{
				get
				{
					return userId;
				}

				// Each assignment, even one with an unchanged id, sends USER_ID_CHANGED with the
				// new value.
				internal set
				{
					userId = value;

					NotificationCenter.Instance.Notify<long>(USER_ID_CHANGED, userId);
				}
			}

			public uint Version
			{
				get;
				internal set;
			}

			public string AccessKey
			{
				get;
				internal set;
			}
			
			public byte[] AuthenticationCode
			{
				get;
				internal set;
			}


			/// <summary>
			/// The text leaves out the authentication code and the session key.
			/// </summary>
			public override string ToString()
			{
				var sb = new System.Text.StringBuilder("AuthData");
				sb.Append("\nServer: "); sb.Append(GameServerIp); sb.Append(":"); sb.Append(GameServerPort);
				sb.Append("\nAccessKey: "); sb.Append(AccessKey);
				sb.Append("\nUserId: "); sb.Append(UserId);
				sb.Append("\nVersion: "); sb.Append(Version);

				return sb.ToString();
			}
		}

		public struct LoginServerInfo
		{
			public string ServerIp
			{
				get;
				internal set;
			}
			
			public int ServerPort
			{
				get;
				internal set;
			}
			
			public uint Version
			{
				get;
				internal set;
			}
		}

		private AuthManager()
		{
			pPlayerNeedToLoginNow = false;
			sopPlayerInfo = new SOPPlayerAuthInfo();
			//Register notifications
			NotificationCenter.Instance.AddListener<string,string,string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_READY", JalvedorIdIsReady);
			NotificationCenter.Instance.AddListener<string,string,string>("JALVEDOR.NC.Manager.Sop.MSG_IGGID_RELOAD_GAME", JalvedorIdReloadGame);

			serverConnection = ZenriTiaServerConnection.Instance;
			
			//LOGIN SERVER INFO
			{
				loginServerInfo = new LoginServerInfo();
				SopLoginServerData sopLoginInfo = SopGameProperty.Instance.GetLoginServerData();
				loginServerInfo.ServerIp = sopLoginInfo.IPAddress;
				loginServerInfo.ServerPort = sopLoginInfo.Port;
				loginServerInfo.Version = SopGameProperty.Instance.GetVersionPromptCode();
			}
			
			//REGISTER SERVER EVENTS
			serverConnection.RegisterOnConnectDelegate(OnServerConnected, ZenriTiaServerConnection.StateLogin);
			serverConnection.RegisterOnConnectionFailedDelegate(OnConnectionFail, ZenriTiaServerConnection.StateLogin);
			serverConnection.RegisterOnMessageReceivedDelegate<MSG_LOGINSERVER_VALIDATE>(OnMessageReceived_MSG_LOGINSERVER_VALIDATE, ZenriTiaServerConnection.StateLogin);
			serverConnection.RegisterOnMessageReceivedDelegate<MSG_CLIENT_LOGINTOLRESP>(OnMessageReceived_MSG_CLIENT_LOGINTOLRESP, ZenriTiaServerConnection.StateLogin);
		}


		public static AuthManager Instance
		{
			get
			{
				// Built on first access, so the SOP listeners and login-state handlers are
				// registered at that point and not at program start.
				if (instance == null)
					instance = new AuthManager();

				return instance;
			}
		}
		public List<string> GetGoogleEmailAcountList
		{
			get
			{
				return SopManager.Instance.GetGoogleAccountList ();
			}
		}
		public bool IsBinded{
			get{
				return SopManager.Instance.IsBinded;
			}
		}
		public long UserID
		{
			get
			{
				// authenticationData is only assigned when a validate message arrives, so this
				// property and AccessKey need a completed login first.
				return authenticationData.UserId;
			}
		}
		public string GameId
		{
			get
			{
				return SopGameProperty.GameId;
			}
		}
		public string AccessKey
		{
			get
			{
				return authenticationData.AccessKey;
			}
		}
		public long JalvedorId
		{
			get
			{
				return sopPlayerInfo.IGGID;
			}
		}
		public void SetLoginDetails(long pIGGID,string ServerIp)
		{
			// When SopManager.IsEnable is true, these values do not last: AuthenticatePlayer
			// reloads ServerIp from SopGameProperty and OnServerConnected reloads the IGGID. They
			// only reach the server when SOP is disabled.
			sopPlayerInfo.IGGID = pIGGID;
			loginServerInfo.ServerIp = ServerIp;
		}

		private void JalvedorIdReloadGame(string pJalvedorId,string pAccessKey,string pPlatformId)
		{
			if(SopManager.IsEnable)
			{
				sopPlayerInfo.AccessKey = pAccessKey;
				// Convert.ToInt64 throws on non-numeric text.
				sopPlayerInfo.IGGID = Convert.ToInt64(pJalvedorId);
				sopPlayerInfo.PlatformUid = pPlatformId;
			}
		}

		private void JalvedorIdIsReady(string pJalvedorId,string pAccessKey,string pPlatformId)
		{
			if(! SopManager.IsEnable)
			{
				return;
			}
			//PLAYER INFO

			sopPlayerInfo.AccessKey = pAccessKey;
			sopPlayerInfo.IGGID = Convert.ToInt64(pJalvedorId);
			sopPlayerInfo.PlatformUid = pPlatformId;

			SopLoginServerData sopLoginInfo = SopGameProperty.Instance.GetLoginServerData();
			loginServerInfo.ServerPort = sopLoginInfo.Port;
			loginServerInfo.ServerIp = sopLoginInfo.IPAddress;

			// Reconnects only when a login is pending; the old connection and its ping are stopped
			// first so that the new login-state connection starts fresh.
			if(pPlayerNeedToLoginNow)
			{
				serverConnection.Disconnect();
				serverConnection.StopPingingServer();
				serverConnection.Connect(loginServerInfo.ServerIp, loginServerInfo.ServerPort, ZenriTiaServerConnection.StateLogin);
			}
		}

		public void AuthenticatePlayer(PlayerAuthenticatedDelegate pOnPlayerAuthenticated)
		{
			// A call made while a connection attempt is running is dropped, and its delegate is
			// not registered.
			if (serverConnection.IsTryingToConnect())
				return;

			if (serverConnection.IsConnected())
				serverConnection.Disconnect();

			//MOCK DATA
			sopPlayerInfo.AccessKey = "YOUR_TEST_ACCESS_KEY"; 
			// With SOP disabled, the fixed access key set above is what OnServerConnected sends.
			// With SOP enabled, it is replaced there by the signed key.
			sopPlayerInfo.PlatformUid = "00:00:00:00:00:00";
			
			// Removing before adding keeps one subscription per delegate, so calling this twice
			// with the same handler still invokes it once per result.
			onPlayerAuthenticatedCallback -= pOnPlayerAuthenticated;
			onPlayerAuthenticatedCallback += pOnPlayerAuthenticated;

			if(SopManager.IsEnable)
			{
				SopLoginServerData sopLoginInfo = SopGameProperty.Instance.GetLoginServerData();
				loginServerInfo.ServerPort = sopLoginInfo.Port;
				loginServerInfo.ServerIp = sopLoginInfo.IPAddress;
			}

			SopDebugLog.Log("player will connect login server:" + loginServerInfo.ServerIp + " port::"+loginServerInfo.ServerPort);
			serverConnection.Connect(loginServerInfo.ServerIp, loginServerInfo.ServerPort, ZenriTiaServerConnection.StateLogin);
		}

		private void OnServerConnected()
		{
			SopDebugLog.Log("player  connect login server successful!!!");
			MSG_CLIENT_LOGINTOL msg = MsgFactory.Create<MSG_CLIENT_LOGINTOL>();
			
			msg.Version = loginServerInfo.Version;

			if(SopManager.IsEnable)
			{
				sopPlayerInfo.AccessKey = SopGameProperty.Instance.SignedKey;
				sopPlayerInfo.IGGID = Convert.ToInt64(SopGameProperty.Instance.JalvedorId);
			}
		
			msg.UserId = sopPlayerInfo.IGGID;
			// The key is copied as UTF-8 bytes into the front of msg.SessionKey, and the rest of
			// that array is left untouched. A key longer than the array makes Array.Copy throw.
			byte[] sessionKeyBytes = System.Text.Encoding.UTF8.GetBytes(sopPlayerInfo.AccessKey);
			Array.Copy(sessionKeyBytes, msg.SessionKey, sessionKeyBytes.Length);
			
			SopDebugLog.Log("player  iggid:"+msg.UserId +" will login server now");
			
			serverConnection.SendMessage(msg);
		}

		private void OnConnectionFail()
		{
			SopDebugLog.Log("AuthManager.OnConnectionFail");
			// Reports the failure to the delegate with null AuthData.
			onPlayerAuthenticatedCallback.Invoke(null, ErrorCode.LoginServerError);
		}

		private void OnMessageReceived_MSG_LOGINSERVER_VALIDATE(JALVEDOR.Network.IMessage pMessage)
		{
			SopDebugLog.Log("AuthManager.OnMessageReceived_MSG_LOGINSERVER_VALIDATE");
			var msg = NetMsg.Cast<MSG_LOGINSERVER_VALIDATE>(pMessage);

			authenticationData = new AuthData();
			// Only the first Text.GetCStringSize(msg.Ip) bytes of the Ip buffer are decoded as the
			// address.
			authenticationData.GameServerIp = System.Text.Encoding.UTF8.GetString(msg.Ip, 0, Text.GetCStringSize(msg.Ip));
			authenticationData.GameServerPort = msg.Port;
			authenticationData.UserId = msg.UserId;
			authenticationData.Version = loginServerInfo.Version;
			authenticationData.AccessKey = sopPlayerInfo.AccessKey;
			authenticationData.AuthenticationCode = msg.AuthenticationCode;
			
			// The login connection is closed before the delegate runs, so the delegate sees no
			// open login connection.
			serverConnection.Disconnect();
			onPlayerAuthenticatedCallback.Invoke(authenticationData, ErrorCode.None);
		}

		private void OnMessageReceived_MSG_CLIENT_LOGINTOLRESP(JALVEDOR.Network.IMessage pMessage)
		{
			var msg = NetMsg.Cast<MSG_CLIENT_LOGINTOLRESP>(pMessage);

			// Code 0 takes no action here, and 110 routes to the update prompt. Any other code
			// sends MSG_GAME_LOGIN_DISCONNECT with the code as an sbyte and logs a fatal entry.
			// Every case then disconnects.
			if(msg.ErrorCode == 0) // Login OK!
			{

			}
			// Need game maintance
			else if(msg.ErrorCode == 110)
			{
				// Prompt update
				SopGameMaintanceManager.Instance.RequireUpdate();
			}
			else
			{
				JALVEDOR.Network.NetworkConsts.ErrorInfo errorInfo = new JALVEDOR.Network.NetworkConsts.ErrorInfo();
				errorInfo.Type = JALVEDOR.Network.NetworkConsts.ErrorType.OnConnectError;
				errorInfo.SubType = JALVEDOR.Network.NetworkConsts.ErrorSubType.ConnectionRefused;
				ZenriTiaNetworkConstants.ZenriTiaNetworkError err = new ZenriTiaNetworkConstants.ZenriTiaNetworkError();
				err.networkError = errorInfo;
				err.server = ZenriTiaNetworkConstants.Server.Login;
				NotificationCenter.Instance.Notify<sbyte>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_LOGIN_DISCONNECT",(sbyte)msg.ErrorCode);
				JALVEDOR.Network.NetworkSettings.Logger.Log(ErrorReport.LogType.Fatal,"AuthManager",new string[]{"AuthManager.OnMessageReceived_MSG_CLIENT_LOGINTOLRESP. Login Result is ",msg.ErrorCode.ToString()});
			}

			serverConnection.Disconnect();

		}
	}
}
