/*
 * Runs an action on a new thread. When the action returns or throws, a callback is queued for the
 * dispatcher, which runs it in a later main-thread Update and passes this object so the callback
 * can read Data and Error. The thread begins only when Start is called.
 */
using System;
using System.Threading;
using UnityEngine;

namespace JALVEDOR.Util
{
	public class AsynchronousDelegate 
	{
		private Action asynchronousAction;
		private Action<AsynchronousDelegate> callbackAction;
		private Thread threadObject;
		private AsynchronousDelegateCallbackDispatcher dispatcher;

		public AsynchronousDelegate(Action pAsync, Action<AsynchronousDelegate> pMainCallback, object pData = null)
		{
			this.asynchronousAction = pAsync;
			this.callbackAction = pMainCallback;

			this.threadObject = new Thread(new ThreadStart(ThreadMethod));
			// Instance may create a GameObject on first use, so it is fetched here on the
			// constructing thread and not on the worker thread.
			this.dispatcher = AsynchronousDelegateCallbackDispatcher.Instance;

			this.Data = pData;
		}

		public object Data { get; private set; }

		public Exception Error { get; private set; }

		public void Start()
		{
			this.threadObject.Start();
		}

		void ThreadMethod()
		{
			try
			{
				// If the action throws, the exception is logged and kept in Error, and the
				// callback is still queued.
				this.asynchronousAction();
			}
			catch(Exception e)
			{
				this.Error = e;
				Debug.LogException(e);
			}
			dispatcher.AddCallback(
				 ( ) =>
			    {
					this.callbackAction(this);
				}
			);
		}

	}
}
