/*
 * Starts background loads of building, hero and soldier prefabs through their asset managers and
 * tracks a pending count in LoadingManager. PreloadDecorations and PreloadAsset add one pending
 * entry of the matching type before each request. They pass AddAssetToLoadingManager as the
 * callback, which removes one entry of that type when the manager reports back. PreloadAllAssets
 * exists only in builds with its conditional symbols; it counts its own requests in
 * preloadAllCount and tallies completions in preloadAllCountLoaded.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using JALVEDOR.GameContext;
using System;

namespace JALVEDOR.ZenriTia.Asset
{
	public static class AssetPreloader
	{
		public static int preloadAllCount;
		public static int preloadAllCountLoaded;

		public static int preloadAssetCount = 0;

		public static void PreloadDecorations()
		{
			var buildingIds = GameData.Instance.BuildingData.GetBuildingIds();
			var callback = new Action<LoadingAssetType>(AddAssetToLoadingManager);
			foreach(var buildingId in buildingIds)
			{
				var type = BuildingDataBag.GetBuildingType(buildingId);
				// Only decoration buildings are preloaded, each at level 0 in the Base context.
				if(type == BuildingDataBag.BuildingType.Decoration)
				{
					if(LoadingManager.Instance != null)
					{
						LoadingManager.Instance.AddAssetToLoading(LoadingAssetType.Building);
					}

					BuildingAssetManager.Instance.PreloadBuilding(buildingId, 0, GameAssetContext.Base, callback);
				}
			}
		}

		/// <summary>
		/// Preload the asset defined in supplied AssetPreloadDefinition.
		/// </summary>
		/// <param name="pDefinition"></param>
		public static void PreloadAsset(AssetPreloadDefinition pDefinition)
		{
			var callback = new Action<LoadingAssetType>(AddAssetToLoadingManager);
			foreach(var entry in pDefinition.preloadAssets)
			{
				// The entry is added before the request because a cached building calls back at
				// once, and its removal must follow the addition.
				LoadingManager.Instance.AddAssetToLoading(entry.type);
				switch(entry.type)
				{
				case LoadingAssetType.Building:
					BuildingAssetManager.Instance.PreloadBuilding(entry.id, entry.level, entry.context, callback);
					break;
				case LoadingAssetType.Hero:
					HeroAssetManager.Instance.PreloadHero(entry.id, entry.level, entry.context, callback);
					break;
				case LoadingAssetType.Soldier:
					SoldierAssetManager.Instance.PreloadSoldier(entry.id, entry.level, entry.context, callback);
					break;
				}
			}
		}

		/// <summary>
		/// Removes one pending entry of the given type; this is the completion callback for both
		/// preload methods above.
		/// </summary>
		private static void AddAssetToLoadingManager(LoadingAssetType pAssetType)
		{
			if(LoadingManager.Instance != null)
			{
				LoadingManager.Instance.RemoveAssetFromLoading(pAssetType);
			}
		}

		/// <summary>
		/// Calls to this method are compiled out unless JALVEDOR_RELEASE or JALVEDOR_DEBUG is
		/// defined.
		/// </summary>
		[System.Diagnostics.Conditional ("JALVEDOR_RELEASE")]
		[System.Diagnostics.Conditional ("JALVEDOR_DEBUG")]
		public static void PreloadAllAssets()
		{
			preloadAllCount = 0;
			preloadAllCountLoaded = 0;

			int counter = 0;

			var buildingIds = GameData.Instance.BuildingData.GetBuildingIds();
			foreach(var buildingId in buildingIds)
			{
				// The listed building ids are skipped.
				if(buildingId == 114 || buildingId == 115 || buildingId == 1000) continue;

				var levelCount = GameData.Instance.BuildingData.GetBuildingLevelCount(buildingId);
				for(int level = 0;level < levelCount;level++)
				{
					counter++;
					BuildingAssetManager.Instance.PreloadBuilding(buildingId, level, GameAssetContext.Base, OnAssetAllLoad);
				}

			}

			var heroes = GameData.Instance.HeroData.GetHeroData();
			foreach(var heroData in heroes)
			{
				// Only heroes with NextId -1 and UnFight 0 are preloaded, minus the listed ids.
				if(heroData.NextId != -1) continue;
				if(heroData.UnFight != 0) continue;

				if(heroData.Id == 559 || heroData.Id == 569 || heroData.Id == 571 || heroData.Id == 581 || heroData.Id == 591) continue;

				counter++;
				HeroAssetManager.Instance.PreloadHero(heroData.Id, 0, GameAssetContext.Base, OnAssetAllLoad);
			}

			// Soldier ids 1 to 12 at levels 1 to 5 give 12 × 5 = 60 requests.
			for(int i = 1;i <= 12;i++)
			{
				for(int j = 1;j <= 5;j++)
				{
					counter++;
					SoldierAssetManager.Instance.PreloadSoldier(i, j, GameAssetContext.Base, OnAssetAllLoad);
				}
			}

			// The total is set only after the loops, so callbacks that fire during them raise
			// preloadAllCountLoaded while preloadAllCount is still 0. The > 0 check in
			// OnAssetAllLoad keeps those early callbacks from matching.
			preloadAllCount = counter;
		}

		private static void OnAssetAllLoad(LoadingAssetType pType)
		{
			preloadAllCountLoaded++;

			if(preloadAllCount > 0 && preloadAllCount == preloadAllCountLoaded)
			{
			}
		}
	}
}
