namespace JALVEDOR.Network
{
	/// <summary>
	/// Represents a message on the network.
	/// </summary>
	public interface IMessage
	{
		/// <summary>
		/// Gets a unique identification of the message type.
		/// </summary>
		/// <returns>The type-id of the message.</returns>
		int GetTypeId();
		
		/// <summary>
		/// Gets the size of the message.
		/// </summary>
		/// <returns>The size of the message.</returns>
		int GetSize();
		
		/// <summary>
		/// Converts this message into a byte array.
		/// </summary>
		/// <returns>The message as its byte representation.</returns>
		/// <param name="pBytes">A preinitialized byte array to write the output in.</param>
		/// <param name="pOffset">The position inside the given byte array to write the message to.</param>
		int GetBytes(byte[] pBytes, int pOffset);

		/// <summary>
		/// Handles the disposing of a message, for instance returning data to its
		/// source object pool, in case it's a message created from a pool.
		/// This is called after processing of the message is complete.
		/// </summary>
		void OnDispose();

		/// <summary>
		/// Called when puting the message back into the RoutingMessageProcessor's
		/// outgoing byte queue for sending.
		/// </summary>
		/// <param name="pQueue">Queue.</param>
		void WriteToByteQueue (ByteQueue pQueue);
	}
}
