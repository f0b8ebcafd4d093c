/*
 * Runs the player's own base by keeping its registered building entities in step with the game
 * server. It turns UI notifications into server requests and applies the server's responses to
 * entities, the grid and shared data. The constructor wires every server response handler and
 * notification listener, and Dispose removes the same ones, so a handler added to one must be
 * added to the other. Create, upgrade, move, cancel, speed, delete and tower-swap requests are
 * only sent here; the matching MSG_RESP handler changes the entities later, and most handlers then
 * rebuild the store table, level table and worker count from buildingsTable. A placement ghost
 * lives between choosing a building and the create response, and input on real buildings is
 * switched off during that time.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Soldier;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	/// <summary>
	/// Extends the editable manager with server traffic; entities are keyed by their server IndexId
	/// in buildingsTable, and that key is what every response handler looks up.
	/// </summary>
	public class PlayerBaseBuildingManager : EditableBuildingManager
	{
	    /// <summary>
	    /// Text id passed to TextHelper.GetText for the error shown when InstantiateGhostBuilding
	    /// finds no free spot.
	    /// </summary>
	    private const int NO_PLACE_FOR_NEW_BUILDING_TEXT_ID = 2510;
	
	    /// <summary>
	    /// Per-building records mirrored from server data and published in the constructor; every
	    /// handler that adds, moves, changes or removes a building updates it too.
	    /// </summary>
	    private PlayerBuildingData playerBuildingSharedData;
	    /// <summary>
	    /// The building being placed but not yet confirmed; it is set in the asset callback of
	    /// InstantiateGhostBuildingWithPosition and cleared by cancelling or by the create
	    /// response.
	    /// </summary>
	    private BuildingGhostEntity ghostBuilding;
	    /// <summary>
	    /// Store entries keyed by building type id, rebuilt in place by
	    /// UpdateAvailableStoreBuildingsTable and announced through the container below.
	    /// </summary>
	    private Dictionary<int, BuildingManagerData.ShopBuildingInfo> availableStoreBuildings;
	    private DataContainer<Dictionary<int, BuildingManagerData.ShopBuildingInfo>> availableStoreBuildingsDataContainer;
	    /// <summary>
	    /// Highest level per building type id among registered buildings, rebuilt by
	    /// UpdateBuildingsLevelTable.
	    /// </summary>
	    private Dictionary<int, int> buildingsLevelTable;
	    private DataContainer<Dictionary<int, int>> buildingsLevelTableContainer;
	
	    private PlayerBaseResourceManager resourceManager;
	    private PlayerBaseArmyCampManager armyCampManager;
	    private PlayerBaseHeroBaseManager heroBaseManager;
	    /// <summary>
	    /// Created only if the shared player data is initialized at construction;
	    /// UpdateWorkersAvailable writes WorkersUsed into it.
	    /// </summary>
	    private DataContainer<PlayerData> playerDataContainer;
	    /// <summary>
	    /// Holds the in-progress building that finishes first; an indexId of -1 means none.
	    /// </summary>
	    private DataContainer<BuildingManagerData.BuildingUpgradeInfo> nextBuildingToBeCompletedContainer;
	
	    /// <summary>
	    /// Raised through OnBuildingUpgraded once a build-complete response has been applied.
	    /// </summary>
	    public event EventHandler<BuildingManagerEventArgs> BuildingUpgradedEvent;
	
		/// <summary>
		/// The first set creates the building camera controller; later sets only hand the new
		/// camera to that same controller instance.
		/// </summary>
		public WorldCameraController WorldCameraController {
			get { return cameraController; }
			set {
				cameraController = value;

				if( buildingCameraController == null ) {
					buildingCameraController = new PlayerBaseBuildingCameraController( this, cameraController );
				}
				else {
					buildingCameraController.CameraController = cameraController;
				}
			}
		}
		private WorldCameraController cameraController;
		public PlayerBaseBuildingCameraController buildingCameraController;
		
	    /// <summary>
	    /// Server handlers are tied to the StateGame connection state; the tables and containers
	    /// they write to are created further down in this same call.
	    /// </summary>
	    public PlayerBaseBuildingManager(Grid pGrid, GameObject pParent) : base(pGrid, pParent)
	    {
	        ghostBuilding = null;
	
	        ZenriTiaServerConnection zenriTiaServerConnection = ZenriTiaServerConnection.Instance;
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_MOVEBUILD>(OnMessageReceived_MSG_RESP_MOVEBUILD, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_REPAIRBUILDCOMPLETE>(OnMessageReceived_MSG_RESP_REPAIRBUILDCOMPLETE, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDCOMPLETE>(OnMessageReceived_MSG_RESP_BUILDCOMPLETE, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_CANCELBUILD>(OnMessageReceived_MSG_RESP_CANCELBUILD, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_DELETEBUILDING>(OnMessageReceived_MSG_RESP_DELETEBUILDING, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_DELBUILDCOMPLETE>(OnMessageReceived_MSG_RESP_DELBUILDCOMPLETE, ZenriTiaServerConnection.StateGame);
	        zenriTiaServerConnection.RegisterOnMessageReceivedDelegate<MSG_RESP_CHANGEBUILDING>(OnMessageReceived_MSG_RESP_CHANGEBUILDING, ZenriTiaServerConnection.StateGame);
	
	        // 100 is only the starting capacity; the dictionaries grow as needed.
	        availableStoreBuildings = new Dictionary<int, BuildingManagerData.ShopBuildingInfo>(100);
	        availableStoreBuildingsDataContainer = DataCenter.Instance.CreateData<Dictionary<int, BuildingManagerData.ShopBuildingInfo>>(BuildingManagerData.AVAILABLE_STORE_BUILDINGS, availableStoreBuildings);
	
	        buildingsLevelTable = new Dictionary<int, int>(100);
	        buildingsLevelTableContainer = DataCenter.Instance.CreateData<Dictionary<int, int>>(BuildingManagerData.BUILDINGS_LEVEL_TABLE, buildingsLevelTable);
	
	        NotificationCenter.Instance.AddListener<BuildingManagerNotification.TransactionInfo>(BuildingManagerNotification.DO_UPGRADE_BUILDING, UpgradeBuilding);
	        NotificationCenter.Instance.AddListener<int>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING, InstantiateGhostBuilding);
	        NotificationCenter.Instance.AddListener<int, Point2D>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING_WITH_POSITION, InstantiateGhostBuildingWithPosition);
	        NotificationCenter.Instance.AddListener(BuildingManagerNotification.DO_CANCEL_GHOST_BUILDING, CancelGhostBuilding);
	        NotificationCenter.Instance.AddListener<bool>(BuildingManagerNotification.DO_CONFIRM_GHOST_BUILDING, ConfirmGhostBuilding);
	        NotificationCenter.Instance.AddListener<int>(BuildingManagerNotification.DO_CANCEL_BUILDING, CancelBuilding);
	        NotificationCenter.Instance.AddListener<int>(BuildingManagerNotification.DO_SPEED_BUILDING, SpeedBuilding);
	        NotificationCenter.Instance.AddListener<BuildingManagerNotification.TransactionInfo>(BuildingManagerNotification.DO_SELL_BUILDING, DeleteBuilding);
	        NotificationCenter.Instance.AddListener<BuildingManagerNotification.TransactionInfo>(BuildingManagerNotification.DO_DELETE_BUILDING, DeleteBuilding);
	        NotificationCenter.Instance.AddListener<BuildingManagerNotification.TowerSwapInfo>(BuildingManagerNotification.DO_TOWER_SWAP, TowerSwap);
	        NotificationCenter.Instance.AddListener(BuildingManagerNotification.DO_DESELECT, DeselectBuilding);
	
	        playerBuildingSharedData = new PlayerBuildingData();
	        // Published under a fixed name that Dispose removes with the same string, so the two
	        // must match.
	        DataCenter.Instance.CreateData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data", playerBuildingSharedData);
	        DataContainer<PlayerData> playerSharedData = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
	        // If the shared player data isn't initialized yet, playerDataContainer stays null.
	        if (playerSharedData.IsInitialized)
	        {
	            playerDataContainer = DataCenter.Instance.CreateData<PlayerData>("JALVEDOR.SharedData.PLAYER_WORKERS_ID", playerSharedData.Data);
	        }
	        // Starts with indexId -1, the same no-building marker that UpdateWorkersAvailable and
	        // Clear use.
	        BuildingManagerData.BuildingUpgradeInfo nextBuilding = new BuildingManagerData.BuildingUpgradeInfo();
	        nextBuilding.indexId = -1;
	        nextBuildingToBeCompletedContainer = DataCenter.Instance.CreateData<BuildingManagerData.BuildingUpgradeInfo>(BuildingManagerData.NEXT_BUILDING_TO_BE_COMPLETED, nextBuilding);
	
	        // The resource manager is started here, while the army camp and hero base managers
	        // below are only constructed.
	        resourceManager = new PlayerBaseResourceManager(this);
	        resourceManager.Start();
	
	        armyCampManager = new PlayerBaseArmyCampManager(this);
	        heroBaseManager = new PlayerBaseHeroBaseManager(this);
	
	        // Relays the army camps' loaded notification as the base's fully loaded one.
	        SetupPlayerBaseLoadedNotification();
	        // Stored as a delegate so CleanupUnusedBuildingAssets can hand the check to the asset
	        // manager.
	        IsContainBuildingPrefab = ContainBuildingPrefab;
	    }
	
	    /// <summary>
	    /// Undoes the constructor's handler and listener registrations one for one; the hero base
	    /// and army camp managers are disposed before base.Dispose runs.
	    /// </summary>
	    public override void Dispose()
	    {
	        ZenriTiaServerConnection zenriTiaServerConnection = ZenriTiaServerConnection.Instance;
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO>(OnMessageReceived_MSG_RESP_BUILDINFO);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_MOVEBUILD>(OnMessageReceived_MSG_RESP_MOVEBUILD);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_REPAIRBUILDCOMPLETE>(OnMessageReceived_MSG_RESP_REPAIRBUILDCOMPLETE);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_CREATEBUILD>(OnMessageReceived_MSG_RESP_CREATEBUILD);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDCOMPLETE>(OnMessageReceived_MSG_RESP_BUILDCOMPLETE);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_CANCELBUILD>(OnMessageReceived_MSG_RESP_CANCELBUILD);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_DELETEBUILDING>(OnMessageReceived_MSG_RESP_DELETEBUILDING);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_DELBUILDCOMPLETE>(OnMessageReceived_MSG_RESP_DELBUILDCOMPLETE);
	        zenriTiaServerConnection.UnregisterOnMessageReceivedDelegate<MSG_RESP_CHANGEBUILDING>(OnMessageReceived_MSG_RESP_CHANGEBUILDING);
	
	        NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.TransactionInfo>(BuildingManagerNotification.DO_UPGRADE_BUILDING, UpgradeBuilding);
	        NotificationCenter.Instance.RemoveListener<int>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING, InstantiateGhostBuilding);
	        NotificationCenter.Instance.RemoveListener<int, Point2D>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING_WITH_POSITION, InstantiateGhostBuildingWithPosition);
	        NotificationCenter.Instance.RemoveListener(BuildingManagerNotification.DO_CANCEL_GHOST_BUILDING, CancelGhostBuilding);
	        NotificationCenter.Instance.RemoveListener<bool>(BuildingManagerNotification.DO_CONFIRM_GHOST_BUILDING, ConfirmGhostBuilding);
	        NotificationCenter.Instance.RemoveListener<int>(BuildingManagerNotification.DO_CANCEL_BUILDING, CancelBuilding);
	        NotificationCenter.Instance.RemoveListener<int>(BuildingManagerNotification.DO_SPEED_BUILDING, SpeedBuilding);
	        NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.TransactionInfo>(BuildingManagerNotification.DO_SELL_BUILDING, DeleteBuilding);
	        NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.TransactionInfo>(BuildingManagerNotification.DO_DELETE_BUILDING, DeleteBuilding);
	        NotificationCenter.Instance.RemoveListener<BuildingManagerNotification.TowerSwapInfo>(BuildingManagerNotification.DO_TOWER_SWAP, TowerSwap);
	        NotificationCenter.Instance.RemoveListener(BuildingManagerNotification.DO_DESELECT, DeselectBuilding);
	
	        heroBaseManager.Dispose();
	        armyCampManager.Dispose();
	        DataCenter.Instance.Remove("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data");
	        base.Dispose();
	    }
	
		/// <summary>
		/// Refreshes triggered traps through TrapsManager when this context becomes active.
		/// </summary>
		public void OnContextActivate()
		{			
	        TrapsManager.Instance.SetTriggeredTraps();
		}
	
	    /// <summary>
	    /// The JointNotification listens for PLAYER_BASE_ARMY_CAMPS_LOADED, and its callback
	    /// broadcasts PLAYER_BASE_FULLY_LOADED.
	    /// </summary>
	    private void SetupPlayerBaseLoadedNotification()
	    {
	        JointNotification jointNotification = new JointNotification();
	        jointNotification.ListenTo(BuildingManagerNotification.PLAYER_BASE_ARMY_CAMPS_LOADED);
	        jointNotification.Callback += delegate()
	        {
	            NotificationCenter.Instance.Notify(BuildingManagerNotification.PLAYER_BASE_FULLY_LOADED);
	        };
	    }
	
	    /// <summary>
	    /// Wraps the entity in event args and raises BuildingUpgradedEvent only if something has
	    /// subscribed.
	    /// </summary>
	    protected void OnBuildingUpgraded(BuildingEntity pEntity)
	    {
	        BuildingManagerEventArgs e = new BuildingManagerEventArgs(pEntity);
	        if (BuildingUpgradedEvent != null)
	        {
	            BuildingUpgradedEvent(this, e);
	        }
	    }

		
#region BuildingSelection

	    /// <summary>
	    /// The base class updates local placement first, then the server is told the new spot.
	    /// Positions on the wire are the top-left tile plus Lattice2: top-left (10, 12) with
	    /// Lattice2 1 is sent as (11, 13), and CreateBuildingEntity subtracts the same amount when
	    /// reading positions back.
	    /// </summary>
	    public override void BuildingMoved(ISelectableBuildingEntity pBuilding)
	    {
	        base.BuildingMoved(pBuilding);
	
	        BuildingEntity movedBuilding = pBuilding as BuildingEntity;
	        MSG_REQUEST_MOVEBUILD msgMoveBuild = new MSG_REQUEST_MOVEBUILD();
	        msgMoveBuild.IndexId = movedBuilding.IndexId;
	        msgMoveBuild.PosX = (ushort)(movedBuilding.TopLeftCoords.x + movedBuilding.EntityData.Lattice2);
	        msgMoveBuild.PosY = (ushort)(movedBuilding.TopLeftCoords.y + movedBuilding.EntityData.Lattice2);
	        ZenriTiaServerConnection.Instance.SendMessage(msgMoveBuild);
	    }

#endregion
	
	    /// <summary>
	    /// Registers the entity at once and returns it before its asset has loaded, so SceneObject
	    /// is unset until the callback runs. The callback parents the object under ParentObject and
	    /// only then sends the upgrade state, BUILDING_INIT and the created hook. Returns null when
	    /// the type id has no building data, and the caller then skips the shared record.
	    /// </summary>
	    private PlayerBuildingEntity InstantiateBuilding(int pBuildingId, int pLevel, int pIndexId, int pNeedTime, int pStorage, ushort pPosX, ushort pPosY)
	    {
	        PlayerBuildingEntity building = null;
	
	        bool hasBuildingData = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.HasBuildingDataForId(pBuildingId);
	        if (hasBuildingData)
	        {
	            building = CreateBuildingEntity(pBuildingId, pLevel, pIndexId, pNeedTime, pStorage, pPosX, pPosY, null);
	            RegisterBuildingEntity(building);
	
	            BuildingAssetManager.Instance.GetBuilding(pBuildingId, pLevel, GameAssetContext.Base, (result) =>
	            {
	                building.SetSceneObject(result);
	                building.SceneObject.transform.parent = ParentObject.transform;
	                NotifyBuildingUpgradeInfo(building);
	                NotificationCenter.Instance.Notify(BuildingManagerNotification.BUILDING_INIT, ExtractBuidilingNotificationInfo(building));
	                OnBuildingCreated(building);
	            });
	        }
	        else { }
	
	        return building;
	    }
	
	    /// <summary>
	    /// Picks the entity class from the building type. Vaults, mines, barracks, hero bases,
	    /// traps and towers each get their own class, and any other type gets a plain
	    /// PlayerBuildingEntity. pStorage reaches only the mine, hero base and trap classes.
	    /// </summary>
	    private PlayerBuildingEntity CreateBuildingEntity(int pBuildingTypeId, int pLevel, int pIndexId, int pNeedTime, int pStorage, ushort pPosX, ushort pPosY, GameObject pSceneObject)
	    {
	        PlayerBuildingEntity building = null;
	
	        BaseBuildingData data = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingTypeId);
	        // Server positions are converted back to top-left tiles: (11, 13) with Lattice2 1
	        // becomes (10, 12).
	        Point2D coords = new Point2D(pPosX - data.Lattice2, pPosY - data.Lattice2);
	        switch (BuildingDataBag.GetBuildingType(pBuildingTypeId))
	        {
	            case BuildingDataBag.BuildingType.GoldVault:
	            case BuildingDataBag.BuildingType.ManaVault:
	                building = new PlayerResourceVaultBuildingEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject);
	                break;
	            case BuildingDataBag.BuildingType.GoldMine:
	            case BuildingDataBag.BuildingType.ManaMine:
	                building = new PlayerResourceFactoryBuildingEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject, pStorage);
	                break;
	            case BuildingDataBag.BuildingType.Barrack:
	                building = new PlayerArmyCampBuildingEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject);
	                break;
	            case BuildingDataBag.BuildingType.HeroBase:
	                building = new PlayerHeroBaseBuildingEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject, pStorage);
	                break;
	            case BuildingDataBag.BuildingType.BombTrap:
	            case BuildingDataBag.BuildingType.HeroTrap:
	            case BuildingDataBag.BuildingType.AirTrap:
	                building = new PlayerTrapEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject, pStorage);
	                break;
	            case BuildingDataBag.BuildingType.WatchTower:
	                building = new PlayerTowerEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject);
	                break;
	            case BuildingDataBag.BuildingType.ArcherTower:
	            case BuildingDataBag.BuildingType.MagicTower:
	            case BuildingDataBag.BuildingType.CannonTower:
	                building = new PlayerGarrisonableTowerEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject);
	                break;
	            default:
	                building = new PlayerBuildingEntity(pIndexId, this, data, pLevel, pNeedTime, coords, pSceneObject);
	                break;
	        }
	
	        return building;
	    }
	
	    /// <summary>
	    /// Positive remaining time means construction or an upgrade is running. Level -1 marks a
	    /// first build, so it is sent as a create request and not an upgrade. Negative time on a
	    /// non-trap means a repair, and zero sends nothing.
	    /// </summary>
	    public void NotifyBuildingUpgradeInfo(PlayerBuildingEntity pEntity)
	    {
	        if (pEntity.RemainingUpgradeTime > 0)
	        {
	            NotificationCenter.Instance.Notify<BuildingManagerNotification.BuildingInfo>(pEntity.Level == -1 ? BuildingManagerNotification.REQUEST_CREATE_BUILDING : BuildingManagerNotification.REQUEST_UPGRADE_BUILDING, ExtractBuidilingNotificationInfo(pEntity));
	        }
	        else if (pEntity.RemainingUpgradeTime < 0 && !pEntity.IsTrap())
	        {
	            NotificationCenter.Instance.Notify<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_REPAIR_BUILDING, ExtractBuidilingNotificationInfo(pEntity));
	        }
	    }
	
	    /// <summary>
	    /// Picks a start tile at the camera's view centre, or (20, 20) without a ground plane, then
	    /// searches for a free spot before showing the ghost.
	    /// </summary>
	    public void InstantiateGhostBuilding(int pBuildingId)
	    {
	        BaseBuildingData buildingData = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
	        if (buildingData == null)
	            return;
	
	        Point2D initPoint = new Point2D(20, 20);
			if (groundPlane != null) {
				Vector3 viewportCenter = groundPlane.GetCameraCenterHitPoint( );
				initPoint = GridUtil.WorldPointToTileCoord( viewportCenter, Grid );
			}
	        // Shifts the centre tile to a top-left corner by Lattice2, as with server positions.
	        initPoint = new Point2D(initPoint.x - buildingData.Lattice2, initPoint.y - buildingData.Lattice2);
	
	        // snap to closest even number for initial building space
	        initPoint.x -= initPoint.x & 0x1;
	        // Both axes round down: 7 becomes 6 and 8 stays 8, so the start tile always lands on
	        // even coordinates.
	        initPoint.y -= initPoint.y & 0x1;
	
	        // The search size covers the footprint plus a Lattice2 margin on each side: Lattice1 3
	        // and Lattice2 1 give 5.
	        int radius = buildingData.Lattice1 + buildingData.Lattice2 * 2;
	        initPoint = GridUtil.GetPlaceablePoint(Grid, initPoint, new Point2D(radius, radius), 2);
	
	        // A negative coordinate from GetPlaceablePoint counts as no free spot, so the error
	        // text is shown and no ghost is made.
	        bool placePointExists = initPoint.x >= 0 && initPoint.y >= 0;
	        if (placePointExists)
	        {
	            InstantiateGhostBuildingWithPosition(pBuildingId, initPoint);
	        }
	        else
	        {
	            string message = TextHelper.GetText(NO_PLACE_FOR_NEW_BUILDING_TEXT_ID);
	            OverScreenText.Push(message, OverScreenText.Intention.Error);
	        }
	    }
	
	    /// <summary>
	    /// Any earlier ghost is cancelled first so only one exists at a time. The new ghost is
	    /// built inside the asset callback with index -1, so ghostBuilding stays null until the
	    /// asset arrives.
	    /// </summary>
	    public void InstantiateGhostBuildingWithPosition(int pBuildingId, Point2D pInitPoint)
	    {
	        if (ghostBuilding != null)
	            CancelGhostBuilding();
	
	        BaseBuildingData data = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
	        if (data == null)
	            return;
	
	        // Ghosts always load the type's level 0 asset.
	        BuildingAssetManager.Instance.GetBuilding(pBuildingId, 0, GameAssetContext.Base, (result) =>
	        {
	            GameObject graphics = result;
	            graphics.transform.parent = ParentObject.transform;
	            ghostBuilding = new BuildingGhostEntity(-1, this, data, 0, pInitPoint, graphics);
	        
	            // Clears any real selection before the ghost is selected.
	            DeselectBuilding();
	
	            buildingSelectManager.SelectGhostBuilding(ghostBuilding);
	            ghostBuilding.BuildingSelected(this, true);
	            OnBuildingSelected(ghostBuilding);
	            // Input on real buildings is off while placing; CancelGhostBuilding and the create
	            // response turn it back on.
	            SetBuildingsInputEnabled(false);
	
	            BuildingManagerNotification.GhostBuildingInfo info = new BuildingManagerNotification.GhostBuildingInfo();
	            info.transform = graphics.transform;
	            // Validity is checked with the same value 2 that GetPlaceablePoint was given in
	            // InstantiateGhostBuilding.
	            info.isValidPosition = Grid.CanPlaceGridEntity(ghostBuilding, 2);
	            NotificationCenter.Instance.Notify<BuildingManagerNotification.GhostBuildingInfo>(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, info);
	        });
	    }
	
	    /// <summary>
	    /// Upgrades reuse the create request with the building's existing IndexId. The reply comes
	    /// back through the create response, which finds the registered entity and only sets its
	    /// remaining time. The follow-up notification carries the target level, the current level
	    /// plus one, so 3 for a level 2 building.
	    /// </summary>
	    private void UpgradeBuilding(BuildingManagerNotification.TransactionInfo pInfo)
	    {
	        MSG_REQUEST_CREATEBUILD msgCreateBuilding = new MSG_REQUEST_CREATEBUILD();
	        BuildingEntity targetEntity = GetRegisteredBuildingEntity(pInfo.buildingId) as BuildingEntity;
	        if (targetEntity == null)
	            return;
	
	        // The start-upgrading sound plays only when the scene object has a
	        // BuildingSoundFXPlayer.
	        BuildingSoundFXPlayer soundFXPlayer = targetEntity.SceneObject.GetComponent<BuildingSoundFXPlayer>();
	        if (soundFXPlayer != null)
	        {
	            soundFXPlayer.PlaySoundForEvent(BuildingInputTrigger.OnStartUpgrading);
	        }
	
	        msgCreateBuilding.IndexId = pInfo.buildingId;
	        msgCreateBuilding.BuildingId = targetEntity.EntityData.ID;
	        msgCreateBuilding.QueueCreditFlag = pInfo.useGems ? 1 : 0;
			ZenriTiaServerConnection.Instance.SendMessage(msgCreateBuilding);
	
	        int upgradeLevel = targetEntity.Level + 1;
	        NotificationCenter.Instance.Notify<int, int, int>("SENT_UPGRADE_BUILDING_MESSAGE_TO_SERVER",
	            pInfo.buildingId,
	            targetEntity.EntityData.ID,
	            upgradeLevel);
	    }
	
	    /// <summary>
	    /// Only sends the swap; the entity is replaced later in the change-building response.
	    /// </summary>
	    private void TowerSwap(BuildingManagerNotification.TowerSwapInfo pInfo)
	    {
	        MSG_REQUEST_CHANGEBUILDING msgChangeBuilding = MsgFactory.Create<MSG_REQUEST_CHANGEBUILDING>();
	        msgChangeBuilding.BuildingTypeId = (int)pInfo.DesiredTowerType;
	        msgChangeBuilding.InstanceIndexId = pInfo.BuildingInstanceId;
	        ZenriTiaServerConnection.Instance.SendMessage(msgChangeBuilding);
	    }

	    /// <summary>
	    /// Wall ghosts also reset wall row adjacency. The scene object is destroyed and the
	    /// deselect hooks run before ghostBuilding is cleared, because they still use the ghost.
	    /// </summary>
	    private void CancelGhostBuilding()
	    {
	        if (ghostBuilding.IsWall())
	           wallRowManager.ResetAdjacency();
	
	        buildingSelectManager.CancelGhostBuilding(ghostBuilding);
	        
	        GameObject.Destroy(ghostBuilding.SceneObject);
	        ghostBuilding.BuildingSelected(this, false);
	        OnBuildingDeselected(ghostBuilding);
	            
	        ghostBuilding = null;
	        SetBuildingsInputEnabled(true);
	        
	        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.UI.REMOVE_GHOST_BUTTONS");
	    }
	
	    /// <summary>
	    /// Index -1 asks for a new building at the ghost's centre position. The ghost stays in
	    /// place until the create response turns it into a real entity that reuses its scene
	    /// object.
	    /// </summary>
	    private void ConfirmGhostBuilding(bool pUseGems)
	    {
	        MSG_REQUEST_CREATEBUILD msgCreateBuilding = new MSG_REQUEST_CREATEBUILD();
	        msgCreateBuilding.BuildingId = ghostBuilding.EntityData.ID;
	        msgCreateBuilding.IndexId = -1;
	        msgCreateBuilding.PosX = (ushort)(ghostBuilding.TopLeftCoords.x + ghostBuilding.EntityData.Lattice2);
	        msgCreateBuilding.PosY = (ushort)(ghostBuilding.TopLeftCoords.y + ghostBuilding.EntityData.Lattice2);
	        msgCreateBuilding.QueueCreditFlag = pUseGems ? 1 : 0;
			
			ZenriTiaServerConnection.Instance.SendMessage(msgCreateBuilding);
	
	        ghostBuilding.SelectableGraphics.UpdateSelection(false, true);
	    }
	
	    /// <summary>
	    /// Only buildings with time left (RemainingUpgradeTime above 0) can be cancelled; for
	    /// others no request is sent.
	    /// </summary>
	    private void CancelBuilding(int pBuildingIndexId)
	    {
	        PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(pBuildingIndexId) as PlayerBuildingEntity;
	        if (targetBuilding == null
	           || targetBuilding.RemainingUpgradeTime <= 0)
	        {
	            return;
	        }
	
	        
	        MSG_REQUEST_CANCELBUILD msgCancelBuilding = new MSG_REQUEST_CANCELBUILD();
	        msgCancelBuilding.IndexId = pBuildingIndexId;
	        ZenriTiaServerConnection.Instance.SendMessage(msgCancelBuilding);
	    }
	
	    /// <summary>
	    /// Uses the same guard as cancelling: nothing is sent for a building that isn't under
	    /// construction.
	    /// </summary>
	    private void SpeedBuilding(int pBuildingIndexId)
	    {
	        PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(pBuildingIndexId) as PlayerBuildingEntity;
	        if (targetBuilding == null
	           || targetBuilding.RemainingUpgradeTime <= 0)
	        {
	            return;
	        }
	
	        MSG_REQUEST_SPEEDBUILDING msgSpeedBuilding = new MSG_REQUEST_SPEEDBUILDING();
	        msgSpeedBuilding.IndexId = pBuildingIndexId;
	        ZenriTiaServerConnection.Instance.SendMessage(msgSpeedBuilding);
	    }
	
	    /// <summary>
	    /// Both the sell and the delete notifications land here and send one delete request, with
	    /// the gem flag from the transaction.
	    /// </summary>
	    private void DeleteBuilding(BuildingManagerNotification.TransactionInfo pInfo)
	    {
	        PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(pInfo.buildingId) as PlayerBuildingEntity;
	        if (targetBuilding == null)
	        {
	            return;
	        }
	
	        MSG_REQUEST_DELETEBUILDING msgDeleteBuilding = new MSG_REQUEST_DELETEBUILDING();
	        msgDeleteBuilding.IndexId = pInfo.buildingId;
	        msgDeleteBuilding.QueueCreditFlag = pInfo.useGems ? 1 : 0;
	        ZenriTiaServerConnection.Instance.SendMessage(msgDeleteBuilding);
	    }
	
	    /// <summary>
	    /// Walks every registered entity and skips any that isn't a PlayerBuildingEntity, because
	    /// only those have ListenToInput.
	    /// </summary>
	    private void SetBuildingsInputEnabled(bool p_value)
	    {
	        Dictionary<int, BuildingEntity>.Enumerator iterator = buildingsTable.GetEnumerator();
	        while (iterator.MoveNext())
	        {
	            PlayerBuildingEntity building = iterator.Current.Value as PlayerBuildingEntity;
	            if (building == null)
	                continue;
	    
	            building.ListenToInput(p_value);
	        }
	    }
	
	    #region OnMessageReceived
	    /// <summary>
	    /// Loads the full base listing and ignores messages for another user id. Each record is
	    /// instantiated and, if its type is known, mirrored into shared data; the tables and worker
	    /// count are refreshed once after the loop.
	    /// </summary>
	    public void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
	    {
	        MSG_RESP_BUILDINFO msgBuildInfo = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);
	
	        if (msgBuildInfo.UserId != AuthManager.Instance.UserID)
	        {
	            return;
	        }
	
	        for (int i = 0; i < msgBuildInfo.DataLen; i++) {
	            PlayerBuildingEntity building = InstantiateBuilding(msgBuildInfo.Data[i].BuildingId, msgBuildInfo.Data[i].LevelId, msgBuildInfo.Data[i].IndexId,
	                msgBuildInfo.Data[i].SpareTime, msgBuildInfo.Data[i].Storage,
	                msgBuildInfo.Data[i].PosX, msgBuildInfo.Data[i].PosY);
	            if (building != null)
	            {
	                playerBuildingSharedData.AddBuilding(msgBuildInfo.Data[i].IndexId, msgBuildInfo.Data[i].SpareTime,
	                    msgBuildInfo.Data[i].BuildingId, msgBuildInfo.Data[i].LevelId,
	                    msgBuildInfo.Data[i].PosX, msgBuildInfo.Data[i].PosY,
	                    msgBuildInfo.Data[i].Storage);
	            }
	            else { }
	        }
	        UpdateAvailableStoreBuildingsTable();
	        UpdateBuildingsLevelTable();
	        UpdateWorkersAvailable();
	    }
	
		/// <summary>
		/// Unknown index ids and traps are ignored. The repair-completed notice goes out with the
		/// old state before the new SpareTime is stored, and NotifyBuildingUpgradeInfo then sends
		/// whatever state the new time implies.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_REPAIRBUILDCOMPLETE(IMessage pMessage)
		{
			MSG_RESP_REPAIRBUILDCOMPLETE msg = NetMsg.Cast<MSG_RESP_REPAIRBUILDCOMPLETE>(pMessage);
			if (msg == null || !buildingsTable.ContainsKey(msg.IndexId))
				return;
	
			PlayerBuildingEntity targetBuilding = buildingsTable[msg.IndexId] as PlayerBuildingEntity;
			if (targetBuilding.IsTrap())
				return;
	
			NotificationCenter.Instance.Notify<BuildingManagerNotification.BuildingInfo>(BuildingManagerNotification.REQUEST_REPAIR_COMPLETED_BUILDING, ExtractBuidilingNotificationInfo(targetBuilding));
	
			targetBuilding.RemainingUpgradeTime = msg.SpareTime;
			NotifyBuildingUpgradeInfo(targetBuilding);
	
			UpdateWorkersAvailable();
		}
		
		/// <summary>
		/// The move was already applied locally in BuildingMoved, so only the shared record's
		/// position changes here; untracked ids are ignored.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_MOVEBUILD(IMessage pMessage)
		{
			MSG_RESP_MOVEBUILD msg = NetMsg.Cast<MSG_RESP_MOVEBUILD>(pMessage);
	
			PlayerBuildingData.BuildingEntity trackedBuilding = playerBuildingSharedData.TryGetBuilding(msg.IndexId);
			if (trackedBuilding != null)
			{
				trackedBuilding.PosX = msg.PosX;
				trackedBuilding.PosY = msg.PosY;
			}
		}
		
		/// <summary>
		/// Handles the tower swap reply. The replacement happens in the asset callback, and the old
		/// scene object is captured first so the new object can take its position and rotation
		/// after the old entity is deleted.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_CHANGEBUILDING(IMessage pMessage)
		{
			MSG_RESP_CHANGEBUILDING msg = NetMsg.Cast<MSG_RESP_CHANGEBUILDING>(pMessage);
			PlayerBuildingEntity entity = GetRegisteredBuildingEntity( msg.InstanceIndexId ) as PlayerBuildingEntity; 
			GameObject oldSceneObject = entity.SceneObject;
			
			BuildingAssetManager.Instance.GetBuilding( msg.BuildingTypeId, msg.LevelId, GameAssetContext.Base, (result) => {

				// If entity was selected, deselect it.
				DeselectBuilding();
				
				// The new entity starts with no remaining build time.
				int needTime = 0;
				BaseBuildingData buildingData = GameData.Instance.BuildingData.GetBaseBuildingDataById(msg.BuildingTypeId);
				// The centre is recomputed from the old top-left with the new type's Lattice2, and
				// CreateBuildingEntity subtracts it again, so the top-left tile does not change.
				Point2D coords = entity.TopLeftCoords + new Point2D(buildingData.Lattice2, buildingData.Lattice2);

				DeleteBuildingEntity( entity );
	
				// Create new building entity with the same IndexId (remember that users can tap everywhere and what we create here
				// becomes a target for any following messages from server. To capture them again we need to replace the entity with other type but keep IndexId.
				PlayerBuildingEntity newEntity = CreateBuildingEntity( msg.BuildingTypeId, msg.LevelId, msg.InstanceIndexId, needTime, 0, (ushort)coords.x, (ushort)coords.y, result);
				RegisterBuildingEntity( newEntity );
				result.transform.parent = ParentObject.transform;
				result.transform.position = oldSceneObject.transform.position;
				result.transform.rotation = oldSceneObject.transform.rotation;
				
				SetSelectedBuilding(newEntity); 
				
				// Play effects
				newEntity.PlayUpgradeEffects();
			});
			
			// Shared data is updated right away, outside the asset callback, and only for a
			// building found among the completed ones.
			PlayerBuildingData.BuildingEntity trackedBuilding = playerBuildingSharedData.TryGetCompletedBuilding( msg.InstanceIndexId );
			if (trackedBuilding != null)
			{
		      trackedBuilding.Level = msg.LevelId;
		      trackedBuilding.BuildingType = msg.BuildingTypeId;
			}
		}
		
		/// <summary>
		/// Handles three cases by IndexId. A registered entity means an upgrade has started, and
		/// only its remaining time is set. Otherwise a pending ghost becomes the new building. With
		/// neither, the response is dropped and nothing is refreshed.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_CREATEBUILD(IMessage pMessage)
		{
			MSG_RESP_CREATEBUILD msgCreateBuilding = NetMsg.Cast<MSG_RESP_CREATEBUILD>(pMessage);
	
			PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(msgCreateBuilding.IndexId) as PlayerBuildingEntity;
			bool justCreatedTheBuilding = false;
			if (targetBuilding != null)
			{
				targetBuilding.RemainingUpgradeTime = msgCreateBuilding.NeedTime;
			}
			else if (ghostBuilding != null)
			{
				int storage = 0;
				// Trap types start with storage 1, both on the entity and in the shared record.
				BuildingDataBag.BuildingType buildingType = BuildingDataBag.GetBuildingType(ghostBuilding.EntityData.ID);
				if (buildingType == BuildingDataBag.BuildingType.AirTrap
					|| buildingType == BuildingDataBag.BuildingType.BombTrap
					|| buildingType == BuildingDataBag.BuildingType.HeroTrap)
				{
					storage = 1;
				}
	
				// The ghost's scene object is handed to the new entity, so no new asset is loaded
				// and the object is kept.
				targetBuilding = CreateBuildingEntity(ghostBuilding.EntityData.ID, msgCreateBuilding.LevelId, msgCreateBuilding.IndexId, msgCreateBuilding.NeedTime, storage, msgCreateBuilding.PosX, msgCreateBuilding.PosY, ghostBuilding.SceneObject);
	
				SetBuildingsInputEnabled(true);
	
				RegisterBuildingEntity(targetBuilding);
	
				// Clearing ghostBuilding keeps a later CancelGhostBuilding from destroying the
				// object the new entity now owns.
				ghostBuilding = null;
	
				// Zero build time means the building is finished at once, so it is placed
				// immediately.
				if (msgCreateBuilding.NeedTime == 0)
				{
					targetBuilding.PlaceBuilding(null);
				}
				justCreatedTheBuilding = true;
				playerBuildingSharedData.AddBuilding(msgCreateBuilding.IndexId, msgCreateBuilding.NeedTime,
				    msgCreateBuilding.BuildingId, msgCreateBuilding.LevelId,
				    msgCreateBuilding.PosX, msgCreateBuilding.PosY,
				    storage);
			}
			else
			{
				return;
			}
			// These refreshes run for both the upgrade case and the create case.
			NotifyBuildingUpgradeInfo(targetBuilding);
			UpdateBuildingsLevelTable();
			UpdateAvailableStoreBuildingsTable();
			UpdateWorkersAvailable();
	
			if (justCreatedTheBuilding)
			{
				// Walls are placed in a chain: a newly built wall at level 0 or below tries to
				// start the next wall automatically. If that fails, adjacency is reset, and either
				// a fresh ghost of type 13 opens or the ghost UI is cancelled, depending on
				// whether more walls are allowed. Any other new building is selected.
				if (targetBuilding.IsWall() && targetBuilding.Level <= 0)
				{
					if (wallRowManager.CanBuildMoreWalls())
					{
						if (!wallRowManager.AutoCreateNextWall(targetBuilding))
						{
							wallRowManager.ResetAdjacency();
							if (wallRowManager.CanBuildMoreWalls())
							{
								InstantiateGhostBuilding(13);
							}
							else
							{
								buildingSelectManager.CancelGhostBuilding(null);
							}
						}
					}
					else
					{
						wallRowManager.ResetAdjacency();
						buildingSelectManager.CancelGhostBuilding(null);
					}
				}
				else
				{
					SetSelectedBuilding(targetBuilding);
				}
			}
	
		}
		
		/// <summary>
		/// Order matters here. Time is zeroed before the worker count so the building no longer
		/// counts as busy. LevelUpgraded runs before the notification and the shared-data move, so
		/// both use the level read after it.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_BUILDCOMPLETE(IMessage pMessage)
		{
			MSG_RESP_BUILDCOMPLETE msgBuildComplete = NetMsg.Cast<MSG_RESP_BUILDCOMPLETE>(pMessage);
	
			PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(msgBuildComplete.IndexId) as PlayerBuildingEntity;
			if (targetBuilding != null)
			{
				targetBuilding.RemainingUpgradeTime = 0;
				UpdateWorkersAvailable();
				targetBuilding.LevelUpgraded();
				NotificationCenter.Instance.Notify(BuildingManagerNotification.BUILDING_COMPLETED, ExtractBuidilingNotificationInfo(targetBuilding));
	
				playerBuildingSharedData.MoveBuildingFromCreatingToCompleted(msgBuildComplete.IndexId, targetBuilding.Level);
				UpdateBuildingsLevelTable();
	
				// Subscribers run after the level table is refreshed but before the store table
				// is.
				OnBuildingUpgraded(targetBuilding);
	
				UpdateAvailableStoreBuildingsTable();
			}
		}
		
		/// <summary>
		/// Negative NeedTime is ignored, zero removes the building now, and a positive value starts
		/// a timed deletion held in RemainingUpgradeTime and finished by DELBUILDCOMPLETE.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_DELETEBUILDING(IMessage pMessage)
		{
			MSG_RESP_DELETEBUILDING msgDeleteBuilding = NetMsg.Cast<MSG_RESP_DELETEBUILDING>(pMessage);
	
			PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(msgDeleteBuilding.IndexId) as PlayerBuildingEntity;
			if (targetBuilding == null || msgDeleteBuilding.NeedTime < 0)
			{
				return;
			}
			if (msgDeleteBuilding.NeedTime == 0)
			{
				DeleteBuildingEntity(targetBuilding);
				playerBuildingSharedData.DeleteBuilding(msgDeleteBuilding.IndexId);
			}
			else
			{
				targetBuilding.RemainingUpgradeTime = msgDeleteBuilding.NeedTime;
				// The building stays registered and on the grid while the deletion runs.
				NotificationCenter.Instance.Notify(BuildingManagerNotification.REQUEST_DELETE_BUILDING, ExtractBuidilingNotificationInfo(targetBuilding));
			}
	
			UpdateAvailableStoreBuildingsTable();
			UpdateWorkersAvailable();
		}
		
		/// <summary>
		/// Finishes a timed deletion. A positive Credit is announced as collected resources,
		/// carried in the level field, before the entity is removed; DeleteBuildingEntity accepts a
		/// missing entity.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_DELBUILDCOMPLETE(IMessage pMessage)
		{
			MSG_RESP_DELBUILDCOMPLETE msgDelBuildComplete = NetMsg.Cast<MSG_RESP_DELBUILDCOMPLETE>(pMessage);
	
			PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(msgDelBuildComplete.IndexId) as PlayerBuildingEntity;
	
			if (msgDelBuildComplete.Credit > 0 && targetBuilding != null)
			{
				BuildingManagerNotification.FactoryBuildingInfo info = new BuildingManagerNotification.FactoryBuildingInfo();
				info.data = targetBuilding.EntityData;
				info.indexId = targetBuilding.IndexId;
				info.level = msgDelBuildComplete.Credit;
				info.transform = targetBuilding.SceneObject.transform;
				info.gameCamera = null;
				NotificationCenter.Instance.Notify(BuildingManagerNotification.FACTORY_RESOURCES_COLLECTED, info);
			}
	
			DeleteBuildingEntity(targetBuilding);
			playerBuildingSharedData.DeleteBuilding(msgDelBuildComplete.IndexId);
	
			UpdateAvailableStoreBuildingsTable();
			UpdateWorkersAvailable();
		}
		
		/// <summary>
		/// A non-zero ErrorCode or an unknown id leaves everything as it is. Otherwise construction
		/// time is cleared. A building still at Level -1 never reached a real level, so it is
		/// removed entirely, with the same steps as DeleteBuildingEntity but without
		/// BUILDING_DELETED.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_CANCELBUILD(IMessage pMessage)
		{
			MSG_RESP_CANCELBUILD msgCancelBuild = NetMsg.Cast<MSG_RESP_CANCELBUILD>(pMessage);
			if (msgCancelBuild.ErrorCode != 0)
			{
				return;
			}
			PlayerBuildingEntity targetBuilding = GetRegisteredBuildingEntity(msgCancelBuild.IndexId) as PlayerBuildingEntity;
			if (targetBuilding == null)
			{
				return;
			}
	
			targetBuilding.RemainingUpgradeTime = 0;
	
			NotificationCenter.Instance.Notify(BuildingManagerNotification.BUILDING_CANCELLED, ExtractBuidilingNotificationInfo(targetBuilding));
			if (targetBuilding.Level == -1)
			{
				if (selectedBuilding == targetBuilding)
				{
					DeselectBuilding();
				}
				buildingsTable.Remove(targetBuilding.IndexId);
				Grid.RemoveGridEntity(targetBuilding);
				targetBuilding.Graphics.OnDeleteBuilding();
				GameObject.Destroy(targetBuilding.SceneObject);
				targetBuilding.Dispose();
				playerBuildingSharedData.DeleteBuilding(msgCancelBuild.IndexId);
			}
	
			UpdateAvailableStoreBuildingsTable();
			UpdateWorkersAvailable();
		}
	#endregion
	
		/// <summary>
		/// Null is ignored. BUILDING_DELETED goes out first, while the entity is still registered
		/// and its scene object alive, and selection is cleared before removal so nothing still
		/// points at it.
		/// </summary>
		private void DeleteBuildingEntity(PlayerBuildingEntity building)
		{
			if (building == null)
				return;
	
			NotificationCenter.Instance.Notify(BuildingManagerNotification.BUILDING_DELETED, ExtractBuidilingNotificationInfo(building));
	
			if (selectedBuilding == building)
			{
				DeselectBuilding();
			}
	
			buildingsTable.Remove(building.IndexId);
			Grid.RemoveGridEntity(building);
			building.Graphics.OnDeleteBuilding();
			GameObject.Destroy(building.SceneObject);
			building.Dispose();
		}
	
	    /// <summary>
	    /// Rebuilds the store table from the town hall's current level data. Each listed type gets
	    /// its built count, the amount allowed and whether the next copy meets its prerequisite.
	    /// Types 9, 10 and 18 are counted together with type 8. The container is notified once at
	    /// the end.
	    /// </summary>
	    private void UpdateAvailableStoreBuildingsTable()
	    {
	        BuildingEntity townHall = GetFirstBuildingOfType(BuildingDataBag.BuildingType.TownHall);
	        BuildingData<TownHallBuildingLevelData> townHallData = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetTownHallData();
	        // The level data is indexed directly by the first town hall's level.
	        TownHallBuildingLevelData townHallBuildingLevelData = townHallData.Levels[townHall.Level];
	
	        availableStoreBuildings.Clear();
	
	        BuildingManagerData.ShopBuildingInfo info = new BuildingManagerData.ShopBuildingInfo();
	
	        for (int i = 0; i < townHallBuildingLevelData.BuildingQty.Length; ++i)
	        {
	            info.builtCount = GetBuildingTypeCount(townHallBuildingLevelData.BuildingQty[i].BuildingId);
	            if (townHallBuildingLevelData.BuildingQty[i].BuildingId == 8)
	            {
	                info.builtCount += GetBuildingTypeCount(9);
	                info.builtCount += GetBuildingTypeCount(10);
	                info.builtCount += GetBuildingTypeCount(18);
	            }
	            info.buildingMax = townHallBuildingLevelData.BuildingQty[i].Amount;
	            BaseBuildingData pBuildingData = JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetBaseBuildingDataById(townHallBuildingLevelData.BuildingQty[i].BuildingId);
	            info.hasMetPrerequisiteForNextBuilding = IsPrerequisiteMetForNextBuilding(pBuildingData);
	            availableStoreBuildings[townHallBuildingLevelData.BuildingQty[i].BuildingId] = info;
	        }
	        availableStoreBuildingsDataContainer.NotifyChange();
	    }
	
	    /// <summary>
	    /// Only the copy whose number equals quantityRequiringCondition is checked; any other
	    /// count, or no prerequisite, passes. With 2 built and a threshold of 3, each condition
	    /// needs at least quantity buildings from GetBuildingTypeCountAtLeastAtLevel with
	    /// condition.level - 1, and the loop stops at the first failure.
	    /// </summary>
	    private bool IsPrerequisiteMetForNextBuilding(BaseBuildingData pBuildingData)
	    {
	        bool hasMetPrerequisite = true;
	
	        if (pBuildingData.QuantityPrerequisite != null)
	        {
	            int countOfBuilding = GetBuildingTypeCount(pBuildingData.ID);
	            int futureCount = countOfBuilding + 1;
	
	            if (futureCount == pBuildingData.QuantityPrerequisite.quantityRequiringCondition)
	            {
	                for (int j = 0; j < pBuildingData.QuantityPrerequisite.condition.Length && hasMetPrerequisite; ++j)
	                {
	                    BuildingQuantityAtLevel condition = pBuildingData.QuantityPrerequisite.condition[j];
	                    int count = GetBuildingTypeCountAtLeastAtLevel(condition.buildingTypeId, condition.level - 1);
	                    if (count < condition.quantity)
	                    {
	                        hasMetPrerequisite = false;
	                    }
	                }
	            }
	        }
	        return hasMetPrerequisite;
	    }
	
	    /// <summary>
	    /// Keeps the highest level per type id: two buildings of one type at levels 2 and 4 store
	    /// 4.
	    /// </summary>
	    public void UpdateBuildingsLevelTable()
	    {
	        buildingsLevelTable.Clear();
	
	        Dictionary<int, BuildingEntity>.Enumerator it = buildingsTable.GetEnumerator();
	        while (it.MoveNext())
	        {
	            int id = it.Current.Value.EntityData.ID;
	            if (buildingsLevelTable.ContainsKey(id))
	            {
	                buildingsLevelTable[id] = Mathf.Max(it.Current.Value.Level, buildingsLevelTable[id]);
	            }
	            else
	            {
	                buildingsLevelTable[id] = it.Current.Value.Level;
	            }
	        }
	
	        buildingsLevelTableContainer.NotifyChange();
	    }
	
		/// <summary>
		/// Counts buildings with time left as busy workers and finds the one finishing first, by
		/// RemainingUpgradeTime plus the current timestamp. At time 1000, remaining times 300 and
		/// 120 give stamps 1300 and 1120, so the second wins and WorkersUsed is 2.
		/// </summary>
		private void UpdateWorkersAvailable()
		{
			Dictionary<int, BuildingEntity>.Enumerator it = buildingsTable.GetEnumerator();
			// WorkersUsed restarts at 0 and is rebuilt from scratch on every call.
			playerDataContainer.Data.WorkersUsed = 0;
			PlayerBuildingEntity building;
			int currentTime = Time.GetCurrentTimeStampSec();
			
			int oldBuildingIndexId = nextBuildingToBeCompletedContainer.Data.indexId;

			BuildingManagerData.BuildingUpgradeInfo nextBuilding = new BuildingManagerData.BuildingUpgradeInfo();
			nextBuilding.indexId = -1;
			while (it.MoveNext())
			{
				building = it.Current.Value as PlayerBuildingEntity;
				if (building == null)
					continue;
	
				if (building.RemainingUpgradeTime > 0)
				{
					playerDataContainer.Data.WorkersUsed++;
					if (nextBuilding.indexId == -1 || (nextBuilding.completedTimeStamp > building.RemainingUpgradeTime + currentTime))
					{
						nextBuilding.indexId = building.IndexId;
						nextBuilding.completedTimeStamp = building.RemainingUpgradeTime + currentTime;
					}
				}
			}
			playerDataContainer.NotifyChange();
			// The next-building container is replaced and notified only when the winning IndexId
			// changes.
			if (nextBuilding.indexId != oldBuildingIndexId)
			{
				nextBuildingToBeCompletedContainer.Data = nextBuilding;
				nextBuildingToBeCompletedContainer.NotifyChange();
			}
		}
	
	    /// <summary>
	    /// A pending ghost is cancelled first, while the grid and selection still hold it. The
	    /// tables are emptied and announced, the next-building marker goes back to -1, and the
	    /// sub-managers and shared data are cleared before the base class clears its own state.
	    /// </summary>
	    public override void Clear()
	    {
	        if (ghostBuilding != null)
	        {
	            CancelGhostBuilding();
	        }
	
	        availableStoreBuildings.Clear();
	        availableStoreBuildingsDataContainer.NotifyChange();
	
	        buildingsLevelTable.Clear();
	        buildingsLevelTableContainer.NotifyChange();
	
	        BuildingManagerData.BuildingUpgradeInfo nextBuilding = new BuildingManagerData.BuildingUpgradeInfo();
	        nextBuilding.indexId = -1;
	        nextBuildingToBeCompletedContainer.Data = nextBuilding;
	
	        resourceManager.Clear();
	        armyCampManager.Clear();
	        heroBaseManager.Clear();
	        playerBuildingSharedData.Clear();
	        base.Clear();
	    }
	
		public Func<string, bool> IsContainBuildingPrefab;
		/// <summary>
		/// Returns true when any registered building's type and current level map to the given
		/// prefab name.
		/// </summary>
		public bool ContainBuildingPrefab(string pPrefabName)
		{
			foreach (KeyValuePair<int, BuildingEntity> kvp in buildingsTable)
			{
				string prefabName = BuildingAssetManager.Instance.GetBuildingPrefabName(kvp.Value.EntityData.ID, kvp.Value.Level, GameAssetContext.Base);
				if (pPrefabName.Equals(prefabName))
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// Hands the prefab predicate set in the constructor to UnloadBuildingsUnless.
		/// </summary>
		public void CleanupUnusedBuildingAssets()
		{
			BuildingAssetManager.Instance.UnloadBuildingsUnless(IsContainBuildingPrefab);
		}
		
		/// <summary>
		/// Soldiers that aren't available are unloaded at level 0. Available ones are kept while an
		/// army camp holds them and are otherwise unloaded at their current level.
		/// </summary>
		public void CleanupUnusedSoldierAssets()
		{
			foreach (SoldierData data in GameData.Instance.SoldierData.SoldierData)
			{
				int level = 0;
				
				if (TrainingCenterManager.Instance.IsSoldierAvailable(data.Id))
				{
					level = TrainingCenterManager.Instance.GetSoldierLevel(data.Id);
					
					if (armyCampManager.IsContainSoldier(data.Id))
						continue;
				}
				
				SoldierAssetManager.Instance.UnloadSoldier(data.Id, level);
			}
		}
		
		/// <summary>
		/// Unloads every hero type that the hero base manager doesn't report as contained.
		/// </summary>
		public void CleanupUnusedHeroAssets()
		{
			foreach (KeyValuePair<int, HeroData> kvp in GameData.Instance.HeroData.GetHeroDataIdMap())
			{
				if (heroBaseManager.IsContainHeroType(kvp.Key))
					continue;
				
				HeroAssetManager.Instance.UnloadHero(kvp.Key);
			}
		}
	}
}
