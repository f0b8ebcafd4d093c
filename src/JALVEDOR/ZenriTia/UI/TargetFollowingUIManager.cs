/*
 * Spawns HUD elements that follow world objects (menus, placement buttons, resource pop-ups, timer
 * bars and meters) in response to building notifications, each as a new child of this object made
 * from a serialized prefab. Awake reads the base camera from a shared data container and
 * subscribes every handler; OnDestroy removes the same subscriptions. Each handler instantiates
 * its prefab and configures the component from the notification payload. It then calls
 * SetToStageTarget with the target transform, the base camera, the HUD camera, the scale computed
 * by the base class and this manager.
 */
namespace JALVEDOR.ZenriTia.UI
{
	using JALVEDOR.ZenriTia.Audio;
	using JALVEDOR.ZenriTia.Data;
	using JALVEDOR.ZenriTia.Sound;
	using JALVEDOR.DC;
	using JALVEDOR.NC;
	using JALVEDOR.NC.Manager;
	using UnityEngine;

	/// <summary>
	/// Used for UI Elements that must be displayed relative to the units in the game.
	/// </summary>
	public class TargetFollowingUIManager : TargetFollowingUIManagerBase
	{
		/// <summary>
		/// Cached camera from the container, kept current by CameraChangeHandler; each spawned
		/// element receives whatever value this holds at the moment it is spawned.
		/// </summary>
		private Camera mainbaseCamera;

		/// <summary>
		/// Kept so OnDestroy can detach the same change handler that Awake attached.
		/// </summary>
		private DataContainer<Camera> cameraContainer;

		#region Prefabs

		/// <summary>
		/// Building Menu Prefab.
		/// </summary>
		[SerializeField]
		private GameObject BuildingMenuPrefab;

		/// <summary>
		/// Build Mmenu Prefab.
		/// </summary>
		[SerializeField]
		private GameObject BuildButtonsPrefab;

		/// <summary>
		/// Resources animation collection prefab
		/// </summary>
		[SerializeField]
		private GameObject ResourcesCollectionAnimPrefab;

		/// <summary>
		/// Timer bar prefab
		/// </summary>
		[SerializeField]
		private GameObject TimerBarPrefab;

		/// <summary>
		/// The power meter prefab.
		/// </summary>
		[SerializeField]
		private GameObject MeterPrefab;

		#endregion

		#region MonoBehaviour Callbacks

		protected override void Awake()
		{
			// Must run first, because the base Awake computes uiScale from HUDRoot and every
			// handler here passes that scale to what it spawns.
			base.Awake();

			this.cameraContainer = DC.DataCenter.Instance.GetData<Camera>("JALVEDOR.ZenriTia.SharedData.PlayerBaseContextData.PLAYER_BASE_CAMERA");
			// Reads the current value once, since the change event reports only later updates.
			this.mainbaseCamera = this.cameraContainer.Data;
			this.cameraContainer.OnDataChanged += this.CameraChangeHandler;

			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", this.BuildingSelectHandler);
			NotificationCenter.Instance.AddListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", this.WallRowSelectHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.GhostBuildingInfo>("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_INSTANTIATED", this.GhostBuildingInstantiatedHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.FactoryBuildingInfo>("JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTED", this.ResourcesCollectedHandler);

			// Create and upgrade requests share one handler, so both take their timer data from
			// the next level; delete uses the current level.
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING", this.BuildConstructionHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", this.BuildConstructionHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_REPAIR_BUILDING", this.BuildRepairHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING", this.BuildDeleteHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_INIT", this.BuildInitHandler);
			NotificationCenter.Instance.AddListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", this.BuildCompleteHandler);
			// This notification carries three plain values instead of an info object: an index id,
			// a remaining time and the transform to follow.
			NotificationCenter.Instance.AddListener<int, int, Transform>("JALVEDOR.NC.Manager.Building.HERO_KILLED", BuildingHeroKilledHandler);

		}

		#endregion

		#region Callbacks

		/// <summary>
		/// Sets the main base camera reference from any changes to its value inside the DataContainer<Camera/>
		/// </summary>
		/// <param name="pCamera">New Camera Data</param>
		private void CameraChangeHandler(Camera pCamera)
		{
			this.mainbaseCamera = pCamera;
		}

