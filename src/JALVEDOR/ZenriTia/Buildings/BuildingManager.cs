/*
 * Holds every building entity of a grid in a table keyed by each entity's IndexId and answers
 * queries on it, counting or picking buildings by their data ID and level. Registering an entity
 * raises BuildingRegisteredEvent and adds one pending building to the loading manager.
 * OnBuildingCreated raises BuildingCreatedEvent and removes one, so the two calls are meant to
 * pair. The class also draws the grid's defend area into a texture, merges visible ground planes
 * into one batched object and disposes entities on Clear.
 */
using UnityEngine;

using System.Collections.Generic;

using JALVEDOR.Core;
using JALVEDOR.NC;

using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using System;

namespace JALVEDOR.ZenriTia.Buildings
{
	public class BuildingManager
	{
		/// <summary>
		/// Dictionary of building id's as keys and entities as values.
		/// </summary>
		protected Dictionary<int, BuildingEntity> buildingsTable;
		
		/// <summary>
		/// Event that fires when a building entity graphics is created.
		/// </summary>
		public event EventHandler<BuildingManagerEventArgs> BuildingCreatedEvent;
		
		/// <summary>
		/// Event that fires when a building entity is created.
		/// </summary>
		public event EventHandler<BuildingManagerEventArgs> BuildingRegisteredEvent;
		
		/// <summary>
		/// Construct a new buidling management component using the specific grid data.
		/// </summary>
		/// <param name="pGrid">Collection of tile data.</param>
		public BuildingManager(Grid pGrid, GameObject pParentObject)
		{
			// 100 is only an initial capacity; the table grows past it.
			buildingsTable = new Dictionary<int, BuildingEntity>(100);
			Grid = pGrid;
			ParentObject = pParentObject;
			BatchingManager = new Util.BatchingManager();
		}
		
		/// <summary>
		/// The building grid.
		/// </summary>
		public Grid Grid
		{
			get;
			private set;
		}

		public GameObject ParentObject
		{
			get;
			protected set;
		}

		public Util.BatchingManager BatchingManager
		{
			get;
			protected set;
		}
		
		protected void RegisterBuildingEntity(BuildingEntity pEntity)
		{
			// The indexer replaces an entry with the same IndexId instead of throwing, and the
			// event and loading count still fire.
			buildingsTable[pEntity.IndexId] = pEntity;
			OnBuildingRegistered(pEntity);
		}

		public Dictionary<int, BuildingEntity> GetAllBuildings()
		{
			// Returns the live table, so changes made by callers affect the manager.
			return buildingsTable;
		}
		
		public BuildingEntity GetRegisteredBuildingEntity(int pBuildingId)
		{
			// Looks up by IndexId, the table key; unknown ids give null.
			if (!buildingsTable.ContainsKey(pBuildingId))
			{
				return null;
			}
			return buildingsTable[pBuildingId];
		}
		
