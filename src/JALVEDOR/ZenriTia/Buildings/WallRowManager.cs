/*
 * Manages selection, rotation and upgrade of straight rows of player walls on top of WallManager's
 * per-wall mesh handling. Notifications start a row selection, rotation or upgrade, and the
 * building manager's selection events switch wall connector meshes between the single-wall, row
 * and normal views. A row is found by walking adjacent walls from the selected wall in both axes,
 * then loaded into one reused WallRowEntity that is selected in place of the single wall. An
 * upgrade request lists the row's walls below max level, and the server response levels them up
 * locally before notifying listeners. Init must run before use, and Dispose removes every
 * subscription Init adds.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using JALVEDOR.Log;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data.Control;
using JALVEDOR.ZenriTia.Data.Const;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class WallRowManager : WallManager
	{
        /// <summary>
        /// Owner of the grid and selection state; its selection events drive most of the updates
        /// here.
        /// </summary>
        private EditableBuildingManager buildingManager = null;
        /// <summary>
        /// Whatever the building manager last reported as selected, or null after a deselection;
        /// comparing it to wallRowEntity is how every handler tells a row selection from a
        /// single-wall one.
        /// </summary>
        private ISelectableBuildingEntity selectedEntity = null;
        /// <summary>
        /// One row entity is reused for every row selection by re-running its Init, so its identity
        /// stays stable for those reference comparisons.
        /// </summary>
        private WallRowEntity wallRowEntity = null;
        /// <summary>
        /// Row members and direction from the last lookup; the row handlers read it after
        /// OnSelectWallRow fills it.
        /// </summary>
        private WallRowInfo wallRowInfo = null;

        private string COMPONENT_NAME = "WallRowManager";
        
        /// <summary>
        /// Scratch buffers reused by each row lookup; WallRowInfo ends up holding one of these same
        /// list objects, not a copy, so the next lookup clears and refills what it holds.
        /// </summary>
        private List<PlayerBuildingEntity> horizontalWallList = new List<PlayerBuildingEntity>();
        private List<PlayerBuildingEntity> verticalWallList = new List<PlayerBuildingEntity>();
        
        private JALVEDOR.Log.ILogger Logger { get; set; }
        
        public WallRowManager (EditableBuildingManager pBuildingManager) : base (pBuildingManager)
        {
            buildingManager = pBuildingManager;
            wallRowEntity = new WallRowEntity();
            selectedEntity = null;
            wallRowInfo = new WallRowInfo();

            Logger = new DummyLogger(0, COMPONENT_NAME, ColFlags.FG_LightBlue);
        }
        
        /// <summary>
        /// Every listener and event subscription added here is removed in Dispose, so the two lists
        /// must stay in step.
        /// </summary>
        public override void Init()
        {
            base.Init();
            
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.WallRowManager.DO_SELECT_WALL_ROW", OnSelectWallRow);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW", OnRotateWallRow);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.WallRowManager.DO_UPGRADE_WALL_ROW", OnLevelUpWallRow);
            ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEWALL>(OnMessageReceived_MSG_RESP_UPGRADEWALL, ZenriTiaServerConnection.StateGame);

            buildingManager.BuildingSelectedEvent += OnBuildingSelected;
            buildingManager.BuildingMovedEvent += OnBuildingMoved;
            buildingManager.BuildingDeselectedEvent += OnBuildingDeselected;
        }
        
        /// <summary>
        /// While a row is selected, a changed wall model only has its row connectors reapplied, so
        /// the row view is not overwritten by the normal per-wall mesh logic.
        /// </summary>
        protected override void ModelChangeHandler(int pUniqueID, Transform pSceneObjectTransform)
        {
            BuildingEntity buildingEntity = buildingManager.GetRegisteredBuildingEntity(pUniqueID);
            
            if (buildingEntity.IsWall() == true)
            {
                if (selectedEntity == wallRowEntity) {
                    PlayerBuildingEntity playerBuilding = buildingEntity as PlayerBuildingEntity;
                    if (playerBuilding != null) {
                        UpdateSingleWallRow(playerBuilding);
                    }
                }
                else {
                    UpdateWallMeshes(buildingEntity);
                }
            }
        }
        
        /// <summary>
        /// Turns the selected single wall into a row selection; nothing happens if no straight run
        /// of two or more walls passes through it.
        /// </summary>
        private void OnSelectWallRow()
        {
            if (IsPlayerWall(selectedEntity) == true) {
                GetWallRowBuildingEntities((PlayerBuildingEntity)selectedEntity, wallRowInfo);
                // Invalid means both axes held only the wall itself, so there is no row to select.
                if (wallRowInfo.rowDirection != Wall.RowDirection.Invalid) {
                    wallRowEntity.Init(wallRowInfo.rowEntities, wallRowInfo.rowDirection, buildingManager, buildingManager.Grid);
                    buildingManager.SetSelectedBuilding(wallRowEntity);
                }
            }
        }
        
        /// <summary>
        /// Copies the direction back from the entity so the row mesh handlers use the rotated
        /// direction.
        /// </summary>
        private void OnRotateWallRow()
        {
            if (selectedEntity == wallRowEntity) {
                wallRowEntity.RotateWallRow();
                wallRowInfo.rowDirection = wallRowEntity.RowDirection;
            }
        }
        
        /// <summary>
        /// Builds an upgrade request listing the IndexId of each row wall that still has a next
        /// level, then sends it.
        /// </summary>
        private void OnLevelUpWallRow()
        {
            if (selectedEntity == wallRowEntity) {


                // request rowlvlup here !
                MSG_REQUEST_UPGRADEWALL request = new MSG_REQUEST_UPGRADEWALL();
                request.DataLen = 0;

                for (int i = 0; i < wallRowEntity.WallEntities.Length; ++i) {
                    // Example: with ten wall levels, a wall at level 8 passes (9 < 10) and one at
                    // level 9 is skipped as already maxed.
                    BuildingData<DefendableBuildingLevelData> dd = GameData.Instance.BuildingData.GetWallData();
                    // check to level up or max 
                    if (wallRowEntity.WallEntities[i].Level + 1 < dd.Levels.Length) {
                        // The id is narrowed to ushort to fit the message data array; DataLen
                        // counts only the walls added, so the request is still sent with DataLen 0
                        // when every wall is maxed.
                        request.Data[request.DataLen++] = (ushort)wallRowEntity.WallEntities[i].IndexId;
                    }
                }

                ZenriTiaServerConnection.Instance.SendMessage(request);
            }
        }

        /// <summary>
        /// Applies a confirmed wall upgrade: each listed wall is levelled up and moved to the
        /// completed building data, then the row entity is refreshed and listeners are told the new
        /// levels.
        /// </summary>
        private void OnMessageReceived_MSG_RESP_UPGRADEWALL(IMessage pMessage)
        {
            MSG_RESP_UPGRADEWALL response = NetMsg.Cast<MSG_RESP_UPGRADEWALL>(pMessage);

            PlayerBuildingEntity victim = null;
            PlayerBuildingData playerBuildingData = (DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data")).Data;
            WallRowManagerNotification.WallRowInfo rowInfo = new WallRowManagerNotification.WallRowInfo();
            // Levels are stored by position in the response; an id with no registered player
            // building leaves its slot at 0.
            rowInfo.wallRowLevels = new int[response.DataLen];

            // The row is unselected before the levels change and reselected afterwards so its
            // selection visuals are rebuilt for the new levels.
            wallRowEntity.SetUnSelected();

            for (int i = 0; i < response.DataLen; i++) 
            {
                victim = buildingManager.GetRegisteredBuildingEntity(response.Data[i]) as PlayerBuildingEntity;
                if (victim != null) 
                {
                    victim.LevelUpgraded(null);
                    rowInfo.wallRowLevels[i] = victim.Level;
                    // Passes the level read after LevelUpgraded, so the stored data matches the
                    // entity.
                    playerBuildingData.MoveBuildingFromCreatingToCompleted(response.Data[i], victim.Level);
                }
            }

            if (wallRowEntity != null) 
            {
                wallRowEntity.LevelUpgraded();
                wallRowEntity.SetSelected();
            }
            
            // Exact type comparison, so only a PlayerBaseBuildingManager itself, not a subclass,
            // has its level table refreshed.
            if (buildingManager.GetType() == typeof(PlayerBaseBuildingManager))
            {
                ((PlayerBaseBuildingManager)buildingManager).UpdateBuildingsLevelTable();
            }
            
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_UPGRADED", rowInfo);
        }
        
        /// <summary>
        /// Records the new selection and sets the matching view: a single wall hides its own and
        /// touching connectors, while a row mutes its members' sounds, applies the row connector
        /// layout and announces the row levels.
        /// </summary>
        private void OnBuildingSelected(object pSender, BuildingSelectionEventArgs pEventArgs)
        {
            selectedEntity = pEventArgs.Entity;
            Logger.Log("OnBuildingSelected ", pEventArgs.Entity.ToString());
            
            if (IsPlayerWall(selectedEntity) == true) {
                UpdateSelectedWallMeshes((PlayerBuildingEntity)selectedEntity);
            }
            else if (selectedEntity == wallRowEntity) {
                EnableWallRowSoundFX(wallRowInfo, false);
                UpdateWallRowAfterSelection();
                NotifyWallRowSelection(wallRowEntity);
            }
        }

        /// <summary>
        /// Undoes the view for whatever was recorded in selectedEntity, not the event's entity, and
        /// then clears it; the event entity is only logged.
        /// </summary>
        private void OnBuildingDeselected(object pSender, BuildingSelectionEventArgs pEventArgs)
        {
            if (pEventArgs.Entity is PlayerBuildingEntity) {
                Logger.Log("OnBuildingDeselected ", ((PlayerBuildingEntity)pEventArgs.Entity).EntityData.Name);
            }
            
            if (IsPlayerWall(selectedEntity) == true) {
                UpdateDeselectedWallMeshes((PlayerBuildingEntity)selectedEntity);
            }
            else if (selectedEntity == wallRowEntity) {
                // Sounds muted when the row was selected are re-enabled here.
                EnableWallRowSoundFX(wallRowInfo, true);
                UpdateWallRowEntityMeshesAfterDeselection();
                NotifyWallRowDeselection(wallRowEntity);
            }

            selectedEntity = null;
        }
        
        /// <summary>
        /// Sets the sound flag on every wall listed in the given row info.
        /// </summary>
        private void EnableWallRowSoundFX(WallRowInfo pRowInfo, bool pEnable)
        {
            for (int i = 0; i < pRowInfo.rowEntities.Count; i++) {
                pRowInfo.rowEntities[i].IsSoundEnabled = pEnable;
            }
        }

        private void OnBuildingMoved(object pSender, BuildingManagerEventArgs pEventArgs)
        {
        }
        
        /// <summary>
        /// For every wall but the last, the row's neighbour meshes are refreshed and the connector
        /// leading out of the row is hidden: South for a horizontal row, East for a vertical one.
        /// The last wall hides both. It reads the last entry, which OnSelectWallRow guarantees
        /// exists because it only selects a row of two or more walls.
        /// </summary>
        private void UpdateWallRowAfterSelection()
        {
            WallEntityHelper wallHelper = null;
            for (int i = 0; i < wallRowInfo.rowEntities.Count - 1; i++) {
                PlayerBuildingEntity entity = wallRowInfo.rowEntities[i];
                
                UpdateAdjacentWallMeshes(entity);

                wallHelper = entity.SceneObject.GetComponent<WallEntityHelper>();
                if (wallRowInfo.rowDirection == Wall.RowDirection.Horizontal) {
                    wallHelper.ShowSouth(false);
                }
                else {
                    wallHelper.ShowEast(false);
                }
            }
            PlayerBuildingEntity lastEntity = wallRowInfo.rowEntities[wallRowInfo.rowEntities.Count - 1];
            
            UpdateAdjacentWallMeshes(lastEntity);
            
            wallHelper = lastEntity.SceneObject.GetComponent<WallEntityHelper>();
            wallHelper.ShowSouth(false);
            wallHelper.ShowEast(false);
        }
        
        /// <summary>
        /// Reapplies the row layout to one member: the connector toward the next wall along the row
        /// stays shown (East when horizontal, South when vertical) and the other is hidden. The
        /// last wall shows neither, and a wall not in the row is left alone.
        /// </summary>
        private void UpdateSingleWallRow(PlayerBuildingEntity pEntity)
        {
            int entityIndex = -1;
            for (int i = 0; i < wallRowInfo.rowEntities.Count; i++) {
                if (wallRowInfo.rowEntities[i] == pEntity) {
                    entityIndex = i;
                    break;
                }
            }
            
            if (entityIndex >= 0) {
                PlayerBuildingEntity entity = wallRowInfo.rowEntities[entityIndex];
                WallEntityHelper wallHelper = entity.SceneObject.GetComponent<WallEntityHelper>();
                
                if (entityIndex == wallRowInfo.rowEntities.Count - 1) {
                    wallHelper.ShowSouth(false);
                    wallHelper.ShowEast(false);
                }
                else if (wallRowInfo.rowDirection == Wall.RowDirection.Horizontal) {
                    wallHelper.ShowSouth(false);
                    wallHelper.ShowEast(true);
                }
                else {
                    wallHelper.ShowEast(false);
                    wallHelper.ShowSouth(true);
                }
            }
        }
        
        /// <summary>
        /// Restores the normal meshes of every row member and of the walls touching it once the row
        /// is no longer selected.
        /// </summary>
        private void UpdateWallRowEntityMeshesAfterDeselection()
        {
            for (int i = 0; i < wallRowInfo.rowEntities.Count; i++) {
                UpdateWallMeshes(wallRowInfo.rowEntities[i]);
                UpdateAdjacentWallMeshes(wallRowInfo.rowEntities[i]);
            }
        }
        
        /// <summary>
        /// Hides every connector touching the selected wall: its own South and East, the South of
        /// the wall to its north and the East of the wall to its west.
        /// </summary>
        private void UpdateSelectedWallMeshes(PlayerBuildingEntity pEntity)
        {
            WallEntityHelper wallHelper = pEntity.SceneObject.GetComponent<WallEntityHelper>();
            wallHelper.ShowSouth(false);
            wallHelper.ShowEast(false);
            
            PlayerBuildingEntity entity = GetAdjacentWall(pEntity, Wall.WallAdjacency.North) as PlayerBuildingEntity;
            if (entity != null) {
                wallHelper = entity.SceneObject.GetComponent<WallEntityHelper>();
                wallHelper.ShowSouth(false);
            }
            
            entity = GetAdjacentWall(pEntity, Wall.WallAdjacency.West) as PlayerBuildingEntity;
            if (entity != null) {
                wallHelper = entity.SceneObject.GetComponent<WallEntityHelper>();
                wallHelper.ShowEast(false);
            }
        }

        /// <summary>
        /// Reverses UpdateSelectedWallMeshes: the wall recomputes its own meshes, while the north
        /// and west neighbours simply turn their connector toward it back on.
        /// </summary>
        private void UpdateDeselectedWallMeshes(PlayerBuildingEntity pEntity)
        {
            WallEntityHelper wallHelper = pEntity.SceneObject.GetComponent<WallEntityHelper>();
            UpdateWallMeshes(pEntity);
            
            PlayerBuildingEntity entity = GetAdjacentWall(pEntity, Wall.WallAdjacency.North) as PlayerBuildingEntity;
            if (entity != null) {
                wallHelper = entity.SceneObject.GetComponent<WallEntityHelper>();
                wallHelper.ShowSouth(true);
            }
            
            entity = GetAdjacentWall(pEntity, Wall.WallAdjacency.West) as PlayerBuildingEntity;
            if (entity != null) {
                wallHelper = entity.SceneObject.GetComponent<WallEntityHelper>();
                wallHelper.ShowEast(true);
            }
        }

        /// <summary>
        /// Measures the straight runs through pEntity in both axes and keeps the longer one; a tie
        /// goes to horizontal. Example: three walls across and three down gives Horizontal, while
        /// one across and four down gives Vertical.
        /// </summary>
        private void GetWallRowBuildingEntities(PlayerBuildingEntity pEntity, WallRowInfo pWallRowInfo)
        {
            pWallRowInfo.Reset();
            horizontalWallList.Clear();
            verticalWallList.Clear();
            
            GetWallRowBuildingEntities(pEntity, horizontalWallList, false);
            GetWallRowBuildingEntities(pEntity, verticalWallList, true);

            // Each list always contains pEntity, so a count of 1 means no neighbour in that axis;
            // if neither exceeds 1, the direction stays Invalid after Reset.
            if ((horizontalWallList.Count > 1) || (verticalWallList.Count > 1)) {
                if (horizontalWallList.Count >= verticalWallList.Count) {
                    pWallRowInfo.rowEntities = horizontalWallList;
                    pWallRowInfo.rowDirection = Wall.RowDirection.Horizontal;
                }
                else {
                    pWallRowInfo.rowEntities = verticalWallList;
                    pWallRowInfo.rowDirection = Wall.RowDirection.Vertical;
                }
            }
        }
        
        /// <summary>
        /// Collects the contiguous walls through pEntity along one axis, ordered west to east or
        /// north to south. Example: for walls A B C D with C selected, the west walk finds B then A
        /// and inserts each at the front, giving [A, B]; adding C and then walking east gives [A,
        /// B, C, D].
        /// </summary>
        private void GetWallRowBuildingEntities(PlayerBuildingEntity pEntity, List<PlayerBuildingEntity> pWallList, bool pIsVertical)
        {
            Wall.WallAdjacency firstDir = Wall.WallAdjacency.West;
            Wall.WallAdjacency lastDir = Wall.WallAdjacency.East;
            if (pIsVertical == true) {
                firstDir = Wall.WallAdjacency.North;
                lastDir = Wall.WallAdjacency.South;
            }
            
            PlayerBuildingEntity adjacentEntity = GetAdjacentWall(pEntity, firstDir) as PlayerBuildingEntity;
            while (adjacentEntity != null) {
                pWallList.Insert(0, adjacentEntity);
                adjacentEntity = GetAdjacentWall(adjacentEntity, firstDir) as PlayerBuildingEntity;
            }
            pWallList.Add(pEntity);
            
            adjacentEntity = GetAdjacentWall(pEntity, lastDir) as PlayerBuildingEntity;
            while (adjacentEntity != null) {
                pWallList.Add(adjacentEntity);
                adjacentEntity = GetAdjacentWall(adjacentEntity, lastDir) as PlayerBuildingEntity;
            }
        }

        private void NotifyWallRowSelection(WallRowEntity pWallRowEntity)
        {
            WallRowManagerNotification.WallRowInfo rowInfo;
            BuildWallRowInfo(pWallRowEntity, out rowInfo);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_SELECTED", rowInfo);
        }
        
        private void NotifyWallRowDeselection(WallRowEntity pWallRowEntity)
        {
            WallRowManagerNotification.WallRowInfo rowInfo;
            BuildWallRowInfo(pWallRowEntity, out rowInfo);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.WallRowManager.WALL_ROW_DESELECTED", rowInfo);
        }

        /// <summary>
        /// Reports the current level of each wall in the row, in the row entity's order.
        /// </summary>
        private void BuildWallRowInfo(WallRowEntity pWallRowEntity, out WallRowManagerNotification.WallRowInfo pWallRowInfoOUT)
        {
            pWallRowInfoOUT = new WallRowManagerNotification.WallRowInfo();
            pWallRowInfoOUT.wallRowLevels = new int[pWallRowEntity.WallEntities.Length];
            for (int i = 0; i < pWallRowEntity.WallEntities.Length; i++) {
                pWallRowInfoOUT.wallRowLevels[i] = pWallRowEntity.WallEntities[i].Level;
            }
        }

        
        /// <summary>
        /// True only for a PlayerBuildingEntity that reports itself as a wall; null and other
        /// selectable types give false.
        /// </summary>
        private bool IsPlayerWall(ISelectableBuildingEntity pEntity)
        {
            PlayerBuildingEntity wall = pEntity as PlayerBuildingEntity;
            if (wall != null) {
                return wall.IsWall();
            }
            return false;
        }
        
        public override void Dispose()
        {
            base.Dispose();
            
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.WallRowManager.DO_SELECT_WALL_ROW", OnSelectWallRow);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.WallRowManager.DO_ROTATE_WALL_ROW", OnRotateWallRow);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.WallRowManager.DO_UPGRADE_WALL_ROW", OnLevelUpWallRow);
            ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_UPGRADEWALL>(OnMessageReceived_MSG_RESP_UPGRADEWALL);

            buildingManager.BuildingSelectedEvent -= OnBuildingSelected;
            buildingManager.BuildingMovedEvent -= OnBuildingMoved;
            buildingManager.BuildingDeselectedEvent -= OnBuildingDeselected;
        }

        /// <summary>
        /// When the base class creates the next wall, this wall and all four neighbours are
        /// refreshed so their connectors match the new layout.
        /// </summary>
        public bool AutoCreateNextWall(PlayerBuildingEntity pEntity)
        {
            if (base.AutoCreateNextWall(pEntity)) {
                UpdateSelfAndAllAdjacentWallMeshes(pEntity);
                return true;
            }
            return false;
        }

        protected void UpdateSelfAndAllAdjacentWallMeshes(BuildingEntity pEntity)
        {
            UpdateWallMeshes(pEntity);

            BuildingEntity adjacentEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.South);
            if (adjacentEntity != null) {
                UpdateWallMeshes(adjacentEntity);
            }

            adjacentEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.West);
            if (adjacentEntity != null) {
                UpdateWallMeshes(adjacentEntity);
            }

            adjacentEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.North);
            if (adjacentEntity != null) {
                UpdateWallMeshes(adjacentEntity);
            }

            adjacentEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.East);
            if (adjacentEntity != null) {
                UpdateWallMeshes(adjacentEntity);
            }
        }

        /// <summary>
        /// Result of a row lookup: Invalid direction with an empty or single-wall list when there
        /// is no row, otherwise the ordered row members.
        /// </summary>
        private class WallRowInfo
        {
            public Wall.RowDirection rowDirection = Wall.RowDirection.Invalid;
            public List<PlayerBuildingEntity> rowEntities = new List<PlayerBuildingEntity>();

            public WallRowInfo()
            {
            }
            
            public void Reset()
            {
                rowDirection = Wall.RowDirection.Invalid;
                rowEntities.Clear();
            }
		}
	}
}
