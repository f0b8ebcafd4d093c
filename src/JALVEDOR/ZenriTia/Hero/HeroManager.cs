/*
 * Keeps the player's and the opponent's hero lists and building-to-hero bindings in shared data
 * containers, fills them from game server responses, and turns notification-center requests into
 * outgoing server messages. The single instance is built lazily, and Init runs once to create the
 * containers, register a handler for each server response type and subscribe to the request
 * notifications. Outgoing requests change no local data except the hero lock flag. State changes
 * arrive through the response handlers, which edit the stored HeroEntity objects and then call
 * NotifyChange so observers of the containers update. Messages that carry a UserId are sent to the
 * player's storage when it equals the logged-in user and to the opponent's storage otherwise. The
 * class also derives a hero's level from its experience and the total hero slot count from altar
 * level data plus purchased slots.
 */
#define VERBOSE_LOGS
using System;
using System.Collections.Generic;
using JALVEDOR.Log;

using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Managers;
using JALVEDOR.ZenriTia.SharedData;

using JALVEDOR.Network;

using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

using JALVEDOR.DC;

using JALVEDOR.ZenriTia.Battle;
using SecuredPrefs;

namespace JALVEDOR.ZenriTia.Hero
{
    /// <summary>
    /// 处理英雄相关的逻辑
    /// </summary>  
    public class HeroManager
    {
        /// <summary>
        /// Component name passed to the logger in Init, so this class's log lines are tagged with
        /// it.
        /// </summary>
        private const string COMPONENT_NAME = "HeroManager";

        /// <summary>
        /// Player and opponent hero lists live in separate containers under separate keys, so
        /// loading an opponent never overwrites the player's own heroes.
        /// </summary>
        private DataContainer<PlayerHeroData> playerHeroDataContainer;
        private DataContainer<PlayerHeroData> opponentHeroDataContainer;

        /// <summary>
        /// Building-to-hero bindings, kept per side like the hero lists; BuildingBindHero edits the
        /// bindings and the hero list of the same side together.
        /// </summary>
        private DataContainer<BuildingBindHeroesData> playerBuildingBindHeroesDataContainer;
        private DataContainer<BuildingBindHeroesData> opponentBuildingBindHeroesDataContainer;

        /// <summary>
        /// Shared player record that holds the purchased hero slot count (ChargeHeroNumber). It is
        /// looked up in Init rather than created here.
        /// </summary>
        private DataContainer<PlayerData> playerDataContainer;

        /// <summary>
        /// Set by Create or by the Instance getter, whichever runs first; both build it and run
        /// Init only while it is null.
        /// </summary>
        static private HeroManager instance;

        private DummyLogger Logger;

        /// <summary>
        /// Init hands each of these objects to its container, and the handlers use the object and
        /// the container's Data interchangeably when editing heroes.
        /// </summary>
        private PlayerHeroData PlayerHeroData { get; set; }
        private PlayerHeroData OpponentHeroData { get; set; }
        private BuildingBindHeroesData playerBuildingBindHeroesData { get; set; }
        private BuildingBindHeroesData opponentBuildingBindHeroesData { get; set; }
        private DataContainer<HeroData> heroDataContainer;
        /// <summary>
        /// Static hero table from GameData. It is used to reject hero type ids that the table does
        /// not contain.
        /// </summary>
        private HeroDataBag HeroBag { get; set; }
        #region Singleton Code

        // Private constructor for Singleton pattern
        private HeroManager()
        {
        }

        /// <summary>
        /// Builds the instance and runs Init ahead of time; a later call does nothing because
        /// instance is already set.
        /// </summary>
        static public void Create()
        {
            if (instance == null)
            {
                instance = new HeroManager();
                instance.Init();
            }
        }
        #endregion

        /// <summary>
        /// The getter also creates and initialises the instance on first use, so callers do not
        /// have to call Create first.
        /// </summary>
        static public HeroManager Instance
        {
            get {
                if (instance == null)
                {
                    instance = new HeroManager();
                    instance.Init();
                }
                return instance;
            }
        }

       
        /// <summary>
        /// Local copy of the purchased slot count. OnMessageReceived_MSG_RESP_ADDHEROGRID syncs it,
        /// Clear resets it to 0, and ModifyUnlockedHeroGridNum never lets it go below 0.
        /// </summary>
        private int UnlockedHeroGridNum = 0;
        /// <summary>
        /// Must run once per instance, because every container creation and registration below
        /// would be repeated on a second call. HeroBag is assigned first because the hero handlers
        /// check hero type ids against it.
        /// </summary>
        public void Init()
        {
            Logger = new DummyLogger(0u, COMPONENT_NAME, 1);

            HeroBag = GameData.Instance.HeroData;
            PlayerHeroData = new PlayerHeroData();
            playerHeroDataContainer = DataCenter.Instance.CreateData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST", PlayerHeroData);

            OpponentHeroData = new PlayerHeroData();
            opponentHeroDataContainer = DataCenter.Instance.CreateData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.OPPONENT_HERO_INFO_LIST", OpponentHeroData);

            // Each bindings object gets the key of its side's hero list container, so player
            // bindings are tied to player heroes and opponent bindings to opponent heroes.
            playerBuildingBindHeroesData = new BuildingBindHeroesData("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
            playerBuildingBindHeroesDataContainer = DataCenter.Instance.CreateData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO", playerBuildingBindHeroesData);

            opponentBuildingBindHeroesData = new BuildingBindHeroesData("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.OPPONENT_HERO_INFO_LIST");
            opponentBuildingBindHeroesDataContainer = DataCenter.Instance.CreateData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO", opponentBuildingBindHeroesData);

            // GetData, not CreateData: the player record must already exist in DataCenter before
            // this manager is initialised.
            playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

            // Starts at 0 and stays there until the first ADDHEROGRID response.
            UnlockedHeroGridNum = 0;

            ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;
            
            // new msg callback method
            Logger.Log("Initializing Hero Manager Server message callbacks!");
            
            // Building responses are handled here as well because the hero altar's level sets the
            // free hero slot count and resurrection data.
            connection.RegisterOnGameServer<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD);
            connection.RegisterOnGameServer<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);    
            connection.RegisterOnGameServer<MSG_RESP_HEROINFO>(OnMessageReceived_MSG_RESP_HEROINFO);
            connection.RegisterOnGameServer<MSG_RESP_CREATEHERO>(OnMessageReceived_MSG_RESP_CREATEHERO);
            // Registered so the response is consumed, but its handler is empty and changes no
            // data.
            connection.RegisterOnGameServer<MSG_RESP_SETHEROBASE>(OnMessageReceived_MSG_RESP_SETHEROBASE);
            connection.RegisterOnGameServer<MSG_RESP_UPGRADEHERO>(OnMessageReceived_MSG_RESP_UPGRADEHERO);
            connection.RegisterOnGameServer<MSG_RESP_UPGRADEHEROSTAR>(OnMessageReceived_MSG_RESP_UPGRADEHEROSTAR);
            connection.RegisterOnGameServer<MSG_RESP_EXCHANGEHEROCHIP>(OnMessageReceived_MSG_RESP_EXCHANGEHEROCHIP);
            connection.RegisterOnGameServer<MSG_RESP_ADDHEROGRID>(OnMessageReceived_MSG_RESP_ADDHEROGRID);
            connection.RegisterOnGameServer<MSG_RESP_REFRESHHEROTALENT2>(OnMessageReceived_MSG_RESP_REFRESHHEROTALENT2);

