using System.Collections.Generic;
using JALVEDOR.Asset;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.Asset
{
	/// <summary>
	/// Loads ruined building prefabs and looks up their names; nothing is cached here.
	/// </summary>
	public class DestroyedBuildingAssetManager
	{
		private static DestroyedBuildingAssetManager instance;
		
		public DestroyedBuildingAssetManager ()
		{
		}
		
		public static DestroyedBuildingAssetManager Instance
		{
			get
			{
				// Created lazily on first access.
				return instance ?? (instance = new DestroyedBuildingAssetManager());
			}
		}
		
		/// <summary>
		/// Loads the destroyed building prefab.
		/// </summary>
		/// <param name="pDestroyedBuildingPrefabName">The name of destroyedbuildingprefab</param>
		/// <param name="pCallback">Callback that return the prefab if the operation is successful or null if otherwise</param>
		public void LoadDestroyedBuildingPrefab(string pDestroyedBuildingPrefabName,System.Action<GameObject> pCallback)
		{
			// Every call loads through AssetManager. The callback receives null when the load
			// fails or the asset is not a GameObject.
			AssetManager.Instance.LoadAsset(pDestroyedBuildingPrefabName, delegate(Object obj) {				
					var bd = obj as GameObject;
					pCallback(bd);	
			});
		}
		
		/// <summary>
		/// Gets the destroyed building prefab name by the name of intact asset.
		/// </summary>
		/// <returns>The destroyed building prefab name.</returns>
		/// <param name="pIntactBuildingPrefabName">P intact building prefab name.</param>
		public string GetDestroyedBuildingPrefabName(string pIntactBuildingPrefabName)
		{					
			// Looked up by the intact prefab name; the lookup result is used without a null check.
			return GameData.Instance.DestroyedBuildingdata.GetDestroyedBuildingByIntactAsset(pIntactBuildingPrefabName).BuildingDebrisPrefabName;
		}
		
		/// <summary>
		/// Gets the destroyed building asset list.
		/// </summary>
		/// <returns>The destroyed building asset list</returns>
		public ICollection<string> GetDestroyedBuildingAssetList()
		{
			return GameData.Instance.DestroyedBuildingdata.GetDestroyedBuildingAssetList();
		}
	}
}
