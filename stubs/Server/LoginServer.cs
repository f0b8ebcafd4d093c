// Stand-in for the game's login server: answers the client's login (502) with the game server's address, the
// user id and a fresh authentication code (504), or with an error code (533).
using System;
using System.Text;
using JALVEDOR.Network;

namespace StandInServer
{
	/// <summary>
	/// The stand-in login server. It never closes a connection itself: the client disconnects after 504 or 533.
	/// </summary>
	public sealed class LoginServer : MessageServer
	{
		private readonly AccountRegistry accounts;
		private readonly StandInServerOptions options;
		private readonly Func<int> gamePort;

		/// <param name="pGamePort">Gives the game server's bound port at the time of each login.</param>
		public LoginServer(StandInServerOptions pOptions, AccountRegistry pAccounts, Func<int> pGamePort)
			: base(pOptions.Host, pOptions.LoginPort)
		{
			options = pOptions;
			accounts = pAccounts;
			gamePort = pGamePort;
			Register<MSG_CLIENT_LOGINTOL>(OnLogin);
		}

		protected override string Name
		{
			get { return "login"; }
		}

		private void OnLogin(MessageConnection pConnection, MSG_CLIENT_LOGINTOL pRequest)
		{
			string accessKey = WireText.Read(pRequest.SessionKey);
			int result = accounts.CheckLogin(pRequest.UserId, accessKey, pRequest.Version, options.MinimumClientVersion);
			if (result != AccountRegistry.LoginOk)
			{
				Log("login of " + pRequest.UserId + " refused, code " + result);
				MSG_CLIENT_LOGINTOLRESP refusal = MsgFactory.Create<MSG_CLIENT_LOGINTOLRESP>();
				refusal.ErrorCode = result;
				pConnection.Send(refusal);
				return;
			}

			long userId = pRequest.UserId;
			pConnection.UserId = userId;
			MSG_LOGINSERVER_VALIDATE answer = MsgFactory.Create<MSG_LOGINSERVER_VALIDATE>();
			WireText.Write(answer.Ip, options.Host, Encoding.ASCII);
			answer.Port = gamePort();
			answer.UserId = userId;
			byte[] code = accounts.IssueAuthCode(userId);
			Array.Copy(code, answer.AuthenticationCode, Math.Min(code.Length, answer.AuthenticationCode.Length));
			pConnection.Send(answer);
			Log("user " + userId + " sent to game server " + options.Host + ":" + answer.Port);
		}
	}
}
