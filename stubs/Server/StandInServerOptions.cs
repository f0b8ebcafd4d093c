// Stand-in for the game's servers: the settings (loopback address and ports) of the stand-in login server,
// game server and HTTP service.
using System;

namespace StandInServer
{
	/// <summary>
	/// Where the stand-in servers listen and what a new player starts with. Every address is loopback;
	/// a port of 0 lets the system pick a free one (read the bound port back from <see cref="StandInServers"/>).
	/// </summary>
	public sealed class StandInServerOptions
	{
		public const int DefaultLoginPort = 47001;
		public const int DefaultGamePort = 47002;
		public const int DefaultHttpPort = 47080;

		/// <summary>The one address every stand-in binds to and hands out.</summary>
		public string Host = "127.0.0.1";

		public int LoginPort = DefaultLoginPort;
		public int GamePort = DefaultGamePort;
		public int HttpPort = DefaultHttpPort;

		/// <summary>Lowest client version the login server accepts; an older one is told to update (533, code 110).</summary>
		public uint MinimumClientVersion = 1300;

		/// <summary>Lowest client version the maintenance reply lets play ("version_prompt"); an older client must update.</summary>
		public string ClientVersion = "1.4";

		/// <summary>Newest client version the maintenance reply announces ("version"); an older client is asked to update.</summary>
		public string LatestClientVersion = "1.4";

		/// <summary>While not empty, the maintenance reply says the game is in maintenance with this message ("isMaintain", "Message").</summary>
		public string MaintenanceMessage = "";

		/// <summary>Bulletin the maintenance reply carries ("bulletin_content"); empty for none.</summary>
		public string Bulletin = "";

		/// <summary>Name given to a new player; null gives "Player" followed by the user id.</summary>
		public string NewPlayerName;

		public int StartGold = 1000;
		public int StartMana = 1000;
		public int StartGems = 250;
		public int StartWorkers = 2;
		/// <summary>Seconds of protection a new player starts with.</summary>
		public int StartProtectionSeconds = 3 * 24 * 3600;

		public StandInServerOptions Clone()
		{
			return (StandInServerOptions)MemberwiseClone();
		}
	}
}
