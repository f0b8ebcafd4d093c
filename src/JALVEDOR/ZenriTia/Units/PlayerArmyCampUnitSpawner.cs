namespace JALVEDOR.ZenriTia.Units
{
    using JALVEDOR.ZenriTia.Asset;
    using JALVEDOR.ZenriTia.Buildings;
    using JALVEDOR.ZenriTia.Data;
    using JALVEDOR.ZenriTia.SceneManagement;
    using JALVEDOR.ZenriTia.SharedData;
    using JALVEDOR.GameContext;
    using JALVEDOR.DC;
    using JALVEDOR.NC;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Spawns and tracks the soldiers shown at one army camp, grouped by soldier id, and swaps
    /// their materials when training levels change.
    /// </summary>
    public class PlayerArmyCampUnitSpawner
    {
        private Grid grid;
        private BuildingEntity buldingEntity;
        private BuildingManager buildingManager;

        private Dictionary<int, List<BuildingBoundMobileUnit>> activeUnits; 
        /// <summary>
        /// Holds level + 1, the same offset used when loading soldiers, so it compares directly
        /// with the loaded unit level.
        /// </summary>
        private Dictionary<int, int> latestUnitLevels; //This is a dictionary of SoldierId to the last unit level we found for that soldier, so we can update the material of the unit if needed.

        private GameObject UnitGroupParentObject;

        private TrainingCenterSharedData trainingData;

        public event Action<BuildingBoundMobileUnit> MobileUnitSpawned;

        public PlayerArmyCampUnitSpawner(BuildingEntity pBuldingEntity)
        {
            this.buldingEntity = pBuldingEntity;
            this.buildingManager = pBuldingEntity.Manager;
            this.grid = pBuldingEntity.Manager.Grid;

            this.activeUnits = new Dictionary<int, List<BuildingBoundMobileUnit>>();
            this.latestUnitLevels = new Dictionary<int, int>();

            // All soldiers go under one parent so the hide notification can toggle them together.
            this.UnitGroupParentObject = new GameObject("UnitGroupParentObject");
            this.UnitGroupParentObject.transform.parent = this.buildingManager.ParentObject.transform;

            //TESTING: Dif to listen on for button press to show/hide soldiers. This is a temporary solution
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_HIDE_SOLDIER", this.OnHideSoldierNotificationHandler);

            DataContainer<TrainingCenterSharedData> dataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.SoldierUpgradedData");
            this.trainingData = dataContainer.Data;
            dataContainer.OnDataChanged += this.OnTrainingCenterDataChanged;
            // Runs once at construction to fill latestUnitLevels before any unit exists.
            this.OnTrainingCenterDataChanged(this.trainingData);
        }

        private void OnTrainingCenterDataChanged(TrainingCenterSharedData pTrainingData)
        {
            //Check if we need to change any units to a new material...
            foreach(KeyValuePair<int, List<BuildingBoundMobileUnit>> kvp in this.activeUnits)
            {
                //Check if the unit is the wrong level
                int currentUnitLevel = -1;
                if(this.latestUnitLevels.ContainsKey(kvp.Key)) {
                    currentUnitLevel = this.latestUnitLevels[kvp.Key];
                }

                // Reads from the stored trainingData rather than the passed argument.
                int levelToUse = this.trainingData.GetLevelForSoldier(kvp.Key) + 1;
                if(currentUnitLevel != levelToUse)
                {
                    //Change it if so!
                    SoldierAssetManager.Instance.GetMaterial(kvp.Key, levelToUse, GameAssetContext.Base, this.UpdateSoldierMaterial);
                }
            }

            // The levels are refreshed after the comparison loop so the loop compares against the
            // previous values.
            this.UpdateLatestUnitLevels(pTrainingData);
        }

        private void UpdateLatestUnitLevels(TrainingCenterSharedData pTrainingData)
        {
            foreach(int soldierId in pTrainingData.GetAvailableSoldiers())
            {
                int newUnitLevel = this.trainingData.GetLevelForSoldier(soldierId) + 1;
                this.latestUnitLevels[soldierId] = newUnitLevel;
            }
        }

        private void UpdateSoldierMaterial(Material pMaterial, MobileUnitAssetManager.LoadedUnitInfo pUnitInfo)
        {
            if(this.activeUnits.ContainsKey(pUnitInfo.UnitId))
            {
                //Update all units with this material...
                List<BuildingBoundMobileUnit> units = this.activeUnits[pUnitInfo.UnitId];
                foreach (BuildingBoundMobileUnit unit in units)
                {
                    unit.UpdateMaterial(pMaterial);
                }
            }
        }

        public void NotifyBuildingReplaced(bool pWasArmyCampReplaced)
        {
            // Something in the grid changed, update units accordingly
            foreach (KeyValuePair<int, List<BuildingBoundMobileUnit>> unitList in this.activeUnits)
            {
                foreach (BuildingBoundMobileUnit mobileUnit in unitList.Value)
                {
                    if (pWasArmyCampReplaced)
                    {
                        mobileUnit.UpdateGridEntity(this.buldingEntity);
                    }
                    else
                    {
                        mobileUnit.UpdatePath();
                    }
                }
            }
        }

        public void SpawnNewUnit(int pSoldierId, int pSoldierCount)
        {
            for (int i = 0; i < pSoldierCount; i++)
            {
                Point2D tile = GridUtil.GetRandomBuildingWalkableTile(this.buldingEntity, null);

                // A soldier that is not available loads at level 1; an available one loads at its
                // trained level + 1.
                int soldierLevelValueChange = 1; //If we don't have the soldier, we want to get the base level, so no +1.
                if (this.trainingData.IsSoldierAvailable(pSoldierId))
                {
                    soldierLevelValueChange = this.trainingData.GetLevelForSoldier(pSoldierId) + 1;
                }

                this.CreateUnit(pSoldierId, soldierLevelValueChange, tile);
            }
        }

        private void CreateUnit(int pSoldierId, int pSoldierLevel, Point2D pTileCoords)
        {
            Vector3 location = GridUtil.TileCoordToWorldPoint(pTileCoords, this.grid, false, Vector3.zero);
            GameObject unitObj = null;

            if (LoadingManager.Instance != null) {
                LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Soldier);
            }

            SoldierAssetManager.Instance.GetSoldier(pSoldierId, pSoldierLevel, GameAssetContext.Base, (result, info) =>
            {
                unitObj = result;
                unitObj.transform.position = location;
                if (this.UnitGroupParentObject != null)
                {
                    unitObj.transform.parent = this.UnitGroupParentObject.transform;
                }

                // Includes inactive children and takes the first match; this throws if the prefab
                // has no PathFollower.
                PathFollower pathFollower = unitObj.GetComponentsInChildren<PathFollower>(true)[0];
                pathFollower.Grid = this.grid; //IMPORTANT: Make sure the grid is set BEFORE we destroy/despawn the object, because the OnDestroy will remove the unit from its grid, and if the path hasn't be initialized it will make a null exception.
                // IMPORTANT #2: Do not remove the above comment until the issue is actually solved. This bug is still happening in rare cases (mainly when gold mines are sold I think)
                SoldierData data = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
                BuildingBoundMobileUnit unit = new BuildingBoundMobileUnit(unitObj, grid, buldingEntity, (int)data.Move_Speed, data.Move_Type);

                //Track the unit!
                if (!this.activeUnits.ContainsKey(pSoldierId))
                {
                    this.activeUnits[pSoldierId] = new List<BuildingBoundMobileUnit>();
                }
                this.activeUnits[pSoldierId].Add(unit);

                if (LoadingManager.Instance != null) {
                    LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Soldier);
                }

                // An asset manager may hand back a unit at a level other than the one asked for;
                // if so, the material for the trained level is requested.
                this.CheckUnitMaterialConsistency(unit, info);
                this.OnMobileUnitSpawned(unit);
            });
        }

        private void CheckUnitMaterialConsistency(BuildingBoundMobileUnit pUnit, MobileUnitAssetManager.LoadedUnitInfo pUnitInfo)
        {
            if (this.trainingData.IsSoldierAvailable(pUnitInfo.UnitId))
            {
                int desiredLevel = this.trainingData.GetLevelForSoldier(pUnitInfo.UnitId) + 1;
                if (desiredLevel != pUnitInfo.UnitLevel)
                {
                    //This unit is the wrong level, update its material.
                    SoldierAssetManager.Instance.GetMaterial(pUnitInfo.UnitId, desiredLevel, GameAssetContext.Base, (pMaterial, pInfo) =>
                    {
                        pUnit.UpdateMaterial(pMaterial);
                    });
                }
            }
        }

        private void OnMobileUnitSpawned(BuildingBoundMobileUnit pUnit)
        {
            if (this.MobileUnitSpawned != null)
            {
                this.MobileUnitSpawned(pUnit);
            }
        }

        /*Removes a unit of this type with the given soldierID*/
        public void DespawnUnit(int pSoldierId)
        {
            //destroy the MobileUnit class and the game object it holds.
            if (this.activeUnits.ContainsKey(pSoldierId) && this.activeUnits[pSoldierId] != null && this.activeUnits[pSoldierId].Count > 0)
            {
                // The oldest tracked unit of this id is removed first. Unknown ids or empty lists
                // do nothing.
                this.activeUnits[pSoldierId][0].Dispose();
                GameObject.Destroy(this.activeUnits[pSoldierId][0].SceneObject);
                this.activeUnits[pSoldierId].RemoveAt(0);
            }
        }

        private void OnHideSoldierNotificationHandler()
        {
            UnitGroupParentObject.SetActive(!UnitGroupParentObject.activeSelf);
        }

        public void Dispose()
        {
            foreach (KeyValuePair<int, List<BuildingBoundMobileUnit>> unitList in this.activeUnits)
            {
                for (int i = 0; i < unitList.Value.Count; ++i)
                {
                    // Movement is stopped before Dispose, and the scene object is destroyed only
                    // after both.
                    unitList.Value[i].StopMoving();
                    unitList.Value[i].Dispose();
                    GameObject.Destroy(unitList.Value[i].SceneObject);
                }

                // Lists are cleared while iterating the dictionary, which only changes the list
                // contents, not the dictionary.
                unitList.Value.Clear();
            }

            this.activeUnits.Clear();
            this.latestUnitLevels.Clear();

            GameObject.Destroy(this.UnitGroupParentObject);

            this.MobileUnitSpawned = null;

            //TESTING: Dif to listen on for button press to show/hide soldiers. This is a temporary solution
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_HIDE_SOLDIER", this.OnHideSoldierNotificationHandler);

            // Gets the same data container by key to detach the handler added in the constructor.
            DataContainer<TrainingCenterSharedData> dataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.SoldierUpgradedData");
            dataContainer.OnDataChanged -= this.OnTrainingCenterDataChanged;
        }
    }
}
