/*
 * A context that loads the default game logic scene additively, together with the player-base
 * environment. Every object reported by the environment and logic-scene loaded notifications is
 * parented under one ParentObject. Start completes only after a joint notification has received
 * all three loading notifications. Activation and deactivation toggle that parent, and finishing
 * destroys it before the base classes remove the last lightmap and report done.
 */
namespace JALVEDOR.ZenriTia.Context
{
	using System;
	using System.Linq;

	using UnityEngine;

	using JALVEDOR.GameContext;
	using JALVEDOR.ZenriTia.UI;

    public class BattleGameContext : ZenriTiaContext
    {
        #region Constructor

        public BattleGameContext()
        {
        }

        #endregion
        #region Properties

		public Grid GroundGrid{ get; private set;}
		#endregion

        #region Game related
        protected override void OnStart()
        {
			InitializeManagers();
			// base.OnStart is passed as the completion, so the start callback fires only after the
			// joint notification has received every loading notification.
			LoadScene( base.OnStart );
        }

        protected override void OnActivate()
        {
			ParentObject.SetActive( true ); 
			OnActivateDone();
        }

        protected override void OnDeactivate()
        {
			ParentObject.SetActive( false );
            OnDeactivateDone();
        }

        protected override void OnFinish()
        {
			// The parent is destroyed before base.OnFinish, which removes the last lightmap and
			// then calls the finish callback.
			ParentObject.SetActive( false );
			UnityEngine.Object.Destroy( ParentObject );
			ParentObject = null;


            base.OnFinish();
        }
        #endregion

        #region Custom
        /// <summary>
        /// Loads the game logic scene and the player base environment, then calls back once all parts are loaded.
        /// </summary>
        /// <param name="pOnSceneLoaded">P on scene loaded.</param>
		public void LoadScene(Action pOnSceneLoaded) {
			// The parent must exist before any loaded notification arrives, because the single
			// listeners reparent objects under it.
			ParentObject = new GameObject( "BattleSceneContextParentObject" );

			NC.NotificationCenter.Instance.AddSingleListener<GameObject>( "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded );
			NC.NotificationCenter.Instance.AddSingleListener<GameObject>( "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded );
			NC.NotificationCenter.Instance.AddSingleListener<GameObject>( "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded );

			Application.LoadLevelAdditiveAsync( "DefaultGameLogicScene" );
			EnvironmentSceneLoader.LoadEnvironment( EnvironmentSceneLoader.EnvironmentType.PlayerBase );

			InitializeOnContextLoadedNotification( pOnSceneLoaded );
		}

		private void OnGameSceneObjectLoaded( GameObject pObject ){
			pObject.transform.parent = ParentObject.transform;
		}

		private void OnGroundColliderGameLogicSceneLoaded( GameObject pParentObject )
		{
		}

		public void InitializeManagers() {
			// The grid is created again on every start, replacing any earlier one.
			this.GroundGrid = new Grid( new Point2D( 84, 84 ), new Vector2( 0.5f, 0.5f ), Vector3.zero );
		}

		/// <summary>
		/// Pairs the notifications to trigger the callback once all of them have been received.
		/// </summary>
		/// <param name="pCallback">Callback from context.</param>
		public void InitializeOnContextLoadedNotification( Action pCallback ) {
			// The joint notification calls back only once all three names have been received, in
			// any order.
			var loadedNotification = new NC.JointNotification() ;
			loadedNotification.ListenTo<GameObject>(
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED",
				"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED" ) ;
			loadedNotification.Callback += () => {
				pCallback() ;
			};
		}
		#endregion
	}
}
