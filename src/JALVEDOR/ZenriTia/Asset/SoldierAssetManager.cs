/*
 * Builds and caches soldier models through the same chain as heroes: animation group, material,
 * prefab, then an instance with a blob shadow. Every name derives from the soldier's AssetName in
 * GameData. Material names include the soldier level. Animation groups are keyed by the soldier id
 * directly, and the shadow depends on the movement type. The class also fetches per-level icon
 * textures and bare materials. Unloading clears the animation, material, base prefab and icon
 * entries for one id and level. A single instance is created lazily on first access to Instance.
 */
using JALVEDOR;
using JALVEDOR.Animation;
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using System;
using System.Text;
using Object = UnityEngine.Object;

namespace JALVEDOR.ZenriTia.Asset
{
  public class SoldierAssetManager : MobileUnitAssetManager
  {
    private static SoldierAssetManager instance;
    /// <summary>
    /// Shared by all name builders, each of which clears it first, so only returned strings are
    /// safe to keep.
    /// </summary>
    private StringBuilder stringBuilder;
    
    public static SoldierAssetManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new SoldierAssetManager();
        }
        return instance;
      }
    }
    
    private SoldierAssetManager()
    {
      stringBuilder = new StringBuilder();
    }
    
    /// <summary>
    /// The level matters here: it picks both the material name and the icon texture to drop.
    /// Unloading with a different level than was loaded leaves those entries cached.
    /// </summary>
    public void UnloadSoldier(int pSoldierId, int pSoldierLevel)
    {
      MeshAnimationLoader.Instance.UnloadAnimationGroupFromCache(pSoldierId);
      
      string materialName = GetSoldierMaterialName(pSoldierId, pSoldierLevel, GameAssetContext.Base);
      UnloadMaterial(materialName);
      
      string prefabName = GetSoldierPrefabName(pSoldierId, GameAssetContext.Base);
      UnloadPrefab(prefabName);
      
      SoldierLevelData levelData = GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierId, pSoldierLevel);
      string iconName = levelData.FullImage;
      UnloadTexture(iconName);
    }
    
    /// <summary>
    /// There is no empty-name check as in the hero manager, so a missing soldier record fails
    /// inside GetSoldierAnimationName. The prefab is always the Base context one, whatever pContext
    /// is.
    /// </summary>
    public void GetSoldier(int pSoldierId, int pSoldierLevel, GameAssetContext pContext, Action<UnityEngine.GameObject, LoadedUnitInfo> pCallback)
    {
      string animationName = GetSoldierAnimationName(pSoldierId, GameAssetContext.Base);
      LoadMeshAnimationGroup(pSoldierId, animationName, pAnimationGroup =>
                             {
        string materialName = GetSoldierMaterialName(pSoldierId, pSoldierLevel, pContext);
        LoadMaterial(materialName, pMaterial =>
                     {
          string prefabName = GetSoldierPrefabName(pSoldierId, GameAssetContext.Base);
          LoadPrefab(prefabName, pPrefabObject =>
                     {
            UnityEngine.GameObject gameObject = CreateUnitObject(pPrefabObject, pMaterial, pAnimationGroup);
            
            SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
            
            BlobShadow shadow = gameObject.GetComponent<BlobShadow>();
            shadow = shadow != null ? shadow : gameObject.AddComponent<BlobShadow>();
            // Soldiers whose Move_Type is Air get the air shadow. All others get the soldier
            // shadow.
            BlobShadow.ShadowType shadowType = soldierData.Move_Type == UnitType.Air ? BlobShadow.ShadowType.AirMechShadow : BlobShadow.ShadowType.SoldierShadow;
            // The callback runs only once the shadow reports Init done, and it passes on the
            // object Init returns.
            shadow.Init(gameObject, shadowType, pObject =>
                        {
              pCallback(pObject, new LoadedUnitInfo(pSoldierId, pSoldierLevel, pContext));
            });
          });
        });
      });
    }
    
    /// <summary>
    /// Loads just the level's material, for example to reskin an existing object, through the same
    /// material cache as GetSoldier.
    /// </summary>
    public void GetMaterial(int pSoldierId, int pSoldierLevel, GameAssetContext pContext, Action<UnityEngine.Material, LoadedUnitInfo> pCallback)
    {
      string materialName = Instance.GetSoldierMaterialName(pSoldierId, pSoldierLevel, pContext);
      LoadMaterial(materialName, pMaterial =>
                   {
        pCallback(pMaterial, new LoadedUnitInfo(pSoldierId, pSoldierLevel, pContext));
      });
    }
    
    public void GetSoldierIcon(int pSoldierId, int pLevel, Action<UnityEngine.Texture2D> pCallback)
    {
      SoldierLevelData levelData =  GameData.Instance.SoldierData.GetSoldierLevelData(pSoldierId, pLevel);
      // The icon is the level's FullImage texture. UnloadSoldier drops it from the cache under the
      // same name.
      string iconName = levelData.FullImage;
      LoadTexture(iconName, result =>
                  {
        pCallback(result);
      });
    }
    
    /// <summary>
    /// pContext is not used. For example, AssetName "archer" at level 3 gives "archer_3_material".
    /// </summary>
    public string GetSoldierMaterialName(int pSoldierId, int pLevel, GameAssetContext pContext)
    {
      stringBuilder.Clear();
      SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
      stringBuilder.Append(soldierData.AssetName);
      stringBuilder.Append("_");
      stringBuilder.Append(pLevel);
      stringBuilder.Append("_material");
      return stringBuilder.ToString();
    }
    
    /// <summary>
    /// pContext is not used, so every context shares one animation name per soldier.
    /// </summary>
    public string GetSoldierAnimationName(int pSoldierId, GameAssetContext pContext)
    {
      stringBuilder.Clear();
      SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
      stringBuilder.Append(soldierData.AssetName);
      stringBuilder.Append("_animation");
      return stringBuilder.ToString();
    }
    
    /// <summary>
    /// The name has the form AssetName, underscore, the context string from
    /// ZenriTiaAssetManagerUtils, then "_prefab".
    /// </summary>
    public string GetSoldierPrefabName(int pSoldierId, GameAssetContext pContext)
    {
      stringBuilder.Clear();
      SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pSoldierId);
      stringBuilder.Append(soldierData.AssetName);
      stringBuilder.Append("_");
      stringBuilder.Append(ZenriTiaAssetManagerUtils.GetContextString(pContext));
      stringBuilder.Append("_prefab");
      return stringBuilder.ToString();
    }
    
    
    /// <summary>
    /// Loads all three assets into the caches for pContext without instantiating. It reports
    /// LoadingAssetType.Soldier once the prefab, the last of the chain, has arrived.
    /// </summary>
    public void PreloadSoldier(int pSoldierId, int pLevel, GameAssetContext pContext, Action<JALVEDOR.ZenriTia.SharedData.LoadingAssetType> pCallback)
    {
      string animationName = GetSoldierAnimationName(pSoldierId, pContext);
      LoadMeshAnimationGroup(pSoldierId, animationName, pAnimationGroup =>
                             {
        string materialName = GetSoldierMaterialName(pSoldierId, pLevel, pContext);
        LoadMaterial(materialName, pMaterial =>
                     {
          string prefabName = GetSoldierPrefabName(pSoldierId, pContext);
          LoadPrefab(prefabName, pObj =>
                     {
            pCallback(JALVEDOR.ZenriTia.SharedData.LoadingAssetType.Soldier);
          });
        });
      });
      
    }
    
  }
}
