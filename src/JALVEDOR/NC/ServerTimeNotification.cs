namespace JALVEDOR.NC
{
	[NotificationKeyContainer]
	public static class ServerTimeNotification
	{
		private const string PREFIX = "JALVEDOR.NC.ZenriTia.ServerTimeNotification.";

		/// <summary>
		/// Sent by ServerTime once the server's clock is known.
		/// </summary>
		public const string SERVER_TIME_UPDATED = PREFIX + "SERVER_TIME_UPDATED";
	}
}
