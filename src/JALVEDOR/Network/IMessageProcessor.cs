namespace JALVEDOR.Network
{
	/// <summary>
	/// A message processor provides methods to read
	/// and write messages from a ByteQueue.
	/// </summary>
	public interface IMessageProcessor
	{
		/// <summary>
		/// Reads a message from the specified byte queue (if one exists).
		/// </summary>
		/// <returns>The message or null.</returns>
		/// <param name="pQueue">The queue to read the message from.</param>
		IMessage ReadMessageFromQueue(ByteQueue pQueue);

		/// <summary>
		/// Determines whether this instance has a message waiting inside the given byte queue.
		/// </summary>
		/// <returns><c>true</c> if this instance has message; otherwise, <c>false</c>.</returns>
		/// <param name="pQueue">The queue to examine for a message.</param>
		bool HasMessage(ByteQueue pQueue);
	}
}
