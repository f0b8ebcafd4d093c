/*
 * Runs a single-player mission battle from the first request to the final result.
 * PrepareForMission asks the server for a stage, and the stage building, soldier and hero
 * responses fill the battleController. The stage info response starts a coroutine that waits for
 * loading and the scene, then starts the battle and a preparation countdown. Preparation ends when
 * its timer elapses or when the ground is first touched. From then on, kills, deployments,
 * destroyed buildings and stolen resources are reported to the server as they happen. A finish
 * trigger leads once to a finish request, and the server's reply fills a BattleResultData, may
 * save a replay, updates mission progress and broadcasts the result after a delay.
 */
namespace JALVEDOR.ZenriTia.Mission
{
    using UnityEngine;

    using System;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;

    using JALVEDOR.ZenriTia.Data;
    using JALVEDOR.DC;
    using JALVEDOR.GameContext;
    using JALVEDOR.NC;
    using JALVEDOR.Network;
    using JALVEDOR.Timers;
    using JALVEDOR.Util;

    using JALVEDOR.ZenriTia.SharedData;

    using JALVEDOR.ZenriTia.Battle;
    using JALVEDOR.ZenriTia.Network;
    using JALVEDOR.ZenriTia.Network.Messages;
    using JALVEDOR.ZenriTia.Replay;

    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.Magic;

    public class MissionBattleManager : BattleManager
    {
        /// <summary>
        /// Phases run in this order: Initialized after construction, Preparing once the base is set
        /// up, Battling when preparation ends, and Finished when the server's finish response
        /// arrives; no code here moves the state backwards.
        /// </summary>
        public enum InternalState
        {
            Initialized,
            Preparing,
            Battling,
            Finished
        }

        /// <summary>
        /// Both durations are added to a seconds timestamp from GetCurrentTimeStampSec, and the
        /// preparation value also sizes battlePreparationTimer.
        /// </summary>
        public const int MISSION_PREPARATION_DURATION = 30;
        /// <summary>
        /// Counted from battleBeginTimestamp, which is set when preparation opens, so the 240
        /// seconds include preparation. Opening at 1000 gives a battle deadline of 1240, even if a
        /// touch ended preparation early at 1005.
        /// </summary>
        public const int MISSION_BATTLE_TOTAL_DURATION = 240;


        /// <summary>
        /// The replay file sits in Unity's temporary cache folder and is written only when Init
        /// enabled recording.
        /// </summary>
        public static readonly string MISSION_REPLAY_FILENAME = Path.Combine(Application.temporaryCachePath, "mission_replay.dat");


        // Mission Events
        public event Action<int> MissionInitialized;



        //----------------------------------------------------------------------
        // Members
        //----------------------------------------------------------------------
        protected InternalState state;

        /// <summary>
        /// Stored by PrepareForMission and handed to MissionManager together with the win flag when
        /// the finish response arrives.
        /// </summary>
        protected int missonID;

        /// <summary>
        /// Seconds timestamp taken when preparation opens; both broadcast deadlines are offsets
        /// from it.
        /// </summary>
        protected int battleBeginTimestamp;
        /// <summary>
        /// Created stopped in the constructor and started only at the end of
        /// WaitForBattleBaseSetup.
        /// </summary>
        protected Timer battlePreparationTimer;

        /// <summary>
        /// Either a BattleRecorder or a DummyBattleRecorder, chosen in Init; the same instance is
        /// passed to the BattleController.
        /// </summary>
        protected AbstractBattleRecorder battleRecorder;
        protected bool shouldRecordBattle;
        /// <summary>
        /// Set on the first finish request and never cleared, so at most one finish message is sent
        /// per manager.
        /// </summary>
        private bool finishRequested;



        public BattleGroundInputController InputController { get; protected set; }
        public PlayerAttackingArmyManager PlayerAttackingArmyManager { get; protected set; }

        /// <summary>
        /// Set from outside this class; WaitForBattleBaseSetup will not start the battle until it
        /// becomes true.
        /// </summary>
        public bool IsSceneLoaded { get; set; }


