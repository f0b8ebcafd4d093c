/*
 * Each key is PREFIX followed by the constant's own name, so a key's value ends with its field
 * name.
 */
namespace JALVEDOR.NC.Manager
{
	/// <summary>
	/// Connection-state keys, spelled as their listeners spell them.
	/// </summary>
	[NotificationKeyContainer]
	public static class GameConnectManagerNotification
	{
		/// <summary>
		/// For example, MSG_GAME_DISCONNECT becomes
		/// "JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT". Changing this
		/// prefix changes every key, and listeners that spell the full literal would stop matching.
		/// </summary>
		private const string PREFIX = "JALVEDOR.NC.Manager.GameConnectManagerNotification.";

		public const string MSG_GAME_DISCONNECT = PREFIX + "MSG_GAME_DISCONNECT";
		public const string MSG_GAME_LOGIN_DISCONNECT = PREFIX + "MSG_GAME_LOGIN_DISCONNECT";
		public const string MSG_REQUEST_RELOAD_GAME = PREFIX + "MSG_REQUEST_RELOAD_GAME";
		public const string MSG_INTERNET_RECONNECT_NEEDED = PREFIX + "MSG_INTERNET_RECONNECT_NEEDED";
		public const string MSG_SERVER_RECONNECT_NEEDED = PREFIX + "MSG_SERVER_RECONNECT_NEEDED";
		public const string MSG_MANUAL_INTERNET_RECONNECT_ATTEMPTED = PREFIX + "MSG_MANUAL_INTERNET_RECONNECT_ATTEMPTED";
		public const string MSG_MANUAL_SERVER_RECONNECT_ATTEMPTED = PREFIX + "MSG_MANUAL_SERVER_RECONNECT_ATTEMPTED";
		public const string MSG_WEAK_CONNECTION_DETECTED = PREFIX + "MSG_WEAK_CONNECTION_DETECTED";
		public const string MSG_WEAK_CONNECTION_RECOVERED = PREFIX + "MSG_WEAK_CONNECTION_RECOVERED";
	}
}
