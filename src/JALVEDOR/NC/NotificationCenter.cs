/*
 * Routes string-keyed notifications to registered delegates and makes sure delivery happens on
 * Unity's main thread. NotificationCenter is a singleton built on first use. Its table maps each
 * key to a NotificationData that holds the delegates, and every public method takes the shared
 * static LockObj before reading or changing that table. Notify calls the data directly when
 * already on the main thread; otherwise it queues a closure on NotificationCenterProcessor, a
 * persistent component that drains the queue in its Update under the same lock. Building the
 * center also builds the processor and hands it the shutdown callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace JALVEDOR.NC
{
	public class NotificationCenter
	{
		/// <summary>
		/// The start size only presizes the dictionary, which still grows past 512 keys as needed.
		/// Fetching the processor here creates its GameObject, so the first read of Instance also
		/// creates Unity objects.
		/// </summary>
		private NotificationCenter(int pStartSize = 512)
		{
			notificationTable = new Dictionary<string, NotificationData>(pStartSize);
			ncProcessor = NotificationCenterProcessor.Instance;
			onLateShutDownCallback = new System.Action(OnLateShutDownCallback);
			ncProcessor.OnLateShutdownCallback = onLateShutDownCallback;
		}

		/// <summary>
		/// LockObj is built in the static constructor so it exists before any instance or processor
		/// code locks on it; the processor guards its queue with this same object.
		/// </summary>
		static NotificationCenter()
		{
			LockObj = new object();
		}

		internal static object LockObj
		{
			get;
			private set;
		}

		/// <summary>
		/// Created on the first read and returned unchanged on every later read.
		/// </summary>
		public static NotificationCenter Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new NotificationCenter(512);
				}

				return instance;
			}
		}

		void OnLateShutDownCallback()
		{
		}

		void PrintLeakingListeners()
		{
			string leakingListeners = GetAllListeners();
			bool hasLeakingListeners = !string.IsNullOrEmpty(leakingListeners);

			if (hasLeakingListeners)
			{
				string message = "Leaking Notification Listeners\n" + leakingListeners;
			}
		}

		/// <summary>
		/// Walks every key while holding LockObj and appends each NotificationData's listener text
		/// followed by a newline, skipping keys whose text is empty; with no listeners anywhere the
		/// result is an empty string.
		/// </summary>
		public string GetAllListeners()
		{
			string output = string.Empty;

			lock(LockObj)
			{
				Dictionary<string, NotificationData>.Enumerator e = notificationTable.GetEnumerator();
				while(e.MoveNext())
				{
					KeyValuePair<string, NotificationData> pair = e.Current;
					string pairListeners = pair.Value.GetCurrentListeners();
					bool hasPairListeners = !string.IsNullOrEmpty(pairListeners);

					if (hasPairListeners)
					{
						output = output + pairListeners + "\n";
					}
				}
			}

			return output;
		}

		/// <summary>
		/// The lookup does not create entries, so notifying a key nobody has listened to does
		/// nothing. Off the main thread the call is deferred: the closure keeps the
		/// NotificationData found now and runs on the processor's next Update.
		/// </summary>
		public void Notify(string pKey)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);

				if (notData != null)
				{
					bool isMainThread = JALVEDOR.Util.MonoBehaviourUtility.Instance.IsMainThread();

					if (isMainThread)
					{
						notData.Notify();
					}
					else
					{
						ncProcessor.AddDelegate(() =>
						                        {
							notData.Notify();
						});
					}
				}
			}
		}
		
		/// <summary>
		/// Same lookup and thread routing as the parameterless Notify; the argument is captured by
		/// the deferred closure and passed along to the NotificationData.
		/// </summary>
		public void Notify<Param0>(string pKey, Param0 pParam0)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);
				
				if (notData != null)
				{
					bool isMainThread = JALVEDOR.Util.MonoBehaviourUtility.Instance.IsMainThread();
					
					if (isMainThread)
					{
						notData.Notify<Param0>(pParam0);
					}
					else
					{
						ncProcessor.AddDelegate(() =>
						                        {
							notData.Notify<Param0>(pParam0);
						});
					}
				}
			}
		}

		public void Notify<Param0, Param1>(string pKey, Param0 pParam0, Param1 pParam1)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);
				
				if (notData != null)
				{
					bool isMainThread = JALVEDOR.Util.MonoBehaviourUtility.Instance.IsMainThread();
					
					if (isMainThread)
					{
						notData.Notify<Param0, Param1>(pParam0, pParam1);
					}
					else
					{
						ncProcessor.AddDelegate(() =>
						                        {
							notData.Notify<Param0, Param1>(pParam0, pParam1);
						});
					}
				}
			}
		}

		public void Notify<Param0, Param1, Param2>(string pKey, Param0 pParam0, Param1 pParam1, Param2 pParam2)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);
				
				if (notData != null)
				{
					bool isMainThread = JALVEDOR.Util.MonoBehaviourUtility.Instance.IsMainThread();
					
					if (isMainThread)
					{
						notData.Notify<Param0, Param1, Param2>(pParam0, pParam1, pParam2);
					}
					else
					{
						ncProcessor.AddDelegate(() =>
						                        {
							notData.Notify<Param0, Param1, Param2>(pParam0, pParam1, pParam2);
						});
					}
				}
			}
		}

		/// <summary>
		/// Creates the key's entry if it is missing, so a listener can be added before anything is
		/// ever notified on that key; -1 is passed as the second argument to AddDelegate.
		/// </summary>
		public void AddListener(string pKey, NotifyDelegate pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, -1);
			}
		}
		
		/// <summary>
		/// Differs from AddListener only in passing 1 instead of -1 to AddDelegate; what that count
		/// does is decided inside NotificationData.
		/// </summary>
		public void AddSingleListener(string pKey, NotifyDelegate pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, 1);
			}
		}

		public void AddListener<Param0>(string pKey, NotifyDelegate<Param0> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, -1);
			}
		}
		
		public void AddSingleListener<Param0>(string pKey, NotifyDelegate<Param0> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, 1);
			}
		}

		public void AddListener<Param0, Param1>(string pKey, NotifyDelegate<Param0, Param1> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, -1);
			}
		}
		
		public void AddSingleListener<Param0, Param1>(string pKey, NotifyDelegate<Param0, Param1> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, 1);
			}
		}

		public void AddListener<Param0, Param1, Param2>(string pKey, NotifyDelegate<Param0, Param1, Param2> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, -1);
			}
		}
		
		public void AddSingleListener<Param0, Param1, Param2>(string pKey, NotifyDelegate<Param0, Param1, Param2> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				notData.AddDelegate(pNotified, 1);
			}
		}

		/// <summary>
		/// The lookup does not create entries, so removing from an unknown key does nothing; the
		/// key's entry stays in the table even after its last delegate is removed.
		/// </summary>
		public void RemoveListener(string pKey, NotifyDelegate pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);
				
				if (notData != null)
				{
					notData.RemoveDelegate(pNotified);
				}
			}
		}
		
		public void RemoveListener<Param0>(string pKey, NotifyDelegate<Param0> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);
				
				if (notData != null)
				{
					notData.RemoveDelegate(pNotified);
				}
			}
		}

		public void RemoveListener<Param0, Param1>(string pKey, NotifyDelegate<Param0, Param1> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);
				
				if (notData != null)
				{
					notData.RemoveDelegate(pNotified);
				}
			}
		}

		public void RemoveListener<Param0, Param1, Param2>(string pKey, NotifyDelegate<Param0, Param1, Param2> pNotified)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, false);
				
				if (notData != null)
				{
					notData.RemoveDelegate(pNotified);
				}
			}
		}

		/// <summary>
		/// Takes no lock itself; every caller here already holds LockObj. With pAddNew false a
		/// missing key yields null; with true a new NotificationData is stored under the key and
		/// returned, so repeated calls for the same key share one object.
		/// </summary>
		NotificationData GetNotificationData(string pKey, bool pAddNew)
		{
			NotificationData output = null;
			
			if (notificationTable.ContainsKey(pKey))
			{
				output = notificationTable[pKey];
			}
			else if (pAddNew)
			{
				output = new NotificationData(pKey);
				notificationTable[pKey] = output;
			}

			return output;
		}

		/// <summary>
		/// Creates the entry if it is missing, so the returned Notification wraps the same
		/// NotificationData that AddListener and Notify use for this key.
		/// </summary>
		public Notification GetNotification(string pKey)
		{
			lock(LockObj)
			{
				NotificationData notData = GetNotificationData(pKey, true);
				Notification notification = new Notification(pKey, notData);

				return notification;
			}
		}

		/// <summary>
		/// Keyed by notification name; this class adds entries but has no path that removes them.
		/// </summary>
		Dictionary<string, NotificationData> notificationTable;
		internal NotificationCenterProcessor ncProcessor;

		System.Action onLateShutDownCallback;

		private static NotificationCenter instance = null;
	}

	/// <summary>
	/// Runs queued notification closures on Unity's main thread from its Update, and calls the
	/// center's shutdown callback when destroyed.
	/// </summary>
	internal class NotificationCenterProcessor : MonoBehaviour
	{
		public static NotificationCenterProcessor Instance
		{
			get
			{
				// ReferenceEquals bypasses Unity's overloaded null check, so once created the
				// component is reused even if Unity has destroyed it. DontDestroyOnLoad keeps the
				// object across scene loads.
				if (object.ReferenceEquals(instance, null))
				{
					GameObject ncObj = new GameObject("_NotificationCenterProcessor");
					instance = ncObj.AddComponent<NotificationCenterProcessor>();
					instance.MainThreadDelegates = new Queue<System.Action>();
					GameObject.DontDestroyOnLoad(ncObj);
					ncObj.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
				}

				return instance;
			}
		}

		public System.Action OnLateShutdownCallback
		{
			set
			{
				onLateShutdownCallback = value;
			}
		}

		/// <summary>
		/// Callable from any thread; it waits on LockObj, so it blocks while Update is draining the
		/// queue.
		/// </summary>
		public void AddDelegate(System.Action pDelegate)
		{
			lock(NotificationCenter.LockObj)
			{
				MainThreadDelegates.Enqueue(pDelegate);
			}
		}

		/// <summary>
		/// Drains the whole queue in FIFO order each frame while holding LockObj. Monitor locks are
		/// reentrant, so a closure that calls back into NotificationCenter on this thread does not
		/// deadlock, and any Notify made during the drain runs immediately rather than being
		/// queued.
		/// </summary>
		void Update()
		{
			lock(NotificationCenter.LockObj)
			{
				while(!object.ReferenceEquals(MainThreadDelegates, null) && MainThreadDelegates.Count > 0)
				{
					System.Action nextDelegate = MainThreadDelegates.Dequeue();
					nextDelegate();
				}
			}
		}

		/// <summary>
		/// Invokes the callback the center assigned in its constructor.
		/// </summary>
		void OnDestroy()
		{
			onLateShutdownCallback();
		}

		static NotificationCenterProcessor instance;
		Queue<System.Action> MainThreadDelegates;
		System.Action onLateShutdownCallback;
	}
}
