namespace JALVEDOR.Network
{
	/// <summary>
	/// Levels the socket code logs at (ILogger takes an int); a lower number is more important.
	/// </summary>
	public static class SocketLogLevel
	{
		public const int Errors = 1;
		public const int Messages = 2;
		public const int Verbose = 3;
	}
}
