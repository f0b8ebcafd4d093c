/*
 * A battle context for a mission, or for a tutorial when the id is not positive. On start it sets
 * up a battle manager, queues battle music, and loads the battle HUD, the mission environment and
 * the logic scene additively. Loaded scene objects are parented under ParentObject, while the
 * ground-collider and camera notifications connect input and cameras to the manager through
 * BattleUtils. Start completes once a joint notification has received four loading notifications;
 * after that, OnSceneLoaded marks the scene as loaded. Finishing destroys the parent, disposes the
 * manager, resets BattleUtils and requests asset cleanup.
 */
namespace JALVEDOR.ZenriTia.Context
{
	using System;
	using System.Linq;

	using UnityEngine;

	using JALVEDOR.GameContext;
	using JALVEDOR.ZenriTia.UI;
	using JALVEDOR.ZenriTia.Mission;
	using JALVEDOR.ZenriTia.Audio;

    public class MissionBattleGameContext : ZenriTiaContext
    {
        #region Constructor

        public MissionBattleGameContext( int pMissionId )
        {
			MissionId = pMissionId;
			// Created in the constructor because InitializeManagers passes it to the battle
			// manager before any scene loads.
			ParentObject = new GameObject( "BattleSceneContextParentObject" );
        }

		public MissionBattleManager BattleManager{ get; private set; }
		public int MissionId{ get; private set; }

        #endregion

        #region Game related
        protected override void OnStart()
        {
        	// Must run before LoadScene, since the ground-collider handler uses BattleManager.
        	InitializeManagers();
			MusicManager.Instance.Enqueue( Music.Battle, 1.0f, 1.0f, true );
			LoadScene( OnSceneLoaded );
        }

		protected override void OnActivate()
		{
			ParentObject.SetActive( true ); 
			OnActivateDone();
		}
		
		protected override void OnDeactivate()
		{
			string name = GameContextManager.Instance.GetCurrentContentName();
			ParentObject.SetActive( false );
			OnDeactivateDone();
		}

		/// <summary>
		/// Unload the context and child objects. Notification is also sent to clean up the assets during GC.
		/// </summary>
		protected override void OnFinish()
		{
			// Teardown order: destroy the objects, dispose the manager, reset the BattleUtils
			// state, request cleanup of unused assets, and finally let the base classes remove the
			// lightmap and report done.
			ParentObject.SetActive( false );
			UnityEngine.Object.Destroy( ParentObject );
			ParentObject = null;

			this.BattleManager.Dispose();
			JALVEDOR.ZenriTia.Battle.BattleUtils.Reset();

			NC.NotificationCenter.Instance.Notify( "JALVEDOR.NC.Context.GameScene.CLEANUP_UNUSED_ASSETS" );

			base.OnFinish();
		}

        #endregion

        #region Custom
		private void OnSceneLoaded()
		{
			// The manager is flagged before base.OnStart reports the context as started.
			this.BattleManager.IsSceneLoaded = true;
			base.OnStart();
		}

        /// <summary>
        /// Loads the scene contextually.
        /// </summary>
        /// <param name="pOnSceneLoaded">P on scene loaded.</param>
		private void LoadScene(Action pOnSceneLoaded)
        {
			NC.NotificationCenter.Instance.AddSingleListener<GameObject>( "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded );
			NC.NotificationCenter.Instance.AddSingleListener<GameObject>( "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded );
			NC.NotificationCenter.Instance.AddSingleListener<GameObject>( "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded );
			// The camera notification is not part of the joint set, so start can complete before
			// the camera has been hooked up.
			NC.NotificationCenter.Instance.AddSingleListener<GameObject>( "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_CAMERA_LOADED", OnCameraSceneLoaded );

			InitializeOnContextLoadedNotification( pOnSceneLoaded ); //load hud must happen before scene load
			Application.LoadLevelAdditiveAsync( "BattleHud" );

			EnvironmentSceneLoader.LoadEnvironment( EnvironmentSceneLoader.EnvironmentType.Mission );
			Application.LoadLevelAdditiveAsync( "DefaultGameLogicScene" );
		}

		private void OnGameSceneObjectLoaded( GameObject pObject ){
			pObject.transform.parent = ParentObject.transform;
		}

		private void OnGroundColliderGameLogicSceneLoaded( GameObject pParentObject )
		{
			// Hands the collider to the manager, then builds the battle input from it, the
			// attacking army manager and the battle recorder, and publishes it through
			// BattleUtils.Input.
			JALVEDOR.ZenriTia.Buildings.GroundCollider groundCollider = pParentObject.GetComponent< JALVEDOR.ZenriTia.Buildings.GroundCollider >();
			this.BattleManager.UpdateGroundCollider( groundCollider );
			
			JALVEDOR.ZenriTia.Battle.BattleInput input = new JALVEDOR.ZenriTia.Battle.BattleInput( groundCollider, this.BattleManager.PlayerAttackingArmyManager, this.BattleManager.GetBattleController().BattleRecorder );
			JALVEDOR.ZenriTia.Battle.BattleUtils.Input = input;
		}

		private void OnCameraSceneLoaded( GameObject pCameraObject )
		{
			this.BattleManager.SetUIReferenceToBattleCamera( pCameraObject.camera );

			WorldCameraController worldCameraController = pCameraObject.GetComponent<WorldCameraController>();

			// BattleUtils.WorldCamera is only set when the camera object carries a
			// WorldCameraController.
			if( worldCameraController != null )
			{
				JALVEDOR.ZenriTia.Battle.BattleWorldCamera battleWorldCamera = new JALVEDOR.ZenriTia.Battle.BattleWorldCamera( worldCameraController );
				JALVEDOR.ZenriTia.Battle.BattleUtils.WorldCamera = battleWorldCamera;
			}
		}

		public void InitializeManagers() {
			//在战斗的context中，会跳转到普通的context，不会调用cleanup，需要在跳转时将服务器发的解绑部队给清除
			//否则再次进入战斗，调用StartAttack时会异常，因为还是战斗上次对战的玩家信息
			var bingData = DC.DataCenter.Instance.GetData<SharedData.BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
			bingData.Data.Clear();

			// A positive id creates a MissionBattleManager; an id of 0 or below creates a
			// TutorialBattleManager, which the property type shows to derive from
			// MissionBattleManager.
			if ( this.MissionId > 0 ) {
				this.BattleManager = new JALVEDOR.ZenriTia.Mission.MissionBattleManager( ParentObject ) ;
			} else {
				this.BattleManager = new JALVEDOR.ZenriTia.Mission.TutorialBattleManager( ParentObject ) ;
			}

			this.BattleManager.PrepareForMission( this.MissionId );

			SoundFXManager.Instance.Preload();
		}

		/// <summary>
		/// Pairs the notifications to trigger the callback once all of them have been received.
		/// </summary>
		/// <param name="pCallback">Callback from context.</param>
		public void InitializeOnContextLoadedNotification( Action pCallback ) {
			var loadedNotification = new NC.JointNotification() ;
			// Waits for the battle menu notification as well, which this class does not listen to
			// on its own; start completes only after all four have arrived.
			loadedNotification.ListenTo<GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED",
				"JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED",
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED" ) ;
			loadedNotification.Callback += () => {
				pCallback() ;
			};
		}
		#endregion
	}
}
