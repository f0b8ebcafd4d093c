using UnityEngine;
using JALVEDOR.Singleton;
using System;

namespace JALVEDOR.Util
{
	/// <summary>
	/// Lazily created, persistent host that runs callbacks queued from worker threads during Update
	/// on the main thread.
	/// </summary>
	internal class AsynchronousDelegateCallbackDispatcher : MonoBehaviour
	{
		private static AsynchronousDelegateCallbackDispatcher instance;

		private static System.Object lockObject = new System.Object();
		public static AsynchronousDelegateCallbackDispatcher Instance
		{
			get
			{
				lock (lockObject)
				{
					if (object.ReferenceEquals(instance, null))
					{
						GameObject thisObject = new GameObject("_asynchronousDelegateCallbackDispatcher");
						instance =
							thisObject.AddComponent<AsynchronousDelegateCallbackDispatcher>();
						DontDestroyOnLoad(thisObject);
						thisObject.transform.parent = SingletonHolder.PermanentGameObjectParent;
					}
				}

				return instance;
			}
		}

		private Action callbackList;
		public void AddCallback(Action pClbkAction)
		{
			lock (lockObject)
			{
				// Callbacks build up into one multicast delegate under the lock, so a frame runs
				// them in the order they were added.
				callbackList += pClbkAction;
			}
		}

		void Update()
		{
			lock (lockObject)
			{
				if (callbackList != null)
				{
					// Runs while holding the lock, so a callback calling AddCallback re-enters on
					// the same thread; the list is taken first, so such a callback runs next frame.
					Action pending = callbackList;
					callbackList = null;
					pending();
				}
			}
		}
	}
}