		/// <summary>
		/// Creates a building menu in the world
		/// </summary>
		/// <param name="pInfo"></param>
		private void BuildingSelectHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// A new menu is instantiated on every selection, and this manager keeps no reference
			// to it.
			TargetFollowingMenu buildingSelectionMenu = NGUITools.AddChild(this.gameObject, this.BuildingMenuPrefab).GetComponent<TargetFollowingMenu>();
			buildingSelectionMenu.BuildingSelected(pInfo);
			buildingSelectionMenu.SetToStageTarget(pInfo.transform, this.mainbaseCamera, this.HUDCamera, this.uiScale, this);
		}

		private void WallRowSelectHandler(WallRowManagerNotification.WallRowInfo pInfo)
		{
		}

		/// <summary>
		/// Spawns a positions valid and invalid icon when a building is being ghosted
		/// </summary>
		/// <param name="pInfo"></param>
		private void GhostBuildingInstantiatedHandler(BuildingManagerNotification.GhostBuildingInfo pInfo)
		{
			TargetFollowingBuildButtons ghostButtons = NGUITools.AddChild(this.gameObject, this.BuildButtonsPrefab).GetComponent<TargetFollowingBuildButtons>();
			// Applies the payload's valid or invalid placement state before the buttons are
			// attached to their target.
			ghostButtons.PositionChangeHandler(pInfo.isValidPosition);
			ghostButtons.SetToStageTarget(pInfo.transform, this.mainbaseCamera, this.HUDCamera, this.uiScale, this);
		}

		/// <summary>
		/// Spawns an icon when resources are collected
		/// </summary>
		/// <param name="pInfo"></param>
		private void ResourcesCollectedHandler(BuildingManagerNotification.FactoryBuildingInfo pInfo)
		{
			HudResourcesCollectionAnim pAnimResource = NGUITools.AddChild(this.gameObject, this.ResourcesCollectionAnimPrefab).GetComponent<HudResourcesCollectionAnim>();
			pAnimResource.SetData(pInfo);
			// The scale is set directly and also passed to SetToStageTarget; StartAnim is called
			// only after data, scale and target are in place.
			pAnimResource.SetScale(this.uiScale);
			pAnimResource.SetToStageTarget(pInfo.transform, mainbaseCamera, this.HUDCamera, this.uiScale, this);
			pAnimResource.StartAnim();
		}

