/*
 * Sends a ping after a quiet interval and raises DisconnectionDetectedCallback if no message
 * arrives within a response window. Run, Stop and MessageReceived only queue work onto the main
 * thread through MonoBehaviourUtility, so state changes happen there. The state field and both
 * timers are shared under mutexObj with the timer handler. The chill timer fires a ping and arms
 * the response timer; any received message cancels the wait and restarts the chill interval. After
 * a disconnection, messages are ignored until Run is called again.
 */
using System;
using System.Net.Sockets;

using JALVEDOR.Network;
using JALVEDOR.Timers;
using JALVEDOR.Util;

namespace JALVEDOR.ZenriTia.Network
{
	/// <summary>
	/// Pings the server, and notifies the owner when the connection is lost.
	/// </summary>
	public class ServerPinger
	{
        public delegate void DisconnectionDetectedDelegate ( ServerPinger pPinger );

		/* Events: */

		public event DisconnectionDetectedDelegate DisconnectionDetectedCallback = ( ServerPinger pPinger ) => { return; };

		/* Internal enum: */

		private enum InternalState
		{
			Invalid			= 0,
			Chilling		= 1,
			WaitingResponse = 2,
			Disconnected	= 3,
		}

		/* Properties: */

		public System.Action<IMessage> SendMessageDelegate { get; set; }

		/* Instance variables: */

		private object			mutexObj = new object();
		/// <summary>
		/// Invalid means stopped or never started, and Disconnected means the response window
		/// expired; in both states received messages are ignored.
		/// </summary>
		private InternalState state;
		private Timer			chillTimer;
		private Timer			waitingReponseTimer;
		public System.Action	processMessageReceivedCallback;        

		/* Constructors: */

		public ServerPinger ()
		{
			this.state = InternalState.Invalid;
			this.chillTimer = new Timer( NetworkSettings.PingerInterval );
			this.waitingReponseTimer = new Timer( NetworkSettings.PingerResponseWait );
            // Both timers are stopped right after creation, so nothing fires before Run.
            this.chillTimer.Stop();
            this.waitingReponseTimer.Stop();
			// Both timers share one handler, which tells them apart by reference.
			this.chillTimer.Elapsed += new Timer.TimerElapsed( this.OnTimedEvent );
			this.waitingReponseTimer.Elapsed += new Timer.TimerElapsed( this.OnTimedEvent );            
            // The delegate is built once here and reused on every received message.
            this.processMessageReceivedCallback = new System.Action(ProcessMessageReceivedEvent);
		}

		/* Instance methods: */

		public void Run()
		{
            MonoBehaviourUtility.Instance.RunOnMainThread( ProcessRun );
		}

        private void ProcessRun()
        {
            lock (mutexObj)
            {
                // Run always resets to Chilling, even after a disconnection, which restarts
                // pinging.
                this.state = InternalState.Chilling;
                this.chillTimer.Start();
            }            
        }

		public void Stop()
		{
            MonoBehaviourUtility.Instance.RunOnMainThread( ProcessStop );
		}

        private void ProcessStop()
        {
            lock ( mutexObj )
            {
                this.state = InternalState.Invalid;
                this.HaltTimers();
            }
        }

        /// <summary>
        /// Called when a message is received
        /// </summary>
        /// <param name="pMessage"></param>
		public void MessageReceived( IMessage pMessage )
		{                   
			MonoBehaviourUtility.Instance.RunOnMainThread( this.processMessageReceivedCallback );
		}

        private void ProcessMessageReceivedEvent()
        {
            lock (mutexObj)
            {
                // Ignoring received message when:
                // * invalid state, not running
                // * disconnected, either we received the message when done disconnecting, or we are disconnecting
                if (state != InternalState.Invalid && state != InternalState.Disconnected)
                {
                    // Stopping before starting restarts the chill timer, so the next ping comes a
                    // full interval after the latest message.
                    this.chillTimer.Stop();
                    this.chillTimer.Start();
                    this.waitingReponseTimer.Stop();
                    this.state = InternalState.Chilling;
                }
            }
        }

		private void HaltTimers()
		{
			this.chillTimer.Stop();
			this.waitingReponseTimer.Stop();
		}

		private void OnTimedEvent( Timer pSource )
		{
			lock ( this.mutexObj )
			{
				switch ( this.state )
				{
					case InternalState.Chilling:
						// A tick from the response timer in this state is stale and is ignored.
						if ( ReferenceEquals( pSource, this.chillTimer ) == true )
						{
                            // Time to send a ping
                            this.SendPingMessage();
							this.waitingReponseTimer.Start();
							this.state = InternalState.WaitingResponse;
						}
						break;

					case InternalState.WaitingResponse:
						if ( ReferenceEquals( pSource, this.waitingReponseTimer ) == true )
						{
							// The chill timer is halted too, so no further pings are sent after a
							// disconnection.
							this.HaltTimers();
							this.state = InternalState.Disconnected;

							// Connection timeout has expired.
							this.DisconnectionDetectedCallback( this );
						}
						break;
				}
			}
		}

        /// <summary>
        /// Virtual, so a subclass can send a different ping message.
        /// </summary>
        protected virtual void SendPingMessage()
        {
            MSG_REQUEST_ACTIVE lRequest = new MSG_REQUEST_ACTIVE();

            ZenriTiaServerConnection.Instance.SendMessage(lRequest);
        }
	}
}
