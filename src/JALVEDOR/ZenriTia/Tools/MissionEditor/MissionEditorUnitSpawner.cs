using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using JALVEDOR.ZenriTia.Datas;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Chapter;
using JALVEDOR.ZenriTia.Units;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.Tools.MissionEditor
{
    /// <summary>
    /// Spawns soldiers and heroes bound to buildings and keeps them so they can be disposed
    /// together.
    /// </summary>
    public class MissionEditorUnitSpawner
    {
        private List<BuildingBoundMobileUnit> activeUnits;

        public MissionEditorUnitSpawner()
        {
            activeUnits = new List<BuildingBoundMobileUnit>();
        }

        public void Dispose()
        {
            foreach (var unit in activeUnits)
            {
                unit.Dispose();
                GameObject.Destroy(unit.SceneObject);
            }

            activeUnits.Clear();
        }
        public void SpawnNewSoldier(BuildingEntity pBuildingEntity, int pSoldierId, int pSoldierLevel, int pSoldierCount, Action<BuildingBoundMobileUnit, BuildingEntity> onSpawnCallback = null)
        {
#region Spawn Soldier  
            // Each soldier gets its own random walkable tile, so several soldiers can spread
            // across a building.
            for (int i = 0; i < pSoldierCount; ++i)
            {
                // Pick a random walkable tile of the building
                Point2D spawnBuildingTile = GridUtil.GetRandomBuildingWalkableTile(pBuildingEntity, null);

                // Get a valid world position to spawn the unit onto
                Vector3 spawnBuildingPosition = GridUtil.TileCoordToWorldPoint(spawnBuildingTile, pBuildingEntity.CurrentGrid);


                //Create Asset Base on Building to Spawn Units
                GameObject newUnitObj = null;

                // Add a new asset to loading list
                if (LoadingManager.Instance != null)
                {
                    // Added before the request and removed in the callback, so the loading count
                    // stays raised until each asset arrives.
                    LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Soldier);
                }

                // Request the new mobile unit
                SoldierAssetManager.Instance.GetSoldier(pSoldierId,pSoldierLevel, GameAssetContext.Base, (result, info) =>
                {
                    // Create and position the Mob
                    newUnitObj = result as GameObject;
                    // The unit is placed and parented only once the asset is loaded, since the
                    // request completes through the callback.
                    newUnitObj.transform.position = spawnBuildingPosition;
                    newUnitObj.transform.parent = pBuildingEntity.Manager.ParentObject.transform;

                    // Set PathFollower Info
                    PathFollower pathFollower = newUnitObj.GetComponentsInChildren<PathFollower>(true)[0];
                    pathFollower.Grid = pBuildingEntity.CurrentGrid;

                    var soldierInfo = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);


                    // Create a new mob entity
                    BuildingBoundMobileUnit houngar = new BuildingBoundMobileUnit(newUnitObj, pBuildingEntity.CurrentGrid, pBuildingEntity, (int)soldierInfo.Move_Speed, soldierInfo.Move_Type);
                    // Units are tracked only after loading, so Dispose does not reach units whose
                    // asset has not arrived yet.
                    activeUnits.Add(houngar);

                    // Remove the asset from the loading list
                    if (LoadingManager.Instance != null)
                    {
                        LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Soldier);
                    }

                    if (onSpawnCallback != null)
                    {
                        onSpawnCallback(houngar, pBuildingEntity);
                    }


                });


            }

            #endregion
        }

        public void SpawnNewHero(BuildingEntity pBuildingEntity,int pHeroId, Action<BuildingBoundMobileUnit, BuildingEntity> onSpawnCallback = null)
        {
            #region Spawn Hero  

                // Pick a random walkable tile of the building
                Point2D spawnBuildingTile = GridUtil.GetRandomBuildingWalkableTile(pBuildingEntity, null);

                // Get a valid world position to spawn the unit onto
                Vector3 spawnBuildingPosition = GridUtil.TileCoordToWorldPoint(spawnBuildingTile, pBuildingEntity.CurrentGrid);


                //Create Asset Base on Building to Spawn Units
                GameObject newUnitObj = null;

                // Add a new asset to loading list
                if (LoadingManager.Instance != null)
                {
                    LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Hero);
                }

                // Request the new mobile unit
                HeroAssetManager.Instance.GetHero(pHeroId, 1, GameAssetContext.Base, (result, info) =>
                {
                    // Create and position the Mob
                    newUnitObj = result as GameObject;
                    newUnitObj.transform.position = spawnBuildingPosition;
                    newUnitObj.transform.parent = pBuildingEntity.Manager.ParentObject.transform;

                    // Set PathFollower Info
                    PathFollower pathFollower = newUnitObj.GetComponentInChildren<PathFollower>();
                    pathFollower.Grid = pBuildingEntity.CurrentGrid;

                    var heroInfo = GameData.Instance.HeroData.GetHeroData(pHeroId);


                    // Create a new mob entity
                    BuildingBoundMobileUnit houngar = new BuildingBoundMobileUnit(newUnitObj, pBuildingEntity.CurrentGrid, pBuildingEntity, (int)heroInfo.MoveSpeed, heroInfo.MoveType);
                    activeUnits.Add(houngar);

                    // Remove the asset from the loading list
                    if (LoadingManager.Instance != null)
                    {
                        LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Hero);
                    }

                    if (onSpawnCallback != null)
                    {
                        onSpawnCallback(houngar, pBuildingEntity);
                    }


                });

                #endregion
        }

        public  void DespawnUnit(BuildingBoundMobileUnit pUnit) {
            var found = false;
            // Stops at the first match by UniqueUnitId; an unknown unit is ignored.
            for (int i = 0; i < activeUnits.Count && !found; i++) {
                if( activeUnits[i].UniqueUnitId == pUnit.UniqueUnitId )
                {
                    activeUnits[i].Dispose();
                    GameObject.Destroy(activeUnits[i].SceneObject);
                    // Removing inside the loop is fine because the loop ends as soon as a match is
                    // found.
                    activeUnits.RemoveAt(i);
                    found = true;
                }
            }
        }
    }
}
