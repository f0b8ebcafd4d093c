using System;
using JALVEDOR.ZenriTia.Network;

namespace JALVEDOR.Network
{
	/// <summary>
	/// Cuts frames out of the received bytes and turns them into messages. A frame starts with
	/// [ushort size = whole frame length][ushort typeId], little-endian; the rest is what
	/// Serializer writes for the class registered for typeId (see BaseMsg).
	/// </summary>
	public class ZenriTiaMessageProcessor : IMessageProcessor
	{
		public const int HEADER_SIZE = 4;

		public bool HasMessage(ByteQueue pQueue)
		{
			byte[] header = new byte[HEADER_SIZE];
			return pQueue.Peek(header, 0, HEADER_SIZE) == HEADER_SIZE && pQueue.Count >= BitConverter.ToUInt16(header, 0);
		}

		/// <summary>
		/// Takes one whole frame off pQueue. Returns null when the id is not registered; the frame
		/// is still taken, so the frames after it are read.
		/// </summary>
		public IMessage ReadMessageFromQueue(ByteQueue pQueue)
		{
			if (!HasMessage(pQueue))
			{
				return null;
			}
			byte[] header = new byte[HEADER_SIZE];
			pQueue.Peek(header, 0, HEADER_SIZE);
			byte[] frame = new byte[Math.Max((int)BitConverter.ToUInt16(header, 0), HEADER_SIZE)];
			pQueue.Dequeue(frame, 0, frame.Length);
			return Decode(frame);
		}

		/// <summary>
		/// The message in one whole frame, or null for an unregistered id.
		/// </summary>
		public static IMessage Decode(byte[] pFrame)
		{
			Type msgType = MsgRegistry.GetType(BitConverter.ToUInt16(pFrame, 2));
			return msgType == null ? null : Serializer.BytesToStructEX(pFrame, msgType) as IMessage;
		}
	}
}
