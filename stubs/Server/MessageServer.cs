// Stand-in for the game's servers: the TCP listener and id → handler dispatch table shared by the stand-in
// login server and game server.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using JALVEDOR.Network;

namespace StandInServer
{
	/// <summary>
	/// Listens on one loopback port and hands every decoded message to the handler registered for its id.
	/// Later work adds a request by one <see cref="Register{T}"/> call.
	/// </summary>
	public abstract class MessageServer
	{
		private readonly Dictionary<ushort, Action<MessageConnection, IMessage>> handlers = new Dictionary<ushort, Action<MessageConnection, IMessage>>();
		private readonly List<MessageConnection> connections = new List<MessageConnection>();
		private readonly string host;
		private readonly int requestedPort;
		private TcpListener listener;
		private Thread acceptThread;

		protected MessageServer(string pHost, int pPort)
		{
			host = pHost;
			requestedPort = pPort;
			MsgRegistry.Create();
		}

		/// <summary>Name used in the console log.</summary>
		protected abstract string Name { get; }

		/// <summary>The bound port (valid after Start).</summary>
		public int Port { get; private set; }

		public bool IsRunning
		{
			get { return listener != null; }
		}

		/// <summary>Registers (or replaces) the handler of message type T, found by its NetworkMsgAttr id.</summary>
		public void Register<T>(Action<MessageConnection, T> pHandler) where T : class, IMessage
		{
			handlers[MessageId(typeof(T))] = (pConnection, pMessage) => pHandler(pConnection, (T)pMessage);
		}

		public bool IsRegistered(ushort pId)
		{
			return handlers.ContainsKey(pId);
		}

		/// <summary>The id a message class carries in its NetworkMsgAttr.</summary>
		public static ushort MessageId(Type pType)
		{
			object[] attributes = pType.GetCustomAttributes(typeof(NetworkMsgAttr), false);
			if (attributes.Length == 0)
			{
				throw new ArgumentException(pType.Name + " has no NetworkMsgAttr");
			}
			return ((NetworkMsgAttr)attributes[0]).ZenriTiaMsgTypeId;
		}

		public void Start()
		{
			if (listener != null)
			{
				return;
			}
			listener = new TcpListener(IPAddress.Parse(host), requestedPort);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			acceptThread = new Thread(AcceptLoop);
			acceptThread.IsBackground = true;
			acceptThread.Name = "StandInServer " + Name;
			acceptThread.Start();
			Log("listening on " + host + ":" + Port);
		}

		public void Stop()
		{
			TcpListener old = listener;
			listener = null;
			if (old == null)
			{
				return;
			}
			old.Stop();
			MessageConnection[] open;
			lock (connections)
			{
				open = connections.ToArray();
			}
			foreach (MessageConnection connection in open)
			{
				connection.Close();
			}
			Log("stopped");
		}

		/// <summary>Every open connection logged in as the user.</summary>
		public List<MessageConnection> ConnectionsOf(long pUserId)
		{
			List<MessageConnection> found = new List<MessageConnection>();
			lock (connections)
			{
				foreach (MessageConnection connection in connections)
				{
					if (connection.UserId == pUserId && !connection.IsClosed)
					{
						found.Add(connection);
					}
				}
			}
			return found;
		}

		protected void Log(string pText)
		{
			Console.WriteLine("[StandInServer " + Name + "] " + pText);
		}

		private void AcceptLoop()
		{
			TcpListener current = listener;
			while (current != null && listener == current)
			{
				TcpClient client;
				try
				{
					client = current.AcceptTcpClient();
				}
				catch (SocketException)
				{
					break;
				}
				catch (ObjectDisposedException)
				{
					break;
				}
				MessageConnection connection = new MessageConnection(client, Dispatch, OnClosed);
				lock (connections)
				{
					connections.Add(connection);
				}
				connection.Start();
			}
		}

		private void Dispatch(MessageConnection pConnection, IMessage pMessage)
		{
			ushort id = (ushort)pMessage.GetTypeId();
			if (Environment.GetEnvironmentVariable("GAME_NET_LOG") != null) Log("received " + id);
			Action<MessageConnection, IMessage> handler;
			if (!handlers.TryGetValue(id, out handler))
			{
				Log("no handler for message " + id + " (" + pMessage.GetType().Name + ")");
				return;
			}
			try
			{
				handler(pConnection, pMessage);
			}
			catch (Exception e)
			{
				Log("handler of message " + id + " failed: " + e);
			}
		}

		private void OnClosed(MessageConnection pConnection)
		{
			lock (connections)
			{
				connections.Remove(pConnection);
			}
		}
	}
}
