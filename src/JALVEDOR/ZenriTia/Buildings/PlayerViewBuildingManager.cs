/*
 * Creates and tracks building entities for viewing another player's base, and keeps a load counter
 * that decides when walls and ground planes are batched. The counter starts at 1 in the
 * constructor. PrepareToLoadBuildings adds the expected count, and each FinishBuildingLoading call
 * subtracts one, including the call made after each visible building's asset arrives. Batching
 * runs once the counter reaches zero, so it waits for the announced buildings and one more call
 * beyond them.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Asset;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class PlayerViewBuildingManager : BuildingManager
    {
        public WallManager wallManager;
        
        public PlayerViewBuildingManager(Grid pGrid, GameObject pParent) : base(pGrid, pParent)
        {
            this.wallManager = new WallManager(this);
            this.wallManager.Init();
            
            //Initially we will block, so we can not depend on loading counter
            //to batch the first time and handle opponent's deployed environment
            BuildingCreatedCount = 1;
        }
        
        public int BuildingCreatedCount { get; private set; }
        
        /// <summary>
        /// Example: the constructor leaves 1 and PrepareToLoadBuildings(3) makes 4. Three asset
        /// callbacks bring it to 1, and one more FinishBuildingLoading call reaches 0 and batches.
        /// </summary>
        public void PrepareToLoadBuildings(int pAmount)
        {
            BuildingCreatedCount += pAmount;
        }
        
        public void FinishBuildingLoading()
        {
            BuildingCreatedCount--;
            // The test is <= rather than ==, so any call after zero batches walls and ground
            // planes again.
            if (BuildingCreatedCount <= 0)
            {
                wallManager.BatchWalls();
                
                this.BatchGroundPlanes();
            }
        }
        
        public override void Dispose()
        {
            base.Dispose();
            this.wallManager.Dispose();
            this.wallManager = null;
        }

        /// <summary>
        /// Returns null for an unknown building id or for a building not visible in base view, and
        /// neither case touches the load counter. A visible building's entity is registered at
        /// once, but its scene object only arrives later through the asset callback.
        /// </summary>
        public BuildingEntity InstantiateBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY)
        {
            BaseBuildingData data = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
            if (data == null)
            {
                return null;
            }
            GameObject buildingSceneObject = null;
            BuildingEntity gridEntity = null;
            
            if (data.IsVisibleInBaseView)
            {
                // Shifts both grid coordinates down by data.Lattice2. For example, position (10,
                // 12) with Lattice2 of 1 becomes (9, 11).
                Point2D position = new Point2D(pPosX - data.Lattice2, pPosY - data.Lattice2);
                switch (BuildingDataBag.GetBuildingType(pBuildingId))
                {
                    case BuildingDataBag.BuildingType.GoldVault:
                    case BuildingDataBag.BuildingType.ManaVault:
                    {
                        gridEntity = new PlayerViewedResourceVaultBuildingEntity(pIndexId, this, data, pLevel, pStorage, position, buildingSceneObject);
                        break;
                    }
                    case BuildingDataBag.BuildingType.ArcherTower:
                    case BuildingDataBag.BuildingType.MagicTower:
                    case BuildingDataBag.BuildingType.CannonTower:
                    {
                        gridEntity = new PlayerViewGarrisonableTowerEntity(pIndexId, this, data, pLevel, position, buildingSceneObject);
                        break;
                    }
                    default:
                    {
                        gridEntity = new BuildingEntity(pIndexId, this, data, pLevel, position, buildingSceneObject);
                        break;
                    }
                        
                }
                RegisterBuildingEntity(gridEntity);
                GameAssetContext assetContext = GameAssetContext.Base;
                BuildingAssetManager.Instance.GetBuilding(pBuildingId, pLevel, assetContext, (GameObject result) =>
                {
                    gridEntity.SetSceneObject(result);
                    gridEntity.SceneObject.transform.parent = this.ParentObject.transform;
                    OnBuildingCreated(gridEntity);
                    // Decrements the counter through FinishBuildingLoading, so the batch
                    // check also runs from this path.
                    FinishBuildingLoading();
                });
            }
            return gridEntity;
        }
    }
}
