/*
 * Runs the mission editor as a game context. OnStart loads the default asset index, then LoadScene
 * creates the parent object, the ground grid and the building manager before handing control back
 * to the base start. LoadMission passes each building to the building manager and adds soldiers or
 * heroes to the building types that hold them. ClearContext empties both the manager and the grid
 * between missions, and OnFinish tears everything down.
 */
using System;
using UnityEngine;
using JALVEDOR.Core;
using JALVEDOR.ZenriTia.Datas;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.Asset;
using JALVEDOR.Framework;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.AI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Chapter;
using JALVEDOR.ZenriTia.Gameplay;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Units;
using JALVEDOR.ZenriTia.Effects;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.AI.Buildings;
using JALVEDOR.ZenriTia.Skill;


namespace JALVEDOR.ZenriTia.Tools.MissionEditor
{
    public class MissionEditorContext : ZenriTiaContext
    {
        private Grid groundGrid;

        public MissionEditorBuildingManager BuildingManager { get; private set; }

        public MissionEditorContext()
        {
           
        }

        protected override void OnStart() {
            AssetManager.LoadDefaultIndex();
            // base.OnStart is passed as the callback, so the base start runs only after the scene
            // and managers exist.
            LoadScene(base.OnStart);
        }

        protected override void OnActivate()
        {
            OnActivateDone();
        }

        protected override void OnDeactivate()
        {
            OnDeactivateDone();
        }

        protected override void OnFinish()
        {
            // Dispose uses ParentObject, so it must run before the object is destroyed and the
            // field is set to null.
            Dispose();
            UnityEngine.Object.Destroy(ParentObject);
            ParentObject = null;
            base.OnFinish();
        }

        private void Dispose()
        {
            ParentObject.SetActive(false);

            BuildingManager.Dispose();
            BuildingManager = null;
        }

        /// <summary>
        /// Both are cleared so a newly loaded mission does not collide with tiles occupied by the
        /// previous one.
        /// </summary>
        public void ClearContext()
        {
            BuildingManager.Clear();
            groundGrid.Clear();
        }

        public void LoadScene(System.Action pOnSceneLoaded)  {
            // Created before InitializeManagers because the building manager is constructed with
            // this parent object.
            ParentObject = new GameObject("MissionEditorContextParentObject");

            InitializeManagers();

            var groundCollider = GameObject.FindObjectOfType<GroundCollider>();
            BuildingManager.UpdateGroundCollider(groundCollider);
            pOnSceneLoaded();
        }

        private void LoadSoldier()  {
        }

        public void LoadBuilding(BuildingData pBuildingData)
        {
            BuildingManager.AddBuilding(pBuildingData.BuildingId, pBuildingData.Level, pBuildingData.IndexId, pBuildingData.Storage, pBuildingData.PosX, pBuildingData.PosY);
            // After the building itself is added, a Barrack receives its soldier list and a
            // HeroBase its hero; other types get neither.
            if(pBuildingData.BuildingId == (int)BuildingDataBag.BuildingType.Barrack)
            {
                BuildingManager.AddSoldierToNewArmyCampBuilding(pBuildingData, pBuildingData.SoldierDatas);
            }
            if (pBuildingData.BuildingId == (int)BuildingDataBag.BuildingType.HeroBase)
            {
                BuildingManager.AddHeroToNewHeroBaseBuilding(pBuildingData, pBuildingData.HeroData);
            }
        }
        public void LoadMission(MissionData pMissionData)
        {
            
            foreach (var building in pMissionData.buildingDatas)
            {
                LoadBuilding(building);
            }
        }

        public void InitializeManagers() {
            LoadingManager.Create();

            // 84 by 84 tiles at a 0.5 cell size, the same dimensions MissionEditorChecker uses to
            // validate placements.
            groundGrid = new Grid(
                new Point2D(84, 84),
                new Vector2(0.5f, 0.5f),
                Vector3.zero);


            BuildingManager = new MissionEditorBuildingManager(groundGrid, this.ParentObject);

            BattleSettingsData.Create();
            LoggingSettingsData.Create();


            // The pathfinder is sized from the grid, so it must be initialized after groundGrid is
            // created.
            NavGridPathfinderManager.Instance.Init(groundGrid.Size);
        }

    }
}