            connection.RegisterOnGameServer<MSG_RESP_TAKEHERO>(OnMessageReceived_MSG_RESP_TAKEHERO);
            connection.RegisterOnGameServer<MSG_RESP_RELIVEHERO>(OnMessageReceived_MSG_RESP_RELIVEHERO);
            connection.RegisterOnGameServer<MSG_RESP_BUILDINGBINDHERO>(OnMessageReceived_MSG_RESP_BUILDINGBINDHERO);
            
            // Battle results and monster rewards send each hero's new experience total, so levels
            // are recomputed from those totals.
            connection.RegisterOnGameServer<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE);
            connection.RegisterOnGameServer<MSG_RESP_MONSTER_REWARD_HERO_EXP>(OnMessageReceived_MSG_RESP_MONSTER_REWARD_HERO_EXP);
            // Callback Delegates
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", RequestRefreshHeroTalent);
            // The reroll and confirm-reroll notifications both go to RequestRefreshHeroTalent.
            // Only the type argument tells the server which action is wanted.
            NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONFIRM_REROLL_TALENT", RequestRefreshHeroTalent);
            // Locking is handled locally in RequestLockHero; no server message is sent for it.
            NotificationCenter.Instance.AddListener<int, bool>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ISLOCK_HERO", RequestLockHero);
            NotificationCenter.Instance.AddListener<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", RequestCreateHero);
            NotificationCenter.Instance.AddListener<HeroManagerNotification.HeroMeal>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", RequestUpgradeHero);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_UPGRADESTAR_HERO", RequestUpgradeHeroStar);

            NotificationCenter.Instance.AddListener<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_BUILDING_BIND_HERO", RequestBuildingBindHero);
            
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ADD_NEW_HERO_GRID", RequestAddHeroGrid);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REVIVE_HERO", RequestReviveHero); 
            // A game reload only resets the free slot count; the hero list itself is left as it
            // is.
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnReloadGame); 
            // A revive announced from elsewhere in the client takes the same path as the server's
            // revive response.
            NotificationCenter.Instance.AddListener<int>("HERO_REVIVED", OnHeroRevived); 
        }

        /// <summary>
        /// Sets the free slots to 0 so stale altar data is not used until the next altar building
        /// message sets them again. Observers are not notified at this point.
        /// </summary>
        void OnReloadGame()
        {
            playerHeroDataContainer.Data.SetFreebieHeroSlotCount(0);
        }
        
        #region Message Events
        /// <summary>
        /// Only HeroAltar buildings matter here. For those, the altar level record for the new
        /// building supplies the free hero slot count and resurrection data.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_CREATEBUILD(IMessage pMessage)
        {
            MSG_RESP_CREATEBUILD resp_BUILDINFO = NetMsg.Cast<MSG_RESP_CREATEBUILD>(pMessage);
            if(BuildingDataBag.GetBuildingType(resp_BUILDINFO.BuildingId)==BuildingDataBag.BuildingType.HeroAltar)
            {
                // A negative level is clamped to 0 so that the level lookup receives a valid
                // level.
                if(resp_BUILDINFO.LevelId < 0)
                    resp_BUILDINFO.LevelId = 0;
                GeneralBuildingLevelData pBuildingDataTemplate = GameData.Instance.BuildingData.GetBuildingLevelData(resp_BUILDINFO.BuildingId,resp_BUILDINFO.LevelId);
                if(pBuildingDataTemplate != null)
               {
                    HeroAltarBuildingLevelData pBuildingData = pBuildingDataTemplate as HeroAltarBuildingLevelData;
                    // If the level record is not altar data, the method returns before changing
                    // anything.
                    if(pBuildingData == null)
                        return;
                    playerHeroDataContainer.Data.SetFreebieHeroSlotCount( pBuildingData.HeroMaxNumber);
                    // The cap on purchasable slots comes from the hero table, not from the altar
                    // level.
                    playerHeroDataContainer.Data.SetMaxBuyableExtraHeroSlots(GameData.Instance.HeroData.MaxChargeHeroNum);
                    playerHeroDataContainer.Data.SetHeroRessurrection(pBuildingData.Resurrection);
                    playerHeroDataContainer.NotifyChange();
                }
            }
        }
        /// <summary>
        /// Checks only the static hero table; it does not check whether the player owns a hero of
        /// this type.
        /// </summary>
        public bool DoesHeroTypeExist(int pHeroTypeId)
        {
            return HeroBag.HeroExists(pHeroTypeId);
        }
        /// <summary>
        /// Processes building info only for the logged-in user and ignores an opponent's base.
        /// HeroBase entries place a hero on a base, and HeroAltar entries refresh the slot
        /// settings.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_BUILDINFO Received in Hero Manager!");

            MSG_RESP_BUILDINFO _MSG_RESP_BUILDINFO = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);

            
            int pBillingInfoCount = _MSG_RESP_BUILDINFO.DataLen;
            int buildingID=-1;
            int storage=-1;
            if (_MSG_RESP_BUILDINFO.UserId == AuthManager.Instance.UserID)
            {
                for (int i = 0; i < pBillingInfoCount; i++)
                {
                    buildingID = _MSG_RESP_BUILDINFO.Data[i].BuildingId;
                    if(BuildingDataBag.GetBuildingType(buildingID)==BuildingDataBag.BuildingType.HeroBase)
                    {
                        // For a HeroBase, Storage holds the server index of the hero stationed
                        // there, and the hero's HeroSiteID is set to that building entry's
                        // IndexId.
                        storage = _MSG_RESP_BUILDINFO.Data[i].Storage;
                        HeroEntity pHeroEntity = playerHeroDataContainer.Data.GetHeroInfoByID(storage);
                        if(pHeroEntity != null)
                        {
                            pHeroEntity.HeroSiteID = _MSG_RESP_BUILDINFO.Data[i].IndexId;
                            playerHeroDataContainer.Data.ModifyHeroEntity(storage, pHeroEntity );
                            // Observers are notified once per matched base, inside the loop,
                            // rather than once at the end.
                            playerHeroDataContainer.NotifyChange();
                        }
                        else
                        {
                            Logger.Log("don't find the hero entity,the hero id:",storage.ToString()," ,the hero site id:",buildingID.ToString());
                        }
                    }
                    else if(BuildingDataBag.GetBuildingType(buildingID) == BuildingDataBag.BuildingType.HeroAltar)
                    {
                        GeneralBuildingLevelData pBuildingData = GameData.Instance.BuildingData.GetBuildingLevelData(_MSG_RESP_BUILDINFO.Data[i].BuildingId,_MSG_RESP_BUILDINFO.Data[i].LevelId);
                        if(pBuildingData != null)
                        {
                            HeroAltarBuildingLevelData pAltarData = pBuildingData as HeroAltarBuildingLevelData;
                            // Returning here ends the whole handler, so building entries after an
                            // altar whose level record is not altar data are not processed.
                            if(pAltarData == null)
                                return;
                            Logger.Log(" ChargeHeroNumber:",playerDataContainer.Data.ChargeHeroNumber.ToString());
                            playerHeroDataContainer.Data.SetFreebieHeroSlotCount( pAltarData.HeroMaxNumber);
                            playerHeroDataContainer.Data.SetMaxBuyableExtraHeroSlots(GameData.Instance.HeroData.MaxChargeHeroNum);
                            playerHeroDataContainer.Data.SetHeroRessurrection(pAltarData.Resurrection);
                            playerHeroDataContainer.NotifyChange();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Hero lists are stored per side by UserId: the logged-in user's heroes go to the player
        /// list and any other user's heroes go to the opponent list.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_HEROINFO(IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_HEROINFO Received!");
            
            MSG_RESP_HEROINFO _MSG_RESP_HEROINFO = NetMsg.Cast<MSG_RESP_HEROINFO>(pMessage);
            if ( _MSG_RESP_HEROINFO.UserId ==  AuthManager.Instance.UserID  ) {
				AddHero(_MSG_RESP_HEROINFO, PlayerHeroData, playerHeroDataContainer);
            } else {
                AddHero(_MSG_RESP_HEROINFO, OpponentHeroData, opponentHeroDataContainer);
            }
        }


        /// <summary>
        /// Adds or overwrites one entity per known hero type, keyed by server index; unknown type
        /// ids are skipped without logging. The container is notified once at the end, even when
        /// nothing was added.
        /// </summary>
        private void AddHero(MSG_RESP_HEROINFO pMessage, PlayerHeroData pHeroData, DataContainer<PlayerHeroData> pHeroDataContainer )
        {
            for (int i = 0; i < pMessage.DataLen; i++ ) 
            {
                int heroId = pMessage.Data[i].HeroId;
                bool bIsValid = HeroBag.HeroExists(heroId); 
                if (bIsValid) 
                {
                    HeroEntity heroEntity = new HeroEntity();

                    heroEntity.ServerIndexId = pMessage.Data[i].IndexId;
                    heroEntity.Exp = (int)(pMessage.Data[i].Exp);
                    heroEntity.SkillExp = (int)(pMessage.Data[i].SkillExp);
                    heroEntity.TalentId = pMessage.Data[i].TalentId;
                    // The server's DeathEndTime is read as seconds from now and turned into an
                    // absolute timestamp; for example, 120 received at timestamp 1000 becomes
                    // 1120.
                    heroEntity.DeathEndTime = (long)pMessage.Data[i].DeathEndTime + Time.GetCurrentTimeStampSec();
                    heroEntity.HeroID = heroId;
                    heroEntity.Lvl = GetHeroLevel(heroEntity.HeroID, heroEntity.Exp);
                    // The lock flag is not sent by the server. It is read back from this side's
                    // local lock data by server index, so reloading the list keeps the player's
                    // locks.
                    heroEntity.Lock = pHeroData.CheckHeroLocked(heroEntity.ServerIndexId);
                    pHeroData.AddHeroEntity(heroEntity.ServerIndexId, heroEntity);
                }
            }
            pHeroDataContainer.NotifyChange();
        }
        
        /// <summary>
        /// Stores the newly hired heroes, then sends HERO_RESPONSE_CREATEHERO with the hire model
        /// and the server indices of the heroes that passed the type check.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_CREATEHERO(IMessage pMessage)
        {
            Logger.Log("######## _MSG_RESP_CREATEHERO Received!");
            
            MSG_RESP_CREATEHERO _MSG_RESP_CREATEHERO = NetMsg.Cast<MSG_RESP_CREATEHERO>(pMessage);
            
            // At most five entries are processed. A longer DataLen is cut down in the message
            // object itself.
            if (_MSG_RESP_CREATEHERO.DataLen > 5)
            {
                _MSG_RESP_CREATEHERO.DataLen = 5;
            }

            // Only indices of heroes that were actually added are collected, so the notified list
            // can be shorter than DataLen.
            List<int> heroIndices = new List<int>();
            
            for (int i = 0; i < _MSG_RESP_CREATEHERO.DataLen; i++) 
            {
                int heroId = _MSG_RESP_CREATEHERO.Data[i].HeroId;
                bool bIsValid = HeroBag.HeroExists(heroId);
                if (bIsValid) 
                {
                    HeroEntity heroEntity = new HeroEntity();

                     heroEntity.ServerIndexId = _MSG_RESP_CREATEHERO.Data[i].IndexId;
                     heroEntity.HeroID = heroId;
                     heroEntity.Exp = (int)(_MSG_RESP_CREATEHERO.Data[i].Exp);
                     heroEntity.Lvl = GetHeroLevel(heroEntity.HeroID, heroEntity.Exp);
                     heroEntity.SkillExp = (int)(_MSG_RESP_CREATEHERO.Data[i].SkillExp);
                     heroEntity.TalentId= _MSG_RESP_CREATEHERO.Data[i].TalentId;
                    heroEntity.DeathEndTime = (long)_MSG_RESP_CREATEHERO.Data[i].DeathEndTime + Time.GetCurrentTimeStampSec();
                     PlayerHeroData.AddHeroEntity(heroEntity.ServerIndexId, heroEntity);
            
                    heroIndices.Add(heroEntity.ServerIndexId);
                }
            }

            // This depends on the clamped DataLen, not on how many heroes passed the check, so
            // observers are notified even when every entry was skipped.
            if (_MSG_RESP_CREATEHERO.DataLen > 0)
                playerHeroDataContainer.NotifyChange();
            
            // Gold is the result unless Type is 3 or typeId is 4, which selects Cred. The first
            // check only assigns Gold again.
            HeroConsts.Hero_Hire_Model model = HeroConsts.Hero_Hire_Model.Gold;
            if (_MSG_RESP_CREATEHERO.Type == 1 || _MSG_RESP_CREATEHERO.typeId == 2)
            {
                model = HeroConsts.Hero_Hire_Model.Gold;
            }
           
            if (_MSG_RESP_CREATEHERO.Type == 3 || _MSG_RESP_CREATEHERO.typeId == 4)
            {
                model = HeroConsts.Hero_Hire_Model.Cred;
            }
            NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", model ,heroIndices);
        }

        private void OnMessageReceived_MSG_RESP_SETHEROBASE(IMessage pMessage)
        {
        }

        /// <summary>
        /// Removes the heroes consumed as upgrade material, updates the upgraded hero from the
        /// response, then notifies listeners, the hero list and the bindings.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_UPGRADEHERO(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_UPGRADEHERO Received!");

            MSG_RESP_UPGRADEHERO _MSG_RESP_UPGRADEHERO = NetMsg.Cast<MSG_RESP_UPGRADEHERO>(pMessage);

            // Consumed heroes are removed first, so if the upgraded hero's index were also in the
            // deletion list, the lookup below would not find it.
            for (uint i = 0; i < _MSG_RESP_UPGRADEHERO.DelHeroLen; i++)
            {
               PlayerHeroData.RemoveHeroEntity(_MSG_RESP_UPGRADEHERO.DelHeroIndexId[i]);
            }

            HeroEntity _HeroEntity = PlayerHeroData.GetHeroInfoByID((int)_MSG_RESP_UPGRADEHERO.Data.IndexId);
            if (_HeroEntity != null) {    
                HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID((int)_MSG_RESP_UPGRADEHERO.Data.IndexId);
                heroEntity.Exp = (int)_MSG_RESP_UPGRADEHERO.Data.Exp;
                heroEntity.SkillExp = (int)_MSG_RESP_UPGRADEHERO.Data.SkillExp;

                var deathEndTime = (long)_MSG_RESP_UPGRADEHERO.Data.DeathEndTime + Time.GetCurrentTimeStampSec();     
                var currentDeathEndTime = heroEntity.DeathEndTime;     
                // The later of the received and the stored death end time is kept, so this
                // response never shortens a death timer already held locally.
                heroEntity.DeathEndTime = Math.Max( deathEndTime, currentDeathEndTime );
                
                heroEntity.HeroID = (int)_MSG_RESP_UPGRADEHERO.Data.HeroId;
                // The level is recomputed after HeroID is replaced, because the level cap depends
                // on the hero type.
                heroEntity.Lvl = GetHeroLevel(heroEntity.HeroID, heroEntity.Exp);

                
            }
            // Sent whether or not the upgraded hero was found; listeners get its index, the full
            // deletion array and the count of valid entries.
            NotificationCenter.Instance.Notify<int, int[], int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_CONSUME_HERO", (int)_MSG_RESP_UPGRADEHERO.Data.IndexId, _MSG_RESP_UPGRADEHERO.DelHeroIndexId, (int)_MSG_RESP_UPGRADEHERO.DelHeroLen);
            playerHeroDataContainer.NotifyChange();
            // Bindings are refreshed after hero changes so that data derived from the heroes stays
            // in line with the edited hero list.
            playerBuildingBindHeroesDataContainer.Data.Refresh( );
            playerBuildingBindHeroesDataContainer.NotifyChange();
        }
        
        /// <summary>
        /// A star upgrade is stored as a new hero type id on the same server index; level and
        /// experience are left unchanged.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_UPGRADEHEROSTAR(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_UPGRADEHEROSTAR Received!");

            MSG_RESP_UPGRADEHEROSTAR _MSG_RESP_UPGRADEHEROSTAR = NetMsg.Cast<MSG_RESP_UPGRADEHEROSTAR>(pMessage);
            HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID(_MSG_RESP_UPGRADEHEROSTAR.HeroIndexId);
            if(heroEntity != null)
            {
                heroEntity.HeroID = _MSG_RESP_UPGRADEHEROSTAR.HeroId;
                PlayerHeroData.ModifyHeroEntity(heroEntity.ServerIndexId, heroEntity);
            }
            
            playerHeroDataContainer.NotifyChange();
        }
        
        /// <summary>
        /// Adds the hero received for hero chips at level 1 with 0 experience, then reports it
        /// through the same create-hero notification as a hire, using the Coin model. The hero
        /// table check used for hires is not applied here.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_EXCHANGEHEROCHIP(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_EXCHANGEHEROCHIP Received!");

            MSG_RESP_EXCHANGEHEROCHIP _MSG_RESP_EXCHANGEHEROCHIP = NetMsg.Cast<MSG_RESP_EXCHANGEHEROCHIP>(pMessage);

            HeroEntity heroEntity = new HeroEntity();
            heroEntity.ServerIndexId = (int)(_MSG_RESP_EXCHANGEHEROCHIP.HeroIndexId);
            heroEntity.HeroID = (int)(_MSG_RESP_EXCHANGEHEROCHIP.HeroId);
            heroEntity.Lvl = 1;
            heroEntity.Exp = 0;
            heroEntity.TalentId = (UInt16)(_MSG_RESP_EXCHANGEHEROCHIP.TalentId);

            PlayerHeroData.AddHeroEntity(heroEntity.ServerIndexId, heroEntity);
            
            playerHeroDataContainer.NotifyChange();

            List<int> newHeroIndex = new List<int>();
            newHeroIndex.Add(heroEntity.ServerIndexId);
            HeroConsts.Hero_Hire_Model model = HeroConsts.Hero_Hire_Model.Coin;
            NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, List<int>>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CREATEHERO", model, newHeroIndex);
        }

        /// <summary>
        /// Adds the delta and clamps the result at 0; for example, 2 plus -5 gives 0.
        /// </summary>
        void ModifyUnlockedHeroGridNum(int value)
        {
            UnlockedHeroGridNum = UnlockedHeroGridNum + value;
            if(UnlockedHeroGridNum < 0)
                UnlockedHeroGridNum = 0;
        }
        /// <summary>
        /// Copies the server's purchased slot count into the player record, then passes
        /// ChargeHeroNum minus the local count to ModifyUnlockedHeroGridNum. The net effect sets
        /// the local count to ChargeHeroNum: with a local count of 2 and ChargeHeroNum 5, the delta
        /// is 3 and the result is 5.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_ADDHEROGRID(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_ADDHEROGRID Received!");

            MSG_RESP_ADDHEROGRID _MSG_RESP_ADDHEROGRID = NetMsg.Cast<MSG_RESP_ADDHEROGRID>(pMessage);
            playerDataContainer.Data.ChargeHeroNumber = _MSG_RESP_ADDHEROGRID.ChargeHeroNum;
            playerDataContainer.NotifyChange();
            ModifyUnlockedHeroGridNum(_MSG_RESP_ADDHEROGRID.ChargeHeroNum-UnlockedHeroGridNum);
        }
        
        /// <summary>
        /// Type 1 stores the rolled talent on the hero and sends the confirm response. Any other
        /// type only forwards the rolled talent in the reroll response and leaves stored data
        /// unchanged.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_REFRESHHEROTALENT2(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_REFRESHHEROTALENT2 Received!");

            MSG_RESP_REFRESHHEROTALENT2 _MSG_RESP_REFRESHHEROTALENT2 = NetMsg.Cast<MSG_RESP_REFRESHHEROTALENT2>(pMessage);
            if(_MSG_RESP_REFRESHHEROTALENT2.Type ==1)
            {
                // The hero must already be stored under this index, because the result is used
                // without a null check.
                HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID(_MSG_RESP_REFRESHHEROTALENT2.HeroIndexId);
                heroEntity.TalentId = _MSG_RESP_REFRESHHEROTALENT2.TalentId;
                PlayerHeroData.ModifyHeroEntity(_MSG_RESP_REFRESHHEROTALENT2.HeroIndexId, heroEntity);
                playerHeroDataContainer.NotifyChange();
                NotificationCenter.Instance.Notify<int,int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESPONSE_CONFIRM_REROLL_TALENT", _MSG_RESP_REFRESHHEROTALENT2.Type, _MSG_RESP_REFRESHHEROTALENT2.HeroIndexId, (int)_MSG_RESP_REFRESHHEROTALENT2.TalentId);
            }
            else
            {
                NotificationCenter.Instance.Notify<int,int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_RESONSE_REROLL_TALENT", _MSG_RESP_REFRESHHEROTALENT2.Type, _MSG_RESP_REFRESHHEROTALENT2.HeroIndexId, (int)_MSG_RESP_REFRESHHEROTALENT2.TalentId);
            }
        }
        /// <summary>
        /// Adds a hero received from the server as a fresh level 1 entity with 0 experience. An
        /// unknown type id is ignored and nobody is notified.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_TAKEHERO(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_TAKEHERO Received!");
            
            MSG_RESP_TAKEHERO _MSG_RESP_TAKEHERO = NetMsg.Cast<MSG_RESP_TAKEHERO>(pMessage);
            
            int heroId = _MSG_RESP_TAKEHERO.HeroId;
            bool bIsValid = HeroBag.HeroExists(heroId);
            if (bIsValid) 
            {
                HeroEntity heroEntity = new HeroEntity();
                
                heroEntity.ServerIndexId = _MSG_RESP_TAKEHERO.HeroIndexId;
                heroEntity.HeroID = heroId;
                heroEntity.TalentId = (UInt16)(_MSG_RESP_TAKEHERO.TalentId);
                heroEntity.Lvl=1;
                heroEntity.Exp=0;
                PlayerHeroData.AddHeroEntity(heroEntity.ServerIndexId, heroEntity);
                     
                playerHeroDataContainer.NotifyChange();
            }
        }

        private void OnMessageReceived_MSG_RESP_RELIVEHERO(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_RELIVEHERO Received!");
  
            MSG_RESP_RELIVEHERO _MSG_RESP_RELIVEHERO = NetMsg.Cast<MSG_RESP_RELIVEHERO>(pMessage);

            ReviveHero(_MSG_RESP_RELIVEHERO.HeroIndexId);

        }

       private void OnHeroRevived(int pHeroServerIndexId)
        {
            ReviveHero(pHeroServerIndexId);
        }

        /// <summary>
        /// Clearing DeathEndTime to 0 marks the hero as no longer waiting to revive. The hero must
        /// already exist under this index, because the lookup result is used directly.
        /// </summary>
        private void ReviveHero(int pHeroServerIndexId)
        {
            HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID(pHeroServerIndexId );
            heroEntity.DeathEndTime = 0;
            PlayerHeroData.ModifyHeroEntity(pHeroServerIndexId, heroEntity);
            playerHeroDataContainer.NotifyChange();
        }
        
        /// <summary>
        /// Battle experience is applied only when the battle reported experience and at least one
        /// hero took part. Each hero entry with positive experience is updated.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_FINISHBATTLE(IMessage pMessage)
        {
            MSG_RESP_FINISHBATTLE pMsg = NetMsg.Cast<MSG_RESP_FINISHBATTLE>(pMessage);
            Logger.Log("######## OnMessageReceived_MSG_RESP_FINISHBATTLE Received!"+
                       "pMsg.HeroExp "+pMsg.HeroExp+"LAYHEROLEN:"+pMsg.LayHeroLen);
            if(pMsg.HeroExp >0 && pMsg.LayHeroLen>0)
            {
                for(int i=0;i<pMsg.LayHeroLen;i++)
                {
                    if(pMsg.LayHeroExp[i]>0)
                    {
                        HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID(pMsg.LayHeroIndexId[i]);
                        if(heroEntity != null)
                        {
                            // The received value is assigned, not added, so it is the hero's new
                            // experience total.
                            heroEntity.Exp = (int)pMsg.LayHeroExp[i];
                            heroEntity.Lvl = GetHeroLevel( heroEntity.HeroID , heroEntity.Exp);
                            PlayerHeroData.ModifyHeroEntity(heroEntity.ServerIndexId, heroEntity);
                        }
                    }
                }
                // The hero list and bindings are notified once after the loop, and only when the
                // guard above passed.
                playerHeroDataContainer.NotifyChange();
                playerBuildingBindHeroesDataContainer.Data.Refresh();
                playerBuildingBindHeroesDataContainer.NotifyChange();
            }
            
        }
        /// <summary>
        /// Same update as the battle result but without the guard, so observers are notified even
        /// when no listed hero was found.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_MONSTER_REWARD_HERO_EXP(IMessage pMessage)
        {
            MSG_RESP_MONSTER_REWARD_HERO_EXP pMsg = NetMsg.Cast<MSG_RESP_MONSTER_REWARD_HERO_EXP>(pMessage);
            for(int i=0;i<pMsg.DataLen;i++)
            {
                HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID(pMsg.Data[i].HeroIndexId);
                if(heroEntity != null)
                {
                    heroEntity.Exp = pMsg.Data[i].Exp;
                    heroEntity.Lvl = GetHeroLevel( heroEntity.HeroID , heroEntity.Exp);
                    PlayerHeroData.ModifyHeroEntity(heroEntity.ServerIndexId, heroEntity);
                }
            }
            playerHeroDataContainer.NotifyChange();
            playerBuildingBindHeroesDataContainer.Data.Refresh();
            playerBuildingBindHeroesDataContainer.NotifyChange();
        }
        /// <summary>
        /// Routes binding updates the same way as hero lists: the logged-in user's bindings go to
        /// the player side and any other user's go to the opponent side.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_BUILDINGBINDHERO(IMessage pMessage)
        {
            Logger.Log("######## MSG_RESP_BUILDINGBINDHERO Received!");
            
            
            MSG_RESP_BUILDINGBINDHERO _MSG_RESP_BUILDINGBINDHERO = NetMsg.Cast<MSG_RESP_BUILDINGBINDHERO>(pMessage);

            //如果是自己, 就直接修改
            if ( _MSG_RESP_BUILDINGBINDHERO.UserId == AuthManager.Instance.UserID  ) {
                BuildingBindHero(_MSG_RESP_BUILDINGBINDHERO, playerBuildingBindHeroesData, playerBuildingBindHeroesDataContainer, PlayerHeroData, playerHeroDataContainer);
            } else {
                BuildingBindHero(_MSG_RESP_BUILDINGBINDHERO, opponentBuildingBindHeroesData, opponentBuildingBindHeroesDataContainer, OpponentHeroData, opponentHeroDataContainer);
            }
        }
        
        /// <summary>
        /// For each building entry, the heroes bound to it before are unbound, the heroes in the
        /// message are bound, and the building's entry is replaced. A hero listed in both the old
        /// and new binding ends up bound because unbinding runs first. A previous binding record
        /// must exist for the building.
        /// </summary>
        private void BuildingBindHero(MSG_RESP_BUILDINGBINDHERO pMessage, BuildingBindHeroesData pHeroBindings, DataContainer<BuildingBindHeroesData> pHeroBindingsContainer, PlayerHeroData pHeroData, DataContainer<PlayerHeroData> pHeroDataContainer)
        {
            for (uint i = 0; i < pMessage.DataLen; i++)
            {
                 MSG_BUILDINGBINDHERO BuildingBindHero = pMessage.Data[i];
                MSG_BUILDINGBINDHERO oldBuildingBindHero = pHeroBindings.GetBuildingBindHeroInfoByID(BuildingBindHero.BuildingIndexId);

                //将自己原来的双向关系解除
                for(int j=0; j < oldBuildingBindHero.HeroLen; j++ )
                {
                    HeroEntity heroEntity = pHeroData.GetHeroInfoByID( oldBuildingBindHero.HeroIndexId[j]);
                    if(heroEntity != null)
                    {
                        heroEntity.HeroTowerID = 0;//解绑建筑,设为0, 表示未绑定
                        pHeroData.ModifyHeroEntity(heroEntity.ServerIndexId, heroEntity );
                    }
                }

                //将双向关系建立
                for(uint j = 0; j<BuildingBindHero.HeroLen; j++)
                {
                    HeroEntity heroEntity = pHeroData.GetHeroInfoByID(BuildingBindHero.HeroIndexId[j]);
                    // The building index is stored as a ushort, so it is kept in 16 bits; for
                    // example, 70000 would be stored as 4464.
                    heroEntity.HeroTowerID = (ushort)BuildingBindHero.BuildingIndexId;
                    pHeroData.ModifyHeroEntity(BuildingBindHero.HeroIndexId[j], heroEntity );
                    
                }

                // The new record replaces the old one only after both loops have run, because the
                // unbinding loop reads the old record.
                pHeroBindings.ModifyBuildingBindHero(BuildingBindHero.BuildingIndexId, BuildingBindHero);
            }
            // Both containers are notified once after all entries, so observers see bindings and
            // heroes change together.
            pHeroDataContainer.NotifyChange();
            pHeroBindingsContainer.NotifyChange();
        }

        #endregion
        
        #region Send Messages        
        /// <summary>
        /// Gold sends a create request of type 0 with the requested count. Cred sends type 1 with a
        /// count of exactly 1, whatever num is. Coin sends a chip exchange for nExchangeHeroId. Any
        /// other model sends nothing.
        /// </summary>
        public void RequestCreateHero(HeroConsts.Hero_Hire_Model iModel, int num, int nExchangeHeroId)
        {
            Logger.Log(" ### RequestCreateHero:Model:"+ iModel.ToString());
            
            switch (iModel)
            {
                case HeroConsts.Hero_Hire_Model.Gold:
            CreateHeroByCredit(num);
                    break;
                case HeroConsts.Hero_Hire_Model.Cred:
                    CreateHeroByHonor(1);
                    break;
                case HeroConsts.Hero_Hire_Model.Coin:
                    ExchangeHeroChip(nExchangeHeroId);
                    break;
            }
       }

        public void CreateHeroByCredit(int num)
        {
            RequestCreateHero(0,num);
        }
        
        public void CreateHeroByHonor(int num)
        {
            RequestCreateHero(1, num);
        }
        
        public void ExchangeHeroChip(int heroId)
        {  
            RequestExchangeHeroChip(heroId);
        }

        public void RequestHeroInfo()
        {
            MSG_REQUEST_HEROINFO pMessage = MsgFactory.Create<MSG_REQUEST_HEROINFO>();
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }
        
        /// <summary>
        /// Num is cast to a byte, so in an unchecked context 300 would be sent as 44.
        /// </summary>
        public void RequestCreateHero(int type, int num)
        {
            MSG_REQUEST_CREATEHERO pMessage = MsgFactory.Create<MSG_REQUEST_CREATEHERO>();
            
            pMessage.Type = type;
            pMessage.Num = (byte)num;

            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }
        
        public void RequestExchangeHeroChip(int heroId)
        {
            MSG_REQUEST_EXCHANGEHEROCHIP pMessage = MsgFactory.Create<MSG_REQUEST_EXCHANGEHEROCHIP>();
            pMessage.HeroId = heroId;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        public void RequestSetHeroBase(int buildId, int heroId)
        {
            MSG_REQUEST_SETHEROBASE pMessage = MsgFactory.Create<MSG_REQUEST_SETHEROBASE>();
            pMessage.BuildingIndexId= buildId;
            pMessage.HeroIndexId = heroId;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }
        
        /// <summary>
        /// Sends the same message with -1 as the hero index for the building.
        /// </summary>
        public void RequestSetHeroBaseCancel(int buildId)
        {
            RequestSetHeroBase(buildId, -1);
        }

        /// <summary>
        /// Always copies five slots from consumedHeroIndexId, so the array must hold at least five
        /// entries; DelHeroLen tells the server how many of them are real.
        /// </summary>
        public void RequestUpgradeHero(HeroManagerNotification.HeroMeal pMeal)
        {
            MSG_REQUEST_UPGRADEHERO pMessage = MsgFactory.Create<MSG_REQUEST_UPGRADEHERO>();
            for (int i = 0; i < 5;i ++ ) 
            {
                pMessage.DelHeroIndexId[i] = pMeal.consumedHeroIndexId[i];
            }
            pMessage.HeroIndexId = pMeal.consumingHeroIndexId;
            pMessage.DelHeroLen = (uint)pMeal.consumedHeroCount;

            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        
        /// <summary>
        /// A star upgrade sends no material heroes, so all five deletion slots are zeroed and the
        /// length is 0.
        /// </summary>
        public void RequestUpgradeHeroStar(int heroId)
        {
            MSG_REQUEST_UPGRADEHEROSTAR pMessage = MsgFactory.Create<MSG_REQUEST_UPGRADEHEROSTAR>();
            pMessage.HeroIndexId = heroId;
            for (int i = 0; i < 5; i++) 
            {
                pMessage.DelHeroIndexId[i] = 0;   
            }
            pMessage.DelHeroLen = 0;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }
        /// <summary>
        /// Does not send when the purchased count has already reached the hero table's
        /// MaxChargeHeroNum.
        /// </summary>
        public void RequestAddHeroGrid()
        {
            if(playerDataContainer.Data.ChargeHeroNumber>=HeroBag.MaxChargeHeroNum)
                return;
            MSG_REQUEST_ADDHEROGRID pMessage = MsgFactory.Create<MSG_REQUEST_ADDHEROGRID>();
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        /// <summary>
        /// True when the total slot count is at least pNumber; with 6 slots, asking for 6 gives
        /// true and asking for 7 gives false.
        /// </summary>
        bool CheckHeroGridNumber(int pNumber)
        {
            if(GetHeroGridNumber() < pNumber)
                return false;
            return true;
        }
        
        /// <summary>
        /// Local only: updates the lock table and notifies observers. AddHero later reads this
        /// table back.
        /// </summary>
        public void RequestLockHero(int heroID, bool bIsLock)
        {
            playerHeroDataContainer.Data.SetHeroLockedInformation(heroID, bIsLock);
            playerHeroDataContainer.NotifyChange();
        }

        public void RequestRefreshHeroTalent(int heroID, int nType)
        {
            Logger.Log("hero will request refresh hero talent:"+heroID+"type:"+nType);
            MSG_REQUEST_REFRESHHEROTALENT2 pMessage = MsgFactory.Create<MSG_REQUEST_REFRESHHEROTALENT2>();
            pMessage.HeroIndexId = heroID;
            pMessage.Type = nType;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }

        public void RequestReviveHero(int heroID)
        {
            MSG_REQUEST_RELIVEHERO pMessage = MsgFactory.Create<MSG_REQUEST_RELIVEHERO>();
            pMessage.HeroIndexId = heroID;
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }
        
          /// <summary>
          /// Casts the building index to UInt16 and each hero index to Byte, so hero indices above
          /// 255 wrap. bindHeroId must hold at least bindNum entries.
          /// </summary>
          public void RequestBuildingBindHero(int buildingIndexId,int[] bindHeroId,int bindNum)
        {
              Logger.Log("RequestBuildingBindHero-----BuildingIndexID"+ buildingIndexId+ " bind number:" + bindNum);
              MSG_REQUEST_BUILDINGBINDHERO pMessage = MsgFactory.Create<MSG_REQUEST_BUILDINGBINDHERO>();
            pMessage.Data.BuildingIndexId = (UInt16)buildingIndexId;
            pMessage.Data.HeroLen = (Byte)bindNum;
              for (int i = 0; i < bindNum; i++) 
            {
                pMessage.Data.HeroIndexId[i] = (Byte)bindHeroId[i];
                  Logger.Log("heroid:"+pMessage.Data.HeroIndexId[i]);
            }
            
            ZenriTiaServerConnection.Instance.SendMessage(pMessage);
        }
        #endregion
        
        #region Listeners

        /// <summary>
        /// Only logs details when the created entity is a hero base building; no data is changed.
        /// </summary>
        private void BuildingCreatedEventHandler(object pSender, BuildingManagerEventArgs pEventArgs)
        {
            PlayerHeroBaseBuildingEntity heroBaseBuilding = pEventArgs.Entity as PlayerHeroBaseBuildingEntity;

            if (heroBaseBuilding != null && BuildingDataBag.GetBuildingType(heroBaseBuilding.IndexId) == BuildingDataBag.BuildingType.HeroBase)
            {
                Logger.Log("----> BaseBuildingData added with ID " + heroBaseBuilding.IndexId + "buildingID:"+heroBaseBuilding.IndexId+" herostorage:"+heroBaseBuilding.BuildingHeroStorage);
            }
        }
        #endregion      

        /// <summary>
        /// Free slots from the altar level plus purchased slots; for example, an altar giving 4
        /// slots with 2 purchased gives 6.
        /// </summary>
        public int GetHeroGridNumber()
        {
            return PlayerHeroData.GetFreebieHeroSlotCount() + playerDataContainer.Data.ChargeHeroNumber;
        }
        
        /// <summary>
        /// Returns -1 when no hero is stored under this server index, otherwise the hero's type id.
        /// </summary>
        public int GetHeroIDByIndex(int pHeroIndex)
        {
            int iHeroId = -1;
            HeroEntity heroEntity = PlayerHeroData.GetHeroInfoByID(pHeroIndex);
            if(heroEntity==null)
            {
                return iHeroId;
            }
            iHeroId = heroEntity.HeroID; 
            return iHeroId;
        }

        /// <summary>
        /// Starts at level 1 and adds one for each level table row from row 1 on whose experience
        /// threshold is at or below pExperience. For example, with thresholds 100, 300 and 600 in
        /// rows 1 to 3, experience 350 gives level 3. The result is then capped at the hero type's
        /// MaxLvl. A hero type id missing from the table returns 0.
        /// </summary>
        public int GetHeroLevel(int pHeroID, int pExperience)
        {
            int iHeroLevel = 1;
            HeroData pHeroData = GameData.Instance.HeroData.GetHeroData(pHeroID);
			if (pHeroData != null)
			{
				int nCount = GameData.Instance.HeroLevelsData.GetHeroLevelsCount();
				for (int i = 1; i < nCount; ++i)
				{
					if (pExperience >= GameData.Instance.HeroLevelsData.GetHeroLevelsData(i).Exp)
						iHeroLevel += 1;
				}
				return Math.Min(pHeroData.MaxLvl, iHeroLevel);
			}
			return 0;
        }

        public int GetSkillIDByMarkAndLevel(int nMark, int nLevel)
        {
            return GameData.Instance.HeroSkillData.GetSkillIDByMarkAndLevel(nMark, nLevel);
        }

        /// <summary>
        /// Looks up the player's hero by the base building id given; opponent heroes are not
        /// searched.
        /// </summary>
        public HeroEntity getHeroEntityByHeroBaseId(int nBuildingId)
        {  
            return playerHeroDataContainer.Data.GetHeroInfoByHeroBaseId(nBuildingId);
        }

        /// <summary>
        /// Resets only the player's heroes, bindings and local purchased slot count; the opponent
        /// containers keep their data.
        /// </summary>
        public void Clear()
        {
            playerHeroDataContainer.Data.Clear();
            playerHeroDataContainer.NotifyChange();

            playerBuildingBindHeroesData.Clear();
            playerBuildingBindHeroesDataContainer.NotifyChange();
            UnlockedHeroGridNum = 0;
        }
        
        /// <summary>
        /// Stores the hero under its ServerIndexId, so a hero already stored under the same index
        /// is replaced.
        /// </summary>
        public void AddPlayerHero(HeroEntity pHero) 
        {
            playerHeroDataContainer.Data.AddHeroEntity(pHero.ServerIndexId, pHero);
            playerHeroDataContainer.NotifyChange();
        }

        /// <summary>
        /// Removes by the entity's ServerIndexId and notifies observers.
        /// </summary>
        public void RemovePlayerHero(HeroEntity pHero)
        {
            playerHeroDataContainer.Data.RemoveHeroEntity(pHero.ServerIndexId);
            playerHeroDataContainer.NotifyChange();
        }

    }
}
