/*
 * Keeps the wall pieces on the building grid visually joined to their neighbours, and helps
 * chain-place new walls. When a wall is created, destroyed or swaps its model, its own south and
 * east connectors are recomputed from grid lookups, and then so are those of the walls north and
 * west of it, whose connectors point back at it. AutoCreateNextWall uses the two last-placement
 * fields to keep extending a run in one direction, turning when blocked. BatchWalls merges every
 * visible wall and wall-shadow renderer into two combined objects, and later connector changes are
 * forwarded to the batching manager only once those objects exist.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Buildings.Wall;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Util;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class WallManager
	{
		protected BuildingManager mx;
		/// <summary>
		/// Wall that was most recently used as the base for an automatic ghost placement; the next
		/// call compares the new wall against it to find the direction of the run.
		/// </summary>
		protected BuildingEntity lastWall;
		/// <summary>
		/// Direction the automatic run is currently heading, in the placement sense of
		/// GetNewPointByAdjacency rather than the grid-neighbour sense of GetAdjacentWall.
		/// </summary>
		protected WallAdjacency lastAdjacency;

        public WallManager(BuildingManager pBuildingManager)
		{
            mx = pBuildingManager;
		}

		/// <summary>
		/// Subscribes to the model-changed notification and the creation event; each Init needs a
		/// matching Dispose, or the handlers stay attached and run for this instance again.
		/// </summary>
		public virtual void Init()
		{
			NotificationCenter.Instance.AddListener<int, Transform>("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", ModelChangeHandler);
            mx.BuildingCreatedEvent += OnBuildingCreated;
		}

		public virtual void Dispose()
		{
			NotificationCenter.Instance.RemoveListener<int, Transform>("JALVEDOR.NC.Manager.Building.BUILDING_MODEL_CHANGED", ModelChangeHandler);
            mx.BuildingCreatedEvent -= OnBuildingCreated;
		}

		/// <summary>
		/// A wall only draws its south and east connectors, so a new wall also changes the south
		/// connector of the wall above it and the east connector of the wall to its left; both are
		/// refreshed after the new wall itself.
		/// </summary>
		protected virtual void OnBuildingCreated(object pSender, BuildingManagerEventArgs pEventArgs)
		{
			if (pEventArgs.Entity.IsWall()) 
			{
				// Update this wall
				UpdateWallMeshes(pEventArgs.Entity);

				// Update any adjacent walls
				UpdateAdjacentWallMeshes(pEventArgs.Entity);
			}
		}

        /// <summary>
        /// Runs the same two refreshes as creation, so connectors on both the removed wall and its
        /// north and west neighbours are recomputed from whatever the grid holds now.
        /// </summary>
        public void OnBuildingDestroyed(BattleBuildingEntity pEntity)
        {
            if (pEntity.IsWall())
            {
                // Update this wall
                UpdateWallMeshes(pEntity);

                // Update any adjacent walls
                UpdateAdjacentWallMeshes(pEntity);
            }
        }

		/// <summary>
		/// Does nothing for entities without a scene object. Connector visibility is derived fresh
		/// from the grid every time, so calling it repeatedly gives the same result.
		/// </summary>
		protected void UpdateWallMeshes(BuildingEntity pEntity)
		{
			if (pEntity.SceneObject != null)
			{
				WallEntityHelper helper = pEntity.SceneObject.GetComponent<WallEntityHelper>();

				// Check for south 
				BuildingEntity southEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.South);
				helper.ShowSouth(southEntity != null);

				// Check for east
				BuildingEntity eastEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.East);
				helper.ShowEast(eastEntity != null);

                // Also check the batched object is correct
                UpdateBatchedWallObject(pEntity);
			}
		}

		/// <summary>
		/// Only north and west need refreshing; the south and east neighbours' connectors point
		/// away from this wall and do not depend on it.
		/// </summary>
		protected void UpdateAdjacentWallMeshes(BuildingEntity pEntity)
		{
			BuildingEntity northEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.North);
			if (northEntity != null)
			{
				UpdateWallMeshes(northEntity);
			}

			BuildingEntity westEntity = GetAdjacentWall(pEntity, Wall.WallAdjacency.West);
			if (westEntity != null)
			{
				UpdateWallMeshes(westEntity);
			}
		}

		/// <summary>
		/// North and west step one cell back from the top-left corner, while east and south step
		/// past the full footprint. For a 1x1 wall at (5,5), east checks (6,5) and north checks
		/// (5,4).
		/// </summary>
		protected BuildingEntity GetAdjacentWall(BuildingEntity pEntity, Wall.WallAdjacency pAdjacency)
		{
			Point2D nextTopLeftCoords = pEntity.TopLeftCoords;
			switch (pAdjacency)
			{
				case Wall.WallAdjacency.North:
				{
					nextTopLeftCoords.y--;
					break;
				}
				case Wall.WallAdjacency.West:
				{
					nextTopLeftCoords.x--;
					break;
				}
				case Wall.WallAdjacency.East:
				{
					nextTopLeftCoords.x += pEntity.Size.x;
					break;
				}
				case Wall.WallAdjacency.South:
				{
					nextTopLeftCoords.y += pEntity.Size.y;
					break;
				}
			}

			BuildingEntity wall = mx.Grid.GetEntityAtPosition(nextTopLeftCoords) as BuildingEntity;

			// Any occupant that is not a wall counts as no neighbour, so connectors are never
			// drawn towards other buildings.
			if (wall != null && !wall.IsWall())
			{
				wall = null;
			}

			return wall;
		}

        /// <summary>
        /// Returns true when a ghost wall was requested next to pEntity, or false when the wall cap
        /// is reached or no side is free.
        /// </summary>
        public bool AutoCreateNextWall(BuildingEntity pEntity) 
        {
            // At the cap, the direction is also reset to East, so the next run starts fresh
            // instead of reusing a stale heading.
            if (!CanBuildMoreWalls())
            {
                ResetAdjacency();
                return false;
            }

            if (lastWall != null)
            {
                // With a previous wall, the heading is recomputed from where the new wall sits
                // relative to it, so the run keeps going the way the user extended it. With no
                // previous wall, the stored heading is used as is.
                lastAdjacency = GetAdjacencyByWallPosition(lastWall, pEntity);
            }
            Point2D nextTopLeftCoords = GetNewPointByAdjacency(pEntity, lastAdjacency);

            // The no-build border is passed with the footprint, so a spot touching that border is
            // treated as blocked and the fallback below is tried.
            if (mx.Grid.CanPlaceGridEntity(nextTopLeftCoords, pEntity.Size, BuildingConsts.NO_BUILD_BORDER))
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING_WITH_POSITION", pEntity.EntityData.ID, nextTopLeftCoords);
                lastWall = pEntity;
            }
            else
            {
                // Tries every other direction in enum declaration order, skipping the blocked one;
                // the first free spot becomes the new heading.
                var adjacency = System.Enum.GetValues(typeof(WallAdjacency));
                foreach (WallAdjacency a in adjacency)
                {
                    if (a == lastAdjacency)
                        continue;

                    nextTopLeftCoords = GetNewPointByAdjacency(pEntity, a);
                    if (mx.Grid.CanPlaceGridEntity(nextTopLeftCoords, pEntity.Size, BuildingConsts.NO_BUILD_BORDER))
                    {
                        lastAdjacency = a;
                        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING_WITH_POSITION", pEntity.EntityData.ID, nextTopLeftCoords);
                        lastWall = pEntity;
                        return true;
                    }
                }

                // When every side is blocked, lastWall and lastAdjacency stay unchanged and no
                // ghost is requested.
                return false;
            }

            return true;
        }

        public bool CanBuildMoreWalls()
        {
            DataContainer<Dictionary<int, BuildingManagerData.ShopBuildingInfo>> dataContainer 
                = DataCenter.Instance.GetData<Dictionary<int, BuildingManagerData.ShopBuildingInfo>>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.AVAILABLE_STORE_BUILDINGS");
            
            // The indexer throws if that key is missing from the shop data, so the store data must
            // be loaded first.
            int builtCount = dataContainer.Data[13].builtCount;
            int buildingMax = dataContainer.Data[13].buildingMax;
            // Strictly less than: with 249 built and a maximum of 250 one more is allowed, while
            // at 250 it is not.
            return builtCount < buildingMax;
        }

		/// <summary>
		/// Runs for every model-changed notification but only acts on registered walls; it
		/// reapplies connector state and batching to the newly attached model.
		/// </summary>
		protected virtual void ModelChangeHandler (int pUniqueID, Transform pSceneObjectTransform)
		{
			BuildingEntity entity = mx.GetRegisteredBuildingEntity(pUniqueID);
			if (entity != null && entity.IsWall())
			{
				UpdateWallMeshes(entity);
			}
		}

        /// <summary>
        /// Makes the next automatic placement go towards smaller x.
        /// </summary>
        public void ResetAdjacency()
        {
            lastAdjacency = WallAdjacency.East;
        }

        /// <summary>
        /// Here East means moving to smaller x and West to larger x, by one footprint. For a 1x1
        /// wall at (4,6): East gives (3,6), West (5,6), North (4,5), South (4,7). Unmatched values
        /// return the wall's own corner.
        /// </summary>
        protected Point2D GetNewPointByAdjacency(BuildingEntity pEntity, WallAdjacency pAdjacency)
        {
            Point2D nextTopLeftCoords = pEntity.TopLeftCoords;
            switch (pAdjacency)
            {
                case WallAdjacency.East:
                    nextTopLeftCoords = new Point2D(pEntity.TopLeftCoords.x - pEntity.Size.x, pEntity.TopLeftCoords.y);
                    break;

                case WallAdjacency.West:
                    nextTopLeftCoords = new Point2D(pEntity.TopLeftCoords.x + pEntity.Size.x, pEntity.TopLeftCoords.y);
                    break;

                case WallAdjacency.North:
                    nextTopLeftCoords = new Point2D(pEntity.TopLeftCoords.x, pEntity.TopLeftCoords.y - pEntity.Size.y);
                    break;

                case WallAdjacency.South:
                    nextTopLeftCoords = new Point2D(pEntity.TopLeftCoords.x, pEntity.TopLeftCoords.y + pEntity.Size.y);
                    break;

                default:
                    break;
            }
            return nextTopLeftCoords;
        }

        /// <summary>
        /// Rows are compared before columns, so a new wall that differs in both x and y is classed
        /// as North or South. Last wall (4,6) and new wall (5,6) give West, which
        /// GetNewPointByAdjacency continues to (6,6). Equal positions fall through to East.
        /// </summary>
        protected WallAdjacency GetAdjacencyByWallPosition(BuildingEntity pLastWall, BuildingEntity pNewWall)
        {
            if (pNewWall.TopLeftCoords.y < pLastWall.TopLeftCoords.y)
            {
                return WallAdjacency.North;
            }
            else if (pNewWall.TopLeftCoords.y > pLastWall.TopLeftCoords.y)
            {
                return WallAdjacency.South;
            }
            else if (pNewWall.TopLeftCoords.x > pLastWall.TopLeftCoords.x)
            {
                return WallAdjacency.West;
            }

            return WallAdjacency.East;
        }

        /// <summary>
        /// Both stay null until BatchWalls runs; UpdateBatchedWallObject tests them to tell whether
        /// batching is active.
        /// </summary>
        public GameObject WallMeshBatchedObject { get; protected set; }
        public GameObject WallShadowBatchedObject { get; protected set; }

        /// <summary>
        /// Expected to run once, after walls exist. The material comes from the first renderer
        /// seen, even an inactive one, while the vertex and index totals and the batch lists
        /// include only active renderers.
        /// </summary>
        public void BatchWalls()
        {
            Material wallMeshMaterial = null;
            List<GameObject> objectsForBatching = new List<GameObject>();
            int wallMeshObjectCount = 0;
            int wallMeshIndexCount = 0;

            Material wallShadowMaterial = null;
            List<GameObject> shadowObjectsForBatching = new List<GameObject>();
            int shadowObjectCount = 0;
            int shadowIndexCount = 0;

            List<BuildingEntity> existingWalls = mx.GetBuildingOfType(BuildingDataBag.BuildingType.Wall);
            foreach (BuildingEntity wall in existingWalls)
            {
                if (wall.SceneObject != null)
                {
                    WallEntityHelper helper = wall.SceneObject.GetComponent<WallEntityHelper>();

                    // Get need data for wall mesh object
                    foreach (MeshRenderer meshRenderer in helper.MeshRenderers)
                    {
                        // Get the material from whatever is active
                        if (wallMeshMaterial == null)
                        {
                            wallMeshMaterial = meshRenderer.material;
                        }

                        // Inactive pieces, such as hidden connectors, are left out of the batch;
                        // the originals that are included have their renderers disabled so they
                        // are not drawn twice.
                        if (meshRenderer.gameObject.activeInHierarchy)
                        {
                            MeshFilter currentMeshFilter = meshRenderer.GetComponent<MeshFilter>();
                            wallMeshObjectCount += currentMeshFilter.sharedMesh.vertexCount;
                            // This is the index count, three per triangle, used with the vertex
                            // total to size the combined mesh. Two pieces of 24 vertices and 12
                            // triangles each give 48 vertices and 72 indices.
                            wallMeshIndexCount += currentMeshFilter.sharedMesh.triangles.Length;
                            objectsForBatching.Add(meshRenderer.gameObject);
                            // Hide the original object for now
                            meshRenderer.enabled = false;
                        }
                    }

                    // Get need data for wall shadow object
                    foreach (MeshRenderer shadowRenderer in helper.ShadowRenderers)
                    {
                        // Get the material from whatever is active
                        if (wallShadowMaterial == null)
                        {
                            wallShadowMaterial = shadowRenderer.material;
                        }

                        if (shadowRenderer.gameObject.activeInHierarchy)
                        {
                            MeshFilter currentMeshFilter = shadowRenderer.GetComponent<MeshFilter>();
                            shadowObjectCount += currentMeshFilter.sharedMesh.vertexCount;
                            shadowIndexCount += currentMeshFilter.sharedMesh.triangles.Length;
                            shadowObjectsForBatching.Add(shadowRenderer.gameObject);
                            // Hide the original object for now
                            shadowRenderer.enabled = false;
                        }
                    }
                }
            }
            // Totals are summed before the group is created, so its buffers match the exact size
            // of everything added next.
            BatchingGroup batchingGroup = new BatchingGroup(wallMeshObjectCount, wallMeshIndexCount, BatchingGroup.BatchFlags.UVs | BatchingGroup.BatchFlags.Normals);
            batchingGroup.AddObjects(objectsForBatching);
            this.WallMeshBatchedObject = mx.BatchingManager.BatchToOneObject("_BatchedWallMeshObject", batchingGroup, wallMeshMaterial, false);
            // Parents the combined object under the building manager's parent object, so it sits
            // in the same hierarchy as the buildings.
            this.WallMeshBatchedObject.transform.parent = mx.ParentObject.transform;

            BatchingGroup shadowBatchingGroup = new BatchingGroup(shadowObjectCount, shadowIndexCount, BatchingGroup.BatchFlags.UVs | BatchingGroup.BatchFlags.Normals);
            shadowBatchingGroup.AddObjects(shadowObjectsForBatching);
            this.WallShadowBatchedObject = mx.BatchingManager.BatchToOneObject("_BatchedWallShadowObject", shadowBatchingGroup, wallShadowMaterial, false);
            this.WallShadowBatchedObject.transform.parent = mx.ParentObject.transform;
        }

        /// <summary>
        /// Sends each renderer object of the wall to the batching manager, so a connector shown or
        /// hidden after batching also changes in the combined mesh. Its only caller checks
        /// SceneObject for null first.
        /// </summary>
        private void UpdateBatchedWallObject(BuildingEntity pWallEntity)
        {
            WallEntityHelper helper = pWallEntity.SceneObject.GetComponent<WallEntityHelper>();
            if (this.WallMeshBatchedObject != null)
            {
                // Update the batched object
                foreach (MeshRenderer meshRenderer in helper.MeshRenderers)
                {
                    mx.BatchingManager.UpdateObject(meshRenderer.gameObject);
                }
            }
            if (this.WallShadowBatchedObject != null)
            {
                foreach (MeshRenderer shadowRenderer in helper.ShadowRenderers)
                {
                    mx.BatchingManager.UpdateObject(shadowRenderer.gameObject);
                }
            }
        }
	}
}
