/*
 * Tracks the player's resource factories and vaults, and keeps vault contents, storage caps and
 * per-building stored amounts in step with the player's gold and mana. Buildings arrive through
 * the created and upgraded events and are sorted into two lists. A timer advances factory
 * production and raises ready notices, and player data changes spread the totals across the
 * vaults. Collection runs in three steps: a UI notification sends a request, and the server reply
 * sets the factory's remaining amount. Stored amounts go into a shared data container created in
 * the constructor. Start and Stop drive the timer, and Clear resets the lists and caches but keeps
 * the subscriptions.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.DC;
using JALVEDOR.Timers;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Network;

using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class PlayerBaseResourceManager
	{
		public PlayerBaseBuildingManager Manager { get; private set; }
		
		public float MaxGoldStorage
		{
			get
			{
				// Vault capacity is looked up with the vault type, so the total only counts vaults
				// whose ID equals GoldVault.
				return GetMaxStorage(BuildingDataBag.BuildingType.GoldVault);                
            }
        }
		
		/// <summary>
		/// Sums the capacity of every tracked ManaVault, or returns 0 when there is none.
		/// </summary>
		public float MaxCrystalStorage
		{
			get
			{
				return GetMaxStorage(BuildingDataBag.BuildingType.ManaVault);                
            }
        }
		
		private DataContainer<PlayerData> playerDataContainer;
		private DataContainer<ResourcesBuildingSharedData> buildingResourcesContainer;
		private Timer updateTimer;
		private const float UPDATE_INTERVAL = 5.0f;

		private List<PlayerResourceFactoryBuildingEntity> playerFactories;
		private List<PlayerResourceVaultBuildingEntity> playerVaults;

		/// <summary>
		/// The last totals spread across vaults, per resource. Repeated player data changes with
		/// the same total skip redistribution. Both start at 0 and are reset by Clear.
		/// </summary>
		private int lastDistributedGold;
		private int lastDistributedCrystal;

		#region Life Cycle Methods
		/// <summary>
		/// The timer is created here but only runs after Start.
		/// </summary>
		public PlayerBaseResourceManager(PlayerBaseBuildingManager pManager)
		{
			this.Manager = pManager;

			playerFactories = new List<PlayerResourceFactoryBuildingEntity>();
			playerVaults = new List<PlayerResourceVaultBuildingEntity>();

			updateTimer = new Timer(UPDATE_INTERVAL);
			updateTimer.Elapsed += this.TimerUpdate;

			// Make sure we get updated when new Buildings are added.
			this.Manager.BuildingCreatedEvent += this.BuildingCreatedEventHandler;
			this.Manager.BuildingUpgradedEvent += this.BuildingUpgradedEventHandler;

			// Register player data to get notified when he has acquired resources.
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			playerDataContainer.OnDataChanged += this.PlayerDataChangedHandler;

			// Register a listener for messages confirming that a Resource building has had 
			// its resources collected succesfully.
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_GAINRESBUILDING>(this.OnMessageReceived_MSG_RESP_GAINRESBUILDING, ZenriTiaServerConnection.StateGame);

			// Listen for request from UI to collect resources from a specific production factory.
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTION_REQUEST", this.OnCollectingResourcesRequestedNotification);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Building.REFRESH_DATA_FACTORIES_READY_TO_COLLECT", this.OnRefreshReadyToCollectFactories);

			// Create shared data for stored values for buildings
			ResourcesBuildingSharedData newData = new ResourcesBuildingSharedData();
			// Created rather than fetched. Both Update...StoredAmountSharedData methods write into
			// this container and broadcast it.
			buildingResourcesContainer = DataCenter.Instance.CreateData<ResourcesBuildingSharedData>("JALVEDOR.SharedData.ResourcesBuildingSharedData.Data", newData);

			lastDistributedGold = 0;
			lastDistributedCrystal = 0;
		}

		/// <summary>
		/// Factory icons are refreshed against the new totals first. Then mana and gold are each
		/// redistributed, but only if changed since the last distribution.
		/// </summary>
		private void PlayerDataChangedHandler(PlayerData pPlayerData)
		{
			UpdateFactoriesNotificationGraphics();
			DistributeResourcesIntoVaults(pPlayerData.Mana, (int)BuildingDataBag.BuildingType.ManaVault);
			DistributeResourcesIntoVaults(pPlayerData.Gold, (int)BuildingDataBag.BuildingType.GoldVault);
		}

		/// <summary>
		/// Pauses the timer so TimerUpdate stops running until Start is called again.
		/// </summary>
		public void Stop()
		{
			updateTimer.Pause();
		}

		public void Start()
		{
			updateTimer.Start();
		}

		/// <summary>
		/// On each tick, every factory advances by the elapsed time. A ready notice is raised on
		/// every tick that Update reports ready, not just the first. Only factory entries in the
		/// shared data are rewritten.
		/// </summary>
		private void TimerUpdate(Timer pTimer)
		{
			float elapsedTime = pTimer.TimeElapsed;
			foreach (PlayerResourceFactoryBuildingEntity factory in playerFactories)
			{
				bool isReadyToCollect = factory.Update(elapsedTime);
				if (isReadyToCollect)
				{
					NotifyFactoryReadyToCollect(factory);
				}
				// The ready icon shows only while the factory's resource is below its cap. Factory
				// IDs other than ManaMine and GoldMine never count as full.
				factory.UpdateReadyToCollectGraphics(!IsStorageMaxedOut((BuildingDataBag.BuildingType)factory.EntityData.ID));
			}
			UpdateFactoryStoredAmountSharedData();
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// The same icon rule as in TimerUpdate, but without advancing production.
		/// </summary>
		private void UpdateFactoriesNotificationGraphics()
		{
			foreach (PlayerResourceFactoryBuildingEntity factory in playerFactories)
			{
				factory.UpdateReadyToCollectGraphics(!IsStorageMaxedOut((BuildingDataBag.BuildingType)factory.EntityData.ID));
			}
		}
		#endregion

		#region Manager Events
		/// <summary>
		/// An upgraded factory that is not yet tracked is registered. An upgraded vault has its cap
		/// recomputed, or it is registered if new.
		/// </summary>
		private void BuildingUpgradedEventHandler(object pSender, BuildingManagerEventArgs pEventArgs)
		{
			if (pEventArgs.Entity is PlayerResourceFactoryBuildingEntity)
			{
				PlayerResourceFactoryBuildingEntity factory = (PlayerResourceFactoryBuildingEntity)pEventArgs.Entity;
				UpgradeFactory(factory);
			}
			else if (pEventArgs.Entity is PlayerResourceVaultBuildingEntity)
			{
				PlayerResourceVaultBuildingEntity vault = (PlayerResourceVaultBuildingEntity)pEventArgs.Entity;
				UpgradeVault(vault);
			}
		}

		/// <summary>
		/// Entities that are neither a factory nor a vault are ignored.
		/// </summary>
		private void BuildingCreatedEventHandler(object pSender, BuildingManagerEventArgs pEventArgs)
		{
			if(pEventArgs.Entity is PlayerResourceFactoryBuildingEntity)
			{
				ProcessFactory((PlayerResourceFactoryBuildingEntity)pEventArgs.Entity);
			}
			else if(pEventArgs.Entity is PlayerResourceVaultBuildingEntity)
			{
				ProcessVault((PlayerResourceVaultBuildingEntity)pEventArgs.Entity);
			}
		}

		/// <summary>
		/// Adds without a duplicate check; UpgradeFactory checks Contains before calling. The full
		/// shared-data rebuild afterwards makes the new factory's entry appear.
		/// </summary>
		private void ProcessFactory(PlayerResourceFactoryBuildingEntity pEntity)
		{
			playerFactories.Add(pEntity);
			if (pEntity.IsReadyToCollect)
			{
				NotifyFactoryReadyToCollect(pEntity);
			}
			UpdateBuildingStoredAmountSharedData();
		}

		/// <summary>
		/// The vault is added before the cap is computed, so the new cap includes it.
		/// </summary>
		private void ProcessVault(PlayerResourceVaultBuildingEntity pEntity)
		{
			playerVaults.Add(pEntity);

			// Get the max value for this vault alone
			int max = GetMaxStorage((BuildingDataBag.BuildingType)pEntity.EntityData.ID);
			
			// Determine wether this is a gold or resource vault
			var d = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			// max is the sum over all tracked vaults of this type, not this vault alone. For
			// example, gold vaults holding 1000 and 2500 give MaxGold 3500. The cache is ignored
			// because the total has not changed, yet the new vault still has to be filled.
			if (pEntity.EntityData.ID == (int)BuildingDataBag.BuildingType.ManaVault)
			{
				d.Data.MaxMana = max;
				DistributeResourcesIntoVaults(d.Data.Mana, pEntity.EntityData.ID, true);
			}
			else if (pEntity.EntityData.ID == (int)BuildingDataBag.BuildingType.GoldVault)
			{
				d.Data.MaxGold = max;
				DistributeResourcesIntoVaults(d.Data.Gold, pEntity.EntityData.ID, true);
			}

			// Broadcast even when the vault is neither mana nor gold and no cap changed.
			d.NotifyChange();
		}

		/// <summary>
		/// Already tracked factories need no work on upgrade.
		/// </summary>
		private void UpgradeFactory(PlayerResourceFactoryBuildingEntity pEntity)
		{
			if (!playerFactories.Contains(pEntity))
			{
				ProcessFactory(pEntity);
			}
		}

		/// <summary>
		/// A known vault only has its type's total cap recomputed and broadcast; contents are not
		/// redistributed here. An unknown vault goes through the full ProcessVault path.
		/// </summary>
		private void UpgradeVault(PlayerResourceVaultBuildingEntity pEntity)
		{
			if(playerVaults.Contains(pEntity))
			{
				BuildingDataBag.BuildingType buildingType = (BuildingDataBag.BuildingType)pEntity.EntityData.ID;
				int maxStorage = GetMaxStorage(buildingType);

				DataContainer<PlayerData> dataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
				if(buildingType == BuildingDataBag.BuildingType.ManaVault)
				{
					dataContainer.Data.MaxMana = maxStorage;
				}
				else if(buildingType == BuildingDataBag.BuildingType.GoldVault)
				{
					dataContainer.Data.MaxGold = maxStorage;
				}
				dataContainer.NotifyChange();
			}
			else
			{
				ProcessVault(pEntity);
			}
		}
		#endregion

		#region Helper Methods
		/// <summary>
		/// Takes a factory type and compares the matching resource total against its cap. Any equal
		/// or higher amount counts as full.
		/// </summary>
		private bool IsStorageMaxedOut(BuildingDataBag.BuildingType pFactoryType)
		{
			if (pFactoryType == BuildingDataBag.BuildingType.ManaMine)
			{
				return playerDataContainer.Data.Mana >= playerDataContainer.Data.MaxMana;
			}
			else if (pFactoryType == BuildingDataBag.BuildingType.GoldMine)
			{
				return playerDataContainer.Data.Gold >= playerDataContainer.Data.MaxGold;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Sums StorageAmount over vaults whose ID equals the given type, giving 0 when none match.
		/// Callers pass vault types despite the parameter name.
		/// </summary>
		private int GetMaxStorage(BuildingDataBag.BuildingType pFactoryType)
		{
			int totalStorage = 0;
			foreach (PlayerResourceVaultBuildingEntity vault in playerVaults)
			{
				if (vault.EntityData.ID == (int)pFactoryType)
				{
					totalStorage += vault.StorageAmount;
				}
			}
			return totalStorage;
		}

		private void NotifyFactoryHasBeenCollected(PlayerResourceFactoryBuildingEntity pEntity)
		{
			// Make our custom notification struct
			BuildingManagerNotification.FactoryBuildingInfo info = new BuildingManagerNotification.FactoryBuildingInfo();

			// Fill our custom notification struct
			GetFactoryNotificationInfo(pEntity, ref info);

			// Fire a notification that a factory has been collected
			NotificationCenter.Instance.Notify<BuildingManagerNotification.FactoryBuildingInfo>("JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTED", info);
		}

		/// <summary>
		/// Skipped when there is no scene object, because GetFactoryNotificationInfo reads
		/// SceneObject.transform.
		/// </summary>
		private void NotifyFactoryReadyToCollect(PlayerResourceFactoryBuildingEntity pEntity)
		{
			if (pEntity.SceneObject == null) return;

			// Make our custom notification struct
			BuildingManagerNotification.FactoryBuildingInfo info = new BuildingManagerNotification.FactoryBuildingInfo();

			// Fill our custom notification struct
			GetFactoryNotificationInfo(pEntity, ref info);

			// Fire a notification that a factory is ready to be collected
			NotificationCenter.Instance.Notify<BuildingManagerNotification.FactoryBuildingInfo>("JALVEDOR.NC.Manager.Building.FACTORY_READY_TO_COLLECT", info);
		}

		/// <summary>
		/// Re-raises the ready notice for every factory currently ready to collect.
		/// </summary>
		private void OnRefreshReadyToCollectFactories()
		{
			// Loop through all factories and resend notification if need be
			foreach (PlayerResourceFactoryBuildingEntity factory in playerFactories)
			{
				if (factory.IsReadyToCollect)
				{
					NotifyFactoryReadyToCollect(factory);
				}
			}
		}

		/// <summary>
		/// Uses the first factory with a matching IndexId. An unknown id sends nothing.
		/// </summary>
		private void OnCollectingResourcesRequestedNotification(int pBuildingIndexId)
		{
			// Find the factory with the matching indexId
			foreach (PlayerResourceFactoryBuildingEntity factory in playerFactories)
			{
				if (factory.IndexId == pBuildingIndexId)
				{
					SendResourceCollectionServerMessage(factory);
					break;
				}
			}
		}

		/// <summary>
		/// Local factory state is left as is until the server reply arrives in
		/// OnMessageReceived_MSG_RESP_GAINRESBUILDING.
		/// </summary>
		private void SendResourceCollectionServerMessage(PlayerResourceFactoryBuildingEntity pEntity)
		{
			// Create a message stating we want to collect resources from the factory with the specified pEntity.IndexId
			MSG_REQUEST_GAINRESBUILDING msg = MsgFactory.Create<MSG_REQUEST_GAINRESBUILDING>();
			msg.IndexId = pEntity.IndexId;

			// Perform the collection request on the server
			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}

		/// <summary>
		/// Replies for factories that are not tracked are ignored. msg.Storage becomes the
		/// factory's amount after collection.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_GAINRESBUILDING(JALVEDOR.Network.IMessage pMessage)
		{
			MSG_RESP_GAINRESBUILDING msg = NetMsg.Cast<MSG_RESP_GAINRESBUILDING>(pMessage);

			// Find the factory matching out msg.indexId
			PlayerResourceFactoryBuildingEntity entity = FindFactoryWithId(msg.IndexId);
			if (entity != null)
			{
				entity.SetAmountAfterCollection(msg.Storage);
				NotifyFactoryHasBeenCollected(entity);
			}
		}
		
		/// <summary>
		/// Any type other than GoldVault uses the crystal cache. Vaults of the requested type are
		/// filled in list order, each receiving the value SetContent returned for the previous one.
		/// Whatever remains after the last vault is dropped.
		/// </summary>
		private void DistributeResourcesIntoVaults(int pNewValue, int pBuildingType, bool pIgnoreCache = false)
		{
			bool isGoldType = (pBuildingType == (int)BuildingDataBag.BuildingType.GoldVault);
			
			if(pIgnoreCache == false)
		 	{
				// Skips the work when the total equals the last one distributed for that resource.
				// pIgnoreCache forces a fill, as ProcessVault needs.
				if(isGoldType && lastDistributedGold == pNewValue)
				{
					return;
				}
				else if(!isGoldType && lastDistributedCrystal == pNewValue)
				{
					return;
				}
			}

			int tValueStack = pNewValue;
			foreach (PlayerResourceVaultBuildingEntity vault in playerVaults)
			{
				if(vault.EntityData.ID == pBuildingType)
				{
					tValueStack = vault.SetContent(tValueStack);
				}
			}

			if(isGoldType)
			{
				lastDistributedGold = pNewValue;
			}
			else
			{
				lastDistributedCrystal = pNewValue;
			}

			UpdateBuildingStoredAmountSharedData();
		}

		/// <summary>
		/// Overwrites factory entries without ResetData, so vault entries from the last full
		/// rebuild stay. StoredAmount is truncated to int.
		/// </summary>
		private void UpdateFactoryStoredAmountSharedData()
		{
			ResourcesBuildingSharedData tStorageData = buildingResourcesContainer.Data;
			foreach (PlayerResourceFactoryBuildingEntity factory in playerFactories)
			{
				tStorageData.SetBuildingStoredAmount(factory.IndexId, (int)factory.StoredAmount);
			}
			buildingResourcesContainer.NotifyChange();
		}

		/// <summary>
		/// Full rebuild: reset first, then every factory and every vault entry, then one broadcast.
		/// </summary>
		private void UpdateBuildingStoredAmountSharedData()
		{
			ResourcesBuildingSharedData tStorageData = buildingResourcesContainer.Data;
			tStorageData.ResetData();

			foreach (PlayerResourceFactoryBuildingEntity factory in playerFactories)
			{
				tStorageData.SetBuildingStoredAmount(factory.IndexId, (int)factory.StoredAmount);
			}

			foreach (PlayerResourceVaultBuildingEntity vault in playerVaults)
			{
				tStorageData.SetBuildingStoredAmount(vault.IndexId, vault.StoredAmount);
			}

			buildingResourcesContainer.NotifyChange();
		}

		private PlayerResourceFactoryBuildingEntity FindFactoryWithId(int pIndexId)
		{
			foreach (PlayerResourceFactoryBuildingEntity factory in playerFactories)
			{
				if(factory.IndexId == pIndexId)
				{
					return factory;
				}
			}
			return null;
		}

		/// <summary>
		/// gameCamera is always left null here.
		/// </summary>
		private void GetFactoryNotificationInfo(PlayerResourceFactoryBuildingEntity pFactory, ref BuildingManagerNotification.FactoryBuildingInfo pInfo)
		{
			pInfo.data = pFactory.EntityData;
			pInfo.indexId = pFactory.IndexId;
			pInfo.level = pFactory.Level;
			pInfo.transform = pFactory.SceneObject.transform;
			pInfo.gameCamera = null;
		}

		/// <summary>
		/// Resetting the caches to 0 means the next nonzero player total is redistributed. The
		/// timer and all subscriptions are left untouched.
		/// </summary>
		public void Clear()
		{
			playerFactories.Clear();
			playerVaults.Clear();
			
			lastDistributedCrystal = 0;
			lastDistributedGold = 0;

			buildingResourcesContainer.Data.ResetData();
			buildingResourcesContainer.NotifyChange();
		}
		#endregion
	}
}
