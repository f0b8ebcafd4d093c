/*
 * Keeps the client's view of the player's army camps in step with the game server. Camps are added
 * as the building manager registers them. Soldier info messages that arrive before their camp is
 * known are queued and replayed on each registration. Notifications from elsewhere in the client
 * become create, cancel, delete and speed-up requests to the server. Server responses update the
 * matching camp entity and then push that entity's shared data. A counter of camps still loading
 * completed soldiers decides when the army-camps-loaded notification fires. The constructor
 * subscribes to everything and Dispose undoes it, so each instance needs a matching Dispose.
 */
namespace JALVEDOR.ZenriTia.Buildings
{
    using System;
    using System.Collections.Generic;
    using JALVEDOR.DC;
    using JALVEDOR.NC;
    using JALVEDOR.Network;
    using JALVEDOR.ZenriTia;
    using JALVEDOR.ZenriTia.Authentication;
    using JALVEDOR.ZenriTia.Data;
    using JALVEDOR.ZenriTia.Network;

    /// <summary>
    /// Owns every registered army camp entity. It is the only place where server soldier messages
    /// and soldier requests are routed to a camp by its index id.
    /// </summary>
    public class PlayerBaseArmyCampManager
    {
		/// <summary>
		/// Raises BuildingRegisteredEvent, which is the only way camps enter armyCampCollection.
		/// </summary>
		public PlayerBaseBuildingManager BuildingManager { get; private set; }

        // Army camp id that has no building behind it; killed soldiers reported for it are ignored.
        public const int TUTORIAL_FAKE_ARMYCAMP_ID = -1;

        /// <summary>
        /// Registered camps keyed by the entity's IndexId, filled in BuildingRegisteredEventHandler
        /// and emptied by Clear. Most handlers index into it directly, so the camp must already be
        /// registered or the dictionary indexer throws. Only the two soldier info paths check
        /// ContainsKey and queue the message instead.
        /// </summary>
        private Dictionary<int, PlayerArmyCampBuildingEntity> armyCampCollection;

        /// <summary>
        /// Data center entry that wraps armyCampColectionIds. NotifyChange is called after every
        /// rebuild of that list, so readers of the shared key see the current camp ids.
        /// </summary>
        private DataContainer<ICollection<int>> armyCampCollectionIdsContainer;

        /// <summary>
        /// Number of soldier info messages with entries that still await a SoldiersLoaded event.
        /// AddCompletedSoldiersToArmyCamp raises it and ArmyCampSoldiersLoadedEventHandler lowers
        /// it; the loaded notification fires when it reaches zero.
        /// </summary>
        private int armyCampsWithSoldiersToLoad;

        /// <summary>
        /// Set once any camp receives a non-empty completed-soldier list. While it stays false, the
        /// soldier level response sends the loaded notification itself, because no SoldiersLoaded
        /// event will lower the counter.
        /// </summary>
        private bool isThereArmyCampsToLoad;

        /// <summary>
        /// The list object registered with the data center. It is cleared and refilled in place
        /// rather than replaced, so the container keeps wrapping the same instance.
        /// </summary>
        private List<int> armyCampColectionIds;

        /// <summary>
        /// Soldier info messages whose camp was not yet registered. They are retried on every
        /// registration and removed once processed.
        /// </summary>
        private List<MSG_RESP_SOLDIERINFO> storedSoldierInfoMsgs;

        /// <summary>
        /// Creating-soldier snapshots waiting for their camp, handled the same way as
        /// storedSoldierInfoMsgs.
        /// </summary>
        private List<MSG_RESP_BUILDSOLDIERINFO> storedBuildSoldierInfoMsgs;

