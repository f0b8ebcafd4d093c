/*
 * A small handle that pairs a key with its NotificationData; each Notify overload passes its
 * arguments unchanged to that data, which calls the listeners whose delegate type matches them.
 */
namespace JALVEDOR.NC
{
	public struct Notification
	{
		private NotificationData notificationData;

		/// <summary>
		/// Internal, so handles are built only inside the assembly; a default value holds no data
		/// and cannot notify.
		/// </summary>
		internal Notification(string pKey, NotificationData pNotificationData)
		{
			Key = pKey;
			notificationData = pNotificationData;
		}

		public string Key { get; private set; }

		public void Notify ()
		{
			notificationData.Notify ();
		}

		public void Notify<Param0> (Param0 pParam0)
		{
			notificationData.Notify<Param0> (pParam0);
		}

		public void Notify<Param0, Param1> (Param0 pParam0, Param1 pParam1)
		{
			notificationData.Notify<Param0, Param1> (pParam0, pParam1);
		}

		public void Notify<Param0, Param1, Param2> (Param0 pParam0, Param1 pParam1, Param2 pParam2)
		{
			notificationData.Notify<Param0, Param1, Param2> (pParam0, pParam1, pParam2);
		}
	}
}
