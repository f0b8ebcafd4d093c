/*
 * Tracks the buildings of one battle: it creates each building's battle entity, hooks its
 * destruction, hit and loot events, and turns them into destruction percentage, win flags and
 * remaining loot in the shared BattleData. AddBuilding starts the LoadBuilding coroutine.
 * InstantiateBuilding picks the entity class and requests graphics asynchronously. The coroutine
 * then waits for the scene object before it registers shared data and counts the building toward
 * destruction. Update ticks updatable buildings and flushes stolen-resource totals each frame.
 * Query methods serve units looking for targets, scanning mostly buildingsToDestroyTable. Garrison
 * modifiers arrive from a data container and are stored per tower server id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.AI;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
 {
/// <summary>
/// Manages buildings and their entities in a battle
/// </summary>
public class BattleBuildingManager : BuildingManager
{

    #region Fields

    protected WallManager wallManager;
    protected BattleController battleController;
    protected BattleData battleSharedData;
    protected DataContainer<BattleData> battleSharedDataContainer;
    /// <summary>
    /// Number of buildings that pass ShouldDestroy and are still standing; it rises as they load
    /// and falls as they are destroyed, and reaching zero fires AllBuildingsDestroyed.
    /// </summary>
    protected int destroyableBuildingsCount;
    /// <summary>
    /// Sum of BaseMaxHealth over loaded non-wall buildings that pass ShouldDestroy; it is the
    /// denominator of the destruction percentage.
    /// </summary>
    protected float totalBuildingsHP;
    /// <summary>
    /// Sum of BaseMaxHealth of destroyed non-wall buildings that pass ShouldDestroy; it is the
    /// numerator of the destruction percentage.
    /// </summary>
    protected float destroyedBuildingsHP;
    protected bool townHallDestroyed;
    protected int availableGold;
    protected int availableCrystal;
    /// <summary>
    /// Holds only buildings that passed ShouldDestroy when loaded; most target queries scan this
    /// list instead of buildingsTable.
    /// </summary>
    protected AStarList<BattleBuildingEntity> buildingsToDestroyTable;
    protected HashSet<GarrisonBattleData> garrisonData;
    /// <summary>
    /// Count of destroyed buildings per EntityData.ID, raised once per destruction in
    /// OnBuildingDestroyed.
    /// </summary>
    private Dictionary<int, int> destroyedBuildings;
    /// <summary>
    /// Gold stolen per building IndexId since the last flush in CheckStolenResources; crystal is
    /// kept the same way in stolenCrystal.
    /// </summary>
    protected Dictionary<int, int> stolenGold = new Dictionary<int, int>();
    protected Dictionary<int, int> stolenCrystal = new Dictionary<int, int>();

    #endregion

    #region Public/Internal

    /// <summary>
    /// Raised from OnBuildingDestroyed; the constructor subscribes the wall manager here, and
    /// Dispose removes it.
    /// </summary>
    public event BuildingEventCallback BuildingDestroyed;

    public event ResourcesWereStolenCallBack ResourcesWereStolen;

    public event Action AllBuildingsDestroyed;

    public event Action<BattleBuildingEntity, IAttackerEntity> BuildingWasHit;

    public BattleMobileUnitManager MobileUnitManager { get; set; }

    public delegate void BuildingEventCallback(BattleBuildingEntity pBuildingEntity);

    public delegate void ResourcesWereStolenCallBack(Dictionary<int, int> goldStolem, Dictionary<int, int> crystalStolen);

    /// <summary>
    /// Garrison buff ranks for one tower, keyed by its server id. The explicit comparer members
    /// compare TowerServerId only, but garrisonData is built without a comparer, so the set uses
    /// the struct's default equality over all four properties.
    /// </summary>
    public struct GarrisonBattleData : IEqualityComparer<GarrisonBattleData>
    {
        public GarrisonBattleData(int pTowerServerId, int pGreenModifier, int pBlueModifier, int pPurpleModifier)
        {
            TowerServerId = pTowerServerId;
            GreenModifier = pGreenModifier;
            BlueModifier = pBlueModifier;
            PurpleModifier = pPurpleModifier;
        }

        bool IEqualityComparer<GarrisonBattleData>.Equals(GarrisonBattleData x, GarrisonBattleData y)
        {
            return x.TowerServerId == y.TowerServerId;
        }

        int IEqualityComparer<GarrisonBattleData>.GetHashCode(GarrisonBattleData obj)
        {
            return TowerServerId;
        }

        public int TowerServerId { get; private set; }
        public int GreenModifier { get; private set; }
        public int BlueModifier { get; private set; }
        public int PurpleModifier { get; private set; }
    }

    /// <summary>
    /// WallManager is initialized before it is subscribed to BuildingDestroyed. Counters start at
    /// zero. The garrison handler runs at once when the container already has data, so data loaded
    /// before this manager existed is still stored.
    /// </summary>
    public BattleBuildingManager(Grid pGrid, GameObject pParent, BattleController controller, BattleData battleData, DataContainer<BattleData> dataContainer)
        :base(pGrid, pParent)
    {
        battleController = controller;
        wallManager = new WallManager(this);
        wallManager.Init();
        BuildingDestroyed += wallManager.OnBuildingDestroyed;

        destroyableBuildingsCount = 0;
        destroyedBuildingsHP = 0;
        totalBuildingsHP = 0;
        townHallDestroyed = false;
        availableGold = 0;
        availableCrystal = 0;

        battleSharedData = battleData;
        battleSharedDataContainer = dataContainer;

        stolenGold.Clear();
        stolenCrystal.Clear();

        buildingsToDestroyTable = new AStarList<BattleBuildingEntity>();
        garrisonData = new HashSet<GarrisonBattleData>();

        destroyedBuildings = new Dictionary<int, int>();

        //Preload bind hero data
        DataContainer<BuildingBindHeroesData> container = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
        container.OnDataChanged += GarrisonTowerDataChangedEventHandler;
        if (container.Data != null)
        {
            GarrisonTowerDataChangedEventHandler(container.Data);
        }
    }


    /// <summary>
    /// Unsubscribes from the garrison container and detaches the wall manager, then drops the
    /// stolen-resource dictionaries. Update and the loot handlers use those dictionaries, so the
    /// manager must not be used after this.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

        DataContainer<BuildingBindHeroesData> container = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
        container.OnDataChanged -= GarrisonTowerDataChangedEventHandler;

        BuildingDestroyed -= wallManager.OnBuildingDestroyed;
        wallManager.Dispose();

        stolenGold.Clear();
        stolenCrystal.Clear();
        stolenGold = null;
        stolenCrystal = null;
    }

    public bool IsBattleStarted()
    {
        return battleController.IsBattleStarted;
    }

    /// <summary>
    /// Each frame, every building implementing IUpdatableBattleBuilding is ticked first, and stolen
    /// loot gathered during those ticks is flushed afterwards in the same frame.
    /// </summary>
    public void Update()
    {
        foreach (KeyValuePair<int, BuildingEntity> pair in buildingsTable)
        {
            BuildingEntity entity = pair.Value;
            IUpdatableBattleBuilding oUpdatable = entity as IUpdatableBattleBuilding;
            if (oUpdatable != null)
            {
                oUpdatable.Update();
            }
        }

        CheckStolenResources();
    }

    /// <summary>
    /// Returns a default struct with TowerServerId 0 and all modifiers 0 when no entry matches; use
    /// ContainsGarrisonData to tell that apart from real data.
    /// </summary>
    public GarrisonBattleData GetGarrisonData(int pTowerId)
    {
        GarrisonBattleData oData;
        GetGarrisonData(pTowerId, out oData);
        return oData;
    }

    public bool ContainsGarrisonData(int pTowerId)
    {
        GarrisonBattleData oGarrisonData;
        return GetGarrisonData(pTowerId, out oGarrisonData);
    }

    /// <summary>
    /// Linear scan returning the first entry whose TowerServerId equals pTowerId; the out value
    /// stays a default struct when nothing matches.
    /// </summary>
    private bool GetGarrisonData(int pTowerId, out GarrisonBattleData pOutputdata)
    {
        bool bHasData = false;
        pOutputdata = new GarrisonBattleData();
        foreach (GarrisonBattleData oData in garrisonData)
        {
            if (oData.TowerServerId == pTowerId) {
                pOutputdata = oData;
                bHasData = true;
                break;
            }
        }
        return bHasData;
    }

    /// <summary>
    /// Stores the data in any case. The buff ranks are pushed to the tower and the battle recorder
    /// only when the tower is already in buildingsTable and, for the push, is a
    /// BattleTowerBuildingEntity.
    /// </summary>
    public void AddGarrisonData(int pTowerServerId, int pGreenModifier, int pBlueModifier, int pPurpleModifier)
    {
        GarrisonBattleData oData = new GarrisonBattleData(pTowerServerId, pGreenModifier, pBlueModifier, pPurpleModifier);
        garrisonData.Add(oData);

        if (buildingsTable.ContainsKey(oData.TowerServerId))
        {
            BuildingEntity oEntity = buildingsTable[oData.TowerServerId];
            BattleTowerBuildingEntity oTower = oEntity as BattleTowerBuildingEntity;
            if (oTower != null)
            {
                oTower.SetGarrisonBuffRanks(oData);
            }

            battleController.BattleRecorder.RecordGarrisonData(pTowerServerId, pGreenModifier, pBlueModifier, pPurpleModifier);
        }
    }

    #region Ally Tower Garrisons

    /// <summary>
    /// For each tower id in the container that has GarrisonInfo, reads the green, blue and purple
    /// buff ranks and passes them to AddGarrisonData. Ids without info are skipped.
    /// </summary>
    public void GarrisonTowerDataChangedEventHandler(BuildingBindHeroesData pData)
    {
        IEnumerable<int> tRetIds = pData.GetTowerServerIds();
        foreach (int nTowerServerId in tRetIds)
        {
            GarrisonInfo oGarrisonInfo = pData.GetGarrisonInfoById(nTowerServerId);
            if (oGarrisonInfo != null)
            {
                // Save the bind Hero team data by tower ID
                AddGarrisonData(
                    nTowerServerId, 
                    oGarrisonInfo.GetGarrisonBuffRank(HeroQuality.Green), 
                    oGarrisonInfo.GetGarrisonBuffRank(HeroQuality.Blue), 
                    oGarrisonInfo.GetGarrisonBuffRank(HeroQuality.Purple));
            }
        }
    }

    #endregion

    /// <summary>
    /// Clamped to 1 so overkill cannot exceed 100%. Example: 450 destroyed HP of 400 total gives
    /// 1.0. With no counted buildings, 0/0 is NaN, and GetWinFlags then returns 0 because every
    /// comparison with NaN is false.
    /// </summary>
    protected float GetDestructionPercentage() { return Math.Min(destroyedBuildingsHP / totalBuildingsHP, 1.0f); }

    /// <summary>
    /// Maps destruction to 0 to 3 flags. Example: 1.0 gives 3; 0.92 gives 2; 0.6 gives 2 if the
    /// town hall is down and 1 otherwise; 0.4 gives 0.
    /// </summary>
    public int GetWinFlags()
    {
        int winFlags = 0;
        float nDestructionPercentage = GetDestructionPercentage();

        if (nDestructionPercentage >= 1.0f)
        {
            winFlags = 3;
        }

        else if (nDestructionPercentage >= 0.9f)
        {
            winFlags = 2;
        }

        else if (nDestructionPercentage >= 0.5f)
        {
            if (townHallDestroyed)
            {
                winFlags = 2;
            }
            else
            {
                winFlags = 1;
            }
        }

        return winFlags;
    }

    #endregion

    #region Protected

    /// <summary>
    /// Copies percentage, flags and remaining loot into the shared data and asks the container to
    /// notify its listeners on its schedule instead of immediately.
    /// </summary>
    protected void UpdateBattleData()
    {
        battleSharedData.DestructionPercent = GetDestructionPercentage();
        battleSharedData.WinFlags = GetWinFlags();
        battleSharedData.AvailableGold = availableGold;
        battleSharedData.AvailableCrystal = availableCrystal;
        battleSharedDataContainer.ScheduledNotificationRequested = true;
    }
    
    /// <summary>
    /// Raises ResourcesWereStolen at most once per call with the per-building totals, then clears
    /// them. With no subscriber, nothing is cleared and totals keep adding up until one subscribes.
    /// </summary>
    protected void CheckStolenResources()
    {
        if (ResourcesWereStolen != null)
        {
            if (stolenGold.Count > 0 || stolenCrystal.Count > 0)
            {
                ResourcesWereStolen(stolenGold, stolenCrystal);
                stolenGold.Clear();
                stolenCrystal.Clear();
                UpdateBattleData();
            }
        }
    }

    /// <summary>
    /// Adds the amount to the per-building total for its resource type, lowers the remaining
    /// lootable amount and raises the battle's looted total. Example: two thefts of 50 gold from
    /// building 7 between flushes leave stolenGold[7] = 100 and availableGold reduced by 100. Other
    /// resource types change nothing but still request a notification.
    /// </summary>
    protected void ResourceStolenEventHandler(int indexId, ResourceType resourceType, int resourceAmount)
    {
        if (resourceType == ResourceType.Gold)
        {
            if (stolenGold.ContainsKey(indexId))
            {
                stolenGold[indexId] += resourceAmount;
            }
            else
            {
                stolenGold[indexId] = resourceAmount;
            }
            availableGold -= resourceAmount;
            battleSharedData.GoldLooted += resourceAmount;
        }
        else if (resourceType == ResourceType.Crystal)
        {
            if (stolenCrystal.ContainsKey(indexId))
            {
                stolenCrystal[indexId] += resourceAmount;
            }
            else
            {
                stolenCrystal[indexId] = resourceAmount;
            }
            availableCrystal -= resourceAmount;
            battleSharedData.CrystalLooted += resourceAmount;
        }
        battleSharedDataContainer.ScheduledNotificationRequested = true;
    }

    /// <summary>
    /// The destruction events fire first. The entity's handlers are then removed so later events
    /// from it no longer reach this manager. Its shared entry is dropped, the counters are updated,
    /// and finally the BUILDING_DESTROYED notification is posted.
    /// </summary>
    protected void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
    {
        OnBuildingDestroyed(pBuildingEntity);
        pBuildingEntity.BuildingDestroyed -= BuildingDestroyedEventHandler;
        BattleResourceBuildingEntity resourceBuilding = pBuildingEntity as BattleResourceBuildingEntity;
        if (resourceBuilding != null)
        {
            resourceBuilding.ResourceStolen -= ResourceStolenEventHandler;
        }
        if (pBuildingEntity.IsAttackableBuilding())
        {
            battleSharedData.BuildingData.Remove(pBuildingEntity.IndexId);
            battleSharedDataContainer.ScheduledNotificationRequested = true;
        }
        // The entity is destroyed at this point, so this takes the branch that lowers the count
        // and adds its HP to the destroyed total.
        UpdateDestroyableBuilding(pBuildingEntity);
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleContext.BUILDING_DESTROYED", pBuildingEntity);
    }

    /// <summary>
    /// Subscribers to BuildingDestroyed, including the wall manager, run before the battle
    /// controller learns of a wall loss and before the destroyed counter and ground-plane batch are
    /// updated.
    /// </summary>
    protected void OnBuildingDestroyed(BattleBuildingEntity pBuildingEntity)
    {
        if (BuildingDestroyed != null)
        {
            BuildingDestroyed(pBuildingEntity);
        }
        if (pBuildingEntity.IsWall())
        {
            battleController.WallWasDestoyed(pBuildingEntity);
        }

        BattleUtils.IncrementUnitCounter(destroyedBuildings, pBuildingEntity.EntityData.ID);

        UpdateBatchedGroundPlaneObject(pBuildingEntity);
    }

    protected void OnBuildingWasHit(BattleBuildingEntity pBuildingHit, IAttackerEntity pAttacker)
    {
        if (BuildingWasHit != null)
        {
            BuildingWasHit(pBuildingHit, pAttacker);
        }
    }

    /// <summary>
    /// The hit entity is cast to BattleBuildingEntity; a non-building entity reaches BuildingWasHit
    /// as null.
    /// </summary>
    private void EntityWasHitEventHandler(IAttackableEntity pEntityHit, Damage pDamage)
    {
        BattleBuildingEntity oHitBuilding = pEntityHit as BattleBuildingEntity;
        OnBuildingWasHit(oHitBuilding, pDamage.AttackerEntity);
    }

    /// <summary>
    /// This will create a new graphics once they are not null
    /// </summary>
    public void AddBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY, bool pBelongsToPlayer)
    {
        MonoBehaviourUtility.Instance.StartCoroutine(LoadBuilding(pBuildingId, pLevel, pIndexId, pStorage, pPosX, pPosY, pBelongsToPlayer));
    }

    /// <summary>
    /// Hooks events and adds lootable amounts right after creation. It then yields once per frame
    /// until the asset callback sets SceneObject, because the shared data needs its transform.
    /// After that it counts the building and lists it for destruction. The battle recorder logs the
    /// building even when no entity was created.
    /// </summary>
    public IEnumerator LoadBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY, bool pBelongsToPlayer)
    {
        BattleBuildingEntity buildingEntity = InstantiateBuilding(pBuildingId, pLevel, pIndexId, pStorage, pPosX, pPosY, pBelongsToPlayer);
        if (buildingEntity != null)
        {
            buildingEntity.BuildingDestroyed += BuildingDestroyedEventHandler;
            buildingEntity.EntityWasHitEvent += EntityWasHitEventHandler;
            BattleResourceBuildingEntity resourceBuilding = buildingEntity as BattleResourceBuildingEntity;
            if (resourceBuilding != null)
            {
                resourceBuilding.ResourceStolen += ResourceStolenEventHandler;
                // Added before the scene object exists, so remaining loot already includes this
                // building while it is still loading.
                IncrementLootableCountForBuilding(resourceBuilding);
            }

			//Wait until the building is loaded
			while (buildingEntity.SceneObject == null)
			{
				yield return null;
			}

			if (buildingEntity.IsAttackableBuilding())
			{
				BuildingSharedBattleData buildingInitData = new BuildingSharedBattleData(buildingEntity.CurrentHealth, buildingEntity.MaxHealth, pBelongsToPlayer, buildingEntity.SceneObject.transform);
				battleSharedData.BuildingData[buildingEntity.IndexId] = buildingInitData;
				battleSharedDataContainer.ScheduledNotificationRequested = true;
			}

			// The building is not destroyed yet, so this raises destroyableBuildingsCount and, for
			// non-walls, totalBuildingsHP.
			UpdateDestroyableBuilding(buildingEntity);

			if (ShouldDestroy(buildingEntity))
			{
				buildingsToDestroyTable.Add(buildingEntity);
			}

		}
        battleController.BattleRecorder.RecordBuilding(pBuildingId, pLevel, pIndexId, pStorage, pPosX, pPosY);
    }

    /// <summary>
    /// Called once on load, when it adds to the totals, and once on destruction, when it subtracts.
    /// Walls count toward the building count but never toward HP. Example: three 100-HP non-wall
    /// buildings give total 300, and destroying one adds 100, so the percentage becomes 100/300 ≈
    /// 0.33. Shared data is refreshed even for buildings ShouldDestroy rejects.
    /// </summary>
    protected void UpdateDestroyableBuilding(BattleBuildingEntity pBuildingEntity)
    {
        if (ShouldDestroy(pBuildingEntity))
        {
            if (pBuildingEntity.IsDestroyed)
            {
                destroyableBuildingsCount--;
                if (!pBuildingEntity.IsWall())
                {
                    destroyedBuildingsHP += pBuildingEntity.BaseMaxHealth;
                }
                if (pBuildingEntity.IsTownHall())
                {
                    townHallDestroyed = true;
                }
                // Uses <= rather than == so the event still fires if the count drops below zero.
                if (destroyableBuildingsCount <= 0)
                {
                    OnAllBuildingsDestroyed();
                }
            }
            else
            {
                destroyableBuildingsCount++;
                if (!pBuildingEntity.IsWall())
                {
                    totalBuildingsHP += pBuildingEntity.BaseMaxHealth;
                }
            }
        }
        UpdateBattleData();
    }

    protected void OnAllBuildingsDestroyed()
    {
        if (AllBuildingsDestroyed != null)
        {
            AllBuildingsDestroyed();
        }
    }

    private void SetupTowerGarrisonData(BattleTowerBuildingEntity pTower, BuildingDataBag.BuildingType pTowerType)
    {
        BuildingBindHeroDataBag oGarrisonDataBag = GameData.Instance.BuildingBindHeroData;
        BuildingBindHeroData oGreenData = oGarrisonDataBag.GetTowerBindHeroEffectsGroupByQuality((int)pTowerType, HeroQuality.Green);
        BuildingBindHeroData oBlueData = oGarrisonDataBag.GetTowerBindHeroEffectsGroupByQuality((int)pTowerType, HeroQuality.Blue);
        BuildingBindHeroData oPurpleData = oGarrisonDataBag.GetTowerBindHeroEffectsGroupByQuality((int)pTowerType, HeroQuality.Purple);

        pTower.SetGarrisonData(oGreenData, oBlueData, oPurpleData);
    }

    /// <summary>
    /// Returns null for unknown ids and for buildings not visible in battle, so nothing is
    /// registered or counted for them. Visible buildings are registered at once, but their scene
    /// object arrives later through the asset callback.
    /// </summary>
    protected BattleBuildingEntity InstantiateBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY, bool pBelongsToPlayer)
    {
        BaseBuildingData buildingDataById = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
        if (buildingDataById == null)
        {
            return null;
        }
        BattleBuildingEntity buildingEntity = null;
        if (buildingDataById.IsVisibleInBattle)
        {
            GameObject gameObject = null;
            BuildingDataBag.BuildingType buildingType = BuildingDataBag.GetBuildingType(pBuildingId);
            // The grid position is shifted back by Lattice2 on both axes. Example: position (10,
            // 10) with Lattice2 2 becomes (8, 8).
            Point2D position = new Point2D(pPosX - buildingDataById.Lattice2, pPosY - buildingDataById.Lattice2);
            switch (buildingType)
            {
                case BuildingDataBag.BuildingType.Barrack:
                    buildingEntity = new BattleArmyCampBuildingEntity(pIndexId, this, MobileUnitManager, buildingDataById, pLevel, position, gameObject);
                    break;
                case BuildingDataBag.BuildingType.HeroBase:
                    buildingEntity = new BattleHeroBaseBuildingEntity(pIndexId, this, MobileUnitManager, buildingDataById, pLevel, position, gameObject);
                    break;
                case BuildingDataBag.BuildingType.ArcherTower:
                    buildingEntity = new BattleGuardTowerBuildingEntity(pIndexId, this, MobileUnitManager, buildingDataById, pLevel, position, gameObject);
                    // The archer, cannon and magic tower cases load garrison effect data for their
                    // tower type; the watch tower case does not.
                    SetupTowerGarrisonData((BattleTowerBuildingEntity)buildingEntity, buildingType);
                    break;
                case BuildingDataBag.BuildingType.WatchTower:
                    buildingEntity = new BattleTowerBuildingEntity(pIndexId, this, MobileUnitManager, buildingDataById, pLevel, position, gameObject);
                    break;
                case BuildingDataBag.BuildingType.CannonTower:
                    buildingEntity = new BattleSiegeTowerBuildingEntity(pIndexId, this, MobileUnitManager, buildingDataById, pLevel, position, gameObject);
                    SetupTowerGarrisonData((BattleTowerBuildingEntity)buildingEntity, buildingType);
                    break;
                case BuildingDataBag.BuildingType.MagicTower:
                    buildingEntity = new BattleBunkerTowerBuildingEntity(pIndexId, this, MobileUnitManager, buildingDataById, pLevel, position, gameObject);
					SetupTowerGarrisonData((BattleTowerBuildingEntity)buildingEntity, buildingType);
					break;
                case BuildingDataBag.BuildingType.GoldMine:
                case BuildingDataBag.BuildingType.ManaMine:
                case BuildingDataBag.BuildingType.GoldVault:
                case BuildingDataBag.BuildingType.ManaVault:
                    buildingEntity = new BattleResourceBuildingEntity(pIndexId, this, buildingDataById, pLevel, position, gameObject, pStorage);
					break;
                case BuildingDataBag.BuildingType.Wall:
                    buildingEntity = new BattleBuildingEntity(pIndexId, this, buildingDataById, pLevel, position, gameObject);
                    break;
                case BuildingDataBag.BuildingType.BombTrap:
                case BuildingDataBag.BuildingType.HeroTrap:
                case BuildingDataBag.BuildingType.AirTrap:
                    buildingEntity = new BattleTrapBuildingEntity(pIndexId, this, MobileUnitManager, buildingDataById, pLevel, position, gameObject, pStorage, pBelongsToPlayer);
                    break;
                default:
                    buildingEntity = new BuffableBattleBuildingEntity(pIndexId, this, buildingDataById, pLevel, position, gameObject);
                    break;
            }
            RegisterBuildingEntity(buildingEntity);
            // The callback may run after this method returns. If the manager's parent object is
            // gone, the loaded object is destroyed and SceneObject is never set. A null asset is
            // replaced by an empty placeholder object so the building still gets a scene object.
            BuildingAssetManager.Instance.GetBuilding(pBuildingId, pLevel, GameAssetContext.Battle, delegate(GameObject result)
            {
                if (ParentObject == null)
                {
                    UnityEngine.Object.Destroy(result);
                    return;
                }
                GameObject sceneObject = (result != null) ? result : new GameObject("NullBuildingGraphics");
                buildingEntity.SetSceneObject(sceneObject);
                buildingEntity.SceneObject.transform.parent = ParentObject.transform;
                OnBuildingCreated(buildingEntity);
            });
        }
        return buildingEntity;
    }

	protected GameObject GetGameObject(int pBuildingType, int pBuildingLevel)
	{
		// The prefab path is built from the building's asset name prefix with the fixed
		// "_1_base_prefab" suffix, whatever level is passed in.
		string buildingName = "Prefabs/Buildings/" + GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingType).AssetNamePrefix + "_1_base_prefab";
		GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(buildingName)) as GameObject;
		return obj;
	}

    /// <summary>
    /// Scans only standing tower-type buildings in buildingsToDestroyTable. Each footprint is
    /// shifted by the entity's top-left coordinates into grid space before measuring to its closest
    /// corner. Returns null with pDistance = int.MaxValue when nothing qualifies.
    /// </summary>
    public BattleBuildingEntity GetClosestDefensiveBuilding(Point2D pPoint, out float pDistance)
    {
        BuildingEntity found = null;
        pDistance = int.MaxValue;

        foreach (BattleBuildingEntity entity in buildingsToDestroyTable)
        {
            if (entity.IsDestroyed)
            {
                continue;
            }

            BuildingDataBag.BuildingType type = (BuildingDataBag.BuildingType)entity.EntityData.ID;
            switch (type)
            {
                case BuildingDataBag.BuildingType.WatchTower:
                case BuildingDataBag.BuildingType.ArcherTower:
                case BuildingDataBag.BuildingType.MagicTower:
                case BuildingDataBag.BuildingType.CannonTower:
                    int entityDistance = 0;
                    Rectangle buildingRect = entity.NonWalkableArea;
                    buildingRect.TopLeft = buildingRect.TopLeft + entity.TopLeftCoords;
                    BattleUtils.GetClosestCorner(pPoint, buildingRect, out entityDistance);
                    if (entityDistance < pDistance)
                    {
                        pDistance = entityDistance;
                        found = entity;
                    }
                    break;
            }
        }
        return found as BattleBuildingEntity;
    }

    /// <summary>
    /// Same search as GetClosestDefensiveBuilding, but restricted to the mine and vault types.
    /// </summary>
    public BattleBuildingEntity GetClosestResourcesBuilding(Point2D pPoint, out float pDistance)
    {
        BuildingEntity found = null;
        pDistance = int.MaxValue;

        foreach (BattleBuildingEntity entity in buildingsToDestroyTable)
        {
            if (entity.IsDestroyed)
            {
                continue;
            }

            BuildingDataBag.BuildingType type = (BuildingDataBag.BuildingType)entity.EntityData.ID;
            switch (type)
            {
                case BuildingDataBag.BuildingType.GoldMine:
                case BuildingDataBag.BuildingType.ManaMine:
                case BuildingDataBag.BuildingType.GoldVault:
                case BuildingDataBag.BuildingType.ManaVault:
                    int entityDistance = 0;
                    Rectangle buildingRect = entity.NonWalkableArea;
                    buildingRect.TopLeft = buildingRect.TopLeft + entity.TopLeftCoords;
                    BattleUtils.GetClosestCorner(pPoint, buildingRect, out entityDistance);

                    if (entityDistance < pDistance)
                    {
                        pDistance = entityDistance;
                        found = entity;
                    }
                    break;
            }
        }

        return found as BattleBuildingEntity;
    }

    /// <summary>
    /// Considers every standing, destroyable non-wall building in buildingsToDestroyTable
    /// regardless of type. Returns null with pDistance = int.MaxValue when none qualifies.
    /// </summary>
    public virtual BattleBuildingEntity GetClosestDefenderBuilding(Point2D pPoint, out float pDistance)
    {
        BattleBuildingEntity found = null;
        pDistance = int.MaxValue;

        foreach (BattleBuildingEntity entity in buildingsToDestroyTable)
        {
            if (entity == null || entity.IsDestroyed || !BattleUtils.IsDestroyable(entity) || entity.IsWall())
            {
                continue;
            }

            int entityDistance = 0;
            Rectangle buildingRect = entity.NonWalkableArea;
            buildingRect.TopLeft = buildingRect.TopLeft + entity.TopLeftCoords;
            BattleUtils.GetClosestCorner(pPoint, buildingRect, out entityDistance);
            if (entityDistance < pDistance)
            {
                pDistance = entityDistance;
                found = entity;
            }
        }

        return found;
    }

    /// <summary>
    /// The base manager has no attacker-owned buildings, so it reports none at infinite distance;
    /// subclasses may override.
    /// </summary>
    public virtual BattleBuildingEntity GetClosestAttackerBuilding(Point2D pPoint, out float pDistance)
    {
        pDistance = float.PositiveInfinity;
        return null;
    }

    /// <summary>
    /// Only non-defender units get results; pCenter, when given, replaces the unit's position as
    /// the search origin.
    /// </summary>
    public virtual void GetDefenderBuildingsInRange(AbstractBattleMobileUnit pUnit, float pRange, ICollection<BattleBuildingEntity> pOutputList, Point2D? pCenter = null)
    {
        if (!pUnit.IsDefender)
        {
            GetBuildingsInRange(pCenter ?? pUnit.CurrentPosition, pRange, pOutputList);
        }
    }

    /// <summary>
    /// Takes candidates from buildingsToDestroyTable, so buildings rejected by ShouldDestroy are
    /// never returned.
    /// </summary>
    public virtual void GetDefenderBuildingsAttackableExceptWalls(ICollection<IAttackableEntity> pOutputList)
    {
        foreach (BattleBuildingEntity pBuilding in buildingsToDestroyTable)
        {
            if (pBuilding != null && !pBuilding.IsWall() && !pBuilding.IsDestroyed && BattleUtils.IsDestroyable(pBuilding))
            {
                pOutputList.Add(pBuilding as IAttackableEntity);
            }
        }
    }



    /// <summary>
    /// Unlike the wall-excluding variant, this scans all of buildingsTable and keeps walls,
    /// filtered only by not destroyed and BattleUtils.IsDestroyable.
    /// </summary>
    public virtual void GetDefenderBuildingsAttackable(ICollection<IAttackableEntity> pOutputList)
    {
        foreach (KeyValuePair<int, BuildingEntity> vBuildingPair in this.buildingsTable)
        {
            BattleBuildingEntity vBuilding = vBuildingPair.Value as BattleBuildingEntity;
            if (vBuilding != null && !vBuilding.IsDestroyed && BattleUtils.IsDestroyable(vBuilding))
            {
                pOutputList.Add(vBuilding as IAttackableEntity);
            }
        }
    }

    public virtual void GetDefenderBuildingsInRange(Point2D pPoint, float pRange, ICollection<BattleBuildingEntity> pOutputList)
    {
        GetBuildingsInRange(pPoint, pRange, pOutputList);
    }

    public virtual void GetAttackerBuildingsInRange(AbstractBattleMobileUnit pUnit, float pRange, ICollection<BattleBuildingEntity> pOutputList, Point2D? pCenter = null) { }

    private void GetBuildingsInRange(Point2D pPoint, float pRange, ICollection<BattleBuildingEntity> pOutputList)
    {
        // The range is squared before it is compared with the corner distance. Example: range 3
        // admits buildings with a distance value below 9.
        pRange = pRange * pRange;
        foreach (BattleBuildingEntity pBuilding in buildingsToDestroyTable)
        {
            if (pBuilding != null && !pBuilding.IsDestroyed && BattleUtils.IsDestroyable(pBuilding) && !pBuilding.IsWall())
            {
                int vCurrentDistance = 0;
                Rectangle buildingRect = pBuilding.NonWalkableArea;
                buildingRect.TopLeft = buildingRect.TopLeft + pBuilding.TopLeftCoords;

                BattleUtils.GetClosestCorner(pPoint, buildingRect, out vCurrentDistance);
                if (vCurrentDistance < pRange)
                {
                    pOutputList.Add(pBuilding);
                }
            }
        }
    }

    /// <summary>
    /// Only the listed building ids count toward destruction percentage, win flags,
    /// AllBuildingsDestroyed and most target searches; every other id is excluded.
    /// </summary>
    protected bool ShouldDestroy(BattleBuildingEntity pBuildingEntity)
    {
        int type = pBuildingEntity.EntityData.ID;
        switch (type)
        {
            case 1:
            case 2:
            case 3:
            case 4:
            case 6:
            case 5:
            case 7:
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
            case 15:
            case 16:
            case 18:
            case 21:
            case 23:
                return true;
            default:
                return false;
        }
    }
    
    /// <summary>
    /// The exact type test skips subclasses of BattleResourceBuildingEntity. Remaining loot is then
    /// rebuilt from scratch and published.
    /// </summary>
    public void SetResourceBaseLootScale(float pLootScale)
    {
        foreach (KeyValuePair<int, BuildingEntity> vBuildingPair in buildingsTable)
        {
            BuildingEntity vBuilding = vBuildingPair.Value;
            if (vBuilding.GetType() == typeof(BattleResourceBuildingEntity))
            {
                (vBuilding as BattleResourceBuildingEntity).BaseLootScale = pLootScale;
            }
        }
        RecalculateTotalLootableCount();
        UpdateBattleData();
    }

    /// <summary>
    /// Uses the same exact-type filter and recalculation as SetResourceBaseLootScale, but sets the
    /// battle max-loot modifier.
    /// </summary>
    public void ApplyBattleMaxLootModifier(float pModifier)
    {
        foreach (KeyValuePair<int, BuildingEntity> vBuildingPair in buildingsTable)
        {
            BuildingEntity vBuilding = vBuildingPair.Value;
            if (vBuilding.GetType() == typeof(BattleResourceBuildingEntity))
            {
                BattleResourceBuildingEntity vResourceBuilding = vBuilding as BattleResourceBuildingEntity;
                vResourceBuilding.BattleMaxLootModifier = pModifier;
            }
        }
        RecalculateTotalLootableCount();
        UpdateBattleData();
    }

    /// <summary>
    /// Resets both totals and re-adds MaxLootableAmount of every building whose type is exactly
    /// BattleResourceBuildingEntity, so it reflects the current loot scale and modifier.
    /// </summary>
    protected void RecalculateTotalLootableCount()
    {
        availableGold = 0;
        availableCrystal = 0;
        foreach (KeyValuePair<int, BuildingEntity> vBuildingPair in buildingsTable)
        {
            BuildingEntity vBuilding = vBuildingPair.Value;
            Type vBuildingType = vBuilding.GetType();
            if (vBuildingType == typeof(BattleResourceBuildingEntity))
            {
                BattleResourceBuildingEntity vResourceBuilding = vBuilding as BattleResourceBuildingEntity;
                IncrementLootableCountForBuilding(vResourceBuilding);
            }
        }
    }

    /// <summary>
    /// Null is ignored, and resource types other than gold and crystal add nothing.
    /// </summary>
    protected void IncrementLootableCountForBuilding(BattleResourceBuildingEntity building)
    {
        if (building != null)
        {
            if (building.TypeOfResource == ResourceType.Gold)
            {
                availableGold += building.MaxLootableAmount;

            }
            else if (building.TypeOfResource == ResourceType.Crystal)
            {
                availableCrystal += building.MaxLootableAmount;
            }
        }
    }

    /// <summary>
    /// Walls are batched through the wall manager before the ground planes.
    /// </summary>
    public void StaticBatchBuildings()
    {
        wallManager.BatchWalls();
        BatchGroundPlanes();
    }

    /// <summary>
    /// Only acts when ground planes have been batched and the building's graphics are loaded, so
    /// the destroyed building's ground plane is refreshed inside the batch.
    /// </summary>
    private void UpdateBatchedGroundPlaneObject(BuildingEntity pBuildingEntity)
    {
        if (GroundPlaneBatchedObject != null && pBuildingEntity.SceneObject != null)
        {
            BatchingManager.UpdateObject(pBuildingEntity.Graphics.GroundPlane.GroundPlaneRenderer.gameObject);
        }
    }

    /// <summary>
    /// Applies the mask to every battle building in buildingsTable, including destroyed ones and
    /// walls.
    /// </summary>
    public void SetBuildingParticleEffectMask(BattleBuildingParticleFXMask pMask)
    {
        foreach (KeyValuePair<int, BuildingEntity> vBuildingPair in buildingsTable)
        {
            BattleBuildingEntity vBuilding = vBuildingPair.Value as BattleBuildingEntity;
            if (vBuilding != null)
            {
                vBuilding.ParticleFxMask = pMask;
            }
        }
    }
    #endregion
}

}
