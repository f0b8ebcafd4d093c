/*
 * Holds the listener delegates registered under one key and calls them when notified. AddDelegate
 * and RemoveDelegate edit the set, and each Notify overload copies it to a reusable list, calls
 * only delegates whose type matches the argument count and types, then lowers per-listener counts,
 * dropping a listener when its count reaches zero. Every one of these locks the single
 * NotificationCenter.LockObj shared by all keys, and a per-instance counter makes a notify that
 * arrives while this key is already notifying return without calling anyone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace JALVEDOR.NC
{
	internal class NotificationData
	{
		private const int MAX_AUXILIAR_LIST_SIZE = 45;
		private const int INITIAL_AUXILIAR_LIST_SIZE = 10;

		/// <summary>
		/// Scratch list reused by every notify so listeners can be removed from Callbacks inside
		/// the loop without breaking an enumeration of it.
		/// </summary>
		private List<DelegateData> auxiliarCallbackList;

		private int auxiliarCallbackListCount;
		private int notificationCount;

		internal NotificationData (string pKey)
		{
			Key = pKey;
			Callbacks = new HashSet<DelegateData> ();
			auxiliarCallbackList = new List<DelegateData> (INITIAL_AUXILIAR_LIST_SIZE);
			notificationCount = 0;
		}

		public string Key { get; private set; }

		private ICollection<DelegateData> Callbacks { get; set; }

		/// <summary>
		/// pCount is the number of deliveries before removal; the default -1, or 0, is never
		/// decremented, so such a listener stays until removed. DelegateData has no equality
		/// override, so adding the same delegate twice registers it twice.
		/// </summary>
		internal void AddDelegate (Delegate pDelegate, int pCount = -1)
		{
			lock (NotificationCenter.LockObj) {
				Callbacks.Add (new DelegateData (pDelegate, pCount));
			}
		}

		/// <summary>
		/// Delegate equality compares target and method, so an equal but separately created
		/// delegate matches; only the first match is removed.
		/// </summary>
		internal void RemoveDelegate (Delegate pDelegate)
		{
			lock (NotificationCenter.LockObj) {
				DelegateData delData = null;
				foreach (DelegateData data in Callbacks) {
					if (data.Callback == pDelegate) {
						delData = data;
						break;
					}
				}

				if (delData != null) {
					Callbacks.Remove (delData);
				}
			}
		}

		private void CopyToAuxiliarArray ()
		{
			auxiliarCallbackList.Clear ();
			foreach (var callback in Callbacks) {
				auxiliarCallbackList.Add (callback);
			}
		}

		/// <summary>
		/// Example: a count of 2 becomes 1 after the first delivery and 0 after the second, which
		/// removes the entry; counts of 0 or below are left alone.
		/// </summary>
		private void UpdateCount (DelegateData delData)
		{
			if (delData.Count > 0) {
				delData.Count--;

				if (delData.Count == 0) {
					Callbacks.Remove (delData);
				}
			}
		}

		public void Notify ()
		{
			lock (NotificationCenter.LockObj) {
				// Monitor locks are reentrant, so a listener that notifies this same key on the
				// same thread gets here with the counter at 1, and the nested notify is dropped.
				if (notificationCount <= 0) {
					notificationCount++;
					try {
						CopyToAuxiliarArray ();
						for (int i = 0; i < auxiliarCallbackList.Count; i++) {
							DelegateData callback = auxiliarCallbackList [i];

							// Delegates of another signature are skipped and keep their count.
							if (callback.Callback is NotifyDelegate) {
								((NotifyDelegate)callback.Callback) ();
								UpdateCount (callback);
							}
						}
					} finally {
						notificationCount--;
					}
				}
			}
		}

		public void Notify<Param0> (Param0 pParam0)
		{
			lock (NotificationCenter.LockObj) {
				if (notificationCount <= 0) {
					notificationCount++;
					try {
						CopyToAuxiliarArray ();
						for (int i = 0; i < auxiliarCallbackList.Count; i++) {
							DelegateData callback = auxiliarCallbackList [i];

							if (callback.Callback is NotifyDelegate<Param0>) {
								((NotifyDelegate<Param0>)callback.Callback) (pParam0);
								UpdateCount (callback);
							}
						}
					} finally {
						notificationCount--;
					}
				}
			}
		}

		public void Notify<Param0, Param1> (Param0 pParam0, Param1 pParam1)
		{
			lock (NotificationCenter.LockObj) {
				if (notificationCount <= 0) {
					notificationCount++;
					try {
						CopyToAuxiliarArray ();
						for (int i = 0; i < auxiliarCallbackList.Count; i++) {
							DelegateData callback = auxiliarCallbackList [i];

							if (callback.Callback is NotifyDelegate<Param0, Param1>) {
								((NotifyDelegate<Param0, Param1>)callback.Callback) (pParam0, pParam1);
								UpdateCount (callback);
							}
						}
					} finally {
						notificationCount--;
					}
				}
			}
		}

		public void Notify<Param0, Param1, Param2> (Param0 pParam0, Param1 pParam1, Param2 pParam2)
		{
			lock (NotificationCenter.LockObj) {
				if (notificationCount <= 0) {
					notificationCount++;
					try {
						CopyToAuxiliarArray ();
						for (int i = 0; i < auxiliarCallbackList.Count; i++) {
							DelegateData callback = auxiliarCallbackList [i];

							if (callback.Callback is NotifyDelegate<Param0, Param1, Param2>) {
								((NotifyDelegate<Param0, Param1, Param2>)callback.Callback) (pParam0, pParam1, pParam2);
								UpdateCount (callback);
							}
						}
					} finally {
						notificationCount--;
					}
				}
			}
		}

		/// <summary>
		/// Builds text naming the key, the delegate's parameter types and the notification's type
		/// names, each quoted and comma separated, with the trailing comma and space cut off.
		/// </summary>
		private string GetAssertMessage (Delegate pDelegate, params string[] pNotificationTypeNames)
		{
			string result = "Delegate does not match with the sent notification with key '" + Key + "'. Delegate params are " + GetDelegateParamsDebugString (pDelegate);

			if (pNotificationTypeNames != null && pNotificationTypeNames.Length > 0) {
				result += ". Notification params: ";

				foreach (var paramName in pNotificationTypeNames) {
					result += "'" + paramName + "', ";
				}

				result = result.Substring (0, result.Length - 2);
				result += ".";
			} else 
			{
				result += ". Notification has no params.";
			}

			return result;
		}

		/// <summary>
		/// Returns quoted parameter type names joined by comma and space, or "none" when the
		/// delegate takes no parameters.
		/// </summary>
		private string GetDelegateParamsDebugString (Delegate pDelegate)
		{
			string result = string.Empty;
			ParameterInfo[] parameters = pDelegate.Method.GetParameters ();
			foreach (var param in parameters) {
				result += "'" + param.ParameterType.Name + "', ";
			}

			if (parameters.Length > 0) {
				result = result.Substring (0, result.Length - 2);
			} else {
				result = "none";
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string when no listeners are registered.
		/// </summary>
		public string GetCurrentListeners ()
		{
			string result = String.Empty;
			if (this.Callbacks.Count > 0) {
				result = "Notification " + this.Key + " has " + this.Callbacks.Count + " listeners.";
			}
			return result;
		}

		private class DelegateData
		{
			public DelegateData (Delegate pDelegate, int pCount)
			{
				Callback = pDelegate;
				Count = pCount;
			}

			public Delegate Callback { get; private set; }

			public int Count { get; set; }
		}
	}
}
