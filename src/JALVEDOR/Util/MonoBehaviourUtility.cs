/*
 * Gives the program one persistent component that forwards Unity's per-frame and shutdown
 * callbacks to public events and lets other threads hand work to the main thread. The thread that
 * runs Awake is recorded as the main thread. IsMainThread compares against that thread, and
 * RunOnMainThread either calls a callback at once or queues it for the next Update, which drains
 * the queue after raising OnUpdateEvent. The remaining methods turn the current event subscribers
 * into text, one line per delegate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace JALVEDOR.Util
{
	public class MonoBehaviourUtility : MonoBehaviour
	{
		public event System.Action OnUpdateEvent;
		public event System.Action OnLateUpdateEvent;
		public event System.Action OnFixedUpdateEvent;
		public event System.Action OnDestroyEvent;
		public event System.Action OnApplicationQuitEvent;

		/// <summary>
		/// Built on first read. AddComponent runs Awake, which records the calling thread as the
		/// main thread, and DontDestroyOnLoad keeps the object across scene loads.
		/// </summary>
		public static MonoBehaviourUtility Instance
		{
			get
			{
				if (object.ReferenceEquals(instance, null))
				{
					GameObject utilGameObj = new GameObject("_MonoBehaviourUtility");
					GameObject.DontDestroyOnLoad(utilGameObj);
					instance = utilGameObj.AddComponent<MonoBehaviourUtility>();
					utilGameObj.transform.parent = JALVEDOR.Singleton.SingletonHolder.PermanentGameObjectParent;
				}

				return instance;
			}
		}

		/// <summary>
		/// The queue is static and created before any instance exists, so RunOnMainThread can
		/// enqueue even before Update has ever run.
		/// </summary>
		static MonoBehaviourUtility()
		{
			mainThreadDelegateList = new Queue<System.Action>();
		}

		/// <summary>
		/// Awake is called when the script instance is being loaded.
		/// </summary>
		void Awake()
		{
			mainThreadObject = Thread.CurrentThread;
		}

		/// <summary>
		/// Before Awake has run, mainThreadObject is null, so ReferenceEquals fails and the result
		/// is false without reaching IsAlive.
		/// </summary>
		public bool IsMainThread()
		{
			return (object.ReferenceEquals(Thread.CurrentThread, mainThreadObject)) && mainThreadObject.IsAlive;
		}

		/// <summary>
		/// Off the main thread the callback is queued under a lock on the queue itself and runs on
		/// a later Update, in FIFO order.
		/// </summary>
		public void RunOnMainThread(System.Action pCallback)
		{
			if (IsMainThread())
			{
				pCallback();
			}
			else
			{
				lock (mainThreadDelegateList)
				{
					mainThreadDelegateList.Enqueue(pCallback);
				}
			}
		}

		/// <summary>
		/// Update is called once per frame.
		/// </summary>
		void Update()
		{
			if (OnUpdateEvent != null)
			{
				OnUpdateEvent();
			}

			// The lock is held while each callback runs, so other threads calling RunOnMainThread
			// wait until the queue is empty.
			lock (mainThreadDelegateList)
			{
				while (mainThreadDelegateList.Count > 0)
				{
					System.Action del = mainThreadDelegateList.Dequeue();
					del();
				}
			}
		}

		void FixedUpdate()
		{
			if (OnFixedUpdateEvent != null)
			{
				OnFixedUpdateEvent();
			}
		}

		void LateUpdate()
		{

			if (OnLateUpdateEvent != null)
			{
				OnLateUpdateEvent();
			}
		}

		void OnDestroy()
		{
			if (OnDestroyEvent != null)
			{
				OnDestroyEvent();
			}
		}

		void OnApplicationQuit()
		{
			if (OnApplicationQuitEvent != null)
			{
				OnApplicationQuitEvent();
			}
		}

		void PrintLeakedDelegates()
		{
			string leakedDelegateListText = GetAllDelegatesListText();
			bool isLeaking = !string.IsNullOrEmpty(leakedDelegateListText);

			if (isLeaking)
			{
				

			}
		}

		/// <summary>
		/// Joins the per-event blocks, adding a newline only between two consecutive non-empty
		/// ones. Each block already ends in a newline, so for blocks A and B the text is A, a blank
		/// line, then B; with an empty block between them, no newline is added and B follows A
		/// directly.
		/// </summary>
		public string GetAllDelegatesListText()
		{
			string output = string.Empty;

			List<string> allDelegatesList = new List<string>();
			allDelegatesList.Add(GetDelegateListText(OnUpdateEvent, "MonoBehaviourUtility.OnUpdateEvent"));
			allDelegatesList.Add(GetDelegateListText(OnLateUpdateEvent, "MonoBehaviourUtility.OnLateUpdateEvent"));
			allDelegatesList.Add(GetDelegateListText(OnFixedUpdateEvent, "MonoBehaviourUtility.OnFixedUpdateEvent"));
			allDelegatesList.Add(GetDelegateListText(OnDestroyEvent, "MonoBehaviourUtility.OnDestroyEvent"));
			allDelegatesList.Add(GetDelegateListText(OnApplicationQuitEvent, "MonoBehaviourUtility.OnApplicationQuitEvent"));

			for (int i=0; i<allDelegatesList.Count; i++)
			{
				bool isEmpty = string.IsNullOrEmpty(allDelegatesList[i]);

				if (!isEmpty)
				{
					output += allDelegatesList[i];

					if ((i+1) < allDelegatesList.Count)
					{
						bool nextIsEmpty = string.IsNullOrEmpty(allDelegatesList[i+1]);

						if (!nextIsEmpty)
						{
							output += "\n";
						}
					}
				}
			}

			return output;
		}

		/// <summary>
		/// Returns an empty string for a null event; otherwise a heading line plus one tab-indented
		/// Namespace.Type.Method line per subscriber. Instance methods use the target's runtime
		/// type, and static methods use the declaring type.
		/// </summary>
		string GetDelegateListText(System.Action pEvent, string pEventName)
		{
			StringBuilder output = new StringBuilder();

			if (pEvent != null)
			{
				output.Append("Delegate List for ");
				output.Append(pEventName);
				output.Append("\n");

				System.Delegate[] delegateList = pEvent.GetInvocationList();
				
				foreach(System.Delegate d in delegateList)
				{
					System.Type targetType = (d.Target != null) ? d.Target.GetType() : d.Method.DeclaringType;
					output.Append("\t");
					output.Append(targetType.Namespace);
					output.Append(".");
					output.Append(targetType.Name);
					output.Append(".");
					output.Append(d.Method.Name);
					output.Append("\n");
				}
			}

			return output.ToString();
		}

		private static MonoBehaviourUtility instance = null;
		static Queue<System.Action> mainThreadDelegateList = null;
		static Thread mainThreadObject = null;
	}
}
