using System;
using System.Collections.Generic;

namespace JALVEDOR.NC
{
	/// <summary>
	/// Waits for a set of notifications. Callback fires once, when every key passed to ListenTo has
	/// been notified at least once, in any order. Each key is listened to with a single-shot
	/// listener, so after the callback nothing of this object stays registered.
	/// </summary>
	public class JointNotification
	{
		/// <summary>
		/// Raised once, from inside the Notify call of the last outstanding key.
		/// </summary>
		public event Action Callback;

		private readonly HashSet<string> pendingKeys = new HashSet<string>();
		private bool fired;

		/// <summary>
		/// Waits for keys that are notified without arguments.
		/// </summary>
		public void ListenTo(params string[] pKeys)
		{
			foreach (string key in pKeys)
			{
				string listenedKey = key;
				if (pendingKeys.Add(listenedKey))
				{
					NotificationCenter.Instance.AddSingleListener(listenedKey, () => OnKeyNotified(listenedKey));
				}
			}
		}

		/// <summary>
		/// Waits for keys that are notified with one argument of type T (the argument is ignored).
		/// </summary>
		public void ListenTo<T>(params string[] pKeys)
		{
			foreach (string key in pKeys)
			{
				string listenedKey = key;
				if (pendingKeys.Add(listenedKey))
				{
					NotificationCenter.Instance.AddSingleListener<T>(listenedKey, (T pArg) => OnKeyNotified(listenedKey));
				}
			}
		}

		private void OnKeyNotified(string pKey)
		{
			if (pendingKeys.Remove(pKey) && pendingKeys.Count == 0 && !fired)
			{
				fired = true;
				if (Callback != null)
				{
					Callback();
				}
			}
		}
	}
}
