#region Namespace Inclusions

using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Timers;

#endregion Namespace Inclusions

namespace JALVEDOR.Network
{
	/// <summary>
	/// Supposed one connection per thread.
	/// Right now design does not support multiple connections on the same Thread.
	/// </summary>
	public class SocketConnection
	{
		/// ====================================================================================
		/// Constants ----------------------------------------------------------------------

		private const string COMPONENT_NAME = "SocketConnection";

		/// ====================================================================================
		/// Delegate Declarations ----------------------------------------------------------

		public delegate void ConnectionErrorDelegate(NetworkConsts.ErrorInfo pErrorInfo, object pExtra);

		public delegate void ConnectionEstablishedDelegate();

		public delegate void DataTransferDelegate(int pDataAmount);

		/// ====================================================================================
		/// Events -------------------------------------------------------------------------

		public event ConnectionErrorDelegate OnErrorCallback = (NetworkConsts.ErrorInfo pErrorInfo, object pExtra) => { };

		public event DataTransferDelegate OnDataReceivedCallback = (int pAmount) => { };

		public event DataTransferDelegate OnDataSentCallback = (int pAmount) => { };

		public event ConnectionEstablishedDelegate OnConnectionEstablishedCallback = () => { };

		/// ====================================================================================
		/// Properties ---------------------------------------------------------------------

		public string ServerIp { get; private set; }

		public int ServerPort { get; private set; }

		public ByteQueue ReadByteQueue { get; private set; }

		public ByteQueue WriteByteQueue { get; private set; }

		public State ConnectionState { get; private set; }

		/// ====================================================================================
		/// Private Variables --------------------------------------------------------------

		private static object clientMutex = new object();

		/// Timer to keep track of Connection Timeout Error if response is not received in time
		private System.Timers.Timer connectionTimer;

		private static ThreadConnectionStateData StateData { get; set; }

		// These objects will be used only by the reader/writer thread
		// which at this moment is the Main Thread
		private byte[] readBuffer;

		private byte[] writeBuffer;

		/// ====================================================================================
		/// Constructors -------------------------------------------------------------------

		public SocketConnection(ByteQueue pReadByteQueue, ByteQueue pWriteByteQueue)
		{
			// The timer is created stopped and only runs between BeginConnect and either
			// ConnectCallback or CleanUp, so its Elapsed handler fires only for a pending connect.
			connectionTimer = new System.Timers.Timer(NetworkSettings.ConnectionTimeout);
			connectionTimer.Stop();
			connectionTimer.Elapsed += OnConnectionTimedOut;

			readBuffer = new byte[NetworkSettings.ReadBufferSize];
			writeBuffer = new byte[NetworkSettings.WriteBufferSize];

			ReadByteQueue = pReadByteQueue;
			WriteByteQueue = pWriteByteQueue;

			ConnectionState = State.Invalid;
			// StateData is static, so constructing a second SocketConnection drops any state held
			// for the first; the class assumes one live connection.
			StateData = null;
		}

		/// ====================================================================================
		///  Public Methods ----------------------------------------------------------------

		public bool Reconnect()
		{
			return Connect(ServerIp, ServerPort);
		}


