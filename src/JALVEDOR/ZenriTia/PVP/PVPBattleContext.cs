/*
 * Runs one PvP battle scene as a game context. The constructor stores the opponent user id,
 * subscribes to attack-failure and popup-exit notifications and creates a parent GameObject.
 * OnStart then builds the grid and battle manager, queues battle music and starts additive scene
 * loads. Load notifications reparent the loaded objects and hand the ground collider and camera to
 * the battle manager and BattleUtils, and a joint notification marks the scene as loaded. A failed
 * attack opens a popup whose confirm or close pops the context, and OnFinish destroys the parent
 * object, disposes the manager and removes both listeners.
 */
using System;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.GameConfig.Framework;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.SEC;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.ZenriTia.PVP
{
	/// <summary>
	/// Represent pvp battle secen context.
	/// </summary>
	public class PVPBattleContext : ZenriTiaContext
	{
		/// <summary>
		/// The battle game logic grid.
		/// </summary>
		public Grid GroundGrid { get; private set; }
		
		public PVPBattleManager BattleManager { get; private set; }
		
		public long ObjUserId { get; private set; }

		/// <summary>
		/// Set when an attack-failure notification arrives and cleared when its popup is confirmed.
		/// While it is set, OnStart skips all setup and a popup-exit notification ends the battle.
		/// </summary>
		private bool pBattleFail = false;
		/// <summary>
		/// Set only by DestroyContext. It keeps the context from being popped twice when both the
		/// popup callback and the exit notification fire.
		/// </summary>
		private bool isExitingBattle = false;
		
		public PVPBattleContext(long pObjUserId)
		{		
			ObjUserId = pObjUserId;
			
			NotificationCenter.Instance.AddListener<int, int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_ATTACK_FAIL", BattleAttackFailedNotificationHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT",BattleAttackFailedNotificationHandlerCancel);
			ParentObject = new UnityEngine.GameObject("BattleSceneContextParentObject");
		}
		
		#region ZenriTiaContext implementation
		
		/// <summary>
		/// Gets called when [start].
		/// </summary>
		protected override void OnStart()
		{
			// Skips managers, music and scene loading if a failure arrived before start or the
			// battle is already being left.
			if (!pBattleFail && !isExitingBattle)
			{
				// Must run before LoadScene, because the load handlers dereference BattleManager.
				InitializeManagers();

				MusicManager.Instance.Enqueue(Music.Battle, 1.0f, 1.0f, true);
				LoadScene();
			
				base.OnStart();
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

			// The context name is read here but not used.
			string contextName = GameContextManager.Instance.GetCurrentContentName();
		}
		
		/// <summary>
		/// Stop current context.
		/// </summary>
		protected override void OnFinish()
		{
			ParentObject.SetActive(false);
			GameObject.Destroy(ParentObject);
			ParentObject = null;
			
			// BattleManager stays null when OnStart skipped InitializeManagers, so it is only
			// disposed if it was created.
			if (this.BattleManager != null)
			{
				this.BattleManager.Dispose();
			}

			NotificationCenter.Instance.RemoveListener<int, int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_ATTACK_FAIL", BattleAttackFailedNotificationHandler);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.POPUP_EXIT",BattleAttackFailedNotificationHandlerCancel);
			
			BattleUtils.Reset();
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.GameScene.CLEANUP_UNUSED_ASSETS");
			
			base.OnFinish();
		}
		
		#endregion ZenriTiaContext implementation
		
		public void LoadScene()
		{
			// Listeners are registered before the loads below begin, so no loaded notification is
			// missed.
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED", OnGameSceneObjectLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED", OnGroundColliderGameLogicSceneLoaded);
			NotificationCenter.Instance.AddSingleListener<GameObject>("JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_CAMERA_LOADED", OnCameraSceneLoaded);
				
			Application.LoadLevelAdditiveAsync("BattleHud");
			Application.LoadLevelAdditiveAsync("DefaultGameLogicScene");
			EnvironmentSceneLoader.LoadEnvironment(EnvironmentSceneLoader.EnvironmentType.PvP);
				
			InitializeOnContextLoadedNotification(OnSceneLoaded);
		}
		
		private void OnSceneLoaded()
		{
			// ParentObject is null once OnFinish has run, so a load notification that arrives
			// after the context finished is ignored. The handlers below use the same check.
			if (this.ParentObject == null)
				return;
			this.BattleManager.IsSceneLoaded = true;	
		}
		
		private void OnGameSceneObjectLoaded(UnityEngine.GameObject pObject)
		{
			if (this.ParentObject == null)
				return;
			pObject.transform.parent = this.ParentObject.transform;
		}
		
		private void OnGroundColliderGameLogicSceneLoaded(UnityEngine.GameObject pParentObject)
		{
			if (this.ParentObject == null)
				return;
			GroundCollider collider = pParentObject.GetComponent<GroundCollider>();
			
			this.BattleManager.UpdateGroundCollider(collider);
			
			// Builds the input from the collider that was just given to the manager, plus the
			// controller's battle recorder.
			BattleInput input = new BattleInput(collider, this.BattleManager.AttackingArmyManager, 
				this.BattleManager.GetBattleController().BattleRecorder);
			BattleUtils.Input = input;			
		}
		
		private void OnCameraSceneLoaded(UnityEngine.GameObject pCameraObject)
		{
			if (this.ParentObject == null)
				return;
			this.BattleManager.SetUIReferenceToBattleCamera(pCameraObject.camera);
			WorldCameraController controller = pCameraObject.GetComponent<WorldCameraController>();
			// The world camera is only replaced when the loaded object carries a
			// WorldCameraController.
			if(controller != null)
			{
				var camera = new Battle.BattleWorldCamera(controller);
				BattleUtils.WorldCamera = camera;
			}
		}
		
		/// <summary>
		/// Initializes the managers.
		/// </summary>
		public void InitializeManagers()
		{             
			var data = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
			// Empties the opponent's building-hero bindings so that PrepareForPVPBattle starts
			// from an empty set.
			data.Data.Clear();
			GroundGrid = new Grid(new Point2D(84, 84), new Vector2(0.5f, 0.5f), UnityEngine.Vector3.zero);
			this.BattleManager = new PVPBattleManager(ParentObject);
			this.BattleManager.PrepareForPVPBattle(ObjUserId);
		}
		
		public void InitializeOnContextLoadedNotification(Action pCallback)
		{
			var noti = new JointNotification();

			// Includes the battle menu notification, which LoadScene itself does not listen for.
			// The callback passes through to pCallback, which is OnSceneLoaded.
			noti.ListenTo<GameObject>(new string[] {"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.ENVIRONMENT_LOADED",
					"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_LOADED",
					"JALVEDOR.NC.Context.BattleContext.LOGIC_BATTLEMENU_LOADED",
					"JALVEDOR.NC.ZenriTia.EnvironmentSceneLoadingNotification.LOGIC_SCENE_GROUND_COLLIDER_LOADED"});
			
			noti.Callback += () => 
			{
				pCallback.Invoke();
			};
		}

		
		private void BattleAttackFailedNotificationHandler(int pTitle, int pContext)
		{		
			pBattleFail = true;
	
			PromptPopup.OpenWindow(TextHelper.GetText(pTitle), TextHelper.GetText(pContext), 
				TextHelper.GetText(1), OnCallbackForBattleAttackFailed, null);				
		}
		
		private void BattleAttackFailedNotificationHandlerCancel()
		{
			if (pBattleFail && !isExitingBattle)
			{
				DestroyContext();
			}
		}
		
		private void OnCallbackForBattleAttackFailed()
		{
			pBattleFail = false;
			
			if (!isExitingBattle)
			{
				DestroyContext();
			}
		}
		
		private void DestroyContext()
		{
			// Set first, so a later popup-exit or popup callback cannot pop the context again.
			isExitingBattle = true;
			
			// Pops this context, then tells the battle UI to tear down and closes every open
			// dialog.
			GameContextManager.Instance.PopContext();
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_DESTROY_UI");
			WindowManager.Instance.PopAllDialogs();	
		}
	}
}
