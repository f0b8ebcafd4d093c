// class FightClubContext
using System;
using JALVEDOR;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.GameContext;
using JALVEDOR.Utility;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Battle;
using UnityEngine;
using JetBrains.Annotations;
using JALVEDOR.ZenriTia.Audio;

namespace JALVEDOR.ZenriTia.FightClub
{
    public class FightClubContext : JALVEDOR.ZenriTia.Context.ZenriTiaContext
    {
        public const string GAME_OBJECT_NAME = "FightClubContextParentObject";
        public const string GAME_LOGIC_SCENE = "FightClubLogicPage";
        public const string PRE_BATTLE_HUD_SCENE = "FightClubPreBattleHud";
        public const string DEFENSE_HUD_SCENE = "FightClubDefenseHud";

        public FightClubContext(long pOpponentUserId, uint pReportId)
        {
            // Set the opponent user id
            OpponentUserId = pOpponentUserId;

            ReportId = pReportId;

            ParentObject = new GameObject(GAME_OBJECT_NAME);
        }

        public FightClubBattleManager BattleManager
        {
            get;

            private set;
        }

        public long OpponentUserId
        {
            get;

            private set;
        }

        public uint ReportId
        {
            get;

            private set;
        }

        public WorldCameraController CameraController { get; private set; }

        /// <summary>
        /// Used to perform any initial setup/notifications/other actions before loading is started
        /// </summary>
        protected override void OnStart()
        {
            // Initialization of all the managers that can be initialized right away
            InitializeManagers();

            MusicManager.Instance.Enqueue(Music.Battle, 1f, 1f, true);

            // Issue notification to begin loading scene that game logic will operate for FightClubContext
            LoadScene();

            // Let game context manager know we are done with the OnStart part when all comes good
            base.OnStart();
        }

        /// <summary>
        /// Used to perform any actions when the content is being activated
        /// </summary>
        protected override void OnActivate()
        {
            // Activate all required by this game context
            ParentObject.SetActive(true);

            // Let game context manager know we are done with the OnActivate part when all comes good
            OnActivateDone();
        }

        /// <summary>
        /// Used to perform any actions when the content is being deactivated
        /// </summary>
        protected override void OnDeactivate()
        {
            // Deactivate all required by this game context
            ParentObject.SetActive(false);

            // Let game context manager know we are done with the OnDeactivate part when all comes good
            OnDeactivateDone();

            // The result is not used.
            string fCurrentContext = GameContextManager.Instance.GetCurrentContentName();
        }

        /// <summary>
        /// Used to perform any finishing operations before the Context is completely removed
        /// </summary>
        protected override void OnFinish()
        {
            // Deactivated before Destroy because Destroy takes effect only at the end of the
            // frame.
            ParentObject.SetActive(false);

            // Destroy the game object used as an attachment point for this game context
            UnityEngine.Object.Destroy(ParentObject);
            ParentObject = null;

            // cleanup battle manager as it will not be used any longer
            BattleManager.Dispose();

            // These listeners are only added for the attacking player and each is also removed
            // once it fires, so this covers a context finished before the battle started or ended.
            NotificationCenter.Instance.RemoveListener(FightClubContextNotifications.START_BATTLE, BattleStartedEventHandler);
            NotificationCenter.Instance.RemoveListener<FightClubBattleResult>(FightClubContextNotifications.PRE_END_BATTLE, BattlePreEndedEventHandler);
            
            BattleUtils.Reset();

            base.OnFinish();
        }

        /// <summary>
        /// Begin loading and check for when is the stuff is loaded
        /// </summary>
        public void LoadScene()
        {
            // Setup listeners to wait for scene loading to complete
            NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotifications.ENVIRONMENT_LOADED, OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotifications.LOGIC_SCENE_LOADED, OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotifications.LOGIC_SCENE_GROUND_COLLIDER_LOADED, OnGroundColliderGameLogicSceneLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>(FightClubContextNotifications.MENU_LOADED, OnGameSceneObjectLoaded);            
            NotificationCenter.Instance.AddSingleListener<Camera>(FightClubContextNotifications.LOGIC_SCENE_CAMERA_LOADED, OnCameraSceneLoaded);

            JointNotification fLoadWaiter = new JointNotification();
            fLoadWaiter.ListenTo<GameObject>(FightClubContextNotifications.ENVIRONMENT_LOADED, FightClubContextNotifications.LOGIC_SCENE_LOADED, FightClubContextNotifications.LOGIC_SCENE_GROUND_COLLIDER_LOADED, FightClubContextNotifications.MENU_LOADED);
            fLoadWaiter.ListenTo<Camera>(FightClubContextNotifications.LOGIC_SCENE_CAMERA_LOADED);
            fLoadWaiter.ListenTo(FightClubContextNotifications.ALL_HEROES_IN_LOADING_QUEUE);
            fLoadWaiter.Callback += this.OnEverythingInLoadingQueue;

			// With no opponent the player is defending and gets the defense HUD. Otherwise the
			// pre-battle HUD is loaded.
			string pre_Battle_Hud_Or_Defence_Hud = OpponentUserId == FightClubConsts.NO_OPPONENT ? DEFENSE_HUD_SCENE : PRE_BATTLE_HUD_SCENE;
            Application.LoadLevelAdditiveAsync(pre_Battle_Hud_Or_Defence_Hud);
            Application.LoadLevelAdditiveAsync(GAME_LOGIC_SCENE);
            JALVEDOR.ZenriTia.EnvironmentSceneLoader.LoadEnvironment(JALVEDOR.ZenriTia.EnvironmentSceneLoader.EnvironmentType.Arena);
        }

