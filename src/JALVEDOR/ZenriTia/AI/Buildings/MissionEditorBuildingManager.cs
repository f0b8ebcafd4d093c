/*
 * Shows a mission's buildings on the mission editor map and keeps the units standing on them in
 * step with the editor menu. The constructor subscribes four notification handlers, and Dispose
 * removes them again with the same keys and type arguments. A building is registered at once but
 * gets its model later, through an asset callback. Deleting a building takes it out of
 * buildingsTable, which that callback checks. A hero or soldier setup is first written into the
 * current mission's data. Then the building's old units are despawned, and the new ones are
 * spawned and recorded by building index.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Units;
using JALVEDOR.ZenriTia.Tools.MissionEditor;

namespace JALVEDOR.ZenriTia.AI.Buildings
{
    /// <summary>
    /// Building manager of the mission editor: places a mission's buildings on the editor map, lets
    /// them be selected and dragged, and answers the editor menu's create, delete and unit setup
    /// notifications. Nothing is sent to a server.
    /// </summary>
    public class MissionEditorBuildingManager : EditableBuildingManager
    {
        private MissionEditorUnitSpawner unitSpawner;

        /// <summary>
        /// The units standing on each building, by building index, so a new setup replaces them.
        /// </summary>
        private Dictionary<int, List<BuildingBoundMobileUnit>> unitsByBuilding = new Dictionary<int, List<BuildingBoundMobileUnit>>();

        public MissionEditorBuildingManager(Grid pGrid, GameObject pParent) : base(pGrid, pParent)
        {
            // One spawner serves every building; Clear disposes it.
            unitSpawner = new MissionEditorUnitSpawner();

            NotificationCenter.Instance.AddListener<Datas.BuildingData>("JALVEDOR.NC.Manager.Building.DO_CREATE_BUILDING", OnCreateBuilding);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING", OnDeleteSelectedBuilding);
            NotificationCenter.Instance.AddListener<int, HeroEntity, HeroEntity>("ASSIGN_HERO_TO_BUILDING", OnAssignHero);
            NotificationCenter.Instance.AddListener<int, List<SoldierData>>("ASSIGN_SOLDIERS_TO_BUILDING", OnAssignSoldiers);
        }

        /// <summary>
        /// Places a building from its mission position (the core tile, as the server sends it) and
        /// loads its model, then selects it when pSelect. Returns null when the game data has no
        /// such building.
        /// </summary>
        public PlayerBuildingEntity AddBuilding(int pBuildingId, int pLevel, int pIndexId, int pStorage, ushort pPosX, ushort pPosY, bool pSelect = false)
        {
            if (!GameData.Instance.BuildingData.HasBuildingDataForId(pBuildingId))
            {
                return null;
            }

            BaseBuildingData data = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
            // The entity gets the mission position shifted back by data.Lattice2 on each axis:
            // PosX 20 with Lattice2 1 gives x 19.
            Point2D coords = new Point2D(pPosX - data.Lattice2, pPosY - data.Lattice2);
            PlayerBuildingEntity building = new PlayerBuildingEntity(pIndexId, this, data, pLevel, 0, coords, null);
            // The building is registered before its model loads, so GetRegisteredBuildingEntity
            // and the delete handler can find it while the asset is still pending.
            RegisterBuildingEntity(building);

            BuildingAssetManager.Instance.GetBuilding(pBuildingId, pLevel, GameAssetContext.Base, (result) =>
            {
                // The building may have been deleted before its model arrived.
                if (result == null || buildingsTable == null || !buildingsTable.ContainsValue(building))
                {
                    return;
                }
                // The scene object is set and parented before OnBuildingCreated and the optional
                // selection run.
                building.SetSceneObject(result);
                building.SceneObject.transform.parent = ParentObject.transform;
                OnBuildingCreated(building);
                if (pSelect)
                {
                    SetSelectedBuilding(building);
                }
            });

            // The entity is returned right away, possibly before the model callback has run, so
            // its SceneObject can still be null here.
            return building;
        }

        public void AddSoldierToNewArmyCampBuilding(Datas.BuildingData pBuildingData, List<SoldierData> pSoldiers)
        {
            // Nothing is spawned for an index that is not registered or when pSoldiers is null.
            BuildingEntity building = GetRegisteredBuildingEntity(pBuildingData.IndexId);
            if (building == null || pSoldiers == null)
            {
                return;
            }

            // The old units go first, so the new list replaces them rather than adding to them; an
            // empty list leaves the building without units.
            RemoveUnits(pBuildingData.IndexId);
            foreach (SoldierData soldier in pSoldiers)
            {
                // Each entry is one spawner call with its id, level and amount; the spawned units
                // come back through OnUnitSpawned.
                unitSpawner.SpawnNewSoldier(building, soldier.Id, soldier.Level, soldier.Amount, OnUnitSpawned);
            }
        }

        public void AddHeroToNewHeroBaseBuilding(Datas.BuildingData pBuildingData, HeroData pHero)
        {
            BuildingEntity building = GetRegisteredBuildingEntity(pBuildingData.IndexId);
            if (building == null || pHero == null)
            {
                return;
            }

            // The hero replaces whatever units the building had before.
            RemoveUnits(pBuildingData.IndexId);
            unitSpawner.SpawnNewHero(building, pHero.Id, OnUnitSpawned);
        }

        private void OnUnitSpawned(BuildingBoundMobileUnit pUnit, BuildingEntity pBuilding)
        {
            List<BuildingBoundMobileUnit> units;
            // The list for a building index is created when its first unit arrives.
            if (!unitsByBuilding.TryGetValue(pBuilding.IndexId, out units))
            {
                units = new List<BuildingBoundMobileUnit>();
                unitsByBuilding[pBuilding.IndexId] = units;
            }
            units.Add(pUnit);
        }

        private void RemoveUnits(int pIndexId)
        {
            List<BuildingBoundMobileUnit> units;
            // A building with no recorded units is left untouched.
            if (unitsByBuilding.TryGetValue(pIndexId, out units))
            {
                foreach (BuildingBoundMobileUnit unit in units)
                {
                    unitSpawner.DespawnUnit(unit);
                }
                // The key is dropped, so a later spawn starts a fresh list.
                unitsByBuilding.Remove(pIndexId);
            }
        }

        /// <summary>
        /// The building data was added to the current mission by the menu; it is placed here and
        /// selected, once its model has loaded, so it can be dragged to its spot.
        /// </summary>
        private void OnCreateBuilding(Datas.BuildingData pBuildingData)
        {
            AddBuilding(pBuildingData.BuildingId, pBuildingData.Level, pBuildingData.IndexId, pBuildingData.Storage, pBuildingData.PosX, pBuildingData.PosY, true);
        }

        private void OnDeleteSelectedBuilding()
        {
            BuildingEntity building = selectedBuilding as BuildingEntity;
            if (building == null)
            {
                return;
            }

            DeselectBuilding();
            RemoveUnits(building.IndexId);
            // Removing the entry from buildingsTable also makes a model callback that is still
            // pending return without attaching the model.
            buildingsTable.Remove(building.IndexId);
            Grid.RemoveGridEntity(building);
            if (building.SceneObject != null)
            {
                GameObject.Destroy(building.SceneObject);
            }
            building.Dispose();
        }

        private void OnAssignHero(int pIndexId, HeroEntity pOriginalHero, HeroEntity pNewHero)
        {
            Datas.BuildingData buildingData = FindMissionBuilding(pIndexId);
            if (buildingData == null)
            {
                return;
            }

            // A null new hero clears the hero in the mission data and, after RemoveUnits, leaves
            // the building empty; otherwise a new HeroData is built from the hero's id as a
            // string.
            buildingData.HeroData = pNewHero == null ? null : new HeroData(pNewHero.HeroID.ToString());
            RemoveUnits(pIndexId);
            if (buildingData.HeroData != null)
            {
                AddHeroToNewHeroBaseBuilding(buildingData, buildingData.HeroData);
            }
        }

        private void OnAssignSoldiers(int pIndexId, List<SoldierData> pSoldiers)
        {
            Datas.BuildingData buildingData = FindMissionBuilding(pIndexId);
            if (buildingData == null)
            {
                return;
            }

            // The mission data is updated even when AddSoldierToNewArmyCampBuilding then finds no
            // registered building and spawns nothing.
            buildingData.SoldierDatas = pSoldiers;
            AddSoldierToNewArmyCampBuilding(buildingData, pSoldiers);
        }

        private Datas.BuildingData FindMissionBuilding(int pIndexId)
        {
            // Gives null when there is no editor, no current mission or no building with that
            // index.
            Tools.MissionData mission = Tools.MissionEditor.MissionEditor.Instance == null ? null : Tools.MissionEditor.MissionEditor.Instance.CurrentMission;
            return mission == null ? null : mission.buildingDatas.Find(b => b.IndexId == pIndexId);
        }

        public override void Clear()
        {
            // The spawner is disposed and the unit lists emptied before each building's grid entry
            // and model are removed; base.Clear runs last.
            unitSpawner.Dispose();
            unitsByBuilding.Clear();
            foreach (BuildingEntity building in buildingsTable.Values)
            {
                Grid.RemoveGridEntity(building);
                if (building.SceneObject != null)
                {
                    GameObject.Destroy(building.SceneObject);
                }
            }
            base.Clear();
        }

        public override void Dispose()
        {
            // Each key and its type arguments match the constructor's AddListener call, so every
            // handler is removed from the shared NotificationCenter.
            NotificationCenter.Instance.RemoveListener<Datas.BuildingData>("JALVEDOR.NC.Manager.Building.DO_CREATE_BUILDING", OnCreateBuilding);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Building.DO_DELETE_BUILDING", OnDeleteSelectedBuilding);
            NotificationCenter.Instance.RemoveListener<int, HeroEntity, HeroEntity>("ASSIGN_HERO_TO_BUILDING", OnAssignHero);
            NotificationCenter.Instance.RemoveListener<int, List<SoldierData>>("ASSIGN_SOLDIERS_TO_BUILDING", OnAssignSoldiers);
            base.Dispose();
        }
    }
}