		public PlayerBaseArmyCampManager(PlayerBaseBuildingManager pManager)
		{
			BuildingManager = pManager;
			BuildingManager.BuildingRegisteredEvent += this.BuildingRegisteredEventHandler;

			armyCampCollection = new Dictionary<int, PlayerArmyCampBuildingEntity>();

            storedSoldierInfoMsgs = new List<MSG_RESP_SOLDIERINFO>();
            storedBuildSoldierInfoMsgs = new List<MSG_RESP_BUILDSOLDIERINFO>();

			isThereArmyCampsToLoad = false;

			armyCampColectionIds = new List<int>();

            // Publishes the id list under a shared key. Dispose removes the same key, and Clear
            // only empties the list.
            armyCampCollectionIdsContainer = JALVEDOR.DC.DataCenter.Instance.CreateData<ICollection<int>>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS", armyCampColectionIds);

            // Server handlers are registered for the game connection state only.
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(this.OnMessageReceived_MSG_RESP_SOLDIERINFO, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDSOLDIERINFO>(this.OnMessageReceived_MSG_RESP_BUILDSOLDIERINFO, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATESOLDIER>(this.OnMessageReceived_MSG_RESP_CREATESOLDIER, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_CANCELSOLDIER>(this.OnMessageReceived_MSG_RESP_CANCELSOLDIER, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERCOMPLETE>(this.OnMessageReceived_MSG_RESP_SOLDIERCOMPLETE, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_DELETESOLDIER>(this.OnMessageReceived_MSG_RESP_DELETESOLDIER, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(this.OnMessageReceived_MSG_RESP_SOLDIERLEVEL, ZenriTiaServerConnection.StateGame);

			// Payloads are (camp id, soldier id), or (camp id, soldier id, amount) for the
			// multiple variants. Speed-up carries only the camp id.
			NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", this.CreateSoldierNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS", this.CreateSoldierWithGemsNotificationHandler);
			NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER", this.CancelSoldierNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS", this.SpeedUpSoldiersNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_DELETE_SOLDIER", this.DeleteSoldierNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", this.UpdateKilledSoldier);
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS", this.CreateMulitpleSoldiersNotificationHandler);
            NotificationCenter.Instance.AddListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS_WITH_GEMS", this.CreateMulitpleSoldiersWithGemsNotificationHandler);
		}

		public void Dispose()
		{
			// Each unsubscribe mirrors a subscription in the constructor. A missed one would leave
			// the singletons calling into this manager after disposal.
			BuildingManager.BuildingRegisteredEvent -= this.BuildingRegisteredEventHandler;

            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO>(this.OnMessageReceived_MSG_RESP_SOLDIERINFO);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDSOLDIERINFO>(this.OnMessageReceived_MSG_RESP_BUILDSOLDIERINFO);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATESOLDIER>(this.OnMessageReceived_MSG_RESP_CREATESOLDIER);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_CANCELSOLDIER>(this.OnMessageReceived_MSG_RESP_CANCELSOLDIER);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERCOMPLETE>(this.OnMessageReceived_MSG_RESP_SOLDIERCOMPLETE);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_DELETESOLDIER>(this.OnMessageReceived_MSG_RESP_DELETESOLDIER);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL>(this.OnMessageReceived_MSG_RESP_SOLDIERLEVEL);

            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", this.CreateSoldierNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER_WITH_GEMS", this.CreateSoldierWithGemsNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER", this.CancelSoldierNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS", this.SpeedUpSoldiersNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_DELETE_SOLDIER", this.DeleteSoldierNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", this.UpdateKilledSoldier);
            NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS", this.CreateMulitpleSoldiersNotificationHandler);
            NotificationCenter.Instance.RemoveListener<int, int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS_WITH_GEMS", this.CreateMulitpleSoldiersWithGemsNotificationHandler);

            DataCenter.Instance.Remove("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS");
		}

		/// <summary>
		/// Handles the military camp completed soldiers received message.
		/// </summary>
        private void OnMessageReceived_MSG_RESP_SOLDIERINFO(IMessage pMessage)
        {
            MSG_RESP_SOLDIERINFO lMsgSoldierInfo = NetMsg.Cast<MSG_RESP_SOLDIERINFO>(pMessage);

            // A soldierinfo message is from soldier info and speed soldiers
            // We have to proceed both messages, the modify type can distinguish
            if (lMsgSoldierInfo.UserId != AuthManager.Instance.UserID)
            {
                // Messages for other users are ignored and are not queued.
                return;
            }

            // A false result means the camp is not registered yet, so the message is kept for
            // replay.
            if (!this.ProcessMessage_MSG_RESP_SOLDIERINFO(lMsgSoldierInfo))
            {
                storedSoldierInfoMsgs.Add(lMsgSoldierInfo);
            }
        }

		/// <summary>
		/// Tries to process soldier info message.
		/// </summary>
		/// <returns><c>true</c> if this the referenced army camp is already loaded, <c>false</c> otherwise.</returns>
		private bool ProcessMessage_MSG_RESP_SOLDIERINFO(MSG_RESP_SOLDIERINFO pMsgSoldierInfo)
		{
			bool lProcessed = false;

			// BuildingIndexId is cast because the dictionary is keyed by int.
			if (armyCampCollection.ContainsKey((int)pMsgSoldierInfo.BuildingIndexId))
			{
				PlayerArmyCampBuildingEntity lArmyCampEntity = this.armyCampCollection[(int)pMsgSoldierInfo.BuildingIndexId];

                // pMsgSoldierInfo.Type == 0, This message is GET_RESP_SOLDIERINFO, DataContainer contains completed soldiers
                if (pMsgSoldierInfo.Type == 0)
                {
                    // Type 0 carries the full completed list, so the old list is dropped before
                    // refilling. Otherwise counts would add up across repeated messages.
                    lArmyCampEntity.ResetCompletedSoldiers();

                    // Update completed soldiers
                    this.AddCompletedSoldiersToArmyCamp(lArmyCampEntity, pMsgSoldierInfo);

                    lArmyCampEntity.UpdateCompletedSoldiersSharedData();
                }
                // pMsgSoldierInfo.Type == 1, This message is REQ_SPEEDSOLDIER, DataContainer contains creating soldiers
                else if (pMsgSoldierInfo.Type == 1)
                {
                    // Update creating soldiers
                    this.SpeedUpSoldiersInArmyCamp(lArmyCampEntity, pMsgSoldierInfo);

                    lArmyCampEntity.UpdateCreatingSoldiersSharedData();
                    lArmyCampEntity.UpdateCompletedSoldiersSharedData();
                }

                // A Type other than 0 or 1 still counts as processed, so the message is consumed
                // without changing the camp.
                lProcessed = true;
			}
			
			return lProcessed;
		}

		/// <summary>
		/// Tries the processing stored soldier info messages.
		/// </summary>
		private void TryProcessingStoredSoldierInfoMessages()
		{
			// The index advances only when a message stays queued, because RemoveAt shifts the
			// next message into the current slot. For example, with [A, B, C], if A is processed
			// then B moves to slot 0 and is checked next.
			int lIndex = 0;
			while (lIndex < storedSoldierInfoMsgs.Count)
			{
				MSG_RESP_SOLDIERINFO lMsg = storedSoldierInfoMsgs[lIndex];
                if (this.ProcessMessage_MSG_RESP_SOLDIERINFO(lMsg))
                {
                    this.storedSoldierInfoMsgs.RemoveAt(lIndex);
                }
                else
                {
                    lIndex++;
                }
			}
		}

		private void AddCompletedSoldiersToArmyCamp(PlayerArmyCampBuildingEntity pArmyCampEntity, MSG_RESP_SOLDIERINFO pMsgSoldierInfo)
		{
			// Counted once per message that has entries, even if every entry is later skipped by
			// the filter below. Each count is expected to be balanced by one SoldiersLoaded event.
			if (pMsgSoldierInfo.DataLen > 0)
			{
				this.armyCampsWithSoldiersToLoad++;
				this.isThereArmyCampsToLoad = true;
			}
			
			for (int lIndex = 0; lIndex < pMsgSoldierInfo.DataLen; lIndex++)
			{
				MSG_RESP_SOLDIERINFO_TEMP lMsgSoldier = pMsgSoldierInfo.Data[lIndex];
				SoldierData lSoldierData = GameData.Instance.SoldierData.GetSoldierData(lMsgSoldier.Id);

			    // Entries with an unknown soldier id or a count of zero or less are skipped.
			    if (lSoldierData != null && lMsgSoldier.Num > 0)
			    {
				    pArmyCampEntity.AddCompleteSoldier(lMsgSoldier.Id, lMsgSoldier.Num);
			    }
			}
		}

        /// <summary>
        /// Used for Type 1 messages. It passes each valid soldier count to the entity's speed-up
        /// logic, applies the same filter as the completed list, and leaves the loading counter
        /// untouched.
        /// </summary>
        private void SpeedUpSoldiersInArmyCamp(PlayerArmyCampBuildingEntity pArmyCampEntity, MSG_RESP_SOLDIERINFO pMsgSoldierInfo)
        {
            for (int lIndex = 0; lIndex < pMsgSoldierInfo.DataLen; lIndex++)
            {
                MSG_RESP_SOLDIERINFO_TEMP lMsgSoldier = pMsgSoldierInfo.Data[lIndex];

                SoldierData lSoldierData = GameData.Instance.SoldierData.GetSoldierData(lMsgSoldier.Id);

                if (lSoldierData != null && lMsgSoldier.Num > 0)
                {
                    pArmyCampEntity.SpeedUpSoldier(lMsgSoldier.Id, lMsgSoldier.Num);
                }
            }
        }

		/// <summary>
		/// Handles the military camp creating soldiers received message.
		/// </summary>
        private void OnMessageReceived_MSG_RESP_BUILDSOLDIERINFO(IMessage pMessage)
        {
            MSG_RESP_BUILDSOLDIERINFO lMsgSoldierInfo = NetMsg.Cast<MSG_RESP_BUILDSOLDIERINFO>(pMessage);
            
            // A camp that is not registered yet causes the snapshot to be queued, like soldier
            // info.
            if (!this.ProcessMessage_MSG_RESP_BUILDSOLDIERINFO(lMsgSoldierInfo))
            {
			    storedBuildSoldierInfoMsgs.Add(lMsgSoldierInfo);
			}
		}

		/// <summary>
		/// Tries to process the MSG_RESP_BUILDSOLDIERINFO message.
		/// </summary>
		/// <returns><c>true</c> if this the referenced army camp is already loaded, <c>false</c> otherwise.</returns>
		private bool ProcessMessage_MSG_RESP_BUILDSOLDIERINFO(MSG_RESP_BUILDSOLDIERINFO pMsgSoldierInfo)
		{
			bool lProcessed = false;
			
			if (armyCampCollection.ContainsKey(pMsgSoldierInfo.BuildingIndexId))
			{
				PlayerArmyCampBuildingEntity lArmyCampEntity = armyCampCollection[pMsgSoldierInfo.BuildingIndexId];
				// The message is a full snapshot of soldiers in production, so the entity is reset
				// before the entries are applied.
				lArmyCampEntity.ResetSoldiersBeingCreated();
				
				for (int lIndex = 0; lIndex < pMsgSoldierInfo.DataLen; lIndex++)
				{
					MSG_RESP_BUILDSOLDIERINFO_TEMP lMsgCreatingSoldier = pMsgSoldierInfo.Data[lIndex];
			        // Each entry brings its own remaining build time.
			        lArmyCampEntity.UpdateSoldiersBeingCreated(lMsgCreatingSoldier.Id, lMsgCreatingSoldier.Num, lMsgCreatingSoldier.NeedTime);
				}
				
				lArmyCampEntity.UpdateCreatingSoldiersSharedData();
				lProcessed = true;
			}
			
			return lProcessed;
		}

		/// <summary>
		/// Tries the processing stored military camp building message.
		/// </summary>
		private void TryProcessingStoredBuildSoldierInfoMessages()
		{
			// Same in-place removal loop as TryProcessingStoredSoldierInfoMessages.
			int lIndex = 0;
			while (lIndex < storedBuildSoldierInfoMsgs.Count)
			{
				MSG_RESP_BUILDSOLDIERINFO lMsg = storedBuildSoldierInfoMsgs[lIndex];
				
				if (ProcessMessage_MSG_RESP_BUILDSOLDIERINFO(lMsg))
				{
					storedBuildSoldierInfoMsgs.RemoveAt(lIndex);
				}
				else
				{
					lIndex++;
				}
			}
		}

        private void OnMessageReceived_MSG_RESP_CREATESOLDIER(IMessage pMessage)
        {
            // There is no queueing here: the camp must already be registered.
            MSG_RESP_CREATESOLDIER lResp = NetMsg.Cast<MSG_RESP_CREATESOLDIER>(pMessage);

            // Update military camp building buildsoldier infomation.
            PlayerArmyCampBuildingEntity lEntity = armyCampCollection[lResp.BuildingIndexId];
            // Applies the single created batch, with its count and time, on top of the existing
            // production list.
            lEntity.UpdateSoldiersBeingCreated(lResp.SoldierId, lResp.SoldierNum, lResp.NeedTime);
            lEntity.UpdateCreatingSoldiersSharedData();
        }

        private void OnMessageReceived_MSG_RESP_CANCELSOLDIER(IMessage pMessage)
        {
            MSG_RESP_CANCELSOLDIER lResp = NetMsg.Cast<MSG_RESP_CANCELSOLDIER>(pMessage);

            PlayerArmyCampBuildingEntity lEntity = armyCampCollection[lResp.BuildingIndexId];
            // The cancel response carries a time value, which is passed to the entity along with
            // the soldier id.
            lEntity.CancelSoldiersBeingCreated(lResp.SoldierId, lResp.NeedTime);
            lEntity.UpdateCreatingSoldiersSharedData();
        }

        private void OnMessageReceived_MSG_RESP_SOLDIERCOMPLETE(IMessage pMessage)
        {
            MSG_RESP_SOLDIERCOMPLETE lResp = NetMsg.Cast<MSG_RESP_SOLDIERCOMPLETE>(pMessage);

            PlayerArmyCampBuildingEntity lEntity = armyCampCollection[lResp.BuildingIndexId];
            // Both shared data sets are refreshed because completion touches production and the
            // completed list.
            lEntity.ProcessSoldierCreated(lResp.SoldierId);
            lEntity.UpdateCreatingSoldiersSharedData();
            lEntity.UpdateCompletedSoldiersSharedData();
        }

        private void OnMessageReceived_MSG_RESP_DELETESOLDIER(IMessage pMessage)
        {
            MSG_RESP_DELETESOLDIER lResp = NetMsg.Cast<MSG_RESP_DELETESOLDIER>(pMessage);

            PlayerArmyCampBuildingEntity lEntity = armyCampCollection[lResp.BuildingIndexId];
            lEntity.DeleteExistingSoldier(lResp.SoldierId);
            lEntity.UpdateCompletedSoldiersSharedData();
            lEntity.UpdateCreatingSoldiersSharedData();
        }

        private void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(IMessage pMessage)
        {            
            // The message content is not read. It only serves as a point at which loading is
            // treated as finished when no camp had completed soldiers to load.
            if (!this.isThereArmyCampsToLoad)
            {
		        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED");
            }
        }

        private void UpdateKilledSoldier(int pArmyCampId, int pSoldierId)
        {
            // The tutorial id has no entity, so looking it up would throw.
            if (pArmyCampId == TUTORIAL_FAKE_ARMYCAMP_ID)
            {
                return;
            }
            PlayerArmyCampBuildingEntity lEntity = this.armyCampCollection[pArmyCampId];
            lEntity.DeleteExistingSoldier(pSoldierId);
            lEntity.UpdateCompletedSoldiersSharedData();
        }

        private void CreateSoldierWithGemsNotificationHandler(int pArmyCampId, int pSoldierId)
        {
            // The single-soldier variants fix the amount at 1, and all four create handlers differ
            // only in amount and gem flag.
            this.CreateSoldierServerRequest(pArmyCampId, pSoldierId, 1, true);
        }

		private void CreateSoldierNotificationHandler(int pArmyCampId, int pSoldierId)
		{
            this.CreateSoldierServerRequest(pArmyCampId, pSoldierId, 1, false);
		}

        private void CreateMulitpleSoldiersNotificationHandler(int pArmyCampId, int pSoldierId, int pAmount)
        {
            this.CreateSoldierServerRequest(pArmyCampId, pSoldierId, pAmount, false);
        }

        private void CreateMulitpleSoldiersWithGemsNotificationHandler(int pArmyCampId, int pSoldierId, int pAmount)
        {
            this.CreateSoldierServerRequest(pArmyCampId, pSoldierId, pAmount, true);
        }

        private void CreateSoldierServerRequest(int pArmyCampId, int pSoldierId, int pSoldierNum, bool pUseGems)
        {
            // Looked up only to take IndexId, which matches the key because registration stores
            // each entity under its IndexId.
            PlayerArmyCampBuildingEntity lEntity = this.armyCampCollection[pArmyCampId];
            MSG_REQUEST_CREATESOLDIER lMsg = MsgFactory.Create<MSG_REQUEST_CREATESOLDIER>();
            lMsg.BuildingIndexId = lEntity.IndexId;
            lMsg.SoldierId = pSoldierId;
            // The cast keeps the low 8 bits, so amounts above 127 wrap; for example, 200 is sent
            // as -56.
            lMsg.SoldierNum = (sbyte)(pSoldierNum);

            // 0 : Free | 1 : Gems
            lMsg.CreditFlag = (sbyte)(pUseGems ? 1 : 0);
            // Only the request is sent. Local state changes when the create response arrives.
            ZenriTiaServerConnection.Instance.SendMessage(lMsg);
        }
		
		private void CancelSoldierNotificationHandler(int pArmyCampId, int pSoldierId)
		{
			// As with the create request, the camp must be registered, and the local update waits
			// for the cancel response.
			PlayerArmyCampBuildingEntity lEntity = this.armyCampCollection[pArmyCampId];
			MSG_REQUEST_CANCELSOLDIER lMsg = MsgFactory.Create<MSG_REQUEST_CANCELSOLDIER>();
            lMsg.BuildingIndexId = lEntity.IndexId;
			lMsg.SoldierId = pSoldierId;
			ZenriTiaServerConnection.Instance.SendMessage(lMsg);
		}

        private void DeleteSoldierNotificationHandler(int pArmyCampId, int pSoldierId)
        {
            PlayerArmyCampBuildingEntity lEntity = this.armyCampCollection[pArmyCampId];
            // The entity is updated only by the delete response handler.
            MSG_REQUEST_DELETESOLDIER lMsg = MsgFactory.Create<MSG_REQUEST_DELETESOLDIER>();
            lMsg.BuildingIndexId = lEntity.IndexId;
            lMsg.SoldierId = pSoldierId;
            ZenriTiaServerConnection.Instance.SendMessage(lMsg);
        }
		
		private void SpeedUpSoldiersNotificationHandler(int pArmyCampId)
		{
			PlayerArmyCampBuildingEntity lEntity = this.armyCampCollection[pArmyCampId];
			// The request carries only the camp. Its effect reaches the client through soldier
			// info handling.
			MSG_REQUEST_SPEEDSOLDIER lMsg = MsgFactory.Create<MSG_REQUEST_SPEEDSOLDIER>();
            lMsg.BuildingIndexId = lEntity.IndexId;
			ZenriTiaServerConnection.Instance.SendMessage(lMsg);
		}
		
		private void BuildingRegisteredEventHandler(object pSender, BuildingManagerEventArgs pEventArgs)
		{
			// Buildings other than army camps are ignored.
			PlayerArmyCampBuildingEntity lEntity = pEventArgs.Entity as PlayerArmyCampBuildingEntity;
			if (lEntity != null)
			{
				// The indexer assignment replaces an entry with the same IndexId instead of
				// throwing on a duplicate.
				armyCampCollection[lEntity.IndexId] = lEntity;
				
				// The new camp may unblock queued messages of both kinds.
				this.TryProcessingStoredSoldierInfoMessages();
                this.TryProcessingStoredBuildSoldierInfoMessages();

                // Rebuilt in place from the dictionary keys, then announced to data center
                // readers.
                this.armyCampColectionIds.Clear();
                this.armyCampColectionIds.AddRange(this.armyCampCollection.Keys);
                this.armyCampCollectionIdsContainer.NotifyChange();

				// Each SoldiersLoaded event lowers the pending-load counter.
				lEntity.SoldiersLoaded += this.ArmyCampSoldiersLoadedEventHandler;
			}
		}

		private void ArmyCampSoldiersLoadedEventHandler(PlayerArmyCampBuildingEntity pBuilding)
		{
			// The notification fires only when the counter lands exactly on zero. For example, two
			// camps with soldiers raise it to 2, and the second event brings it to 0 and notifies.
			this.armyCampsWithSoldiersToLoad--;
			if (armyCampsWithSoldiersToLoad == 0)
			{
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.PLAYER_BASE_ARMY_CAMPS_LOADED");
			}
		}

		public void Clear()
		{
			// Resets the load tracking so the next load starts fresh. Server and notification
			// subscriptions stay in place, unlike in Dispose.
			this.isThereArmyCampsToLoad = false;
			this.armyCampsWithSoldiersToLoad = 0;
			
			// Entities are disposed before the dictionary is cleared, since the loop reads them
			// from it.
			foreach(PlayerArmyCampBuildingEntity lEntity in this.armyCampCollection.Values)
			{
				lEntity.Dispose();
			}

			this.armyCampColectionIds.Clear();
			this.armyCampCollectionIdsContainer.NotifyChange();

			armyCampCollection.Clear();
		}

        /// <summary>
        /// Returns true if any registered camp has a completed soldier of this id. Soldiers in
        /// production are not checked. It returns false when no camps are registered.
        /// </summary>
        public bool IsContainSoldier(int pSoldierId)
        {
            foreach (KeyValuePair<int, PlayerArmyCampBuildingEntity> lPair in this.armyCampCollection)
            {
                if (lPair.Value.HasCompletedSoldier(pSoldierId))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
