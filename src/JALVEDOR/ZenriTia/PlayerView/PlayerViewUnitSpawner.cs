/*
 * Spawns the soldiers and heroes that walk around buildings in the viewed base. For each unit it
 * picks a random walkable tile of the building, converts it to a world point, and requests the
 * model from an asset manager. The load callback parents the object under the manager's
 * ParentObject and points its PathFollower at the building's grid. It then wraps the object in a
 * BuildingBoundMobileUnit using speed and move type from game data. A LoadingManager counter goes
 * up before each request and down in its callback, so loading can wait for every unit.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Units;
using JALVEDOR.ZenriTia.Buildings;

namespace JALVEDOR.ZenriTia.PlayerView
{
	public class PlayerViewUnitSpawner
	{
		/// <summary>
		/// Units whose asset callback has run; a unit is added only inside the callback, and
		/// Dispose disposes and forgets each of them.
		/// </summary>
		private List<BuildingBoundMobileUnit> activeUnits;

		public PlayerViewUnitSpawner()
		{
			activeUnits = new List<BuildingBoundMobileUnit>();
		}

		public void Dispose()
		{
			foreach (var unit in activeUnits)
			{
				unit.Dispose();
			}

			activeUnits.Clear();
		}

		/// <summary>
		/// One asset request per soldier, each at its own random tile: a count of 3 makes three
		/// requests, and a count of 0 or less makes none.
		/// </summary>
		public void SpawnNewSoldier(BuildingEntity pBuildingEntity, int pSoldierId, int pSoldierLevel,int pSoldierCount)
		{			
			for(int i = 0; i < pSoldierCount; i++){

				// Chosen before the load and captured by this iteration's callback.
				Point2D spawnLocation = GridUtil.GetRandomBuildingWalkableTile(pBuildingEntity);

				Vector3 worldLocation = GridUtil.TileCoordToWorldPoint(spawnLocation, pBuildingEntity.CurrentGrid);
				
				GameObject newUnitObj = null;

				if (LoadingManager.Instance != null)
					LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Soldier);
				
				SoldierAssetManager.Instance.GetSoldier(pSoldierId, pSoldierLevel, GameAssetContext.Base, (GameObject result, MobileUnitAssetManager.LoadedUnitInfo info) =>
				{
					newUnitObj = result;
					newUnitObj.transform.position = worldLocation;
					newUnitObj.transform.parent = pBuildingEntity.Manager.ParentObject.transform;
					
					// Collecting components
					PathFollower newUnitPathFoller = newUnitObj.GetComponentsInChildren<PathFollower>(true)[0];
			        newUnitPathFoller.Grid = pBuildingEntity.CurrentGrid;
			        
			
			        SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
			
			        BuildingBoundMobileUnit newBoundUnit = new BuildingBoundMobileUnit(
			            newUnitObj,
			            pBuildingEntity.CurrentGrid,
			            pBuildingEntity,
			            (int)soldierData.Move_Speed,
			            soldierData.Move_Type);
			        activeUnits.Add(newBoundUnit);
					
					if (LoadingManager.Instance != null)
						LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Soldier);
					
				});
			}
		}

		public void SpawnNewHero(BuildingEntity pBuildingEntity, int pHeroId)
		{

			Point2D spawnLocation = GridUtil.GetRandomBuildingWalkableTile(pBuildingEntity);
			Vector3 worldLocation = GridUtil.TileCoordToWorldPoint(spawnLocation, pBuildingEntity.CurrentGrid);
			GameObject newUnitObj = null;

			if (LoadingManager.Instance != null)
				LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Hero);

			// Heroes are always requested at level 1.
			HeroAssetManager.Instance.GetHero(pHeroId, 1, GameAssetContext.Base, (GameObject result, MobileUnitAssetManager.LoadedUnitInfo info) =>
			{
				newUnitObj = result;
				newUnitObj.transform.position = worldLocation;
				newUnitObj.transform.parent = pBuildingEntity.Manager.ParentObject.transform;
				
				// Without the includeInactive flag only active children are searched, unlike the
				// soldier path.
				PathFollower newUnitPathFoller = newUnitObj.GetComponentInChildren<PathFollower>();
			    newUnitPathFoller.Grid = pBuildingEntity.CurrentGrid;
			
			    HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
			
			    BuildingBoundMobileUnit newBoundUnit = new BuildingBoundMobileUnit(
			            newUnitObj,
			            pBuildingEntity.CurrentGrid,
			            pBuildingEntity,
			            (int)heroData.MoveSpeed,
			            heroData.MoveType);
			    
			    activeUnits.Add(newBoundUnit);
				
				if (LoadingManager.Instance != null)
					LoadingManager.Instance.RemoveAssetFromLoading(LoadingAssetType.Hero);
				
			});
			
		}

	}
}