        //----------------------------------------------------------------------
        // Constructors
        //----------------------------------------------------------------------
        public MissionBattleManager(GameObject pParent)
              : base(pParent, true)
        {
            IsSceneLoaded = false;
            // battleController is read here, so it must already exist when this body runs; this
            // class creates it in Init.
            InputController = new BattleGroundInputController(battleController.GroundGrid);
            InputController.GroundTouchedEvent += OnGroundTouched;


            // A lost connection ends the battle locally, without waiting for a finish response
            // from the server.
            NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);


            // These five handlers are registered for the game connection state, and each one is
            // unregistered in Dispose. The building, soldier, hero and info responses answer the
            // request sent by PrepareForMission.
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_BUILDING>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_BUILDING, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_SOLDIER>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_SOLDIER, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_HERO>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_HERO, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_INFO>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_INFO, ZenriTiaServerConnection.StateGame);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE, ZenriTiaServerConnection.StateGame);

            // This listener is removed on the first finish request as well as in Dispose.
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH", OnMissionBattleFinishRequest);


            NotificationCenter.Instance.AddListener<int>("HERO_REVIVED_BY_MAGIC", OnHeroRevivedByMagic);


            // Created through a virtual factory so a subclass can supply its own army manager;
            // because it is called in this constructor, an override runs before the subclass
            // constructor body.
            PlayerAttackingArmyManager = GetAttackingArmyManager(battleController);
            PlayerAttackingArmyManager.Initialize();


            // Subscribing to battle events
            battleController.MobileUnitManager.AttackingSoldierKilled += AttackingSoldierKilledEventHandler;
            // Kill events from both sides become loss reports sent to the server; every
            // subscription here has a matching removal in Dispose.
            battleController.MobileUnitManager.DefendingSoldierKilled += DefendingSoldierKilledEventHandler;
            battleController.MobileUnitManager.AttackingHeroKilled += AttackingHeroKilledEventHandler;
            battleController.MobileUnitManager.DefendingHeroKilled += DefendingHeroKilledEventHandler;

            battleController.MobileUnitManager.HeroSpawned += LayHeroEventHandler;
            battleController.MagicManager.MagicDeployed += LayMagicEventHandler;

            battleController.BuildingManager.BuildingDestroyed += BuildingDestroyedEventHandler;

            // Either of these two events can end the mission through OnMissionBattleFinishRequest.
            battleController.MobileUnitManager.AllAttackingArmyKilled += AllDeployedAttackingArmyKilled;
            battleController.BuildingManager.AllBuildingsDestroyed += AllBuildingsDestroyedEventHandler;

            battleController.BuildingManager.ResourcesWereStolen += ResourceStolenEventHandler;

            // Stopped at once so the countdown does not run while the stage is still loading; it
            // starts when preparation opens.
            battlePreparationTimer = new Timer(MISSION_PREPARATION_DURATION);
            battlePreparationTimer.Stop();
            battlePreparationTimer.Elapsed += OnPreparationHasFinished;


            state = InternalState.Initialized;
        }


        /// <summary>
        /// Builds the recorder and the BattleController before anything else uses them; recording
        /// is on only when the ReplaySettingsData debug entry asks for a mission replay file.
        /// </summary>
        protected override void Init(GameObject pParent)
        {
            ReplaySettingsData replayData = DataCenter.Instance.GetData<ReplaySettingsData>(ReplaySettingsData.DEBUG_REPLAY).Data;
            shouldRecordBattle = replayData.ShouldSaveMissionReplayFile;

            if (shouldRecordBattle)
            {
                battleRecorder = new BattleRecorder();
            }
            else
            {
                // The dummy recorder means battleController always receives a recorder, even when
                // nothing is to be saved.
                battleRecorder = new DummyBattleRecorder();
            }

            battleController = new BattleController(pParent, battleRecorder);
            battleController.ConstructInitialize();

            InitCheckBattleTime();
        }

        public InternalState GetState()
        {
            return state;
        }

        /// <summary>
        /// Factory hook that TutorialBattleManager overrides; it is called once, from the
        /// constructor.
        /// </summary>
        protected virtual PlayerAttackingArmyManager GetAttackingArmyManager(BattleController pBattleController)
        {
            return new PlayerAttackingArmyManager(pBattleController);
        }

        /// <summary>
        /// Removes every listener, network delegate and event subscription added in the constructor
        /// or during setup, hides the defend area, and disposes the timer, input controller and
        /// army manager before the base disposes. A skipped removal would leave those singletons
        /// and events still calling into this manager.
        /// </summary>
        public override void Dispose()
        {
            NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);

            NotificationCenter.Instance.RemoveListener<int>("HERO_REVIVED_BY_MAGIC", OnHeroRevivedByMagic);

            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_BUILDING>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_BUILDING);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_SOLDIER>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_SOLDIER);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_HERO>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_HERO);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MISSIONSTAGE_INFO>(OnMessageReceived_MSG_RESP_MISSIONSTAGE_INFO);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE>(OnMessageReceived_MSG_RESP_FINISHBATTLE);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH", OnMissionBattleFinishRequest);



            InputController.GroundTouchedEvent -= OnGroundTouched;
            InputController.Dispose();


            battleController.MobileUnitManager.AttackingSoldierKilled -= AttackingSoldierKilledEventHandler;
            battleController.MobileUnitManager.DefendingSoldierKilled -= DefendingSoldierKilledEventHandler;
            battleController.MobileUnitManager.AttackingHeroKilled -= AttackingHeroKilledEventHandler;
            battleController.MobileUnitManager.DefendingHeroKilled -= DefendingHeroKilledEventHandler;

            battleController.MobileUnitManager.HeroSpawned -= LayHeroEventHandler;
            battleController.MagicManager.MagicDeployed -= LayMagicEventHandler;

            battleController.BuildingManager.BuildingDestroyed -= BuildingDestroyedEventHandler;


            battleController.MobileUnitManager.AllAttackingArmyKilled -= AllDeployedAttackingArmyKilled;
            battleController.BuildingManager.AllBuildingsDestroyed -= AllBuildingsDestroyedEventHandler;


            battleController.BuildingManager.ResourcesWereStolen -= ResourceStolenEventHandler;


            battleController.BuildingManager.ShowDefendArea(false);

            battlePreparationTimer.Elapsed -= OnPreparationHasFinished;
            battlePreparationTimer.Dispose();

            PlayerAttackingArmyManager.Dispose();

            // Unsubcribing the battle from the update event
            MonoBehaviourUtility.Instance.OnUpdateEvent -= UpdateBattleController;
            base.Dispose();
        }

        /// <summary>
        /// Destroying every building ends the mission at once.
        /// </summary>
        protected void AllBuildingsDestroyedEventHandler()
        {
            OnMissionBattleFinishRequest();
        }

        /// <summary>
        /// When all deployed attackers are dead, the mission ends only if
        /// PlayerAttackingArmyManager reports no attackers left; otherwise the battle continues.
        /// </summary>
        protected void AllDeployedAttackingArmyKilled()
        {
            if (!PlayerAttackingArmyManager.HasAttackers())
            {
                OnMissionBattleFinishRequest();
            }
        }


        //----------------------------------------------------------------------
        // Touch Input Handler
        //----------------------------------------------------------------------
        public void UpdateGroundCollider(GroundCollider pGroundCollider)
        {
            InputController.UpdateGroundCollider(pGroundCollider);
        }


        /// <summary>
        /// While preparing, the first touch ends preparation at once by calling the timer handler
        /// directly with the timer, so the timer gets stopped. That same touch is then still passed
        /// to the army manager. Touches in any other state go straight to the army manager.
        /// </summary>
        protected void OnGroundTouched(Point2D pPoint)
        {
            if (state == InternalState.Preparing)
            {
                OnPreparationHasFinished(battlePreparationTimer);
            }

            PlayerAttackingArmyManager.GroundGridTouchedEventHandler(pPoint);
        }


        /// <summary>
        /// Starts setup: the id is kept for the later progress update and sent to the server, whose
        /// stage responses build the defending base.
        /// </summary>
        public void PrepareForMission(int pMissionId)
        {
            MSG_REQUEST_MISSIONSTAGE_INFO missionInfoReq = MsgFactory.Create<MSG_REQUEST_MISSIONSTAGE_INFO>();

            missonID = pMissionId;
            missionInfoReq.MissionStageId = pMissionId;

            ZenriTiaServerConnection.Instance.SendMessage(missionInfoReq);
        }

        /// <summary>
        /// Runs either from the timer's Elapsed event or from the first ground touch. Stopping the
        /// timer first means it cannot fire again after a touch has already ended preparation.
        /// </summary>
        protected void OnPreparationHasFinished(Timer pTimer)
        {
            pTimer.Stop();

            state = InternalState.Battling;

            // Tells the server the fight has begun, then hides the defend area that was shown
            // during preparation.
            MSG_REQUEST_BEGINBATTLE beginBattleReq = MsgFactory.Create<MSG_REQUEST_BEGINBATTLE>();
            ZenriTiaServerConnection.Instance.SendMessage(beginBattleReq);

            battleController.BuildingManager.ShowDefendArea(false);


            // The broadcast value is the battle deadline: battleBeginTimestamp plus 240 seconds.
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED",
                                                    battleBeginTimestamp + MISSION_BATTLE_TOTAL_DURATION);
        }

        /// <summary>
        /// Subscribers hear the mission id before the winning honor is set.
        /// </summary>
        protected void OnMissionInitialized(int pMissionId)
        {
            if (MissionInitialized != null)
            {
                MissionInitialized(pMissionId);
            }

            // Set the win honor from data center
            if (pMissionId >= 0 && GameData.Instance.DungenData.GetDungeonBattleIds().Contains(pMissionId))
            {
                // Honor is read only for non-negative ids listed as dungeon battles; any other
                // mission skips SetUIHonorForWinning.
                EctypeItemData ectypeItem = GameData.Instance.DungenData.GetDungeonBattle(pMissionId);
                int honor = ectypeItem.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Honor);
                battleController.SetUIHonorForWinning(honor);
            }

        }

        private void OnGameDisconnect(ZenriTiaNetworkConstants.ZenriTiaNetworkError pErrorInfo)
        {
            // Force end of battle
            battleController.FinishBattle();
        }


        //----------------------------------------------------------------------
        // Event Handlers
        //----------------------------------------------------------------------
        protected void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
        {
            // Defender losses use Type 2 for buildings, 1 for heroes and 0 for soldiers. For a
            // building, Id carries its MaxHealth converted with Convert.ToInt32, and
            // BuildingIndexId identifies the building.
            MSG_REQUEST_DEFENDERBATTLELOSING lossRepMsg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
            lossRepMsg.Type = 2;
            lossRepMsg.BuildingIndexId = pBuildingEntity.IndexId;
            lossRepMsg.Id = Convert.ToInt32(pBuildingEntity.MaxHealth);

            ZenriTiaServerConnection.Instance.SendMessage(lossRepMsg);
        }

        protected void DefendingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            MSG_REQUEST_DEFENDERBATTLELOSING lossRepMsg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
            // For a soldier, Id is the soldier id and BuildingIndexId takes the army camp base id
            // from the event.
            lossRepMsg.Type = 0;
            lossRepMsg.Id = pSoldierId;
            lossRepMsg.BuildingIndexId = pArmyCampBaseId;

            ZenriTiaServerConnection.Instance.SendMessage(lossRepMsg);
        }

        /// <summary>
        /// Attacker losses use Type 0 for soldiers, 1 for heroes, 2 for magic and 3 for gang magic.
        /// In the soldier case, the army camp is also notified with the base id first and the
        /// soldier id second.
        /// </summary>
        protected virtual void AttackingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
        {
            NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", pArmyCampBaseId, pSoldierId);
            MSG_REQUEST_ATTACKERBATTLELOSING lossRepMsg = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
            lossRepMsg.Type = 0;
            lossRepMsg.Id = pSoldierId;
            lossRepMsg.TargetId = pArmyCampBaseId;

            ZenriTiaServerConnection.Instance.SendMessage(lossRepMsg);
        }

        protected void DefendingHeroKilledEventHandler(int pServerIndexId,
                                                                  int pHeroId,
                                                                  int pHeroLevel,
                                                                  int pSkillLevel,
                                                                  int pBaseId)
        {
            MSG_REQUEST_DEFENDERBATTLELOSING lossRepMsg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
            lossRepMsg.Type = 1;
            // Only the server index id is sent for a hero; the other arguments go unused.
            lossRepMsg.Id = pServerIndexId;

            ZenriTiaServerConnection.Instance.SendMessage(lossRepMsg);
        }

        protected virtual void AttackingHeroKilledEventHandler(int pServerIndexId,
                                                                     int pHeroId,
                                                                     int pHeroLevel,
                                                                     int pSkillLevel,
                                                                     int pBaseId)
        {
            // The HERO_KILLED notification goes out before the loss report is sent.
            NotificationCenter.Instance.Notify<int>("HERO_KILLED", pServerIndexId);
            MSG_REQUEST_ATTACKERBATTLELOSING lossRepMsg = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
            lossRepMsg.Type = 1;
            lossRepMsg.Id = pServerIndexId;

            ZenriTiaServerConnection.Instance.SendMessage(lossRepMsg);
        }

        /// <summary>
        /// Reports a hero being placed with its server index id; TutorialBattleManager overrides
        /// this to do nothing.
        /// </summary>
        protected virtual void LayHeroEventHandler(int pServerIndexId,
                                                  int pHeroId,
                                                  int pHeroLevel,
                                                  int pSkillLevel,
                                                  int pBaseId)
        {
            MSG_REQUEST_BATTLELAYHERO lossRepMsg = MsgFactory.Create<MSG_REQUEST_BATTLELAYHERO>();
            lossRepMsg.HeroIndexId = pServerIndexId;

            ZenriTiaServerConnection.Instance.SendMessage(lossRepMsg);
        }

        protected virtual void LayMagicEventHandler(int pMagicId, int pLevel, int pTargetId)
        {
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_DEPLOYED_MAGIC", pMagicId);
            MSG_REQUEST_ATTACKERBATTLELOSING lossRepMsg = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();

            // Gang magic is reported by the id of the flag that matches this magic id and level,
            // and any other magic by the magic id itself. TargetId is passed through unchanged.
            bool isGangMagic = GameData.Instance.MagicData.GetMagicData(pMagicId).IsGangMagic;

            lossRepMsg.Type = (isGangMagic) ? 3 : 2;

            lossRepMsg.Id = isGangMagic ? GameData.Instance.GangData.FlagsData.GetFlagDataByMagicIDandLevel(pMagicId, pLevel).ID : pMagicId;

            lossRepMsg.TargetId = pTargetId;

            ZenriTiaServerConnection.Instance.SendMessage(lossRepMsg);
        }

        /// <summary>
        /// Packs gold entries first and crystal entries after them into one Data array, using a
        /// shared index. Two gold entries and one crystal entry fill Data[0], Data[1] and Data[2],
        /// and set DataLen to 3. Keys are building index ids and values are the amounts taken.
        /// </summary>
        protected void ResourceStolenEventHandler(Dictionary<int, int> goldStolen, Dictionary<int, int> crystalStolen)
        {
            MSG_REQUEST_GETBATTLERESOURCE resourceMsg = MsgFactory.Create<MSG_REQUEST_GETBATTLERESOURCE>();

            int i = 0;
            foreach (KeyValuePair<int, int> aPair in goldStolen)
            {
                resourceMsg.Data[i].BuildingIndexId = aPair.Key;
                resourceMsg.Data[i].Value = aPair.Value;
                i++;
            }

            foreach (KeyValuePair<int, int> aPair in crystalStolen)
            {
                resourceMsg.Data[i].BuildingIndexId = aPair.Key;
                resourceMsg.Data[i].Value = aPair.Value;
                i++;
            }

            resourceMsg.DataLen = i;

            ZenriTiaServerConnection.Instance.SendMessage(resourceMsg);
        }

        /// <summary>
        /// Each entry becomes one building in the BuildingManager, placed at its stage position
        /// with its stored amount; false is passed as the last argument for every building.
        /// </summary>
        protected void OnMessageReceived_MSG_RESP_MISSIONSTAGE_BUILDING(IMessage pMessage)
        {
            MSG_RESP_MISSIONSTAGE_BUILDING respMessage = NetMsg.Cast<MSG_RESP_MISSIONSTAGE_BUILDING>(pMessage);

            for (int i = 0; i < respMessage.DataLen; i++)
            {
                MissionStageBuilding aBuilding = respMessage.Data[i];

                battleController.BuildingManager.AddBuilding(aBuilding.BuildingId,
                                                             aBuilding.Level,
                                                             aBuilding.IndexId,
                                                             aBuilding.Storage,
                                                             aBuilding.PosX,
                                                             aBuilding.PosY,
                                                             false);
            }
        }

        /// <summary>
        /// Num copies are added per entry, so an entry with Num 3 creates three defender soldiers
        /// with the same id, building and level; Num 0 adds none.
        /// </summary>
        protected void OnMessageReceived_MSG_RESP_MISSIONSTAGE_SOLDIER(IMessage pMessage)
        {
            MSG_RESP_MISSIONSTAGE_SOLDIER respMessage = NetMsg.Cast<MSG_RESP_MISSIONSTAGE_SOLDIER>(pMessage);

            for (int i = 0; i < respMessage.DataLen; i++)
            {
                MissionStageSoldier aSoldier = respMessage.Data[i];

                for (int j = 0; j < aSoldier.Num; j++)
                {
                    battleController.MobileUnitManager.AddDefenderSoldier(aSoldier.SoldierId, aSoldier.BuildingIndexId, aSoldier.Level, false);
                }
            }
        }


        /// <summary>
        /// Each hero gets a talent drawn at random by its quality, and the stage's skill level is
        /// passed on as SkillLevel + 1.
        /// </summary>
        protected void OnMessageReceived_MSG_RESP_MISSIONSTAGE_HERO(IMessage pMessage)
        {
            MSG_RESP_MISSIONSTAGE_HERO respMessage = NetMsg.Cast<MSG_RESP_MISSIONSTAGE_HERO>(pMessage);

            for (uint i = 0; i < respMessage.DataLen; i++)
            {
                MissionStageHero aHero = respMessage.Data[i];

                HeroData lHeroTable = GameData.Instance.HeroData.GetHeroData((int)aHero.HeroId);

                int lTalentIndex = GetRandomTalentIndex(lHeroTable.Quality);

                battleController.MobileUnitManager.AddDefenderHero(aHero.BuildingIndexId,
                                                                   aHero.HeroId,
                                                                   aHero.HeroIndexId,
                                                                   aHero.Level,
                                                                   aHero.SkillLevel + 1,
                                                                   lTalentIndex,
                                                                   false);
            }
        }

        /// <summary>
        /// Weighted draw over all talents. The weights for the hero's quality are summed, a number
        /// in [0, total) is picked, and the first talent whose running sum exceeds that number
        /// wins. With weights 5, 3 and 2 and a draw of 6, the running sums are 5 and then 8, so the
        /// second talent is chosen. If every weight is 0, Next(0, 0) returns 0, no sum exceeds it,
        /// and the result is 0.
        /// </summary>
        private static int GetRandomTalentIndex(HeroQuality pHeroQuality)
        {
            int totalChance = 0;
            TalentIndexingData[] tallent = GameData.Instance.TalentIndexingData.TalentData;

            for (int i = 0; i < tallent.Length; i++)
            {
                int chance = GetWeightForTalent(tallent[i], pHeroQuality);
                totalChance += chance;
            }


            System.Random random = new System.Random();
            int random_int = random.Next(0, totalChance);
            int rst_tallentID = 0;
            int index = 0;

            for (int i = 0; i < tallent.Length; i++)
            {
                int chance = GetWeightForTalent(tallent[i], pHeroQuality);

                index = index + chance;

                if (random_int < index)
                {
                    rst_tallentID = tallent[i].Id;
                    break;
                }

            }

            return rst_tallentID;
        }

        /// <summary>
        /// Qualities other than Blue, Green and Purple get weight 0 for every talent.
        /// </summary>
        private static int GetWeightForTalent(TalentIndexingData talent, HeroQuality pHeroQuality)
        {
            int chance = 0;
            switch (pHeroQuality)
            {
                case HeroQuality.Blue:
                    chance = talent.ChanceBlue;
                    break;

                case HeroQuality.Green:
                    chance = talent.ChanceGreen;
                    break;

                case HeroQuality.Purple:
                    chance = talent.ChancePurple;
                    break;

                default:
                    break;
            }
            return chance;
        }

        /// <summary>
        /// This response triggers the rest of setup. It raises MissionInitialized and tells the
        /// LoadingManager that all info is in. The remaining setup goes to a coroutine so it can
        /// wait across frames.
        /// </summary>
        protected void OnMessageReceived_MSG_RESP_MISSIONSTAGE_INFO(IMessage pMessage)
        {
            MSG_RESP_MISSIONSTAGE_INFO respMessage = NetMsg.Cast<MSG_RESP_MISSIONSTAGE_INFO>(pMessage);

            OnMissionInitialized(respMessage.MissionStageId);
            LoadingManager.Instance.SetAllInfoReceived();

            Util.MonoBehaviourUtility.Instance.StartCoroutine(WaitForBattleBaseSetup());
        }

        /// <summary>
        /// Polls once per frame, first until loading is done and then until the scene is loaded,
        /// before it starts the battle and opens preparation.
        /// </summary>
        private IEnumerator WaitForBattleBaseSetup()
        {
            while (!LoadingManager.Instance.IsLoadingDone())
            {
                yield return null;
            }

            while (!IsSceneLoaded)
            {
                yield return null;
            }

            // Buildings are static-batched only after loading has finished, which comes after the
            // stage info has been received.
            battleController.BuildingManager.StaticBatchBuildings();

            // Starting the battle now
            battleController.StartBattle();

            // Subscribing the update delegate to MonoBehaviourUtility's update event
            // Must be done after all the initialization because the update delegate may call update on
            // object not yet initialized
            MonoBehaviourUtility.Instance.OnUpdateEvent += UpdateBattleController;


            // The timestamp and the timer start together, so the broadcast preparation deadline
            // lines up with the timer's 30 seconds.
            battleBeginTimestamp = JALVEDOR.Util.Time.GetCurrentTimeStampSec();
            battlePreparationTimer.Start();


            // Set the state before finishing callbacks
            state = InternalState.Preparing;
            // The defend area stays visible until preparation ends or the manager is disposed.
            battleController.BuildingManager.ShowDefendArea(true);

            // The broadcast value is when preparation ends: battleBeginTimestamp plus 30 seconds.
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED",
                                                    battleBeginTimestamp + MISSION_PREPARATION_DURATION);
        }


        //----------------------------------------------------------------------
        // Update Function
        //----------------------------------------------------------------------
        protected void UpdateBattleController()
        {
            // Runs every frame once WaitForBattleBaseSetup subscribes it; the battle controller
            // updates before the shared coroutine processor.
            battleController.Update();
            BattleUtils.CoroutineProcessor.Update();
        }

        //----------------------------------------------------------------------
        // Finishing Battle
        //----------------------------------------------------------------------
        private void OnMissionBattleFinishRequest()
        {
            // Reached when all buildings are destroyed, when no attackers are left, or on the
            // MISSION_BATTLE_FINISH notification; every call after the first returns here.
            if (finishRequested)
            {
                return;
            }
            finishRequested = true;

            // Input is closed and the notification listener removed at once, while the server
            // message waits for the coroutine.
            InputController.OnBattleOver();
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH", OnMissionBattleFinishRequest);

            // Call the frame update beofre sending the message so all method are called
            Util.MonoBehaviourUtility.Instance.StartCoroutine(DelayedFinishBattleMessageSender());
        }

        IEnumerator DelayedFinishBattleMessageSender()
        {
            // The two end-of-frame yields place the finish message at least one full frame after
            // the request.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            // Send Finish Battle Message
            MSG_REQUEST_FINISHBATTLE requestMsg = MsgFactory.Create<MSG_REQUEST_FINISHBATTLE>();
            ZenriTiaServerConnection.Instance.SendMessage(requestMsg);
        }

        /// <summary>
        /// The server's answer to the finish request. It fixes the final state, copies the result
        /// fields into a BattleResultData, and drives the rest of the ending.
        /// </summary>
        protected void OnMessageReceived_MSG_RESP_FINISHBATTLE(IMessage pMessage)
        {
            state = InternalState.Finished;

            MSG_RESP_FINISHBATTLE respMessage = NetMsg.Cast<MSG_RESP_FINISHBATTLE>(pMessage);
            BattleResultData battleResult = new BattleResultData();

            battleResult.FinishFlag = (BattleResultData.Finishing)respMessage.FinishFlag;

            battleResult.DeadHeroCount = respMessage.LayHeroLen;
            battleResult.EarnedCrystal = respMessage.Crystal;
            battleResult.EarnedMoney = respMessage.Money;
            // The win flag serves as the star count and is also what MissionManager receives as
            // mission progress.
            battleResult.StarsEarned = respMessage.WinFlag;

            battleResult.EarnedShards = respMessage.HeroChip;

            battleResult.EarnedHeroExperience = respMessage.HeroExp;
            battleResult.EarnedHonorPoints = respMessage.AttackerWinPoint;

            battleResult.ParseContents(respMessage.Content);

            // A replay is written only when recording is on and the recorder is a BattleRecorder.
            // The battle result is attached first so the file includes it. If the write throws,
            // the exception is caught and the ending still proceeds.
            if (shouldRecordBattle)
            {
                BattleRecorder pBattleRecorder = battleRecorder as BattleRecorder;

                if (pBattleRecorder != null)
                {
                    PlayerBaseReplayData replayData = pBattleRecorder.ReplayData;

                    replayData.SetBattleResults(battleResult);

                    try
                    {
                        replayData.SerializeToFile(MISSION_REPLAY_FILENAME);
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            // The battle is finished locally only after the result is built and any replay saved;
            // mission progress is updated next.
            battleController.FinishBattle();

            MissionManager.Instance.UpdateMissionProgress(missonID, respMessage.WinFlag);

            // The result broadcast waits END_BATTLE_NOTIFICATION_DELAY seconds through
            // WaitForSeconds, which counts Unity's scaled time.
            MonoBehaviourUtility.Instance.StartCoroutine(DelayedBattleFinishedNotification(END_BATTLE_NOTIFICATION_DELAY, battleResult));
        }


        IEnumerator DelayedBattleFinishedNotification(float pDelayTime, BattleResultData pResult)
        {
            yield return new WaitForSeconds(pDelayTime);
            NotificationCenter.Instance.Notify<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", pResult);
        }

        /// <summary>
        /// Relays a magic revival as a HERO_REVIVED notification carrying the same hero index.
        /// </summary>
        private void OnHeroRevivedByMagic(int pHeroServerIndex)
        {
            NotificationCenter.Instance.Notify<int>("HERO_REVIVED", pHeroServerIndex);
        }
    }
}
