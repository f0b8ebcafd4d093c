/*
 * A singleton cache of building prefabs and icon textures loaded through AssetManager. Prefab
 * names are built from building data as asset name, context string and "_prefab". GetBuilding
 * always looks up the Base name, instantiates a copy and adjusts it for the requested context.
 * PreloadBuilding only fills the prefab cache. The shared StringBuilder and scratch HashSet are
 * reused, so names and unload lists are built one at a time.
 */
using System.Collections.Generic;
using System.Text;
using JALVEDOR.Asset;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.IOS;
using JALVEDOR.Animation;

namespace JALVEDOR.ZenriTia.Asset
{
	public class BuildingAssetManager
	{
		private static BuildingAssetManager instance;

		/// <summary>
		/// Keyed by full prefab name, for example "X_base_prefab" for asset name "X".
		/// </summary>
		private Dictionary<string, GameObject> cachedPrefabs;
		private Dictionary<string, Texture2D> cachedTextures;

		private StringBuilder stringBuilder;
		private HashSet<string> auxiliarCollection;

		private BuildingAssetManager()
		{
			cachedPrefabs = new Dictionary<string, GameObject>();
			cachedTextures = new Dictionary<string, Texture2D>();
			stringBuilder = new StringBuilder();
			auxiliarCollection = new HashSet<string>();
		}
		
		public static BuildingAssetManager Instance
		{
			get
			{
				if(instance == null)
					instance = new BuildingAssetManager();
				return instance;
			}
		}

		public void GetBuilding(int pBuildingId, int pBuildingLevel, GameAssetContext pContext, System.Action<GameObject> pCallback)
		{			
			// The name always uses Base, so one cached prefab serves every context. The
			// per-context difference is applied afterwards by AdjustGameObjectAccordingToContext.
			var aPrefabName = GetBuildingPrefabName(pBuildingId, pBuildingLevel, GameAssetContext.Base);
			if(cachedPrefabs.ContainsKey(aPrefabName))
			{
				// Each caller gets a new instance; the cached prefab itself is never passed out.
				var go = MonoBehaviour.Instantiate(cachedPrefabs[aPrefabName]) as GameObject;
				AdjustGameObjectAccordingToContext(go, pContext);
				pCallback(go);
				return;
			}
			AssetManager.Instance.LoadAsset(aPrefabName, delegate(Object obj) 
			{


				if (obj != null) 
				{
					var bd = obj as GameObject;
					// Another load for the same name may have filled the entry first, and the
					// first stored prefab is kept.
					if (!cachedPrefabs.ContainsKey(aPrefabName)) 
					{
						cachedPrefabs[aPrefabName] = bd;
					}

					GameObject go = MonoBehaviour.Instantiate(cachedPrefabs[aPrefabName]) as GameObject;
					AdjustGameObjectAccordingToContext(go, pContext);
					pCallback(go);
					
				}
				else 
				{
					// A failed load reaches the callback as null and is not cached, so the next
					// call tries to load again.
					pCallback(null);
				}
			});
		}

		/// <summary>
		/// Removes every cached prefab whose name fails pCondition; pCondition returning true keeps
		/// the entry.
		/// </summary>
		public void UnloadBuildingsUnless(System.Func<string, bool> pCondition)
		{
			// Keys are gathered first because a Dictionary cannot be changed while it is being
			// enumerated.
			auxiliarCollection.Clear();
			foreach(var entry in cachedPrefabs)
			{
				if(!pCondition(entry.Key)) auxiliarCollection.Add(entry.Key);
			}

			foreach(var key in auxiliarCollection)
			{
				cachedPrefabs[key] = null;
				cachedPrefabs.Remove(key);
			}
		}

		/// <summary>
		///Adjusts the game object according to context. The default act for each context of this call is removing collider in battle and leaving it intact in other contexts
		/// </summary>
		/// <param name="pGameObject">P game object.</param>
		/// <param name="pContext">P context.</param>
		private void AdjustGameObjectAccordingToContext(GameObject pGameObject, GameAssetContext pContext)
		{
			switch(pContext){
			case GameAssetContext.Battle:
				pGameObject.collider.enabled = false;
				break;
			}
		}
		
		public void GetBuildingIcon(int pBuildingId, int pBuildingLevel, System.Action<Texture2D> pCallback)
		{
			var aBuildingData = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingId, pBuildingLevel);
			string aIconName = aBuildingData.Icon;

			// Icons are cached by icon name, so levels that share an icon share one entry.
			if(cachedTextures.ContainsKey(aIconName))
			{
				Texture2D aTexture = cachedTextures[aIconName];
				pCallback(aTexture);
			}
			else
			{
				AssetManager.Instance.LoadAsset(aIconName, delegate(Object obj) {
					var texture = obj as Texture2D;
					if(!cachedTextures.ContainsKey(aIconName))
					{
						cachedTextures[aIconName] = texture;
					}
					pCallback(texture);
				});
			}
		}
		
		public string GetBuildingPrefabName(int pBuildingId, int pBuildingLevel, GameAssetContext pContext)
		{
			// The builder is shared across calls, so it must be emptied before each name is built.
			stringBuilder.Clear();

			var aBuildingBaseData = GameData.Instance.BuildingData.GetBaseBuildingDataById(pBuildingId);
			// The level is clamped to the range 0 to LevelCount() - 1. With AssetName "X" and
			// Battle, a level of -1 reads level 0 and yields "X_battle_prefab".
			pBuildingLevel = Mathf.Min(Mathf.Max(0, pBuildingLevel), aBuildingBaseData.LevelCount() - 1);
			var aBuildingData = GameData.Instance.BuildingData.GetBuildingLevelData(pBuildingId, pBuildingLevel);
			stringBuilder.Append(aBuildingData.AssetName);
			stringBuilder.Append("_");
			stringBuilder.Append(GetContextString(pContext));
			stringBuilder.Append("_prefab");
			return stringBuilder.ToString();
		}
		
		private string GetContextString(GameAssetContext pContext)
		{
			// Contexts other than these three give null, which StringBuilder.Append skips,
			// producing a name like "X__prefab".
			string contextString = null;
			switch(pContext)
			{
			case GameAssetContext.Base: contextString = "base"; break;
			case GameAssetContext.Battle: contextString = "battle"; break;
			case GameAssetContext.Loading: contextString = "loading"; break;
			}
			
			return contextString;
		}
		
		/// <summary>
		/// Unlike GetBuilding, the name uses pContext, so only Base preloads fill the cache that
		/// GetBuilding reads. The callback fires on a cache hit and after every load, failed ones
		/// included.
		/// </summary>
		public void PreloadBuilding(int pBuildingId, int pBuildingLevel, GameAssetContext pContext, System.Action<LoadingAssetType> pCallback)
		{
			string aPrefabName = GetBuildingPrefabName(pBuildingId, pBuildingLevel, pContext);
			if(!cachedPrefabs.ContainsKey(aPrefabName))
			{
				AssetManager.Instance.LoadAsset(aPrefabName, delegate(Object obj) {
					if (obj != null) 
					{
						var bd = obj as GameObject;
						// A cache entry stored by an earlier completed load is not overwritten.
						if (!cachedPrefabs.ContainsKey(aPrefabName)) 
						{
							cachedPrefabs[aPrefabName] = bd;
						}
					}
					pCallback(LoadingAssetType.Building);
				});
			}
			else
			{
				pCallback(LoadingAssetType.Building);
			}
		}
	}
}
