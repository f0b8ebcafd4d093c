using UnityEngine;
using System;

using JALVEDOR.NC;

using JALVEDOR.Network;

namespace JALVEDOR.ZenriTia.Network
{
	public static class ServerTime
	{
		/// <summary>
		/// PlayerPrefs key under which the first server time of a session is stored as a decimal
		/// string.
		/// </summary>
		private const string PERSISTENT_SERVERTIME_KEY = "__ServerTime__Persistent_Time__";

		/// The Unix epoch expressed as DateTime.
		/// Standard UTC reference time.
		/// 
		private static readonly DateTime EpochTime = new DateTime(1970, 01, 01, 00, 00, 00, DateTimeKind.Utc);

		/// Flag indicating if the class is ready for usage.
		/// Version of <c>IsKnown</c> defined for internal use.
		/// 
		private static bool isInitialized = false;

		static ServerTime()
		{
			Persistent = LoadPersistentTime();
		}

		/// <summary>
		/// The current time of the server.
		/// </summary>
		public static long Current
		{
			get;
			private set;
		}

		/// <summary>
		/// The time the client started synchronizing.
		/// 
		/// It should contain the server time value among the first ones received upon going online.
		/// 
		///  DEVNOTE
		///		Current code does not fill this value with client local timestamp
		///		if the server has not replied at least once to the initial login message.
		///		
		///		IMO reasonable but it should be caught when used.
		/// </summary>
		public static long Start
		{
			get;
			private set;
		}

		/// <summary>
		/// Checks if server has been contacted at least once.
		/// Means that client is online.
		/// </summary>
		public static bool IsKnown
		{
			get
			{
				// Start is -1 after Initialize and becomes positive only after the first valid
				// server time, so this is false until the server has answered.
				return Start > 0 && isInitialized;
			}
		}

		/// <summary>
		/// The current time of the server in DateTime format.
		/// 
		/// </summary>
		public static DateTime DateTimeUtc
		{
			get
			{
				// DEVNOTE
				//	If <c>Current</c> has not been initialized then the epoch (1 Jan 1970) is returned as UTC time.
				//	
				return EpochTime.AddSeconds(Current);
			}
		}

		/// <summary>
		/// The last persisted/calculated server time.
		/// </summary>
		public static long Persistent
		{
			get;
			private set;
		}

		/// <summary>
		/// Checks if a server time has been persisted or calculated.
		/// </summary>
		public static bool IsPersistentKnown
		{
			get
			{
				return Persistent > 0;
			}
		}

		/// <summary>
		/// The last persisted/calculated server time in DateTime format.
		/// </summary>
		public static DateTime PersistentDateTimeUtc
		{
			get
			{
				return EpochTime.AddSeconds(Persistent);
			}
		}

		/// <summary>
		/// Initializes the class static properties and subscribe
		/// to relevant messages.
		/// </summary>
		public static void Initialize()
		{
			if (!isInitialized)
			{
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_ACTIVE>(OnMessageReceived_MSG_RESP_ACTIVE, ZenriTiaServerConnection.StateGame);
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
				// -1 marks "no server time received yet"; UpdateTime uses Start < 0 to detect the
				// first update.
				Start = -1;

				isInitialized = true;
			}
		}
		
		private static void OnMessageReceived_MSG_RESP_ACTIVE(IMessage pMsg)
		{
			MSG_RESP_ACTIVE msg = NetMsg.Cast<MSG_RESP_ACTIVE>(pMsg);

			UpdateTime(msg.ServerTime);
		}

		private static void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMsg)
		{
			MSG_DBSERVER_ROLEINFO msg = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMsg);
			
			UpdateTime(msg.ServerTime);
			
		}

		private static void UpdateTime(long pNewTime)
		{
			// Zero or negative times are ignored, so Current and Start only ever hold positive
			// server values.
			if(pNewTime>0)
			{
				Current = pNewTime;

				// Only the first time of a session is persisted; later updates change Current
				// only, which avoids a PlayerPrefs write on every ping reply.
				if(Start<0)
				{
					Start = Current;
					Persistent = Current;
					PersistTime(Current);
				}

				NotificationCenter.Instance.Notify(ServerTimeNotification.SERVER_TIME_UPDATED);
			}
		}
		
		private static void PersistTime(long pTime)
		{
			string time = pTime.ToString();
			
			PlayerPrefs.SetString(PERSISTENT_SERVERTIME_KEY, time);
			
			PlayerPrefs.Save();
		}
		
		private static long LoadPersistentTime()
		{
			/// DEVNOTE
			//	There is no value persisted for login, 
			//	but since the server time value is key for determining the current time
			//	the Default value for this value is no persisted value
			//
			string time = PlayerPrefs.GetString(PERSISTENT_SERVERTIME_KEY, "0");
			
			long timeValue = 0;
			
			// An unparsable stored value leaves 0, which IsPersistentKnown treats as unknown.
			long.TryParse(time, out timeValue);
			
			return timeValue;
		}
	}
}
