using System;

namespace JALVEDOR.Network
{
	/// <summary>
	/// A first-in first-out queue of bytes that grows as needed. The socket thread, the main thread
	/// and timer threads all use it, so every method locks.
	/// </summary>
	public class ByteQueue
	{
		private byte[] buffer = new byte[1024];
		private int head;
		private int count;
		private readonly object mutexObj = new object();

		/// <summary>
		/// Number of bytes waiting.
		/// </summary>
		public int Count
		{
			get { lock (mutexObj) { return count; } }
		}

		public void Enqueue(byte[] pBytes, int pOffset, int pLength)
		{
			lock (mutexObj)
			{
				if (count + pLength > buffer.Length)
				{
					byte[] larger = new byte[Math.Max(buffer.Length * 2, count + pLength)];
					CopyOut(larger, 0, count);
					buffer = larger;
					head = 0;
				}
				int tail = (head + count) % buffer.Length;
				int first = Math.Min(pLength, buffer.Length - tail);
				Array.Copy(pBytes, pOffset, buffer, tail, first);
				Array.Copy(pBytes, pOffset + first, buffer, 0, pLength - first);
				count += pLength;
			}
		}

		/// <summary>
		/// Moves up to pMaxLength bytes into pBytes and returns how many were moved.
		/// </summary>
		public int Dequeue(byte[] pBytes, int pOffset, int pMaxLength)
		{
			lock (mutexObj)
			{
				int n = CopyOut(pBytes, pOffset, Math.Min(pMaxLength, count));
				head = (head + n) % buffer.Length;
				count -= n;
				return n;
			}
		}

		/// <summary>
		/// Copies up to pMaxLength bytes into pBytes without removing them; returns how many.
		/// </summary>
		public int Peek(byte[] pBytes, int pOffset, int pMaxLength)
		{
			lock (mutexObj)
			{
				return CopyOut(pBytes, pOffset, Math.Min(pMaxLength, count));
			}
		}

		public void Clear()
		{
			lock (mutexObj)
			{
				head = 0;
				count = 0;
			}
		}

		private int CopyOut(byte[] pBytes, int pOffset, int pLength)
		{
			int first = Math.Min(pLength, buffer.Length - head);
			Array.Copy(buffer, head, pBytes, pOffset, first);
			Array.Copy(buffer, 0, pBytes, pOffset + first, pLength - first);
			return pLength;
		}
	}
}
