namespace JALVEDOR.Network
{
	/// <summary>
	/// Defines the different log message types.
	/// </summary>
	public enum LogMsgType : int
	{
		/// <summary>Error messages.</summary>
		Error				= 1 << 0,
		/// <summary>Warning messages.</summary>
		Warning				= 1 << 1,
		/// <summary>Data messages.</summary>
		Data				= 1 << 2,
		/// <summary>Information about the connection.</summary>
		ServerConnection	= 1 << 3,
		/// <summary>Message processor details.</summary>
		MessageProcessor	= 1 << 4,
		
		/// <summary>
		/// Each member is a single bit, so types can be combined with |. For example, Error |
		/// Warning = 3. A new type needs the next free bit, 1 &lt;&lt; 6 = 64.
		/// </summary>
		GameSpecific		= 1 << 5
	}
}
