// Stand-in for the game's servers: starts and stops the stand-in login server, game server and HTTP service
// together (the host and the tests use this class).
using System;

namespace StandInServer
{
	/// <summary>
	/// The three stand-ins on 127.0.0.1, sharing one account registry and one player store:
	/// login TCP (default 47001), game TCP (default 47002) and HTTP (default 47080).
	/// </summary>
	/// <example>
	/// <code>
	/// var servers = new StandInServers();           // or new StandInServers(new StandInServerOptions { LoginPort = 0, GamePort = 0, HttpPort = 0 })
	/// servers.Start();
	/// // client: SOP off → AuthManager.Instance.SetLoginDetails(id, servers.Host) with the login port servers.LoginPort,
	/// //         SOP HTTP → SopUrlHelper pointing at servers.HttpBaseUrl + "/sop/...",
	/// //         replays → ReplaySettingsData.ReplayUploadServerUrl = servers.ReplayUploadUrlTemplate (and Download).
	/// servers.Stop();
	/// </code>
	/// </example>
	public sealed class StandInServers : IDisposable
	{
		public StandInServers() : this(new StandInServerOptions())
		{
		}

		public StandInServers(StandInServerOptions pOptions)
		{
			Options = pOptions.Clone();
			Accounts = new AccountRegistry();
			Players = new PlayerStore(Options);
			Game = new GameServer(Options, Accounts, Players);
			Login = new LoginServer(Options, Accounts, () => Game.Port);
			Http = new HttpService(Options, Accounts, () => Login.Port);
		}

		public StandInServerOptions Options { get; private set; }
		public AccountRegistry Accounts { get; private set; }
		public PlayerStore Players { get; private set; }
		public LoginServer Login { get; private set; }
		public GameServer Game { get; private set; }
		public HttpService Http { get; private set; }

		public string Host
		{
			get { return Options.Host; }
		}

		/// <summary>Bound ports (valid after Start; differ from the options only where the option was 0).</summary>
		public int LoginPort
		{
			get { return Login.Port; }
		}

		public int GamePort
		{
			get { return Game.Port; }
		}

		public int HttpPort
		{
			get { return Http.Port; }
		}

		/// <summary>http://127.0.0.1:port of the HTTP service.</summary>
		public string HttpBaseUrl
		{
			get { return Http.BaseUrl; }
		}

		/// <summary>Maintenance/config URL for the platform URL helper.</summary>
		public string MaintenanceUrl
		{
			get { return HttpBaseUrl + "/sop/maintenance"; }
		}

		/// <summary>Replay upload URL template in the client's form ({0} = replay file name, {1} = game id).</summary>
		public string ReplayUploadUrlTemplate
		{
			get { return ReplayUploadUrlAt(HttpBaseUrl); }
		}

		/// <summary>Replay download URL template in the client's form ({0} = replay file name, {1} = game id).</summary>
		public string ReplayDownloadUrlTemplate
		{
			get { return ReplayDownloadUrlAt(HttpBaseUrl); }
		}

		/// <summary>The upload template of an HTTP service at pHttpBaseUrl (one started elsewhere, too).</summary>
		public static string ReplayUploadUrlAt(string pHttpBaseUrl)
		{
			return pHttpBaseUrl + "/replay/push?video={0}&g_id={1}";
		}

		/// <summary>The download template of an HTTP service at pHttpBaseUrl.</summary>
		public static string ReplayDownloadUrlAt(string pHttpBaseUrl)
		{
			return pHttpBaseUrl + "/replay/pull?video={0}&g_id={1}";
		}

		public bool IsRunning
		{
			get { return Game.IsRunning && Login.IsRunning && Http.IsRunning; }
		}

		/// <summary>Starts the game server first (the login server hands out its port), then login and HTTP.</summary>
		public void Start()
		{
			try
			{
				Game.Start();
				Login.Start();
				Http.Start();
			}
			catch (Exception)
			{
				Stop();
				throw;
			}
		}

		public void Stop()
		{
			Http.Stop();
			Login.Stop();
			Game.Stop();
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