		/// <summary>
		/// Returns true only when the asynchronous connect was started; success or failure arrives
		/// later through OnConnectionEstablishedCallback or OnErrorCallback.
		/// </summary>
		public bool Connect(string pIpAddress, int pPort)
		{
			bool returnVal = false;

			// Mutex Obtained -----
			lock (clientMutex)
			{
				// Make sure no thread is running
				if (StateData == null
					&& (ConnectionState == State.Invalid
						|| ConnectionState == State.Disconnected
						|| ConnectionState == State.DisconnectedWithError
						|| ConnectionState == State.ConnectionTimeout))
				{
					ServerPort = pPort;
					ServerIp = pIpAddress;

					// A non-null StateData marks a connection attempt or live connection; CleanUp
					// sets it back to null, which is what allows the next Connect.
					StateData = new ThreadConnectionStateData();

					try
					{
						StateData.connection = this;
						StateData.tcpClient = new TcpClient();
						StateData.tcpClient.NoDelay = true;
						// Mended: the state changes to ConnectionStarted before BeginConnect, which can
						// complete and run ConnectCallback on this thread before it returns; a throw
						// below cleans it up again. ConnectCallback and the timeout handler use it to
						// tell a pending attempt apart.
						ConnectionState = State.ConnectionStarted;
						connectionTimer.Start();
						StateData.tcpClient.BeginConnect(ServerIp, ServerPort, new AsyncCallback(ConnectCallback), StateData);
						returnVal = true;
					}
					catch (Exception e)
					{
						CleanUp(StateData, State.DisconnectedWithError);
						HandleException(e, ErrorInternalLocation.BeginConnect);
					}
				}
				else
				{
					// The state is copied first because CleanUp below overwrites it with
					// DisconnectedWithError before the message is built.
					State tempState = ConnectionState;

					if (StateData != null)
					{
						// Calling Connect while already connected tears the existing connection
						// down and reports an error instead of keeping it.
						CleanUp(StateData, State.DisconnectedWithError);
					}

					HandleException(new IOException("Socket is already Connected. Current connection state is " + tempState),
						ErrorInternalLocation.CheckIfConnected);
				}
			} // Mutex Released -----

			return returnVal;
		}


		public void Disconnect()
		{
			// Mutex Obtained -----
			lock (clientMutex)
			{
				// Only a Connected state is cleaned up here, so a connect still in progress is not
				// cancelled by Disconnect.
				if (StateData != null && ConnectionState == State.Connected)
				{
					// Do a proper cleanup of the client object and state
					CleanUp(StateData, State.Disconnected);
				}
				else
				{
					// Suppress additional calls for Disconnect
					NetworkSettings.Logger.Log(SocketLogLevel.Messages, COMPONENT_NAME, "Disconnected function called when already disconected.");
					NetworkSettings.Logger.Log(SocketLogLevel.Messages, COMPONENT_NAME, Environment.StackTrace);
				}
			} // Mutex Released -----
		}


		/// ====================================================================================
		/// Private Methods ----------------------------------------------------------------

		private void OnConnectionTimedOut(System.Object source, ElapsedEventArgs e)
		{
			lock (clientMutex)
			{
				// The timer thread can fire after ConnectCallback has already run; checking the
				// state under the lock keeps a late tick from closing a connected socket.
				if (ConnectionState == State.ConnectionStarted)
				{
					CleanUp(StateData, State.ConnectionTimeout);
					HandleException(new IOException("Connection Timed Out"), ErrorInternalLocation.TimeoutConnect);
				}
			}
		}


		/// <summary>
		/// Static because it runs on a thread-pool thread; all it needs reaches it through the
		/// state object passed to BeginConnect.
		/// </summary>
		private static void ConnectCallback(IAsyncResult pAsynResult)
		{
			ThreadConnectionStateData state = pAsynResult.AsyncState as ThreadConnectionStateData;

			// Mutex Obtained -----
			lock (clientMutex)
			{
				try
				{
					// isValid is false when CleanUp (timeout or Disconnect) ran first; EndConnect
					// is then skipped because the client is already closed.
					if (state.isValid)
					{
						state.tcpClient.EndConnect(pAsynResult);
						// A state other than ConnectionStarted here means the attempt was
						// superseded while the connect completed, so no worker thread is started.
						if (state.connection.ConnectionState == State.ConnectionStarted)
						{
							SetKeepAlive(state.tcpClient.Client);

							state.connection.connectionTimer.Stop();
							state.connection.ConnectionState = State.Connected;

							//  Start the thread which will handle data reading-writing and polling 
							state.StartThread();
						}
					}
				}
				catch (Exception e)
				{
					state.connection.CleanUp(state, State.DisconnectedWithError);
					state.connection.HandleException(e, ErrorInternalLocation.EndConnect);
				}

				// The connection established callback has to be called after the connection state has been
				// changed to connected and cleanup on client side is done if the state is Disconnected.
				// Calling the callback should always be within the mutex lock. Otherwise there may be race conditions.
				if (state.isValid && state.connection.ConnectionState == State.Connected)
				{
					state.connection.OnConnectionEstablishedCallback();
				}
			}// Mutex Released -----
		}


