/*
 * Creates a hero unit on a random walkable tile of one building and later removes it. SpawnNewUnit
 * picks the tile and always requests level 1. CreateUnit turns the tile into a world point,
 * registers a pending hero load with the LoadingManager when one exists, and requests the model
 * asynchronously. The callback parents the object, sets the PathFollower grid, wraps it in a
 * BuildingBoundMobileUnit with the hero's move data, stores it as the active unit, clears the
 * pending load and raises HeroSpawned. DespawnHero and Dispose release the stored unit.
 */
namespace JALVEDOR.ZenriTia.Units
{
    using JALVEDOR.ZenriTia.Asset;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.GameContext;
    using JALVEDOR.ZenriTia.Data;
    using JALVEDOR.ZenriTia.SceneManagement;
    using System;
    using UnityEngine;

    public class HeroBaseUnitSpawner
    {
        private Grid grid;
        private BuildingEntity buildingEntity;
        private BuildingManager buildingManager;

        /// <summary>
        /// Holds the unit from the latest completed spawn callback; it is null before then and
        /// after DespawnHero, and each new spawn overwrites it.
        /// </summary>
        private BuildingBoundMobileUnit activeUnit;

        public event Action<BuildingBoundMobileUnit> HeroSpawned;

        public HeroBaseUnitSpawner(BuildingEntity pBuildingEntity)
        {            
            this.buildingManager = pBuildingEntity.Manager;
            this.buildingEntity = pBuildingEntity;
            this.grid = pBuildingEntity.Manager.Grid;
            activeUnit = null;
        }

        private void OnHeroSpawned(BuildingBoundMobileUnit pHeroEntity)
        {
            if (HeroSpawned != null)
            {
                HeroSpawned(pHeroEntity);
            }
        }

        public void SpawnNewUnit(int pHeroId)
        {
            Point2D tile = GridUtil.GetRandomBuildingWalkableTile(this.buildingEntity, null);
            // Heroes spawned here are created at level 1, whatever hero id is passed.
            CreateUnit(pHeroId, 1, tile);

        }

        private void CreateUnit(int nHeroId, int pHeroLevel, Point2D pTileCoords)
        {            
            Vector3 location = GridUtil.TileCoordToWorldPoint(pTileCoords, this.grid, false, Vector3.zero);
            GameObject unitObj = null;

            if (LoadingManager.Instance != null) {
                LoadingManager.Instance.AddAssetToLoading(JALVEDOR.ZenriTia.SharedData.LoadingAssetType.Hero);
            }

            // The load finishes later, so SpawnNewUnit returns before the unit exists; callers
            // learn of it only through HeroSpawned.
            HeroAssetManager.Instance.GetHero(nHeroId, pHeroLevel, GameAssetContext.Base, (result, info) => {
                unitObj = result;
                unitObj.transform.position = location;
                unitObj.transform.parent = this.buildingManager.ParentObject.transform;
                PathFollower pathFollower = unitObj.GetComponentInChildren<PathFollower>();
                pathFollower.Grid = this.grid; //Again, this MUST happen BEFORE the object is initialized and has its Start() called since Start initializes our path search object.
                HeroData data = GameData.Instance.HeroData.GetHeroData(nHeroId);
                // The cast to int drops any fraction of MoveSpeed.
                BuildingBoundMobileUnit unit = new BuildingBoundMobileUnit(unitObj, grid, buildingEntity, (int)data.MoveSpeed, data.MoveType);

                this.activeUnit = unit;

                if (LoadingManager.Instance != null) {
                    LoadingManager.Instance.RemoveAssetFromLoading(JALVEDOR.ZenriTia.SharedData.LoadingAssetType.Hero);
                }

                this.OnHeroSpawned(unit);
            });
        }

        public void DespawnHero()
        {
            if (this.activeUnit != null)
            {
                // The wrapper is disposed before its scene object is destroyed, and the field is
                // cleared so a second call does nothing.
                this.activeUnit.Dispose();
                GameObject.Destroy(this.activeUnit.SceneObject);
                this.activeUnit = null;
            }
        }

        public void Dispose()
        {
            // Subscribers are removed first, so a load that completes after Dispose raises no
            // event.
            this.HeroSpawned = null;
            this.DespawnHero();
        }
    }
}