        /// <summary>
        /// Acts as a glue for all the loaded game objects. Store and manage them in game context
        /// </summary>
        /// <param name="pObject">The game object that was loaded. It can be a prefab from resources also</param>
        private void OnGameSceneObjectLoaded(GameObject pObject)
        {
            // Parenting every loaded root under ParentObject lets activation and OnFinish's
            // Destroy cover them all.
            pObject.transform.parent = ParentObject.transform;
        }

        private void OnEverythingInLoadingQueue()
        {
            JALVEDOR.GameContext.LoadingManager.Instance.SetAllInfoReceived();
            JALVEDOR.NC.NotificationCenter.Instance.Notify(FightClubContextNotifications.LOADED);
        }


        private void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
        {
        }

        private void OnCameraSceneLoaded(Camera pCameraComponent)
        {
            // BattleManager exists already because OnStart creates the managers before starting
            // the load.
            BattleManager.SetUIReferenceToBattleCamera(pCameraComponent);
            CameraController = pCameraComponent.gameObject.GetComponent<WorldCameraController>();
            SetupWorldCamera();
        }

        private void SetupWorldCamera()
        {
            // The camera starts on the battle-start framing with gestures off until the battle
            // actually begins.
            WorldCameraSetup fSetup = Resources.Load<WorldCameraSetup>(FightClubConsts.CAMERA_SETUP_AT_BATTLE_START);
            CameraController.SetupCamera(fSetup);
            NotificationCenter.Instance.AddSingleListener(UIManagerNotificationName.LOADING_SCREEN_IS_HIDDEN, WaitForFightClubLoadingScreen);
            CameraController.SetGestureHandlerActive(false);
        }

        private void WaitForFightClubLoadingScreen()
        {            
            // Only the attacker waits for battle start and end to move the camera. The defender is
            // just shown its own side.
            string fSetupName = null;
            if (BattleManager.PlayerTeam == FightClubConsts.Team.Attacker)
            {
                fSetupName = FightClubConsts.CAMERA_SETUP_AS_ATTACKER;
                NotificationCenter.Instance.AddSingleListener(FightClubContextNotifications.START_BATTLE, BattleStartedEventHandler);
                NotificationCenter.Instance.AddListener<FightClubBattleResult>(FightClubContextNotifications.PRE_END_BATTLE, BattlePreEndedEventHandler);
            }
            else
            {
                fSetupName = FightClubConsts.CAMERA_SETUP_AS_DEFENDER;
            }
            WorldCameraSetup fSetup = Resources.Load<WorldCameraSetup>(fSetupName);
            CameraController.ShouldLimitMovement = false;
            CameraController.TweenTo(fSetup, 0.8f, null);
        }

        public void BattleStartedEventHandler()
        {
            WorldCameraSetup fSetup = Resources.Load<WorldCameraSetup>(FightClubConsts.CAMERA_SETUP_AT_BATTLE_START);
            // Completes any tween still running, so the start tween does not fight the intro
            // tween.
            CameraController.CancelTweening(true);
            CameraController.TweenTo(fSetup, 1f, delegate (WorldCameraController obj)
            {
                    // Limits and gestures come back only once the camera has arrived, since the
                    // tween goes outside the normal bounds.
                    CameraController.ShouldLimitMovement = true;
                    CameraController.SetGestureHandlerActive(true);
            });
        }

        public void BattlePreEndedEventHandler(FightClubBattleResult pResult)
        {
            string fSetupName = null;
            // Won frames the defender setup and Lost the attacker setup.
            if (pResult == FightClubBattleResult.Won)
            {
                fSetupName = FightClubConsts.CAMERA_SETUP_AS_DEFENDER;
            }            
            else if (pResult == FightClubBattleResult.Lost)
            {
                fSetupName = FightClubConsts.CAMERA_SETUP_AS_ATTACKER;
            }
            else
            {
                // This can happen when Timeup is reached and hero is still alive. So show the heroes nicely walking and ending every attack.
            }
            // For any result other than Won or Lost, fSetupName stays null when it is loaded here.
            WorldCameraSetup fSetup = Resources.Load<WorldCameraSetup>(fSetupName);
            CameraController.ShouldLimitMovement = false;

            CameraController.TweenTo(fSetup, 1f, delegate (WorldCameraController obj)
            {
                NotificationCenter.Instance.Notify(FightClubContextNotifications.END_BATTLE_CAMERA_FOCUSED);
            });

            CameraController.SetGestureHandlerActive(false);
            // Removed after the first call so the end framing runs only once per battle.
            NotificationCenter.Instance.RemoveListener<FightClubBattleResult>(FightClubContextNotifications.PRE_END_BATTLE, BattlePreEndedEventHandler);
        }

        public void InitializeManagers()
        {
            BattleManager = new FightClubBattleManager(ParentObject, OpponentUserId, ReportId);
        }
    }
}
