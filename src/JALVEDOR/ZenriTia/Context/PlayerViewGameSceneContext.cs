/*
 * Sets up the scene context used to view another player's base: the constructor creates the
 * loading manager, a root GameObject and the PlayerViewManager for the viewed user. Starting the
 * context loads the HUD and logic scenes additively plus the player-base environment, and parents
 * each loaded root under that GameObject. The base start is deferred until the three loaded
 * notifications are joined. Activation and deactivation only toggle the root. Finishing removes
 * the listeners, disposes the manager, destroys the root and asks for unused assets to be cleaned
 * up.
 */
using UnityEngine;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.PlayerView;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR;

namespace JALVEDOR.ZenriTia.Context
{
    public class PlayerViewGameSceneContext : ZenriTiaContext
    {
        public PlayerViewGameSceneContext(long pViewedUserId, byte pStatus)
        {
            LoadingManager.Create();
            this.ParentObject = new GameObject("PlayerViewGameSceneContextParentObject");
            
            this.ViewedManager = new PlayerViewManager(pViewedUserId, pStatus, ParentObject);
        }
        
        public PlayerViewManager ViewedManager { get; private set; }
        
        protected override void OnStart()
        {
            // Passes base.OnStart as the completion callback, so the base start only runs once the
            // loading set up in LoadScene reports back.
            LoadScene(base.OnStart);
        }
        
        protected override void OnActivate()
        {
            // Every loaded scene root is parented under ParentObject, so toggling it shows or
            // hides the whole view at once.
            this.ParentObject.SetActive(true);
            OnActivateDone();
        }
        
        protected override void OnDeactivate()
        {
            string nextContext = GameContextManager.Instance.GetCurrentContentName();
            
            this.ParentObject.SetActive(false);
            OnDeactivateDone();
        }

        protected override void OnFinish()
        {
            // Listeners are removed and ViewedManager is disposed before the root is destroyed.
            // The cleanup notification is sent only after ParentObject is gone.
            Dispose();
            this.ParentObject.SetActive(false);
            GameObject.Destroy(this.ParentObject);
            this.ParentObject = null;
            NotificationCenter.Instance.Notify(JALVEDOR.ZenriTia.NotificationNames.NamesGameScene.CLEANUP_UNUSED_ASSETS);
            base.OnFinish();
        }
        
        public void LoadScene(System.Action pOnSceneLoaded)
        {
            NotificationCenter.Instance.AddSingleListener<GameObject>(JALVEDOR.ZenriTia.NotificationNames.NamesPlayerView.MENU_LOADED, OnGameSceneObjectLoaded);
            NotificationCenter.Instance.AddSingleListener<GameObject>(JALVEDOR.ZenriTia.NotificationNames.NamesEnvironment.ENVIRONMENT_LOADED, OnGameSceneObjectLoaded);   
            NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
            
            
            DataContainer<JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData> dataContainer = DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
			// Empties the opponent building-hero binding data held in the shared DataCenter
			// container before the new scenes load.
			dataContainer.Data.Clear();
			
			Application.LoadLevelAdditiveAsync("PlayerViewHud");
			Application.LoadLevelAdditiveAsync("DefaultGameLogicScene");
			EnvironmentSceneLoader.LoadEnvironment(EnvironmentSceneLoader.EnvironmentType.PlayerBase);
			
            InitializeOnContextLoadedNotification(pOnSceneLoaded);
        }
        
        private void Dispose()
        {
            NotificationCenter.Instance.RemoveListener<GameObject>(JALVEDOR.ZenriTia.NotificationNames.NamesPlayerView.MENU_LOADED, OnGameSceneObjectLoaded);
            NotificationCenter.Instance.RemoveListener<GameObject>(JALVEDOR.ZenriTia.NotificationNames.NamesEnvironment.ENVIRONMENT_LOADED, OnGameSceneObjectLoaded);   
            NotificationCenter.Instance.RemoveListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
            ViewedManager.Dispose();
        }
        
        private void OnGameSceneObjectLoaded(GameObject pObject)
        {
            // Reparenting ties each loaded scene root to this context's root object, so destroying
            // that root in OnFinish takes the loaded objects with it.
            pObject.transform.parent = ParentObject.transform;
        }
        
        public void InitializeOnContextLoadedNotification(System.Action pCallback)
        {
            JointNotification allNotifications = new JointNotification();

            allNotifications.ListenTo<GameObject>(
            	new string[] {
                 JALVEDOR.ZenriTia.NotificationNames.NamesEnvironment.ENVIRONMENT_LOADED,
                 JALVEDOR.ZenriTia.NotificationNames.NamesPlayerView.MENU_LOADED,
				 "JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED"} );


            allNotifications.Callback += () =>
            {
                pCallback();
            };
        }
    }
}
