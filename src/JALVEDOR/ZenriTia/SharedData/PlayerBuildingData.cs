using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace JALVEDOR.ZenriTia.SharedData
{
	#region === CLASS PlayerBuildingData =============================================
	//
	// -----------------------------------------------------------------------------
	/// <summary>
	/// This class define the building data of the player.
	/// </summary> 
	/// 
	// -----------------------------------------------------------------------------
	public class PlayerBuildingData
	{
		#region --- CONST -----------------------------------------------------------
		// Key names of data entity.
		public const string BUILDING_DATA = "JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data";
		#endregion // CONST
		
		#region --- VARS ------------------------------------------------------------
		/// <summary>
		/// Key is the index id. A building appears in this map or the creating map, and the Add
		/// helpers ignore duplicate ids.
		/// </summary>
		private Dictionary< int, BuildingEntity> completedBuilding;     // All completed building key=tileID.
		private Dictionary< int, BuildingEntity> creatingBulding;       // All creating building.
		#endregion // VARS
		
		// METHODS: --------------------------------------------------------
		
		#region --- CONSTRUCTORS ----------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// Constructor.
		/// </summary>
		/// 
		//------------------------------------------------------------------
		public PlayerBuildingData()
		{ 
			completedBuilding = new Dictionary< int, BuildingEntity>();
			creatingBulding = new Dictionary< int, BuildingEntity>();
		}
		#endregion // CONSTRUCTORS
		
		#region --- PUBLIC METHODS --------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// Clear all buildings.
		/// </summary>
		/// 
		//------------------------------------------------------------------
		public void                                 Clear()
		{
			completedBuilding.Clear();
			creatingBulding.Clear();
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Add a building to list.
		/// </summary>
		/// <param name="pIndexID">Index ID.</param>
		/// <param name="pNeedTime">Upgrade need time.</param> pNeedTime > 0 : Means it is on upgrading. pNeedTime = 0 : created.
		/// <param name="pBuildingType">Building Type.</param>
		/// <param name="pLevel">The level of this building.</param>
		/// <param name="pPosX">The X position of this building.</param>
		/// <param name="pPosY">The Y position of this building.</param>
		/// <param name="pStorage">Count of the storage.</param>
		/// 
		//------------------------------------------------------------------
		public void                                 AddBuilding(int pIndexID, int pNeedTime, int pBuildingType, int pLevel, int pPosX, int pPosY, int pStorage)
		{
			BuildingEntity entity = new BuildingEntity(pBuildingType, pLevel, pPosX, pPosY, pStorage);
			// Only a building with time remaining and a negative level counts as under
			// construction. Upgrades of existing buildings, with time remaining and a level of 0
			// or more, go into the completed map.
			if (pNeedTime > 0 && pLevel < 0) {
				AddCreatingBuilding(pIndexID, entity);
			} else {
				AddCompletedBuilding(pIndexID, entity);
			}
		}
		//------------------------------------------------------------------
		private void                                AddCompletedBuilding(int pIndexID, BuildingEntity pEntity)
		{
			// A duplicate id is ignored silently, and the first entry is kept.
			if (!completedBuilding.ContainsKey(pIndexID)) {
				completedBuilding.Add(pIndexID, pEntity);
			}
		}
		//------------------------------------------------------------------
		private void                                AddCreatingBuilding(int pIndexID, BuildingEntity pEntity)
		{
			if (!creatingBulding.ContainsKey(pIndexID)) {
				creatingBulding.Add(pIndexID, pEntity);
			}
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Move building from creating list to complete list when building is created.
		/// </summary>
		/// <param name="pIndexID">Index ID to index temporary data with server data.</param>
		/// 
		//------------------------------------------------------------------
		public void                                 MoveBuildingFromCreatingToCompleted(int pIndexID, int pLevel)
		{
			BuildingEntity entity;
			// A building already completed just has its level updated. An id found in neither map
			// does nothing.
			if (completedBuilding.TryGetValue(pIndexID, out entity)) {
				entity.Level = pLevel;
			} else {
				if (creatingBulding.TryGetValue(pIndexID, out entity)) {
					// Removed from the creating map before being added to the completed one, so
					// the id is never in both maps.
					creatingBulding.Remove(pIndexID);
					entity.Level = pLevel;
					AddCompletedBuilding(pIndexID, entity);
				}
			}
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Get the completed building.
		/// </summary>
		/// <returns>The Building entity whose type is BuildingEntity.</returns> 
		/// <param name="pIndexID">Index ID to find building.</param>
		/// 
		//------------------------------------------------------------------
		public BuildingEntity                       TryGetCompletedBuilding(int pIndexID)
		{
			BuildingEntity ret = null;
			completedBuilding.TryGetValue(pIndexID, out ret);
			return ret;
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Gets the creating building.
		/// </summary>
		/// <returns>The Building entity whose type is BuildingEntity.</returns> 
		/// <param name="pIndexID">Index ID to find building.</param>
		/// 
		//------------------------------------------------------------------
		public BuildingEntity                       TryGetCreatingBuilding(int pIndexID)
		{
			BuildingEntity ret = null;
			creatingBulding.TryGetValue(pIndexID, out ret);
			return ret;
		}
		//------------------------------------------------------------------
		public BuildingEntity                       TryGetBuilding(int pIndexID){
			// The completed map wins when an id is in both. Returns null when it is in neither.
			BuildingEntity ret = TryGetCompletedBuilding (pIndexID);
			if (ret != null) {
				return ret;
			}
			return TryGetCreatingBuilding (pIndexID);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Have the specified creating building.
		/// </summary>
		/// <returns>The specified creating building.</returns>
		/// <param name="pIndexID">Index ID to find building.</param>
		/// 
		//------------------------------------------------------------------
		public bool                                 HasCreatingBuilding(int pIndexID)
		{
			return creatingBulding.ContainsKey(pIndexID);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Have the specified completed building.
		/// </summary>
		/// <returns>The specified completed building.</returns>
		/// <param name="pIndexID">Index ID to find building .</param>
		/// 
		//------------------------------------------------------------------
		public bool                                 HasCompletedBuilding(int pIndexID)
		{
			return completedBuilding.ContainsKey(pIndexID);
		}
		//------------------------------------------------------------------
		/// <summary>
		/// Delete a building.
		/// </summary>
		/// <param name="pIndexID">Index ID to find building.</param>
		/// 
		//------------------------------------------------------------------
		public void                                 DeleteBuilding(int pIndexID)
		{
			// Removes the id from both maps. An id that is missing is ignored.
			creatingBulding.Remove(pIndexID);
			completedBuilding.Remove(pIndexID);
		}
		//------------------------------------------------------------------
		public Dictionary< int, BuildingEntity>     GetAllCompletedBuilding()
		{
			// Returns the live dictionary, so changes made by callers change this data.
			return completedBuilding;
		}
		//------------------------------------------------------------------
		public Dictionary< int, BuildingEntity>     GetAllCreatingBuilding()
		{
			return creatingBulding;
		}
		#endregion // PUBLIC METHODS
		
		#region --- INNER CLASSES ---------------------------------------------------
		//------------------------------------------------------------------
		/// <summary>
		/// A entity class to save the building information.
		/// </summary>
		/// 
		//------------------------------------------------------------------
		public class BuildingEntity
		{
			public BuildingEntity(int pBuildingType, int pLevel, int pPosX, int pPosY, int pStorage)
			{
				BuildingType = pBuildingType;
				Level = pLevel;
				PosX = pPosX;
				PosY = pPosY;
				Storage = pStorage;
			}

			public int BuildingType { get; set; }
			public int Level { get; set; }
			public int PosX { get; set; }
			public int PosY { get; set; }
			public int Storage { get; set; }		//Current contained resource quantity, <= maxStorage
		}
		#endregion // INNER CLASSES
	}
	#endregion // CLASS PlayerBuildingData
}