		public int GetBuildingTypeCount(int pBuildingId)
		{
			// Compares the type ID in EntityData, not the table key, so a full scan counts every
			// instance of a building type.
			var e = buildingsTable.GetEnumerator();
			int count = 0;
			while (e.MoveNext())
			{
				if (pBuildingId == e.Current.Value.EntityData.ID)
				{
					count++;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Gets the building type count with minimum level.
		/// </summary>
		/// <returns>The building type count with minimum level.</returns>
		/// <param name="pBuildingId">P building identifier.</param>
		/// <param name="pMinimumLevel">P minimum level.</param>
		public int GetBuildingTypeCountAtLeastAtLevel(int pBuildingId, int pMinimumLevel)
		{
			var enumerator = buildingsTable.GetEnumerator();
			int count = 0;
			while (enumerator.MoveNext())
			{
				bool isCorrectID = pBuildingId == enumerator.Current.Value.EntityData.ID;
				// Example: three buildings of type 5 at levels 1, 2 and 4 with minimum 2 give 2.
				bool isCorrectMinLevel = enumerator.Current.Value.Level >= pMinimumLevel;
				if (isCorrectID && isCorrectMinLevel)
				{
					count++;
				}
			}
			return count;
		}
		
		public BuildingEntity GetFirstBuildingOfType(BuildingDataBag.BuildingType pBuildingType)
		{
			var e = buildingsTable.GetEnumerator();
			while (e.MoveNext())
			{
				// Returns the first match in dictionary enumeration order, which is not a defined
				// order among several buildings of the same type.
				if ((int)pBuildingType == e.Current.Value.EntityData.ID)
				{
					return e.Current.Value;
				}
			}
			return null;
		}
		
		public List<BuildingEntity> GetBuildingOfType(BuildingDataBag.BuildingType pBuildingType)
		{
			List<BuildingEntity> building_list = new List<BuildingEntity>();
			var e = buildingsTable.GetEnumerator();
			while (e.MoveNext())
			{
				if ((int)pBuildingType == e.Current.Value.EntityData.ID)
				{
					building_list.Add(e.Current.Value);
				}
			}
			return building_list;
		}
		
		protected void OnBuildingCreated(BuildingEntity pEntity)
		{
			BuildingManagerEventArgs args = new BuildingManagerEventArgs(pEntity);
			if (BuildingCreatedEvent != null)
			{
				BuildingCreatedEvent(this, args);
			}

			// Loading bookkeeping is skipped when no loading manager exists.
			if (JALVEDOR.GameContext.LoadingManager.Instance != null)
			{
				JALVEDOR.GameContext.LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Building);
			}
		}
		
		protected void OnBuildingRegistered(BuildingEntity pEntity)
		{
			BuildingManagerEventArgs args = new BuildingManagerEventArgs(pEntity);
			if (BuildingRegisteredEvent != null)
			{
				BuildingRegisteredEvent(this, args);
			}
			if (JALVEDOR.GameContext.LoadingManager.Instance != null)
			{
				JALVEDOR.GameContext.LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Building);
			}
		}
		
		public void ShowDefendArea(bool pIsShowDefendArea)
		{
			if (pIsShowDefendArea)
			{
				// Builds a texture with one pixel per grid cell, light gray for defended cells and
				// white for others, with point filtering so cell edges stay sharp.
				bool[][] area = Grid.GetDefendArea();
				
				Texture2D _tex = new Texture2D(Grid.Size.x, Grid.Size.y);
				_tex.filterMode = FilterMode.Point;
				_tex.anisoLevel = 0;
				
				Color defendColor = new Color(0.75f, 0.75f, 0.75f);
				for (int i = 0; i < area.Length; ++i)
				{
					for (int j = 0; j < area[i].Length; ++j)
					{
						if (area[i][j])
						{
							// The outer index of the area array is the pixel x and the inner index
							// is the pixel y.
							_tex.SetPixel(i, j, defendColor);
						}
						else
						{
							_tex.SetPixel(i, j, Color.white);
						}
					}
				}
				_tex.Apply();
				
				NotificationCenter.Instance.Notify<Texture2D, bool>("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA", _tex, pIsShowDefendArea);
			}
			else
			{
				// Hiding sends a null texture and turns off the area on every building's ground
				// plane.
				NotificationCenter.Instance.Notify<Texture2D, bool>("JALVEDOR.NC.Manager.Building.SHOW_DEFEND_AREA", null, pIsShowDefendArea);
				foreach (BuildingEntity entity in buildingsTable.Values)
				{
					if (entity.Graphics != null && entity.Graphics.GroundPlane != null)
					{
						entity.Graphics.GroundPlane.ShowArea(false);
					}
				}
			}
		}
		
		#region Destroying
		public virtual void Dispose()
		{
			// Clear disposes each entity before the table and event handlers are dropped.
			Clear();
			buildingsTable = null;
			BuildingCreatedEvent = null;
			BuildingRegisteredEvent = null;
			BatchingManager.Dispose();
			BatchingManager = null;
		}

		public virtual void Clear()
		{
			if (buildingsTable != null)
			{
				foreach (BuildingEntity entity in buildingsTable.Values)
				{
					entity.Dispose();
				}
			}
			buildingsTable.Clear();
		}
		#endregion Destroying

		#region Batching
		public GameObject GroundPlaneBatchedObject
		{
			get;
			protected set;
		}

		protected void BatchGroundPlanes()
		{
			Material material = null;
			List<GameObject> batchGroundPlaneList = new List<GameObject>();
			int totalVerts = 0, totalTriIndices = 0;
			foreach (BuildingEntity entity in buildingsTable.Values)
			{
				if (entity.SceneObject != null && 
				    entity.Graphics.GroundPlane != null && 
				    entity.Graphics.GroundPlane.GroundPlaneRenderer != null)
				{
					// The batch takes the material of the first ground plane found, whether or not
					// its object is active.
					if (material == null)
					{
						material = entity.Graphics.GroundPlane.GroundPlaneRenderer.material;
					}

					if (entity.Graphics.GroundPlane.GroundPlaneRenderer.gameObject.activeInHierarchy)
					{
						MeshFilter meshFilter = entity.Graphics.GroundPlane.GroundPlaneRenderer.GetComponent<MeshFilter>();
						// The vertex and index totals size the BatchingGroup before the objects
						// are added.
						totalVerts += meshFilter.sharedMesh.vertexCount;
						totalTriIndices += meshFilter.sharedMesh.triangles.Length;
						batchGroundPlaneList.Add(entity.Graphics.GroundPlane.GroundPlaneRenderer.gameObject);
						// The source renderer is disabled so the plane is drawn only through the
						// batched object.
						entity.Graphics.GroundPlane.GroundPlaneRenderer.enabled = false;
					}
				}
			}

			Util.BatchingGroup batchableGroundPlane = new Util.BatchingGroup(totalVerts, totalTriIndices, Util.BatchingGroup.BatchFlags.UVs | Util.BatchingGroup.BatchFlags.UV2s | Util.BatchingGroup.BatchFlags.Normals);
			batchableGroundPlane.AddObjects(batchGroundPlaneList);
			GroundPlaneBatchedObject = BatchingManager.BatchToOneObject("_BatchedGroundPlaneObject", batchableGroundPlane, material, false);
			// The batched object lives under the manager's parent object.
			GroundPlaneBatchedObject.transform.parent = ParentObject.transform;
		}
		#endregion
	}
}
