/*
 * Lets a request type reach the server only once until it is reopened. SendMessage forwards the
 * first request of a runtime type and records that type. Later requests of that type are dropped,
 * and the action registered for it, if any, is called instead. SetNextPass<T> removes the record
 * so the next request passes again. A disconnect notification clears the records and the
 * registered actions.
 */
using System;
using System.Collections.Generic;

using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Network; 


namespace JALVEDOR.ZenriTia.Protector
{
	public class ZenriTiaServerConnectionProtector
	{
		/// <summary>
		/// Action per request type that runs when a send of that type is blocked.
		/// </summary>
		private Dictionary<Type,System.Action> notifyActions;
		
		/// <summary>
		/// Only key presence matters: a key means a request of that type went out and the next one
		/// is blocked.
		/// </summary>
		private Dictionary<Type,bool> passRecords;
		
		private static ZenriTiaServerConnectionProtector instance;
		
		private ZenriTiaServerConnectionProtector()
		{
			this.notifyActions = new Dictionary<Type, System.Action>();
			this.passRecords = new Dictionary<Type, bool>();
				
			// Clear Records When Connection is closed
			NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT",DisconnectNotificationHandler);	
		}
			
		public static ZenriTiaServerConnectionProtector Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ZenriTiaServerConnectionProtector();
				}
				return instance;
			}
		}
		
		~ZenriTiaServerConnectionProtector()
		{
			Clear();
			NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", DisconnectNotificationHandler);	
		}
			
		/// <summary>
		/// After a disconnect every type can send again, and registered actions must be registered
		/// anew.
		/// </summary>
		private void DisconnectNotificationHandler(ZenriTiaNetworkConstants.ZenriTiaNetworkError pError)
		{
			Clear();
		}

		private void Clear()
		{
			this.notifyActions.Clear();
			this.passRecords.Clear();
		}
	
        /// <summary>
        /// Register "OnPass" for One-Pass Request
        /// 
        /// The Callback registered will be called when the same request type message is blocked by protector
        /// </summary>
		public void RegisterOnePassRequest<T>(System.Action pForbiddenDelegate)
        {
            // Replaces any earlier action for T; a null action makes blocked sends silent.
            Type messageEntityType = typeof(T);
			
			if (!this.notifyActions.ContainsKey(messageEntityType))
				{
					this.notifyActions.Add(messageEntityType,null);
				}
			
			this.notifyActions[messageEntityType] = pForbiddenDelegate;		
        }

        /// <summary>
        /// Remove "OnPass" for One-Pass Request
        /// </summary>
        public void UnregisterOnePassRequest<T>()
        {
            Type messageEntityType = typeof(T);
			
			if (this.notifyActions.ContainsKey(messageEntityType))
			{
				this.notifyActions.Remove(messageEntityType);
			}
        }
		
        /// <summary>
        /// Sends a message.
        /// </summary>
        /// <param name="pRequestMsg">Request.</param>
        public void SendMessage(BaseRequestMsg pRequestMsg)
        {
            // Keyed by runtime type, so SetNextPass<T> must name the exact message class sent
            // here.
            Type requestType = pRequestMsg.GetType();
			
			if(this.passRecords.ContainsKey(requestType)) //If Request type passed
			{
				if (this.notifyActions.ContainsKey(requestType))
				{
					System.Action onPassAction = this.notifyActions[requestType];
					
					if(onPassAction != null)
					{
					    onPassAction();
					}
				}
			}
			else
			{
				ZenriTiaServerConnection.Instance.SendMessage(pRequestMsg);
				// Recorded after the send: the first call passes, the second is dropped and
				// triggers the action, until SetNextPass is called.
				this.passRecords.Add(requestType,true);
			}
			
        }

		
		/// <summary>
        /// One-Shot Only
        /// Set Next Pass Request Available from Server
        /// </summary>
		public void SetNextPass<T>()
		{
			// Does nothing if no request of this type is on record.
			Type requestType = typeof(T);
			
			if(this.passRecords.ContainsKey(requestType))
			{
				this.passRecords.Remove(requestType);
			}
		}
		
		
	}
}
