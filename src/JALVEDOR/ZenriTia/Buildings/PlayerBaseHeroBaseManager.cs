/*
 * Keeps a registry of the player's hero base buildings, keyed by building index id, and keeps the
 * shared hero data in step with which hero occupies which base. Building registration adds each
 * base and stamps its stored hero with the base's site id. UI set-base requests go to the hero
 * manager one at a time, behind isAlreadySpawningHero. The server reply moves heroes between bases
 * and inventory and respawns the base's unit. A hero-killed notification computes the hero's
 * respawn time and refreshes its base.
 */
using JALVEDOR.ZenriTia.SharedData;

using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.Buildings
{ 
	public class PlayerBaseHeroBaseManager
	{
		public PlayerBaseBuildingManager BuildingManager { get; private set; }
		
		public DataContainer<PlayerHeroData> playerHeroDataContainer;
		
        private System.Collections.Generic.Dictionary<int, PlayerHeroBaseBuildingEntity> heroBaseDictionary;
        /// <summary>
        /// Guard so that only one set-base request is in flight at a time. It is cleared when the
        /// new unit spawns, when a reply spawns no hero, or when the game connection drops.
        /// </summary>
        private bool isAlreadySpawningHero = false;

		/// <summary>
		/// Wires every handler in one place: building registration, the set-base server reply, the
		/// hero-killed and set-base notifications, and disconnects in the game state. Dispose
		/// detaches the same set.
		/// </summary>
		public PlayerBaseHeroBaseManager(PlayerBaseBuildingManager pManager)
		{
			this.BuildingManager = pManager;
			this.BuildingManager.BuildingRegisteredEvent += this.BuildingRegisteredEventHandler;
			heroBaseDictionary = new System.Collections.Generic.Dictionary<int, PlayerHeroBaseBuildingEntity>();
			playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
		
            JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.RegisterOnGameServer<MSG_RESP_SETHEROBASE>(this.OnMessageReceived_MSG_RESP_SETHEROBASE);
			JALVEDOR.NC.NotificationCenter.Instance.AddListener<int>("HERO_KILLED", this.UpdateKilledHero);
			JALVEDOR.NC.NotificationCenter.Instance.AddListener<int,int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_SET_BASE", this.OnRequestSetHeroBase);
			JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.RegisterOnDisconnectDelegate(this.OnDisconnect,Network.ZenriTiaServerConnection.StateGame);
        }
		
		/// <summary>
		/// Disposes each tracked base before emptying the dictionary. The event subscriptions stay
		/// attached, so bases registered later are tracked again.
		/// </summary>
		public void Clear()
		{
			foreach(System.Collections.Generic.KeyValuePair<int, PlayerHeroBaseBuildingEntity> pair in heroBaseDictionary)
			{
				pair.Value.Dispose();
			}
			heroBaseDictionary.Clear();
		}

        public void Dispose()
		{
			this.BuildingManager.BuildingRegisteredEvent -= this.BuildingRegisteredEventHandler;
			JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SETHEROBASE>(this.OnMessageReceived_MSG_RESP_SETHEROBASE);
			JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<int>("HERO_KILLED", this.UpdateKilledHero);
			JALVEDOR.NC.NotificationCenter.Instance.RemoveListener<int,int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_SET_BASE", this.OnRequestSetHeroBase);
			JALVEDOR.ZenriTia.Network.ZenriTiaServerConnection.Instance.UnregisterOnDisconnectDelegate(this.OnDisconnect);
        }

        private void OnDisconnect()
        {
            isAlreadySpawningHero = false;
        }

		/// <summary>
		/// Only entities that are PlayerHeroBaseBuildingEntity and whose data ID maps to HeroBase
		/// are tracked. A second registration with the same IndexId replaces the first.
		/// </summary>
		private void BuildingRegisteredEventHandler(object pSender, BuildingManagerEventArgs pEventArgs)
		{
			if(pEventArgs.Entity is PlayerHeroBaseBuildingEntity && Data.BuildingDataBag.GetBuildingType(pEventArgs.Entity.EntityData.ID) == Data.BuildingDataBag.BuildingType.HeroBase)
			{
				PlayerHeroBaseBuildingEntity playerHeroBaseBuildingEntity = (PlayerHeroBaseBuildingEntity)pEventArgs.Entity;
				heroBaseDictionary[playerHeroBaseBuildingEntity.IndexId] = playerHeroBaseBuildingEntity;
				int heroStorage = playerHeroBaseBuildingEntity.BuildingHeroStorage;
				int buildingID = playerHeroBaseBuildingEntity.IndexId;
				
				// BuildingHeroStorage holds the stored hero's server index id. The site id is
				// assigned in any case, but it is written back and broadcast only when buildingID
				// is positive.
				HeroEntity heroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(heroStorage);
				if(heroEntity != null)
				{
					heroEntity.HeroSiteID = buildingID;
					if(buildingID>0)
					{
						playerHeroDataContainer.Data.ModifyHeroEntity(heroStorage, heroEntity);
						playerHeroDataContainer.NotifyChange();
					}
				}
			}
		}

        /// <summary>
        /// The reply can go two ways. If the hero is known, it takes the base, any previous
        /// occupant goes to site 0 (inventory), and a new unit spawns. Otherwise the base's current
        /// hero is sent back to inventory.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_SETHEROBASE(JALVEDOR.Network.IMessage pMessage)
        {
            MSG_RESP_SETHEROBASE msg = NetMsg.Cast<MSG_RESP_SETHEROBASE>(pMessage);
			HeroEntity heroToSpawn = playerHeroDataContainer.Data.GetHeroInfoByID(msg.HeroIndexId);

			// If building is already occupied by another hero, we need to put him back in inventory
			HeroEntity heroToDespawn = playerHeroDataContainer.Data.GetHeroInfoByHeroBaseId(msg.BuildingIndexId);

			// We update hero spawning destination
			PlayerHeroBaseBuildingEntity building = heroBaseDictionary[msg.BuildingIndexId];
            if(building != null && building.UnitSpawner != null)
                building.DespawnUnit();

			if(heroToSpawn != null)
			{
				if(heroToDespawn != null)
				{
					heroToDespawn.HeroSiteID = 0;
					playerHeroDataContainer.Data.ModifyHeroEntity(heroToDespawn.ServerIndexId, heroToDespawn);
				}

				heroToSpawn.HeroSiteID = msg.BuildingIndexId;
				playerHeroDataContainer.Data.ModifyHeroEntity(msg.HeroIndexId, heroToSpawn);
				playerHeroDataContainer.NotifyChange();

				if(building != null)
				{
					building.BuildingHeroStorage = msg.HeroIndexId;
					// isAlreadySpawningHero stays set until OnNewHeroSpawned runs from this spawn
					// callback.
					building.SpawnNewUnit(heroToSpawn.HeroID, this.OnNewHeroSpawned);
				}
			}
			else
			{
				// The hero currently in the building is the only hero in the request, we put it back in inventory
				isAlreadySpawningHero = false;
				heroToSpawn = ZenriTia.Hero.HeroManager.Instance.getHeroEntityByHeroBaseId(msg.BuildingIndexId);
				if(heroToSpawn != null)
				{
					heroToSpawn.HeroSiteID = 0;
					playerHeroDataContainer.Data.ModifyHeroEntity(heroToSpawn.ServerIndexId, heroToSpawn);
					playerHeroDataContainer.NotifyChange();
				}
			}
			// heroToSpawn here is either the hero that took the base or the hero sent back to
			// inventory, which may be null.
			building.OnBaseHeroChange(heroToSpawn);
        }
		
		private void OnNewHeroSpawned(Units.BuildingBoundMobileUnit pUnit)
		{
			isAlreadySpawningHero = false;
		}
		
		/// <summary>
		/// While a request is pending, further requests are dropped rather than queued. For
		/// example, a second tap before the unit spawns sends nothing.
		/// </summary>
		private void OnRequestSetHeroBase(int pSiteId, int pHeroId)
		{
			if(isAlreadySpawningHero==false)
			{
				Hero.HeroManager.Instance.RequestSetHeroBase(pSiteId,pHeroId);
				isAlreadySpawningHero = true;
			}
		}
		
		private void UpdateKilledHero(int pHeroIndexId)
		{
			// fake message to manage local disabling of Hero, if invalid index
			if(pHeroIndexId<0)
				return;
			
			HeroEntity hero = playerHeroDataContainer.Data.GetHeroInfoByID(pHeroIndexId);
			// Level times 10 below level 40, otherwise times 15, reduced by HeroRessurrection
			// percent. For example, Lvl 30 with 20 gives 30*10*0.8=240 seconds, and Lvl 40 gives
			// 40*15*0.8=480. The current timestamp is then added.
			hero.DeathEndTime = hero.Lvl * (hero.Lvl<40?10:15)*(1f - playerHeroDataContainer.Data.HeroRessurrection/100f);
			hero.DeathEndTime += Time.GetCurrentTimeStampSec();
			playerHeroDataContainer.NotifyChange();
			
			// The hero's HeroSiteID must be a registered base, or the indexer throws.
			PlayerHeroBaseBuildingEntity building = heroBaseDictionary[hero.HeroSiteID];
			building.UpdateHeroStatus();
		}
		
		/// <summary>
		/// Compares BuildingHeroID, not the hero's index id. It returns true if any tracked base
		/// holds that hero type.
		/// </summary>
		public bool IsContainHeroType(int pHeroID)
		{
			foreach(System.Collections.Generic.KeyValuePair<int, PlayerHeroBaseBuildingEntity> hb in heroBaseDictionary)
			{
				if(hb.Value.BuildingHeroID==pHeroID)
					return true;
			}
			return false;
		}
	}
}
