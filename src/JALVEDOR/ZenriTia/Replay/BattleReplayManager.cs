/*
 * Replays a recorded base battle without recording a new one. The constructor subscribes to replay
 * notifications and builds a BattleController with a dummy recorder, plus a
 * ReplayProgressionController that calls BattleEnded when playback finishes. StartLoading runs a
 * coroutine that fills the battle from the replay data over several frames: buildings, garrisons,
 * defenders, precached attackers and magic. It then waits for loading, the scene and unit
 * preloading, batches the buildings, skips ahead past the idle deployment time and starts
 * playback. Deployment notifications and second ticks drive a stage countdown that is broadcast as
 * TIME_UPDATE.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Util;

namespace JALVEDOR.ZenriTia.Replay
{
    public class BattleReplayManager : BattleManager
    {
        public const float DELAY_BETWEEN_REPLAY_VISIBLE_AND_FIGHT_STARTS_IN_SECONDS = 1f;


        /// <summary>
        /// Returned by GetFrameBeforeFightStart when playback should start from the beginning. It
        /// is negative, so it cannot equal a real warp frame, which is always above zero.
        /// </summary>
        public const int NO_WARP_NEEDED = -1;

        public PlayerBaseReplayData ReplayData { get; private set; }
        /// <summary>
        /// Set from outside this class. WaitForBattleBaseSetup polls it every frame and goes no
        /// further until it is true.
        /// </summary>
        public bool IsSceneLoaded { get; set; }
        public GameObject ParentObject { get; private set; }

        private ReplayProgressionController progressionController;
        private AbstractBattleRecorder battleRecorder;


        /// <summary>
        /// Both flags start true and are each cleared once, so only the first deployment
        /// notification of each kind starts a stage and later duplicates are ignored.
        /// </summary>
        private bool isAwaitingAttackerDeployment;
        private bool isAwaitingDefenderDeployment;
        /// <summary>
        /// These two fields hold the BattleUtils.Time reading at the start of the current stage and
        /// the stage length in whole seconds. Until a stage starts, both are zero, so the seconds
        /// left equal minus the elapsed time.
        /// </summary>
        private float initialStageTimeSeconds;
        private int secondsInStage;


        /// <summary>
        /// The four listeners added here are removed in Dispose, so a manager keeps receiving
        /// replay notifications until it is disposed.
        /// </summary>
        public BattleReplayManager(GameObject pParent, PlayerBaseReplayData pReplayData) : base(pParent, false)
        {
            IsSceneLoaded = false;
            ParentObject = pParent;

            this.isAwaitingAttackerDeployment = true;
            this.isAwaitingDefenderDeployment = true;

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.ATTACKER_DEPLOYED", OnAttackerDeployed);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.DEFENDER_DEPLOYED", OnDefenderDeployed);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.TIME_SECOND_INCREMENTED", OnSecondsIncremented);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_FAST_FORWARD", RequestFastForwardNotificationHandler);

            InitializeWithReplayData(pReplayData);
        }

        /// <summary>
        /// ConstructInitialize runs before the progression controller receives the controller.
        /// BattleEnded is passed as the callback for when playback completes.
        /// </summary>
        private void InitializeWithReplayData(PlayerBaseReplayData pReplayData)
        {
            ReplayData = pReplayData;
            battleRecorder = new DummyBattleRecorder();
            this.battleController = new BattleController(ParentObject, battleRecorder, null);
            battleController.ConstructInitialize();

            progressionController = new ReplayProgressionController(ReplayData, battleController, new System.Action(BattleEnded));
        }

        /// <summary>
        /// Left empty; this class sets itself up from the constructor through
        /// InitializeWithReplayData.
        /// </summary>
        protected override void Init(GameObject pParent)
        {
        }

        /// <summary>
        /// Listeners are removed first so no handler runs on a cancelled replay. BattleUtils.Time
        /// is cleared only after cancelling, because GetSecondsLeftInStage reads
        /// BattleUtils.Time.Time.
        /// </summary>
        public override void Dispose()
        {
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.ATTACKER_DEPLOYED", OnAttackerDeployed);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.DEFENDER_DEPLOYED", OnDefenderDeployed);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.TIME_SECOND_INCREMENTED", OnSecondsIncremented);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_FAST_FORWARD", RequestFastForwardNotificationHandler);

            battleController.BuildingManager.ShowDefendArea(false);
            progressionController.CancelReplay();

            BattleUtils.Time = null;

            base.Dispose();
        }

        /// <summary>
        /// After FastForward changes ReplaySpeed, a speed above 1 limits building particles to
        /// destruction effects, and 1 or below restores all of them. The new speed is then
        /// broadcast as an int.
        /// </summary>
        public void RequestFastForwardNotificationHandler()
        {
            progressionController.FastForward();

            if(progressionController.ReplaySpeed > 1)
            {
                battleController.BuildingManager.SetBuildingParticleEffectMask(BattleBuildingParticleFXMask.OnDestroy);
            }
            else
            {
                battleController.BuildingManager.SetBuildingParticleEffectMask(BattleBuildingParticleFXMask.All);
            }

            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_SPEED_HAS_CHANGED", progressionController.ReplaySpeed);
        }



        public void StartLoading()
        {
            // Loading runs as a coroutine, so this returns before any replay data has been added.
            MonoBehaviourUtility.Instance.StartCoroutine(LoadReplayBase());
        }

        protected System.Collections.IEnumerator LoadReplayBase()
        {
            // Each yield defers the next block to a later frame, so the world is built in chunks
            // rather than in one frame.
            yield return null;

            IList<ReplayBuildingData> buildingDataList = ReplayData.WorldData.BuildingData;
            for(int i = 0; i < buildingDataList.Count; i++)
            {
                ReplayBuildingData buildingData = buildingDataList[i];
                // Positions are cast to ushort, and every replay building is added with the same
                // final true argument.
                battleController.BuildingManager.AddBuilding(
                    buildingData.BuildingId,
                    buildingData.Level,
                    buildingData.IndexId,
                    buildingData.Storage,
                    (ushort)buildingData.PosX,
                    (ushort)buildingData.PosY,
                    true);
            }

            IList<ReplayGarrisonData> garrisonDataList = ReplayData.WorldData.GarrisonData;
            for (int i = 0; i < garrisonDataList.Count; i++)
            {
                ReplayGarrisonData garrisonData = garrisonDataList[i];
                // Garrison modifiers are keyed by tower server id and are added only after every
                // building exists.
                battleController.BuildingManager.AddGarrisonData(
                    garrisonData.TowerServerId,
                    garrisonData.GreenModifier,
                    garrisonData.BlueModifier,
                    garrisonData.PurpleModifier);
            }
            
            yield return null;

            // Defending soldiers and heroes are all added with false and null as their last two
            // arguments.
            IList<ReplayDefendingSoldierData> soldierList = ReplayData.WorldData.SoldierData;
            for(int i = 0; i < soldierList.Count; i++)
            {
                ReplayDefendingSoldierData soldierData = soldierList[i];
                battleController.MobileUnitManager.AddDefenderSoldier(
                    soldierData.SoldierId,
                    soldierData.ArmyCampId,
                    soldierData.Level,
                    false,
                    null);
            }

            IList<ReplayDefendingHeroData> heroList = ReplayData.WorldData.HeroData;
            for (int i = 0; i < heroList.Count; i++)
            {
                ReplayDefendingHeroData heroData = heroList[i];
                battleController.MobileUnitManager.AddDefenderHero(
                    heroData.HeroBaseIndexId,
                    heroData.HeroId,
                    heroData.ServerIndexId,
                    heroData.Level,
                    heroData.SkillLevel, 
                    heroData.TalentId,
                    false,
                    null);

            }

            yield return null;

            // Attackers are only precached here by id, level and count; their placement comes from
            // the recorded deploy frames during playback.
            IList<ReplayPreloadedAttackingSoldierData> preloadedSoldierList = ReplayData.AttackingArmyData.PreloadedSoldiers;
            for (int i = 0; i < preloadedSoldierList.Count; i++)
            {
                ReplayPreloadedAttackingSoldierData preloadedSoldier = preloadedSoldierList[i];
                battleController.MobileUnitManager.PreCacheAttackingSoldiers(
                    preloadedSoldier.SoldierId,
                    preloadedSoldier.Level,
                    preloadedSoldier.Count);
            }

            IList<ReplayPreloadedAttackingHeroData> preloadedHeroList = ReplayData.AttackingArmyData.PreloadedHeros;
            for (int i = 0; i < preloadedHeroList.Count; i++)
            {
                ReplayPreloadedAttackingHeroData preloadedHero = preloadedHeroList[i];
                battleController.MobileUnitManager.PreCacheAttackingHeros(
                    preloadedHero.HeroId,
                    preloadedHero.Level,
                    preloadedHero.Count);

            }

            yield return null;

            IList<ReplayPreloadedBackupData> preloadedBackupList = ReplayData.AttackingArmyData.PreloadedBackups;
            for (int i = 0; i < preloadedBackupList.Count; i++)
            {
                ReplayPreloadedBackupData preloadedBackup = preloadedBackupList[i];
                battleController.MagicManager.AddUsableMagic(
                    preloadedBackup.MagicId,
                    preloadedBackup.Level);
            }

            // PreloadAll runs once, after every usable magic entry has been registered.
            battleController.MagicManager.PreloadAll();

            // The loading manager is told all data is in before the wait coroutine starts polling
            // IsLoadingDone.
            LoadingManager.Instance.SetAllInfoReceived();

            MonoBehaviourUtility.Instance.StartCoroutine(WaitForBattleBaseSetup());
        }

        /// <summary>
        /// Polls once per frame, in order, for loading done, IsSceneLoaded, a non-null controller
        /// and the end of unit preloading. If any of these never holds, the coroutine keeps
        /// yielding and the battle never starts.
        /// </summary>
        private System.Collections.IEnumerator WaitForBattleBaseSetup()
        {
            yield return null;

            while (!LoadingManager.Instance.IsLoadingDone())
            {
                yield return null;
            }

            while (!IsSceneLoaded)
            {
                yield return null;
            }

            while (this.battleController == null)
            {
                yield return null;
            }

            while (this.battleController.MobileUnitManager.UnitSpawner.IsPreloadingUnits)
            {
                yield return null;
            }

            // Static batching happens only after all buildings are placed and units are preloaded.
            this.battleController.BuildingManager.StaticBatchBuildings();

            WarpPastDeployment();
        }

        /// <summary>
        /// When a warp frame exists, WarpToFrame is requested with a completion callback and the
        /// loading flag is cleared until then. StartBattle is called in both cases.
        /// </summary>
        private void WarpPastDeployment()
        {
            int frameNumber = GetFrameBeforeFightStart();

            if (frameNumber != NO_WARP_NEEDED)
            {
                progressionController.WarpToFrame(frameNumber, OnBeforeFightStartReached);

                //The warping will not yet be complete and could take two or more frames
                LoadingManager.Instance.AreNonLoadingCalculationComplete = false;
            }
                
            progressionController.StartBattle();
            
        }

        /// <summary>
        /// Completion callback from WarpToFrame; it marks the warp as finished for the loading
        /// manager.
        /// </summary>
        private void OnBeforeFightStartReached()
        {
            //Progression loop stops when the current frame
            //reaches the frame specified in WarpToFrame
            LoadingManager.Instance.AreNonLoadingCalculationComplete = true;
        }

        /// <summary>
        /// Takes the earliest recorded frame among deployed soldiers, heroes and ground-targeted
        /// backups, then subtracts a 30-frame buffer. For example, an earliest frame of 100 gives a
        /// warp to 70. An earliest frame of 30 or less gives zero or below, so NO_WARP_NEEDED is
        /// kept. No deployments at all leave int.MaxValue, which also returns NO_WARP_NEEDED.
        /// </summary>
        private int GetFrameBeforeFightStart()
        {
            int frameNumber = NO_WARP_NEEDED;

            IList<ReplayDeployedAttackingSoldierData> deployedSoldiers = ReplayData.AttackingArmyData.DeployedSoldiers;
            IList<ReplayDeployedAttackingHeroData> deployedHeros = ReplayData.AttackingArmyData.DeployedHeros;
            IList<ReplayDeployedBackupTargetingGroundData> deployedBackupsTargetingGround = ReplayData.AttackingArmyData.DeployedBackupsTargetingGround;

            // Starting at int.MaxValue lets any recorded frame lower it; an unchanged value means
            // nothing was deployed.
            int earliestArmyDeploymentFrame = int.MaxValue;
            for (int i = 0; i < deployedSoldiers.Count; i++)
            {
                earliestArmyDeploymentFrame = System.Math.Min(earliestArmyDeploymentFrame, deployedSoldiers[i].Frame);
            }
            for (int i = 0; i < deployedHeros.Count; i++)
            {
                earliestArmyDeploymentFrame = System.Math.Min(earliestArmyDeploymentFrame, deployedHeros[i].Frame);
            }
            for (int i = 0; i < deployedBackupsTargetingGround.Count; i++)
            {
                earliestArmyDeploymentFrame = System.Math.Min(earliestArmyDeploymentFrame, deployedBackupsTargetingGround[i].Frame);
            }

            if (earliestArmyDeploymentFrame < int.MaxValue)
            {
                int preDeploymentWarpBufferInFrames = 30;
                int frameWithSpareWarpTime = earliestArmyDeploymentFrame - preDeploymentWarpBufferInFrames;
                if (frameWithSpareWarpTime > 0)
                {
                    frameNumber = frameWithSpareWarpTime;
                }
            }

            return frameNumber;
        }

        /// <summary>
        /// The replay always reports a Defender finish. If results were stored, that stored object
        /// is changed in place. If none were stored, a fresh BattleResultData is sent, so listeners
        /// never receive null.
        /// </summary>
        private void BattleEnded()
        {
            BattleResultData battleResults = ReplayData.BattleResults;

            if (battleResults == null)
            {
                battleResults = new BattleResultData();
            }

            battleResults.FinishFlag = BattleResultData.Finishing.Defender;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_END_BATTLE", battleResults);
        }

        /// <summary>
        /// Starts the 240-second stage on the first attacker deployment only.
        /// </summary>
        private void OnAttackerDeployed()
        {
            if (isAwaitingAttackerDeployment)
            {
                isAwaitingAttackerDeployment = false;
                OnStageAdvanced(240f);
            }
        }

        /// <summary>
        /// Starts the 30-second stage on the first defender deployment only. Both handlers share
        /// OnStageAdvanced, so whichever fires later replaces the running countdown.
        /// </summary>
        private void OnDefenderDeployed()
        {
            if (isAwaitingDefenderDeployment)
            {
                isAwaitingDefenderDeployment = false;
                OnStageAdvanced(30f);
            }
        }

        /// <summary>
        /// The int cast truncates toward zero, so 12.7 seconds shows as 12 and -0.5 shows as 0. The
        /// expiry check runs after each broadcast.
        /// </summary>
        private void OnSecondsIncremented()
        {
            float timeLeft = GetSecondsLeftInStage();
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.TIME_UPDATE", (int)timeLeft);
            HandleDeployTimeExpired();
        }

        private float GetSecondsLeftInStage()
        {
            float timeSinceStageStart = BattleUtils.Time.Time - initialStageTimeSeconds;
            float timeLeft = secondsInStage - timeSinceStageStart;
            return timeLeft;
        }

        /// <summary>
        /// When the attacker is still awaited and the countdown has reached zero, attacker
        /// deployment is forced, which starts the 240-second stage. The fresh time is then
        /// broadcast again. The recursion stops because the flag is now false. Before any stage
        /// starts, the zero fields make this fire on the first tick.
        /// </summary>
        private void HandleDeployTimeExpired()
        {
            float timeLeft = GetSecondsLeftInStage();
            if (isAwaitingAttackerDeployment && timeLeft <= 0)
            {
                OnAttackerDeployed();
                OnSecondsIncremented();
            }
        }

        /// <summary>
        /// The stage length is truncated to whole seconds; 240f becomes 240.
        /// </summary>
        private void OnStageAdvanced(float pSecondsInStage)
        {
            initialStageTimeSeconds = BattleUtils.Time.Time;
            secondsInStage = (int)pSecondsInStage;
        }
    }
}
