/*
 * Rebuilds a fight-club battle from recorded FightClubReplayData and plays it back as a battle
 * manager. The constructor registers notification listeners and builds a
 * FightClubBattleController, which it hands to a ReplayProgressionController. StartLoading runs
 * coroutines that spawn the recorded defenders and pre-cache attacking heroes. They then wait
 * until loading, the scene and unit preloading are done, and warp the replay to just before the
 * fight. During playback, stage and second notifications drive a countdown published as
 * TIME_UPDATE, and the end of the battle publishes the recorded results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Props;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Replay
{

    public class FightClubReplayManager : BattleManager
    {

        /// <summary>
        /// GetFrameBeforeFightStart casts this to int, so any fractional part is dropped; at 1
        /// second and 30 frames per second the warp stops 30 frames early.
        /// </summary>
        public const float DELAY_BETWEEN_REPLAY_VISIBLE_AND_FIGHT_STARTS_IN_SECONDS = 1f;

        public FightClubReplayData ReplayData { get; private set;}
        private ReplayProgressionController progressionController;
        /// <summary>
        /// Set from outside; WaitForBattleBaseSetup polls it and does not warp until it is true.
        /// </summary>
        public bool IsSceneLoaded { get; set; }
        public GameObject ParentObject { get; private set; }

		/// <summary>
		/// Given to the battle controller as its recorder; here it is always a
		/// DummyFightClubBattleRecorder.
		/// </summary>
		private AbstractFightClubBattleRecorder battleRecorder;
        private FightClubBattleController fightClubBattleController;
        private Grid overrideGrid;

        /// <summary>
        /// Countdown state shared by two handlers: OnStageAdvanced resets it when a timed stage
        /// starts, and OnSecondsIncremented reads it. Both stay zero until a Deployment or Fight
        /// stage is reported.
        /// </summary>
        private float initialStageTimeSeconds;
        private int secondsInStage;

        public FightClubReplayManager (GameObject pParent, FightClubReplayData pReplayData) : base(pParent, false) {
            IsSceneLoaded = false;
            ParentObject = pParent;

            // Dispose removes each of these listeners with the same name and handler, which is
            // what unregistration has to match.
            NotificationCenter.Instance.AddListener<GameObject>("JALVEDOR.NC.Context.FightClubContext.ENVIRONMENT_LOADED", OnEnvironmentLoaded);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.FightClubContext.START_BATTLE", StartFight);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.FightClubContext.END_BATTLE_CAMERA_FOCUSED", OnCameraFocused);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.TIME_SECOND_INCREMENTED", OnSecondsIncremented);
            NotificationCenter.Instance.AddListener<FightClubBattleController.Stage>("JALVEDOR.NC.Context.FightClubContext.STAGE_ADVANCED", OnStageAdvanced);

            InitializeWithReplayData(pReplayData);
        }

        private void InitializeWithReplayData(FightClubReplayData pReplayData) {
            ReplayData = pReplayData;
            battleRecorder = new DummyFightClubBattleRecorder();

            // overrideGrid holds whatever Init has loaded by this point, as Init is the only
            // method here that assigns it; both teams' power comes from the recorded data.
            fightClubBattleController = new FightClubBattleController(ParentObject, FightClubConsts.Team.Attacker, battleRecorder, overrideGrid, 
                pReplayData.FightClubData.GetFightClubPower(FightClubConsts.Team.Attacker), pReplayData.FightClubData.GetFightClubPower(FightClubConsts.Team.Defender));

            battleController = fightClubBattleController;

            // BattleEnded is the callback the progression controller calls when the replayed
            // battle ends.
            progressionController = new ReplayProgressionController(pReplayData, battleController, BattleEnded);
        }

        public override void Dispose() {
            NotificationCenter.Instance.RemoveListener<GameObject>("JALVEDOR.NC.Context.FightClubContext.ENVIRONMENT_LOADED", OnEnvironmentLoaded);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.FightClubContext.START_BATTLE", StartFight);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.FightClubContext.END_BATTLE_CAMERA_FOCUSED", OnCameraFocused);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.TIME_SECOND_INCREMENTED", OnSecondsIncremented);
            NotificationCenter.Instance.RemoveListener<FightClubBattleController.Stage>("JALVEDOR.NC.Context.FightClubContext.STAGE_ADVANCED", OnStageAdvanced);

            // The listeners are removed before BattleUtils.Time is cleared, so these notifications
            // no longer reach OnSecondsIncremented and OnStageAdvanced, which both read it.
            battleController.BuildingManager.ShowDefendArea(false);
            progressionController.CancelReplay();

            BattleUtils.Time = null;
            
            base.Dispose();
        }

        protected override void Init(GameObject pParent)
		{
            GridDefinition gridDefinition = Resources.Load<GridDefinition>("FightClub/fight_club_grid_definition");
            overrideGrid = gridDefinition.GetGridByDefinition();
        }

        private void OnEnvironmentLoaded(GameObject pEnvironment) {
            fightClubBattleController.SetupLocations(pEnvironment);
        }

        private void StartFight() {
            fightClubBattleController.StartFight();
        }

        public void StartLoading() {
            MonoBehaviourUtility.Instance.StartCoroutine(LoadReplayBase());
        }

        /// <summary>
        /// Each yield return null spreads the work over frames: one frame before the defenders
        /// spawn, one before attackers are pre-cached, and one before loading is told it has all
        /// its info.
        /// </summary>
        protected IEnumerator LoadReplayBase() {
            yield return null;

            IList<ReplayFightClubDefendingHeroData> heroList = ReplayData.FightClubData.FightClubDefendingHeroData;
            for (int i = 0; i < heroList.Count; i++) {
                ReplayFightClubDefendingHeroData heroData = heroList[i];

                PlayerAttackingArmySharedData.HeroInfo heroInfo = new PlayerAttackingArmySharedData.HeroInfo(
                    heroData.HeroId,
                    heroData.HeroId,
                    heroData.Level,
                    heroData.SkillLevel,
                    heroData.TalentId
                );

                fightClubBattleController.SpawnInitialHero(heroInfo, FightClubConsts.Team.Defender, heroData.Lane, heroData.Depth);
            }
            yield return null;

            IList<ReplayPreloadedAttackingHeroData> preloadedHeroList = ReplayData.FightClubData.PreloadedHeros;
            for (int i=0; i<preloadedHeroList.Count; i++) {
                ReplayPreloadedAttackingHeroData preloadedHero = preloadedHeroList[i];
                battleController.MobileUnitManager.PreCacheAttackingHeros(preloadedHero.HeroId, preloadedHero.Level, preloadedHero.Count);
            }

            yield return null;
            LoadingManager.Instance.SetAllInfoReceived();
            MonoBehaviourUtility.Instance.StartCoroutine(WaitForBattleBaseSetup());
        }

        /// <summary>
        /// Waits one frame, then for each condition in turn: loading finished, IsSceneLoaded set, a
        /// battle controller present, and unit preloading finished. Only then does it warp past
        /// deployment.
        /// </summary>
        private IEnumerator WaitForBattleBaseSetup() {
            yield return null;

            while (!LoadingManager.Instance.IsLoadingDone()) {
                yield return null;
            }

            while (!IsSceneLoaded) {
                yield return null;
            }

            while (battleController == null) {
                yield return null;
            }

            while (battleController.MobileUnitManager.UnitSpawner.IsPreloadingUnits) {
                yield return null;
            }

            WarpPastDeployment();
        }

        private void WarpPastDeployment() {
            int frameNumber = GetFrameBeforeFightStart();
            progressionController.WarpToFrame(frameNumber, OnBeforeFightStartReached);

            // Cleared after the warp is requested; OnBeforeFightStartReached, the callback for
            // reaching the target frame, sets it back to true.
            LoadingManager.Instance.AreNonLoadingCalculationComplete = false;

            progressionController.StartBattle();
        }

        private void OnBeforeFightStartReached() {
            LoadingManager.Instance.AreNonLoadingCalculationComplete = true;
        }

        /// <summary>
        /// Picks the warp frame so the fight starts a fixed delay after the replay becomes visible.
        /// At 30 frames per second and a 1 second delay, 30 frames are subtracted. A first
        /// deployment-finished record at frame 1200 gives 1170; with no record the fallback is 900
        /// - 30 = 870. Only the first record is used.
        /// </summary>
        private int GetFrameBeforeFightStart() {
            int framesToPlayAfterLoading = ReplayConstants.FRAMES_PER_SECOND * (int)DELAY_BETWEEN_REPLAY_VISIBLE_AND_FIGHT_STARTS_IN_SECONDS;

            IList<ReplayFightClubHeroDeploymentFinishedData> heroFinishedList = ReplayData.FightClubData.FightClubHeroDeploymentFinished;
            bool areHeroesDeployed = heroFinishedList.Count > 0;

            int frame = 900 - framesToPlayAfterLoading;
            if (areHeroesDeployed) {
                frame = heroFinishedList[0].Frame - framesToPlayAfterLoading;
            }
            return frame;
        }

        /// <summary>
        /// Uses the recorded results when present and otherwise builds all-zero, not-complete
        /// results, so BATTLE_ENDED always carries a non-null payload.
        /// </summary>
        private void BattleEnded()
		{
			FightClubResultsData fightClubResults = ReplayData.FightClubResults;

            if (fightClubResults == null)
            {
                int destroyedPercent = 0;
                int references = 0;
                int droids = 0;
                bool fightClubComplete = false;
                fightClubResults = new FightClubResultsData(destroyedPercent, references, droids, fightClubComplete, 0L);
            }

            NotificationCenter.Instance.Notify<FightClubResultsData>("JALVEDOR.NC.Context.FightClubContext.BATTLE_ENDED", fightClubResults);
		}

        private void OnCameraFocused() {
            fightClubBattleController.DemolishDestroyedBase();
        }

        private void OnSecondsIncremented() {
            // The first tick while still in Initialization moves the replay into deployment.
            if (fightClubBattleController.CurrentStage == FightClubBattleController.Stage.Initialization) {
                fightClubBattleController.StartDeployment();
            }

            // For example, a Fight stage reset at 10.0 seconds and read at 12.4 gives 180 - 2.4 =
            // 177.6, which the cast sends as 177.
            float stageElapsedTime = BattleUtils.Time.Time - initialStageTimeSeconds;
            float secondsRemaining = secondsInStage - stageElapsedTime;
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Context.BattleReplayContext.TIME_UPDATE", (int)secondsRemaining);
        }

        /// <summary>
        /// Only Deployment and Fight reset the countdown, to 30 and 180 seconds; other stages keep
        /// the previous values. Each reset calls OnSecondsIncremented at once, so the full stage
        /// length goes out without waiting for the next tick.
        /// </summary>
        private void OnStageAdvanced(FightClubBattleController.Stage pNewStage) {
            if (pNewStage == FightClubBattleController.Stage.Deployment) {
                this.initialStageTimeSeconds = BattleUtils.Time.Time;
                this.secondsInStage = 30;

                OnSecondsIncremented();
            } else if (pNewStage == FightClubBattleController.Stage.Fight) {
                this.initialStageTimeSeconds = BattleUtils.Time.Time;
                this.secondsInStage = 180;

                OnSecondsIncremented();
            }
        }
    }

}// JALVEDOR.ZenriTia.Replay