		/// <summary>
		/// Spawns a bar and timer when a building is constructed
		/// </summary>
		/// <param name="pInfo"></param>
		private void BuildConstructionHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// Offset 1 makes MakeBuildingTimer read the data of level + 1, e.g. a level 2 building
			// requesting an upgrade gets the level 3 UpgradeTime.
			MakeBuildingTimer(pInfo, 1);
		}

		/// <summary>
		/// Spawns a bar and timer when a buiding is repaired
		/// </summary>
		/// <param name="pInfo"></param>
		private void BuildRepairHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// The absolute value turns a negative remaining time into a positive one, e.g. -30
			// becomes 30; that one value fills both time arguments of SetData.
			int pRepairTime = Mathf.Abs(pInfo.remainingUpgradeTime);

			TargetFollowingTimer pRepairTimer = NGUITools.AddChild(this.gameObject, this.TimerBarPrefab).GetComponent<TargetFollowingTimer>();
			pRepairTimer.SetData(pInfo.indexId, pRepairTime, pRepairTime);
			pRepairTimer.setRepairCompletion();
			pRepairTimer.SetToStageTarget(pInfo.transform, this.mainbaseCamera, this.HUDCamera, this.uiScale, this);
		}

		/// <summary>
		/// Spawns a timer for when a building is deleted
		/// </summary>
		/// <param name="pInfo"></param>
		private void BuildDeleteHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// Offset 0, so the time comes from the building's current level data.
			MakeBuildingTimer(pInfo, 0);
		}

		/// <summary>
		/// Spawns a meter when a storage building is initialized
		/// </summary>
		/// <param name="pInfo"></param>
		private void BuildInitHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// Only data IDs 3 through 7 get a meter, and at init only when the level is zero or
			// higher.
			if (pInfo.level >= 0) {
				if (pInfo.data.ID == 3 ||
				    pInfo.data.ID == 4 ||
				    pInfo.data.ID == 5 ||
				    pInfo.data.ID == 6 ||
				    pInfo.data.ID == 7) {
					this.MakeMeter(pInfo);
				}
			}
		}

		/// <summary>
		/// Spawns a meter when a storage building is completed
		/// </summary>
		/// <param name="pInfo"></param>
		private void BuildCompleteHandler(BuildingManagerNotification.BuildingInfo pInfo)
		{
			// On completion a meter is made only for level -1, the value BuildInitHandler
			// excludes, so for a given level at most one of the two handlers makes a meter.
			if (pInfo.level == -1) {
				if (pInfo.data.ID == 3 ||
				    pInfo.data.ID == 4 ||
				    pInfo.data.ID == 5 ||
				    pInfo.data.ID == 6 ||
				    pInfo.data.ID == 7) {
					this.MakeMeter(pInfo);
				}
			}
		}

		private void MakeBuildingTimer(BuildingManagerNotification.BuildingInfo pInfo, int pLevelOffset = 0)
		{
			TargetFollowingTimer buildingTimer = NGUITools.AddChild(this.gameObject, this.TimerBarPrefab).GetComponent<TargetFollowingTimer>();

			// Looks up level data by building ID and offset level; its UpgradeTime, cast to int,
			// is passed beside remainingUpgradeTime.
			var data = GameData.Instance.BuildingData.GetBuildingLevelData(pInfo.data.ID, pInfo.level + pLevelOffset);

			buildingTimer.SetData(pInfo.indexId, pInfo.remainingUpgradeTime, (int)data.UpgradeTime);
			buildingTimer.setBuildingCompletion();
			buildingTimer.SetToStageTarget(pInfo.transform, this.mainbaseCamera, this.HUDCamera, this.uiScale, this);

		}

		private void BuildingHeroKilledHandler(int pIndexId, int pRemainingTime, Transform pTransform)
		{
			TargetFollowingTimer buildingTimer = NGUITools.AddChild(this.gameObject, this.TimerBarPrefab).GetComponent<TargetFollowingTimer>();
			// As with repairs, the remaining time fills both time arguments, and setHeroRespawn
			// also receives the index id.
			buildingTimer.SetData(pIndexId, pRemainingTime, pRemainingTime);
			buildingTimer.setHeroRespawn(pIndexId);
			buildingTimer.SetToStageTarget(pTransform, this.mainbaseCamera, this.HUDCamera, this.uiScale, this);
		}

		/// <summary>
		/// Spawns a meter for the indicated building
		/// </summary>
		/// <param name="pInfo"></param>
		private void MakeMeter(BuildingManagerNotification.BuildingInfo pInfo)
		{
			TargetFollowingMeter buildingMeter = NGUITools.AddChild(this.gameObject, this.MeterPrefab).GetComponent<TargetFollowingMeter>();
			// The meter is handed the index id, the building ID and the level from the payload.
			buildingMeter.SetToBuilding(pInfo.indexId, pInfo.data.ID, pInfo.level);
			buildingMeter.SetToStageTarget(pInfo.transform, this.mainbaseCamera, this.HUDCamera, this.uiScale, this);
		}

		#endregion

		protected override void OnDestroy()
		{
			// Unsubscribe from all data and notification sources
			this.cameraContainer.OnDataChanged -= this.CameraChangeHandler;

			// Each removal must match an AddListener in Awake, with the same key and handler; keep
			// the two lists in step when handlers are added or removed.
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_SELECTED", this.BuildingSelectHandler);
			NotificationCenter.Instance.RemoveListener<WallRowManagerNotification.WallRowInfo>("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", this.WallRowSelectHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.GhostBuildingInfo>("JALVEDOR.NC.Manager.Building.GHOST_BUILDING_INSTANTIATED", this.GhostBuildingInstantiatedHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.FactoryBuildingInfo>("JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTED", this.ResourcesCollectedHandler);
			
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_CREATE_BUILDING", this.BuildConstructionHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_UPGRADE_BUILDING", this.BuildConstructionHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_REPAIR_BUILDING", this.BuildRepairHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.REQUEST_DELETE_BUILDING", this.BuildDeleteHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_INIT", this.BuildInitHandler);
			NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.BuildingInfo>("JALVEDOR.NC.Manager.Building.BUILDING_COMPLETED", this.BuildCompleteHandler);
			NotificationCenter.Instance.RemoveListener<int, int, Transform>("JALVEDOR.NC.Manager.Building.HERO_KILLED", BuildingHeroKilledHandler);

			// Base teardown runs only after this class has detached its own listeners.
			base.OnDestroy();
		}
	}
}
