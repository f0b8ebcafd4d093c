/*
 * Runs the main player-base scene as a game context. LoadScene creates a parent object, subscribes
 * to the load notifications and starts the additive scene loads. Each loaded root is reparented
 * under ParentObject, so hiding or destroying that one object shows, hides or removes the whole
 * scene. InitializeManagers creates the gameplay managers and the grid; the lifecycle overrides
 * then toggle the scene on activation and deactivation and tear it down on finish. Notification
 * handlers also cover reloading the game, a login promotion window and freeing assets when memory
 * is low.
 */
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Singleton;
using UnityEngine;
using System;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.Chat;
using JALVEDOR.ZenriTia.RemoteConfigData;
using JALVEDOR.ZenriTia.Gang;
using JALVEDOR.ZenriTia.ReputationRanking;
using JALVEDOR.ZenriTia.HBG;

using JALVEDOR.SOP;
using JALVEDOR.ZenriTia.Mission;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Context
{
    public class GameSceneContext : ZenriTiaContext
    {
        /// <summary>
        /// PlayerPrefs key holding the local time of the last promotion shown; it is written with
        /// DateTime.ToString and read back with DateTime.Parse.
        /// </summary>
        public const string LAST_PROMOTION_VIEWED_DATE_KEY = "LAST_PROMOTION_VIEWED_DATE";

        /// <summary>
        /// Set by the SAVED_MENU_STATE notification, run once on the next activation and then
        /// cleared; a reload drops it.
        /// </summary>
        private Action restoreMenuCallback;

        public GameSceneContext()
        {
        }

        public Grid GroundGrid
        {
            get;
            private set;
        }

        public PlayerBaseBuildingManager BuildingManager
        {
            get;
            private set;
        }

        public WallRowManager WallRowManager
        {
            get;
            private set;
        }

        public WorldCameraController CameraController
        {
            get;
            private set;
        }

        /// <summary>
        /// Static, so it reflects the most recent instance: InitializeManagers sets it to false and
        /// OnStart sets it to true. OnReloadGameContext uses it to decide whether there is a
        /// running scene to reset.
        /// </summary>
        public static bool IsStarted
        {
            get;
            private set;
        }

        /// <summary>
        /// The base start runs first, then the STARTED notification carries ParentObject to anyone
        /// listening.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            NotificationCenter.Instance.Notify<GameObject>("JALVEDOR.NC.Context.GameScene.STARTED", ParentObject);

            MusicManager.Instance.Enqueue(Music.PlayerBase, 1.0f, 1.0f, true);
            NotificationCenter.Instance.AddListener<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnSavedMenuState);

            JALVEDOR.ZenriTia.UI.GiftBoxSection.OpenWindowToEvents();

            IsStarted = true;
        }

        private void OnSavedMenuState(Action pCallback)
        {
            restoreMenuCallback = pCallback;
        }

        /// <summary>
        /// Shows the scene and re-enables camera gestures, then restores any saved menu state
        /// exactly once.
        /// </summary>
        protected override void OnActivate()
        {
            ParentObject.SetActive(true);
            CameraController.SetGestureHandlerActive(true);

            OnActivateDone();
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_CHECK_MAIN_GUIDE");

            MusicManager.Instance.Enqueue(Music.PlayerBase, 1.0f, 1.0f, true);

            if (restoreMenuCallback != null)
            {
                restoreMenuCallback();
                restoreMenuCallback = null;
            }
            BuildingManager.OnContextActivate();
        }

        /// <summary>
        /// Hides the whole scene through its parent object and stops camera gestures while another
        /// context is pushed on top.
        /// </summary>
        protected override void OnDeactivate()
        {
            var currentContextName = GameContextManager.Instance.GetCurrentContentName();
            this.CameraController.SetGestureHandlerActive(false);
            ParentObject.SetActive(false);

            OnDeactivateDone();
        }

        /// <summary>
        /// Removes the listeners added in OnStart and LoadScene, destroys the parent object and
        /// with it every reparented scene root, then disposes the building managers. ParentObject
        /// is set to null after Destroy, so later code sees no parent.
        /// </summary>
        protected override void OnFinish()
        {
            NotificationCenter.Instance.RemoveListener<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnSavedMenuState);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_DESTROYED_ON_LOGIN", OnGiftBoxDestroyedOnLogin);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnReloadGameContext);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.GameScene.CLEANUP_UNUSED_ASSETS", OnCleanupUnusedAssets);

            ParentObject.SetActive(false);
            UnityEngine.Object.Destroy(ParentObject);
            ParentObject = null;

            BuildingManager.Dispose();
            // WallRowManager is disposed only when it has been set.
            if (WallRowManager != null)
            {
                WallRowManager.Dispose();
            }

            base.OnFinish();
        }

        /// <summary>
        /// ParentObject is created first because every load handler reparents under it, and the
        /// listeners are registered before the asynchronous loads start. Both the main menu and
        /// environment notifications go to OnGameSceneObjectLoaded. pOnSceneLoaded may be null.
        /// </summary>
        public void LoadScene(Action pOnSceneLoaded)
        {
            ParentObject = new GameObject("GameSceneContextParentObject");

            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED", OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", OnGameLogicObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_CAMERA_LOADED", OnGameSceneCameraLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded);

            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_DESTROYED_ON_LOGIN", OnGiftBoxDestroyedOnLogin);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnReloadGameContext);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.GameScene.CLEANUP_UNUSED_ASSETS", OnCleanupUnusedAssets);

            Application.LoadLevelAdditiveAsync("DefaultGameLogicScene");
            EnvironmentSceneLoader.LoadEnvironment(EnvironmentSceneLoader.EnvironmentType.PlayerBase);
            Application.LoadLevelAdditiveAsync("MainHud");

            InitializeOnContextLoadedNotification(pOnSceneLoaded);
        }

        /// <summary>
        /// Needs BuildingManager, so InitializeManagers must have run before this notification
        /// arrives. Takes the first WorldCameraController among the object's children, inactive
        /// ones included, and gives it to the building manager.
        /// </summary>
        private void OnGameLogicObjectLoaded(GameObject pObject)
        {
            pObject.transform.parent = ParentObject.transform;
            this.CameraController = pObject.GetComponentsInChildren<WorldCameraController>(true)[0];
            BuildingManager.WorldCameraController = this.CameraController;
        }

        private void OnGameSceneObjectLoaded(GameObject pObject)
        {
            pObject.transform.parent = ParentObject.transform;
        }

        private void OnGameSceneCameraLoaded(GameObject pObject)
        {
            // Publishes the loaded object's camera under a DataCenter key for other code to read.
            DataCenter.Instance.CreateData<Camera>("JALVEDOR.ZenriTia.SharedData.PlayerBaseContextData.PLAYER_BASE_CAMERA", pObject.camera);
        }

        private void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
        {
            var groundCollider = pParentObject.GetComponent<GroundCollider>();
            BuildingManager.UpdateGroundCollider(groundCollider);
        }

        /// <summary>
        /// Opens the promotion window only when all of these hold: the promotion flag is on, more
        /// than a day has passed since the last view, promotion data exists, the promoted app is
        /// not installed, and a background image is present. Showing it stores the current time, so
        /// the next check waits another day.
        /// </summary>
        private void OnGiftBoxDestroyedOnLogin()
        {
            // Make sure that we have access to the button to show the promotion
            bool shouldShowPromotionButton = SopGameProperty.Instance.IsPromotionShowFlag;

            // Check if enough time in between this viewing and the last one have passed 
            bool enoughTimePassed = HasEnoughTimePassedSinceLastPromotion();
            
            if (shouldShowPromotionButton && enoughTimePassed)
            {
                DataContainer<PromotionData> promotionData = DataCenter.Instance.GetData<PromotionData>("JALVEDOR.SharedData.PromotionData");
                PromotionData data = promotionData.Data;

                if (data != null)
                {
                    // Only show the button if the app is not currently installed
                    bool isAppInstalled = SopMessageNotification.Instance.IsAppInstalled(data.PromotedAppId);

                    if (!isAppInstalled && data.BackgroundImage != null)
                    {
                        JALVEDOR.ZenriTia.UI.PromotionSection.OpenWindow(data.Text, data.Title, data.BackgroundImage, data.ClickUrl);
                        PlayerPrefs.SetString(LAST_PROMOTION_VIEWED_DATE_KEY, DateTime.Now.ToString());
                        PlayerPrefs.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when no view time is stored. Otherwise the elapsed time must be strictly
        /// more than one day: a view 20 hours ago gives false, and one 25 hours ago gives true.
        /// </summary>
        private bool HasEnoughTimePassedSinceLastPromotion()
        {
            bool result = true;
            bool lastPromotionHasBeenSeen = PlayerPrefs.HasKey(LAST_PROMOTION_VIEWED_DATE_KEY);
            if (lastPromotionHasBeenSeen)
            {
                string dateString = PlayerPrefs.GetString(LAST_PROMOTION_VIEWED_DATE_KEY);
                DateTime lastViewDate = DateTime.Parse(dateString);
                TimeSpan elapsedTime = DateTime.Now - lastViewDate;
                // showing it in 1-day increments
                TimeSpan minTime = new TimeSpan(1, 0, 0, 0);
                result = elapsedTime > minTime;

            }
            return result;
        }

        /// <summary>
        /// Resets IsStarted, then creates the managers. The grid is built before the pathfinder and
        /// the building manager, which both take it, and the building manager also needs the
        /// ParentObject from LoadScene. The network connection is started last, after every manager
        /// exists.
        /// </summary>
        public void InitializeManagers()
        {
            IsStarted = false;
            PlayerManager playerManager = PlayerManager.Instance;

            CPUCapabilityEvaluator.Create();

            SoundFXManager.Create();

            TrapsManager.Create();
            BattleSettingsData.Create();
            LoggingSettingsData.Create();
            Soldier.TrainingCenterManager.Create();
            Magic.MagicManager.Create();
            Achievement.AchievementManager.Create();
            Tutorial.TutorialManager.Create();
            Mission.MissionManager.Create();
            HBG.HBGManager.Create();
            ChatManager.Create();
            BattleReportManager.Init();

            TextureImageManager.Create();

            GroundGrid = new Grid(new Point2D(84, 84),
                new Vector2(0.5f, 0.5f), Vector3.zero);

            NavGridPathfinderManager.Instance.Init(GroundGrid.Size);

            BuildingManager = new PlayerBaseBuildingManager(GroundGrid, ParentObject);

            Hero.HeroManager.Create();
            RankingManager.Create();
            PlayerViewGameSceneContextManager.Create();
            FightClubContextManager.Create();
            FightClubDataManager.Create();

            BattleReportManager.Init();

            GiftBoxManager.Create();
            MailBoxManager.Create();
            GangManager.Create();

            DailyLoginManager.Create();
            ReputationRankingManager.Create();
            SoundFXManager.Instance.Preload();

            Network.NetworkManager.Instance.InitConnection();
        }

        /// <summary>
        /// Empties manager state without recreating the managers; a reload of an already started
        /// scene calls this.
        /// </summary>
        public void ClearManagers()
        {
            BuildingManager.Clear();
            GroundGrid.Clear();
            PlayerManager.Instance.Clear();
            Mission.MissionManager.Instance.Clear();
            Soldier.TrainingCenterManager.Instance.Clear();
            Hero.HeroManager.Instance.Clear();
            Magic.MagicManager.Instance.Clear();
            Achievement.AchievementManager.Instance.Clear();
            Tutorial.TutorialManager.Instance.Clear();
            ChatManager.Instance.Clear();
            RankingManager.Instance.Clear();
            PlayerViewGameSceneContextManager.Instance.Clear();
            FightClubContextManager.Instance.Clear();
            FightClubDataManager.Instance.Clear();

            BattleReportManager.Instance.Clear();
            GiftBoxManager.Instance.Clear();

            HBGManager.Instance.Clear();
            GangManager.Instance.Clear();
            ReputationRankingManager.Instance.Clear();
        }

        /// <summary>
        /// For a started scene, a new LoadingManager resets loading progress, manager state and the
        /// saved menu callback are cleared, and one pop is requested if another context is on top;
        /// that pop takes effect on later frames. In both branches the connection is restarted.
        /// </summary>
        private void OnReloadGameContext()
        {
            if(IsStarted)
            {
                LoadingManager.Create();

                ClearManagers();
                restoreMenuCallback = null;

                if (GameContextManager.Instance.GetCurrentContextType() != typeof(GameSceneContext))
                {
                    GameContextManager.Instance.PopContext();
                }
                Network.NetworkManager.Instance.InitConnection();
            }
            else
            {
                Network.NetworkManager.Instance.InitConnection();
            }
        }

        // When memory is low then unused heavyweight assets will be cleaned up
        private void OnCleanupUnusedAssets()
        {
            if (SystemCapability.Memory == SystemCapability.Power.Low)
            {                
                BuildingManager.CleanupUnusedBuildingAssets();
                BuildingManager.CleanupUnusedSoldierAssets();                
                BuildingManager.CleanupUnusedHeroAssets();
            }
        }

        /// <summary>
        /// Joins the main menu, environment, logic scene and ground collider notifications; the
        /// camera notification is not part of the set. The wrapper makes a null pCallback harmless
        /// when Callback fires.
        /// </summary>
        public void InitializeOnContextLoadedNotification(Action pCallback)
        {
            JointNotification jn = new JointNotification();
            jn.ListenTo<GameObject>("JALVEDOR.NC.Context.GameScene.LOGIC_MAINMENU_LOADED", 
                "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
                "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", 
                "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED");
            jn.Callback += () => { if (pCallback != null) pCallback(); };
        }
    }
}
