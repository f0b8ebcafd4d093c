// Stand-in for the game's servers: one TCP connection of the stand-in login/game server, framed and decoded by
// the client's own message processor and message classes.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Network;

namespace StandInServer
{
	/// <summary>
	/// A client connected to a stand-in server. Incoming bytes go through a <see cref="ByteQueue"/> and the
	/// client's <c>ZenriTiaMessageProcessor</c>; outgoing messages are written with their own
	/// <c>WriteToByteQueue</c>, so both directions use exactly the client's framing.
	/// </summary>
	public sealed class MessageConnection
	{
		private readonly TcpClient client;
		private readonly NetworkStream stream;
		private readonly ByteQueue receiveQueue = new ByteQueue();
		private readonly IMessageProcessor processor = new ZenriTiaMessageProcessor();
		private readonly object sendLock = new object();
		private readonly Action<MessageConnection, IMessage> onMessage;
		private readonly Action<MessageConnection> onClosed;
		private Thread readThread;
		private int closed;

		public MessageConnection(TcpClient pClient, Action<MessageConnection, IMessage> pOnMessage, Action<MessageConnection> pOnClosed)
		{
			client = pClient;
			client.NoDelay = true;
			stream = client.GetStream();
			onMessage = pOnMessage;
			onClosed = pOnClosed;
		}

		/// <summary>Number of request frames (BaseRequestMsg) received on this connection.</summary>
		public int RequestCount { get; private set; }

		/// <summary>seqId of the last request frame handled on this connection (0 before the first).</summary>
		public int LastSeqId { get; private set; }

		/// <summary>The user this connection logged in as (0 before a login).</summary>
		public long UserId { get; set; }

		/// <summary>The game session the connection belongs to, once logged in.</summary>
		public AccountRegistry.GameSession Session { get; set; }

		public bool IsClosed
		{
			get { return closed != 0; }
		}

		public void Start()
		{
			readThread = new Thread(ReadLoop);
			readThread.IsBackground = true;
			readThread.Name = "StandInServer connection";
			readThread.Start();
		}

		/// <summary>Frames and sends one message. Returns false when the connection is gone.</summary>
		public bool Send(IMessage pMessage)
		{
			ByteQueue queue = new ByteQueue();
			pMessage.WriteToByteQueue(queue);
			byte[] bytes = Drain(queue);
			lock (sendLock)
			{
				if (IsClosed)
				{
					return false;
				}
				try
				{
					stream.Write(bytes, 0, bytes.Length);
					return true;
				}
				catch (IOException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
			Close();
			return false;
		}

		public void Close()
		{
			if (Interlocked.Exchange(ref closed, 1) != 0)
			{
				return;
			}
			try
			{
				client.Close();
			}
			catch (Exception)
			{
			}
			if (onClosed != null)
			{
				onClosed(this);
			}
		}

		private void ReadLoop()
		{
			byte[] buffer = new byte[4096];
			try
			{
				while (!IsClosed)
				{
					int read = stream.Read(buffer, 0, buffer.Length);
					if (read <= 0)
					{
						break;
					}
					receiveQueue.Enqueue(buffer, 0, read);
					while (!IsClosed && processor.HasMessage(receiveQueue))
					{
						IMessage message = processor.ReadMessageFromQueue(receiveQueue);
						if (message == null)
						{
							continue;
						}
						onMessage(this, message);
						BaseRequestMsg request = message as BaseRequestMsg;
						if (request != null)
						{
							RequestCount++;
							LastSeqId = request.seqId;
							if (Session != null)
							{
								Session.LastSeqId = request.seqId;
							}
						}
					}
				}
			}
			catch (IOException)
			{
			}
			catch (ObjectDisposedException)
			{
			}
			catch (Exception e)
			{
				Console.WriteLine("[StandInServer] connection error: " + e);
			}
			Close();
		}

		private static byte[] Drain(ByteQueue pQueue)
		{
			MemoryStream bytes = new MemoryStream();
			byte[] chunk = new byte[1024];
			int count;
			while ((count = pQueue.Dequeue(chunk, 0, chunk.Length)) > 0)
			{
				bytes.Write(chunk, 0, count);
			}
			return bytes.ToArray();
		}
	}
}