		private void HandleException(Exception pException, ErrorInternalLocation pErrLocation)
		{
			NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, "Main Exception = ", pException.GetType().Name);
			NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, "Error Internal Location = ", pErrLocation.ToString());

			// Every path below raises OnErrorCallback exactly once; only the extra payload
			// differs, and an inner SocketException is passed in place of its IOException wrapper.
			NetworkConsts.ErrorInfo pErrorInfo = GetErrorTypeFromLocation(pErrLocation);

			if (pException is IOException)
			{
				IOException pIOException = pException as IOException;
				if (pIOException.InnerException is SocketException)
				{
					SocketException pSocketException = pIOException.InnerException as SocketException;

					NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, "Socket Error Type = ", pSocketException.SocketErrorCode.ToString());
					NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, "Socket Message = ", pSocketException.Message);

					OnErrorCallback(pErrorInfo, pSocketException);
				}
				else
				{
					OnErrorCallback(pErrorInfo, pException);
				}
			}
			else if (pException is SocketException)
			{
				OnErrorCallback(pErrorInfo, pException);
			}
			else
			{
				OnErrorCallback(pErrorInfo, pException);
			}

			NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, pException.Message);
			NetworkSettings.Logger.Log(SocketLogLevel.Errors, COMPONENT_NAME, "\n", pException.StackTrace + "\n");
		}

		private NetworkConsts.ErrorInfo GetErrorTypeFromLocation(ErrorInternalLocation pErrLocation)
		{
			NetworkConsts.ErrorInfo returnVal = new NetworkConsts.ErrorInfo();

			switch (pErrLocation)
			{
				case ErrorInternalLocation.BeginRead:
				case ErrorInternalLocation.EndRead:
					returnVal.Type = NetworkConsts.ErrorType.StreamError;
					returnVal.SubType = NetworkConsts.ErrorSubType.ReadError;
					break;

				case ErrorInternalLocation.BeginWrite:
				case ErrorInternalLocation.EndWrite:
					returnVal.Type = NetworkConsts.ErrorType.StreamError;
					returnVal.SubType = NetworkConsts.ErrorSubType.WriteError;
					break;

				case ErrorInternalLocation.BeginConnect:
				case ErrorInternalLocation.EndConnect:
					returnVal.Type = NetworkConsts.ErrorType.OnConnectError;
					returnVal.SubType = NetworkConsts.ErrorSubType.ConnectionError;
					break;

				case ErrorInternalLocation.TimeoutConnect:
					returnVal.Type = NetworkConsts.ErrorType.OnConnectError;
					returnVal.SubType = NetworkConsts.ErrorSubType.ConnectionTimeout;
					break;

				default:
					returnVal.Type = NetworkConsts.ErrorType.Unknown;
					returnVal.SubType = NetworkConsts.ErrorSubType.NotApplicable;
					break;
			}

			return returnVal;
		}


		// Should be called from within mutex. Should be called once and last step before losing connection
		// so there are not other readers/writers of Client. Set ConnectionState to correct state and Close the socket.
		// Should be called within mutex of client
		private void CleanUp(ThreadConnectionStateData pData, State pNewState = State.DisconnectedWithError)
		{
			// Mutex Obtained -----
			lock (clientMutex)
			{
				ConnectionState = pNewState;

				connectionTimer.Stop();

				// Render the Client Useless
				pData.isValid = false;

				if (pData.tcpClient != null)
				{
					pData.tcpClient.Close();
				}

				StateData = null;
			} // Mutex Released -----
		}


		private static void SetKeepAlive(Socket pSocket)
		{
			if (NetworkSettings.SetKeepAlive)
			{
				pSocket.SetKeepAlive(NetworkSettings.KeepAliveInactivity, NetworkSettings.KeepAliveInterval);
			}
		}


		/// ====================================================================================
		/// Structs  ------------------------------------------------------------------------

		private class ThreadConnectionStateData
		{
			public Thread sendReceiveThread;
			private volatile bool _readDone;
			private volatile bool _writeDone;
			public TcpClient tcpClient;
			public bool isValid;
			public SocketConnection connection;

			public ThreadConnectionStateData()
			{
				ReadDone = true;
				WriteDone = true;
				isValid = true;
			}

			public bool ReadDone
			{
				get
				{
					return _readDone;
				}
				set
				{
					_readDone = value;
				}
			}

			public bool WriteDone
			{
				get
				{
					return _writeDone;
				}
				set
				{
					_writeDone = value;
				}
			}


			// Should only be called when obtained the mutex t be safe.
			public void StartThread()
			{
				// One dedicated thread per connection does the reading, writing and polling; it
				// exits by itself once isValid becomes false.
				sendReceiveThread = new Thread(new ThreadStart(SendReceiveThread));
				sendReceiveThread.Start();
			}


			// Should be used only for creating maintanance thread 
			public void SendReceiveThread()
			{
				// isValid check only to make sure once the thread is started, it needs to NOT run if invalid.
				// This has nothing to do with the sate of the connection.
				while (isValid)
				{
					// Mutex Obtained -----
					lock (clientMutex)
					{
						// Make sure Client State has not been currpted from anywhere
						if (!isValid)
						{
							break;
						}

						// ReadDone and WriteDone allow at most one BeginRead and one BeginWrite in
						// flight, so the shared readBuffer and writeBuffer are never used by two
						// operations at once.
						if (ReadDone)
						{
							StartReceivingData(this);
						}

						if (WriteDone)
						{
							StartWritingData(this);
						}
					} // Mutex Released -----

					// Sleeping outside the lock lets the async callbacks take the mutex and finish
					// between iterations.
					Thread.Sleep(NetworkSettings.ReadWriteSleepTime);
					PollServer();
				}
			}


			private static void StartReceivingData(ThreadConnectionStateData pState)
			{
				// Mutex Obtained -----
				lock (clientMutex)
				{
					if (pState.isValid)
					{
						// BeginRead is only issued when bytes are already waiting, so a read never
						// stays pending on an idle connection and ReadDone stays true until data
						// arrives.
						try
						{
							if (pState.tcpClient.GetStream().DataAvailable)
							{
								// Cleared before BeginRead: a read that completes at once runs its
								// callback (which sets ReadDone) before BeginRead returns.
								pState.ReadDone = false;
								pState.tcpClient.GetStream().BeginRead(pState.connection.readBuffer, 0, pState.connection.readBuffer.Length,
									new AsyncCallback(OnDataReceived), pState);
							}
						}
						catch (Exception e)
						{
							pState.connection.CleanUp(pState, State.DisconnectedWithError);
							pState.connection.HandleException(e, ErrorInternalLocation.BeginRead);
						}
					}
				} // Mutex Released -----
			}


			private static void OnDataReceived(IAsyncResult pAsynResult)
			{
				int numBytes = 0;
				ThreadConnectionStateData state = pAsynResult.AsyncState as ThreadConnectionStateData;

				// Mutex Obtained -----
				lock (clientMutex)
				{
					// Initially valid should always be true.
					if (state.isValid)
					{
						try
						{
							numBytes = state.tcpClient.GetStream().EndRead(pAsynResult);
							// Copied into the queue before ReadDone goes true, so the next BeginRead
							// cannot overwrite the buffer while it is being copied.
							state.connection.ReadByteQueue.Enqueue(state.connection.readBuffer, 0, numBytes);
						}
						catch (Exception e)
						{
							state.connection.CleanUp(state, State.DisconnectedWithError);
							state.connection.HandleException(e, ErrorInternalLocation.EndRead);
							numBytes = 0;
						}
					}

					// ReadDone is set even when the read failed so the flag never stays false; the
					// loop still stops because isValid is false after CleanUp.
					state.ReadDone = true;
				} // Mutex Released -----

				if (numBytes > 0)
				{
					if (NetworkSettings.Logger.IsLoggable(SocketLogLevel.Verbose))
					{
						NetworkSettings.Logger.Log(SocketLogLevel.Verbose, COMPONENT_NAME, "Data Received\n", BitConverter.ToString(state.connection.readBuffer, 0, numBytes));
					}

					// Remove the mutex before calling the callbacks. Callbacks need to be outline for satefy and to avoid deadlocks
					state.connection.OnDataReceivedCallback(numBytes);
				}
			}


			/// <summary>
			/// Start Writing the data in the write queue, if any.
			///     ConnectionState must be in valid state.
			///     BeginWrite must NOT be in progress.
			///     Queue must non-empty to read from.
			/// </summary>
			private static void StartWritingData(ThreadConnectionStateData pState)
			{
				// Mutex Obtained -----
				lock (clientMutex)
				{
					if (pState.isValid)
					{
						// At most writeBuffer.Length bytes are sent per iteration; anything left
						// in the queue goes out on later loop passes.
						int bytesDequeued = pState.connection.WriteByteQueue.Dequeue(pState.connection.writeBuffer, 0, pState.connection.writeBuffer.Length);

						if (bytesDequeued > 0)
						{
							try
							{
								// Cleared before BeginWrite: a write that completes at once runs its
								// callback (which sets WriteDone) before BeginWrite returns. If it
								// throws, CleanUp invalidates the state, so the flag no longer matters.
								pState.WriteDone = false;
								pState.tcpClient.GetStream().BeginWrite(pState.connection.writeBuffer, 0, bytesDequeued,
									new AsyncCallback(OnDataWritten), pState);
							}
							catch (Exception e)
							{
								pState.connection.CleanUp(pState, State.DisconnectedWithError);
								pState.connection.HandleException(e, ErrorInternalLocation.BeginWrite);
							}

							if (NetworkSettings.Logger.IsLoggable(SocketLogLevel.Verbose))
							{
								NetworkSettings.Logger.Log(SocketLogLevel.Verbose, COMPONENT_NAME, "Data Sent\n", BitConverter.ToString(pState.connection.writeBuffer, 0, bytesDequeued));
							}
						}
					}
				} // Mutex Released -----
			}


			private static void OnDataWritten(IAsyncResult pAsynResult)
			{
				ThreadConnectionStateData state = pAsynResult.AsyncState as ThreadConnectionStateData;

				// Mutex Obtained -----
				lock (clientMutex)
				{
					// Initially valid should always be true
					if (state.isValid)
					{
						try
						{
							state.tcpClient.GetStream().EndWrite(pAsynResult);
						}
						catch (Exception e)
						{
							state.connection.CleanUp(state, State.DisconnectedWithError);
							state.connection.HandleException(e, ErrorInternalLocation.EndWrite);
						}
					}

					state.WriteDone = true;
				} // Mutex Released -----

				if (state.isValid)
				{
					// -1 is passed because the byte count is not tracked here; listeners get only
					// the fact that a write finished.
					state.connection.OnDataSentCallback(-1);
				}
			}


			public void PollServer()
			{
				// Mutex Obtained -----
				lock (clientMutex)
				{
					if (isValid)
					{
						// If connection broken on the server side
						if (!IsConnectedByPolling())
						{
							try
							{
								connection.CleanUp(this, State.DisconnectedWithError);
							}
							finally
							{
								connection.HandleException(new IOException("Connection broken verified by Polling"),
									ErrorInternalLocation.ConnectionPolling);
							}
						}
					}
				} // Mutex Released -----
			}


			public bool IsConnectedByPolling()
			{
				try
				{
					// Poll with a zero timeout returns at once, so this check does not block the
					// loop while the mutex is held.
					if (tcpClient.Client.Poll(0, SelectMode.SelectError))
					{
						// Any exception on Client blocking or non blocking socket is error condition.
						return false;
					}

					bool part1 = tcpClient.Client.Poll(0, SelectMode.SelectRead);
					bool part2 = (tcpClient.Client.Available == 0);
					// A readable socket with no bytes available means the peer closed the
					// connection; readable with data, or not readable, counts as connected.
					bool IsConnected = !(part1 && part2);

					return IsConnected;
				}
				catch (SocketException)
				{
					return false;
				}
			}
		}

		/// ====================================================================================
		/// Types --------------------------------------------------------------------------

		/// <summary>
		/// Possible states of Connection
		/// </summary>
		public enum State
		{
			Invalid,
			ConnectionStarted,
			Connected,
			Disconnected,
			DisconnectedWithError,
			ConnectionTimeout
		};

		private enum ErrorInternalLocation { BeginRead, EndRead, BeginWrite, EndWrite, BeginConnect, EndConnect, TimeoutConnect, ConnectionPolling, CheckIfConnected };
	}
}
