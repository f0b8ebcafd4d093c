/*
 * Plays back a recorded fight club battle as a game context. It is built either from a replay file
 * path or from replay data already in memory. OnStart listens for exit requests, queues battle
 * music and starts additive loading of the HUD scene, the logic scene and the arena environment.
 * OnEverythingInLoadingQueue, the JointNotification callback, marks loading done and starts the
 * replay manager. Because a file replay builds its manager a frame later, SceneLoadingHasFinished
 * carries the loading state to whichever side comes second. Camera handlers then tween between
 * saved setups at battle start and before the result screen.
 */
using JALVEDOR.Analytics;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using UW.Server;
using UW.Server.DataContracts;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Context
{
#region Player View
    public class FightClubReplayContext : ZenriTiaContext
    {
        public const string HUD_SCENE = "ReplayArena";

        public const string GAME_OBJECT_NAME = "FightClubReplayContext";

        /// <summary>
        /// The file path is only read in OnStart, where LoadReplayFromFile deserializes it. The
        /// replayData field stays null on this path.
        /// </summary>
        public FightClubReplayContext(string pFilePath)
        {
            ReplayFilePath = pFilePath;

            ParentObject = new GameObject(GAME_OBJECT_NAME);
        }

        /// <summary>
        /// ReplayFilePath is set to null so that OnStart takes the in-memory branch and does not
        /// try to read a file.
        /// </summary>
        public FightClubReplayContext(FightClubReplayData pData)
        {
            ParentObject = new GameObject(GAME_OBJECT_NAME);

            replayData = pData;

            ReplayFilePath = null;
        }

        #region Properties

        public FightClubReplayManager BattleManager { get; private set; }

        private string ReplayFilePath { get; set; }

        public WorldCameraController CameraController { get; private set; }

        #endregion

        #region MASTER HANDLERS (Override)

        protected override void OnStart()
        {
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_EXIT", OnRequestExit);
            MusicManager.Instance.Enqueue(Music.Battle, 1f, 1f, true);

            // The flag is cleared before LoadScene registers its listeners, so a manager created
            // here starts out as not loaded.
            SceneLoadingHasFinished = false;
            LoadScene();

            if (ReplayFilePath != null)
            {
                // Deserializing is deferred to a coroutine, so BattleManager is still null when
                // base.OnStart runs.
                MonoBehaviourUtility.Instance.StartCoroutine(LoadReplayFromFile());
            }
            else if (replayData != null)
            {
                BattleManager = new FightClubReplayManager(ParentObject, replayData);
                // The manager copies the current flag. If loading finished first, it starts out
                // marked as loaded.
                BattleManager.IsSceneLoaded = SceneLoadingHasFinished;
            }

            base.OnStart();

        }

        private IEnumerator LoadReplayFromFile()
        {
            // Waits one frame before reading the file.
            yield return null;
            // This local shadows the replayData field, so the field stays null for file replays.
            ReplayData replayData;

            ReplayData.SerializationResult result = ReplayData.DeserializeFromFile(ReplayFilePath, out replayData);

            FightClubReplayData fcReplayData = replayData as FightClubReplayData;
            // If the read fails or the data is not FightClubReplayData, no manager is made. The
            // loading and camera handlers then skip their manager calls.
            if (result == ReplayData.SerializationResult.OK && fcReplayData != null)
            {
                BattleManager = new FightClubReplayManager(ParentObject, fcReplayData);
                BattleManager.IsSceneLoaded = SceneLoadingHasFinished;
            }

        }

        protected override void OnActivate()
        {
            ParentObject.SetActive(true);
            OnActivateDone();
        }

        protected override void OnDeactivate()
        {
            ParentObject.SetActive(false);
            OnDeactivateDone();
        }

        protected override void OnFinish()
        {
            ParentObject.SetActive(false);
            // Destroying the parent also removes every loaded scene object that was reparented
            // under it.
            UnityEngine.Object.Destroy(ParentObject);
            ParentObject = null;

            if (BattleManager != null)
            {
                BattleManager.Dispose();
            }

            // Stop listening
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_EXIT", OnRequestExit);
            // These are the battle listeners added in WaitForFightClubLoadingScreen. They are
            // removed here too, in case the context ends before they fired.
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.FightClubContext.START_BATTLE", BattleStartedEventHandler);
            NotificationCenter.Instance.RemoveListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);

            base.OnFinish();
        }

        #endregion

        #region Load Battle Scene

        FightClubReplayData replayData;
        /// <summary>
        /// Set true only in OnEverythingInLoadingQueue. It lets a manager created later learn that
        /// loading already finished.
        /// </summary>
        bool SceneLoadingHasFinished;

        private void LoadScene()
        {

            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.FightClubContext.ENVIRONMENT_LOADED", OnEnvironmentLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded);
            // The menu object is handled like the logic scene objects and parented under
            // ParentObject.
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.Context.BattleReplayContext.MENU_LOADED", OnGameSceneObjectLoaded); // reuse OnGameSceneObjectLoaded
            NotificationCenter.Instance.AddSingleListener<Camera>("JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_CAMERA_LOADED", OnCameraSceneLoaded);

            JointNotification loadingQueue = new JointNotification();
            loadingQueue.ListenTo<GameObject>(
                "JALVEDOR.NC.Context.FightClubContext.ENVIRONMENT_LOADED",
                "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_LOADED",
                "JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_GROUND_COLLIDER_LOADED",
                "JALVEDOR.NC.Context.BattleReplayContext.MENU_LOADED");
            loadingQueue.ListenTo<Camera>("JALVEDOR.NC.Context.FightClubContext.LOGIC_SCENE_CAMERA_LOADED");
            // OnEnvironmentLoaded raises this notification itself, so the queue cannot complete
            // before the environment arrives.
            loadingQueue.ListenTo("JALVEDOR.NC.Context.FightClubContext.ALL_HEROES_IN_LOADING_QUEUE");
            loadingQueue.Callback += OnEverythingInLoadingQueue;

            // The loads start only after all listeners are in place, so no loaded notification is
            // missed.
            Application.LoadLevelAdditiveAsync(HUD_SCENE);
            Application.LoadLevelAdditiveAsync("FightClubLogicPage");
            EnvironmentSceneLoader.LoadEnvironment(EnvironmentSceneLoader.EnvironmentType.Arena);
        }

        #endregion Load Scene and prefab

        #region Battle Start

        private void OnRequestExit()
        {
            // The context is popped before IS_EXITING is sent and before open dialogs are closed.
            GameContextManager.Instance.PopContext();
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.IS_EXITING");
            WindowManager.Instance.PopAllDialogs();
        }

        private void OnEnvironmentLoaded(GameObject pObject)
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.ALL_HEROES_IN_LOADING_QUEUE");
            OnGameSceneObjectLoaded(pObject);
        }

        private void OnGameSceneObjectLoaded(GameObject pObject)
        {
            // Reparenting ties the object to ParentObject. Activate and deactivate then toggle it,
            // and OnFinish destroys it.
            pObject.transform.parent = ParentObject.transform;
        }

        private void OnEverythingInLoadingQueue()
        {
            LoadingManager.Instance.SetAllInfoReceived();

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.LOADED");

            SceneLoadingHasFinished = true;

            if (BattleManager != null)
            {
                // Together with the assignment at creation, this covers the case where the manager
                // exists before loading ends. Only this path calls StartLoading.
                BattleManager.IsSceneLoaded = true;
                BattleManager.StartLoading();
            }
        }

        private void OnCameraSceneLoaded(Camera pCameraComponent)
        {
            if (BattleManager != null)
            {
                BattleManager.SetUIReferenceToBattleCamera(pCameraComponent);
            }
            // SetupWorldCamera and every later camera handler depend on this controller.
            CameraController = pCameraComponent.gameObject.GetComponent<WorldCameraController>();

            SetupWorldCamera();
        }

        private void OnGroundColliderGameLogicSceneLoaded(GameObject pParentObject)
        {
        }

        private void SetupWorldCamera()
        {
            // The start setup is applied directly, then WaitForFightClubLoadingScreen tweens
            // toward the attack view.
            WorldCameraSetup cameraSetupStart = Resources.Load<WorldCameraSetup>("FightClub/camera_setup_battle_start");

            CameraController.SetupCamera(cameraSetupStart);
            WaitForFightClubLoadingScreen();
            CameraController.SetGestureHandlerActive(false);
        }

        private void WaitForFightClubLoadingScreen()
        {
            string cameraSetup = null;

            // The focus path is fixed to the attack setup.
            cameraSetup = "FightClub/camera_setup_attack";

            // START_BATTLE uses a single listener. PRE_END_BATTLE is added persistently and
            // removes itself in its handler.
            NotificationCenter.Instance.AddSingleListener("JALVEDOR.NC.Context.FightClubContext.START_BATTLE", BattleStartedEventHandler);
            NotificationCenter.Instance.AddListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);

            WorldCameraSetup focusedCameraSetup = Resources.Load<WorldCameraSetup>(cameraSetup);

            // This is a 0.8 second tween with no completion callback. Gestures stay off until the
            // battle start tween finishes.
            CameraController.TweenTo(focusedCameraSetup, 0.8f, null);
            CameraController.SetGestureHandlerActive(false);

        }

        // PlayerView launch camera tween to battle focus
        public void BattleStartedEventHandler()
        {
            WorldCameraSetup cameraSetupBattle = Resources.Load<WorldCameraSetup>("FightClub/camera_setup_battle_start");

            // Cancels any running tween, such as the attack focus, before tweening to the battle
            // start view.
            CameraController.CancelTweening(true);
            // Gestures are enabled only once the one second tween completes.
            CameraController.TweenTo(cameraSetupBattle, 1.0f,
                delegate { CameraController.SetGestureHandlerActive(true); }
            );
        }

        /// <summary>
        /// Executes before the battle results screen pops up,
        /// and after the battle has finished playing.
        /// </summary>
        /// <param name="pResult"></param>
        public void BattlePreEndedEventHandler(FightClubBattleResult pResult)
        {
            string camerasetup = null;
            // Won selects the defense view and Lost the attack view. Any other result leaves
            // camerasetup null.
            if (pResult == FightClubBattleResult.Won)
            {
                camerasetup = "FightClub/camera_setup_defense";
            }
            else if (pResult == FightClubBattleResult.Lost)
            {
                camerasetup = "FightClub/camera_setup_attack";
            }

            WorldCameraSetup focusedCameraSetup = Resources.Load<WorldCameraSetup>(camerasetup);

            // When camera tween is done, let client notify world that battle end animation is ready.
            CameraController.TweenTo(focusedCameraSetup, 1.0f, delegate
            {
                // Sent only after the one second tween finishes, so the end animation waits for
                // the camera to settle.
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.END_BATTLE_CAMERA_FOCUSED");
            });
            CameraController.SetGestureHandlerActive(false);
            // The handler unregisters itself after its first call, so a later PRE_END_BATTLE does
            // not move the camera again.
            NotificationCenter.Instance.RemoveListener<FightClubBattleResult>("JALVEDOR.NC.Context.FightClubContext.PRE_END_BATTLE", BattlePreEndedEventHandler);
        }

        #endregion

    }
#endregion

}
