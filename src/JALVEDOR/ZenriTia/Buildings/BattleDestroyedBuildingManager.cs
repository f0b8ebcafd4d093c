/*
 * Spawns a destroyed-building prefab where each non-wall building falls in battle. The constructor
 * starts loading every listed prefab into a dictionary keyed by name and subscribes to
 * BuildingManager.BuildingDestroyed. Dispose unsubscribes and empties the dictionary.
 */
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Battle;

using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class BattleDestroyedBuildingManager
    {
		private BattleController battleController;

		private Dictionary<string, GameObject> destroyedBuildingPrefabs;

		public BattleDestroyedBuildingManager(BattleController pBattleController)
        {
			battleController = pBattleController;
			destroyedBuildingPrefabs = new Dictionary<string, GameObject>();
			
			PreLoadDestroyedBuildings();

            battleController.BuildingManager.BuildingDestroyed += BuildingDestroyedEventHandler;
        }

        public void Dispose()
        {
            battleController.BuildingManager.BuildingDestroyed -= BuildingDestroyedEventHandler;

			destroyedBuildingPrefabs.Clear();
        }

        protected void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
        {
			// Walls, buildings without a scene object, and a missing battle parent get no wreck.
			if(battleController.ParentObject == null || pBuildingEntity == null || pBuildingEntity.SceneObject == null || pBuildingEntity.IsWall())
			{
				return;
			}

			string prefabName = DestroyedBuildingAssetManager.Instance.GetDestroyedBuildingPrefabName(pBuildingEntity.AssetPrefabName);
			// An empty name means this building has no destroyed prefab.
			if(!string.IsNullOrEmpty(prefabName))
			{
				// The indexer needs the load callback for this name to have run already; otherwise
				// it throws KeyNotFoundException. The instance is parented to the battle root and
				// placed at the building's position.
				GameObject destroyedBuildingInstance = BattlePool.Instance.Spawn(destroyedBuildingPrefabs[prefabName]);
				destroyedBuildingInstance.transform.parent = battleController.ParentObject.transform;
				destroyedBuildingInstance.transform.position = pBuildingEntity.SceneObject.transform.position;
				destroyedBuildingInstance.SetActive(true);
			}
        }

		private void PreLoadDestroyedBuildings()
		{
			foreach (string prefabName in DestroyedBuildingAssetManager.Instance.GetDestroyedBuildingAssetList())
			{
				PreLoadSingleDestroyedBuilding(prefabName);
			}
		}

		private void PreLoadSingleDestroyedBuilding(string pPrefabName)
		{
			// Whenever the load completes, the callback stores the prefab under its name, then
			// registers it with BattlePool with a count of 4.
			DestroyedBuildingAssetManager.Instance.LoadDestroyedBuildingPrefab(pPrefabName, delegate(GameObject result)
			{
				destroyedBuildingPrefabs[pPrefabName] = result;

				BattlePool.Instance.RegisterPrefab(destroyedBuildingPrefabs[pPrefabName], 4);
			});
		}
    }
}
