/*
 * Integration test that builds a battle by hand and leaves one attacking hero at reduced health.
 * Awake listens for the logic-scene camera notification, loads two scenes additively and starts
 * loading game data and the core bundles. Start waits for both loads, creates the sound and trap
 * managers, builds a BattleController, pre-caches a hero and places two buildings, then spawns the
 * hero after one second. Update ticks the controller and the coroutine processor only once the
 * battle has started, which happens inside the hero spawn callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.IO;

using JALVEDOR.Asset;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Localization;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Battle.Abilities;
using static JALVEDOR.ZenriTia.Battle.BattleUtils;
using JALVEDOR.ZenriTia.VFX;
using JALVEDOR.ZenriTia.BasePlayer.Attack;
using JALVEDOR.ZenriTia.Sound;
using JALVEDOR.ZenriTia.BasePlayer.ObstacleClearance;
using JALVEDOR.ZenriTia.UserProfile;
using JALVEDOR.ZenriTia.SharedData;

namespace Tests
{
    /// <summary>
    /// Registers the class with the integration test runner under this name and marks it as
    /// succeeding through assertions.
    /// </summary>
    [IntegrationTest.DynamicTest("Test_BossReviveWhenItDead")]
    [IntegrationTest.SucceedWithAssertions()]
    public class Test_BossReviveWhenItDead : MonoBehaviour 
    {
        /// <summary>
        /// Public so the spawned hero can be inspected; it is set in the spawn callback.
        /// </summary>
        public BattleHeroAttackerMobileUnit checkHeroUnit;        
        private BattleController controller;
        private Camera battleCamera;
		
        private void Awake()
        {
            // Registered before the scenes load so the camera notification is not missed; the
            // handler stores the Camera that Start hands to the controller.
            JALVEDOR.NC.NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_CAMERA_LOADED", OnCameraSceneLoaded); //Add listener for camera loaded
            Application.LoadLevelAdditive("DefaultGameLogicScene");
            Application.LoadLevelAdditive("PlayerBaseStage");
            InitGameData();
        }
        
        IEnumerator Start()
        {
            // Polls once per frame until both the game data and the core bundle report loaded.
            while(GameData.Instance.IsLoaded == false || AssetManager.Instance.IsCoreBundleLoaded == false) // wait for GameData and Core bundle to finished loading
            {
                yield return null;
            }
			
			JALVEDOR.ZenriTia.Audio.SoundFXManager.Create();
			
			// Gives the main camera an AudioListener.
			Camera.main.gameObject.AddComponent<AudioListener>();
			
			TrapsManager.Create();
            
            // Initialize
            controller = new BattleController(this.gameObject);
            
            if (controller != null)
            {
                controller.ConstructInitialize();
                controller.SetUIReferenceToBattleCamera(battleCamera);
                
                // Pre-caches hero 311 with the same first three arguments (311, 1, 1) as the hero
                // spawned below.
                controller.MobileUnitManager.PreCacheAttackingHeros(311, 1, 1);
                controller.BuildingManager.AddBuilding(1, 19, 2, 0, 45, 50, false);
				controller.BuildingManager.AddBuilding(20, 0, 3, 1, 40, 45, false);
                
                // Wait for a second so buildings can be placed
                yield return new WaitForSeconds(1.0f);
                
                Point2D pos = new Point2D(35, 40);
                // The battle starts inside the callback, once the hero exists. Health is then set
                // to 30 and UpdateSharedData is called afterwards so the new value is published.
                controller.MobileUnitManager.AddAttackerHero(pos, 311, 1, 1, 1, 2, true, (hero) => 
                {
                    checkHeroUnit = hero;
                    controller.StartBattle();
                    hero.CurrentHealth = 30.0f;
                    hero.UpdateSharedData();
                });
            }
        }
        
        private void OnCameraSceneLoaded(GameObject pCameraObj)
        {
            battleCamera = pCameraObj.GetComponent<Camera>();
        }
        
        private void Update()
        {
            if (controller != null)
            {
                if (controller.IsBattleStarted == true)
                {
                    // Nothing ticks until StartBattle has run in the spawn callback, so the battle
                    // and its coroutines advance only from then on.
                    controller.Update();
                    
                    // Call Update on coroutine processor on Battle
                    CoroutineProcessor.Update();
                }
            }
        }
        
        private void InitGameData()
        {
            // Guarded so a data load that is already running or finished is not started again.
            if (GameData.Instance.HasLoadingStarted == false && GameData.Instance.IsLoaded == false)
            {
                GameData.Instance.LoadAsynchronous();
            }
            
            AssetManager.LoadDefaultIndex();
            AssetManager.Instance.LoadCoreBundles(null);
            
            // Creates the battle settings data that the battle code uses.
            BattleSettingsData.Create();
        }
    }
}
