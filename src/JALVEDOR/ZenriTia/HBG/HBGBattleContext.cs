/*
 * Sets up a battle for a given mode and stage. OnStart builds the battle manager, queues battle
 * music, then starts additive loads of the HUD scene, the default logic scene and the player-base
 * environment. Objects reported by the environment and logic-scene notifications are reparented
 * under ParentObject, so activating, deactivating or destroying the context covers them. The
 * camera notification gives the camera to the battle manager and keeps its WorldCameraController.
 * A joint notification fires once both the environment and logic scenes have loaded, and then
 * starts the battle. OnFinish destroys the parent object, disposes the manager and removes the
 * three listeners.
 */
using System;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UIComponents;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Context;

namespace JALVEDOR.ZenriTia.HBG
{
	public class HBGBattleContext : ZenriTiaContext
	{
		#region Properties
		public HBGBattleManager BattleManager
		{
			get;
			private set;
		}
		#endregion
		
		#region Fields
		private HBGMode mode = HBGMode.NONE;
		private int stage;
		/// <summary>
		/// Set only by CameraLoadedNotificationHandler, so it holds null until the camera
		/// notification arrives.
		/// </summary>
		private WorldCameraController cameraController;
		#endregion
		
		#region Constructors
		public HBGBattleContext (HBGMode pMode, int pStage) : base()
		{
			mode = pMode;
			stage = pStage;
			ParentObject = new UnityEngine.GameObject("HBGBattleSceneContextParentObject");
		}
		#endregion

		#region Inherited Methods
		protected override void OnStart ()
		{
			// Must run before LoadScene, because the load handlers call into BattleManager.
			InitializeManagers();
			MusicManager.Instance.Enqueue(JALVEDOR.ZenriTia.Audio.Music.Battle,  1, 1, true);
			LoadScene();
			base.OnStart ();
		}
		
		protected override void OnActivate ()
		{
			ParentObject.SetActive(true);
			OnActivateDone();
		}
		protected override void OnDeactivate ()
		{
			ParentObject.SetActive(false);
			OnDeactivateDone();
		}
		
		protected override void OnFinish ()
		{
			// The object is deactivated first, so its children stop running before the deferred
			// Destroy takes effect.
			ParentObject.SetActive(false);
			UnityEngine.Object.Destroy(ParentObject);
			ParentObject = null;
			
			BattleManager.Dispose();
			
			NotificationCenter.Instance.RemoveListener<UnityEngine.GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
				SceneLoadedNotificationHandler
			);
			NotificationCenter.Instance.RemoveListener<UnityEngine.GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", 
				SceneLoadedNotificationHandler
			);
			
			NotificationCenter.Instance.RemoveListener<UnityEngine.GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_CAMERA_LOADED",
				CameraLoadedNotificationHandler
			);
			
			base.OnFinish ();
		}
		#endregion
		
		#region Scene Management
		public void LoadScene()
		{
			// The listeners are registered before any load starts, so a load that finishes quickly
			// cannot send its notification unheard.
			NotificationCenter.Instance.AddSingleListener<UnityEngine.GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
				SceneLoadedNotificationHandler
			);
			NotificationCenter.Instance.AddSingleListener<UnityEngine.GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", 
				SceneLoadedNotificationHandler
			);
			NotificationCenter.Instance.AddSingleListener<UnityEngine.GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_CAMERA_LOADED",
				CameraLoadedNotificationHandler
			);
			
			UnityEngine.Application.LoadLevelAdditiveAsync("HereBeGangstersHud");
			UnityEngine.Application.LoadLevelAdditiveAsync("DefaultGameLogicScene");
			EnvironmentSceneLoader.LoadEnvironment(JALVEDOR.ZenriTia.EnvironmentSceneLoader.EnvironmentType.PlayerBase);
			// Battle start is deferred until both the environment and logic scenes have reported
			// loading.
			InitializeOnContextLoadedNotification(SceneLoadedEventHandler);
		}
		public void InitializeManagers()
		{
    		var bindHeroesData = 
    			DataCenter.Instance.GetData<BuildingBindHeroesData>(
    				"JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO"
    			);
			// Empties the opponent's building-hero bindings and hero list in the shared data
			// before the new manager is built.
			bindHeroesData.Data.Clear();
			var heroesData =
				DataCenter.Instance.GetData<PlayerHeroData>(
					"JALVEDOR.ZenriTia.SharedData.PlayerHeroData.OPPONENT_HERO_INFO_LIST"
				);
			heroesData.Data.Clear();
			
			BattleManager = new HBGBattleManager(mode, stage, ParentObject);
		}
		public void InitializeOnContextLoadedNotification(Action pCallback)
		{
			JointNotification notification = new JointNotification();
			notification.ListenTo<UnityEngine.GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED"
			);
			notification.Callback += ()=>{
				pCallback();
			};
		}
		void SceneLoadedNotificationHandler(UnityEngine.GameObject pObject)
		{
			// Reparenting ties the loaded scene's root to this context's lifetime and active
			// state.
			pObject.transform.parent = ParentObject.transform;
		}
		void CameraLoadedNotificationHandler(UnityEngine.GameObject pCameraObject)
		{
			BattleManager.SetUIReferenceToBattleCamera(pCameraObject.camera);
			// Stored for SceneLoadedEventHandler, which passes it to BattleManager.Start.
			cameraController = pCameraObject.GetComponent<WorldCameraController>();
		}
		void SceneLoadedEventHandler ()
		{
			BattleManager.Start(cameraController);
		}
		#endregion
    }
}
