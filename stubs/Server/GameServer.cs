// Stand-in for the game's game server: checks the login the login server issued (503 → 505), takes a weak
// reconnect (536 → 537), answers the keep-alive (1003 → 1004) and the start-up requests, from each player's
// in-memory save.
using System;
using System.Text;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Network;

namespace StandInServer
{
	/// <summary>
	/// The stand-in game server. Messages are dispatched by id (see <see cref="MessageServer.Register{T}"/>);
	/// <see cref="RegisterPlayerRequest{T}"/> adds a handler that runs only on a logged-in connection, with the
	/// player's save locked. Later work adds its requests the same way (a partial class file per feature).
	/// </summary>
	public sealed partial class GameServer : MessageServer
	{
		/// <summary>505 LoginResult for a refused login (any value other than success makes the client give up).</summary>
		public const sbyte LoginRefused = 1;

		private readonly AccountRegistry accounts;
		private readonly PlayerStore players;
		private readonly StandInServerOptions options;

		public GameServer(StandInServerOptions pOptions, AccountRegistry pAccounts, PlayerStore pPlayers)
			: base(pOptions.Host, pOptions.GamePort)
		{
			options = pOptions;
			accounts = pAccounts;
			players = pPlayers;

			Register<MSG_CLIENT_LOGINTOG>(OnLogin);
			Register<MSG_REQUEST_WEAKNETLOGIN>(OnWeakLogin);
			RegisterPlayerRequest<MSG_REQUEST_ACTIVE>(OnActive);
			RegisterPlayerRequest<MSG_REQUEST_PLAYERINFO>(OnPlayerInfo);
			RegisterPlayerRequest<MSG_REQUEST_CLIENTINITOVER>(OnClientInitOver);
			RegisterPlayerRequest<MSG_REQUEST_GOODSEMAILINFO>(OnGoodsMailInfo);
			RegisterPlayerRequest<MSG_REQUEST_RACINGINFO>(OnRacingInfo);
			RegisterPlayerRequest<MSG_REQUEST_SOLDIERINFO>(OnSoldierInfo);
			RegisterPlayerRequest<MSG_REQUEST_BUILDSOLDIERINFO>(OnBuildSoldierInfo);
			RegisterPlayerRequest<MSG_REQUEST_MAGICINFO>(OnMagicInfo);
			RegisterPlayerRequest<MSG_REQUEST_ACHIEVEMENTINFO>(OnAchievementInfo);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIAMYSELF>(OnGangMyself);
			RegisterSocialAndModes();
			InitBaseHandlers();
			RegisterBattleModes();
		}

		protected override string Name
		{
			get { return "game"; }
		}

		public PlayerStore Players
		{
			get { return players; }
		}

		/// <summary>Unix seconds now; the clock of every time the server hands out.</summary>
		public static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}

		/// <summary>
		/// Registers a handler that needs a logged-in player: requests on a connection that has not logged in are
		/// dropped, and the handler runs with the player's save locked.
		/// </summary>
		public void RegisterPlayerRequest<T>(Action<MessageConnection, PlayerSave, T> pHandler) where T : class, IMessage
		{
			Register<T>((pConnection, pMessage) =>
			{
				if (pConnection.Session == null)
				{
					Log("dropped " + typeof(T).Name + " before login");
					return;
				}
				PlayerSave save = players.GetOrCreate(pConnection.UserId);
				lock (save)
				{
					pHandler(pConnection, save, pMessage);
				}
			});
		}

		/// <summary>Sends a message to every connection of the user (for completion pushes of server timers).</summary>
		public void SendToUser(long pUserId, IMessage pMessage)
		{
			foreach (MessageConnection connection in ConnectionsOf(pUserId))
			{
				connection.Send(pMessage);
			}
		}

		private void OnLogin(MessageConnection pConnection, MSG_CLIENT_LOGINTOG pRequest)
		{
			MSG_GAMESERVER_LOGINRESP answer = MsgFactory.Create<MSG_GAMESERVER_LOGINRESP>();
			answer.UserId = pRequest.UserId;
			if (pRequest.Version < options.MinimumClientVersion || !accounts.CheckAuthCode(pRequest.UserId, pRequest.AuthenticationCode))
			{
				Log("login of user " + pRequest.UserId + " refused (unknown or wrong authentication code)");
				answer.LoginResult = LoginRefused;
				pConnection.Send(answer);
				return;
			}

			AccountRegistry.GameSession session = accounts.OpenSession(pRequest.UserId);
			pConnection.UserId = pRequest.UserId;
			pConnection.Session = session;
			answer.LoginResult = (sbyte)GameServerLoginResult.EGLR_LOGIN_SUCCESS;
			WireText.Write(answer.Key, session.Key, Encoding.ASCII);
			pConnection.Send(answer);
			Log("user " + pRequest.UserId + " logged in");
		}

		private void OnWeakLogin(MessageConnection pConnection, MSG_REQUEST_WEAKNETLOGIN pRequest)
		{
			MSG_RESP_WEAKNETLOGIN answer = MsgFactory.Create<MSG_RESP_WEAKNETLOGIN>();
			AccountRegistry.GameSession session = accounts.ResumeSession(pRequest.UserId, WireText.Read(pRequest.SessionKey, Encoding.ASCII));
			if (session == null)
			{
				answer.ErrorCode = 1;
				answer.seqId = -1;
				pConnection.Send(answer);
				return;
			}
			pConnection.UserId = session.UserId;
			pConnection.Session = session;
			answer.ErrorCode = 0;
			answer.seqId = session.LastSeqId;
			pConnection.Send(answer);
			Log("user " + session.UserId + " reconnected after request " + session.LastSeqId);
		}

		private void OnActive(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ACTIVE pRequest)
		{
			MSG_RESP_ACTIVE answer = MsgFactory.Create<MSG_RESP_ACTIVE>();
			answer.ServerTime = Now();
			pConnection.Send(answer);
		}

		private void OnPlayerInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_PLAYERINFO pRequest)
		{
			pSave.ClientInitOver = false;
			SendBase(pConnection, pSave);
		}

		private void OnClientInitOver(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CLIENTINITOVER pRequest)
		{
			pSave.ClientInitOver = true;
		}

		private void OnGoodsMailInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_GOODSEMAILINFO pRequest)
		{
			SendGoodsMails(pConnection, pSave);
		}

		private void OnRacingInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RACINGINFO pRequest)
		{
			pConnection.Send(BuildRacingInfo(pSave));
		}

		private void OnSoldierInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_SOLDIERINFO pRequest)
		{
			foreach (BuildingState camp in pSave.BuildingsOfType(StartingBase.ArmyCamp))
			{
				pConnection.Send(BuildSoldierInfo(pSave, camp));
			}
		}

		private void OnBuildSoldierInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_BUILDSOLDIERINFO pRequest)
		{
			BuildingState camp = pSave.FindBuilding(pRequest.BuildingIndexId);
			if (camp != null && camp.BuildingId == StartingBase.ArmyCamp)
			{
				pConnection.Send(BuildTrainingInfo(pSave, camp));
			}
		}

		private void OnMagicInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_MAGICINFO pRequest)
		{
			pConnection.Send(BuildMagicInfo(pSave));
		}

		private void OnAchievementInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ACHIEVEMENTINFO pRequest)
		{
			pConnection.Send(BuildAchievementInfo(pSave));
		}

		private void OnGangMyself(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIAMYSELF pRequest)
		{
			pConnection.Send(BuildGangInfo(pSave));
		}
	}
}
