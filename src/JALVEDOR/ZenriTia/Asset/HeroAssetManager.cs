/*
 * Builds and caches the 3D model of a hero through a fixed chain of asynchronous loads: mesh
 * animation group, then material, then prefab, then an instantiated object with a blob shadow.
 * Only after all of these does the caller's callback run. Asset names come from the hero's
 * AssetName in GameData plus fixed suffixes, built in one shared StringBuilder. Preloading runs
 * the same chain without instantiating. Unloading removes the cached base-context entries. The
 * load and cache helpers come from MobileUnitAssetManager. The single instance is created lazily
 * on first access to Instance.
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
  public class HeroAssetManager : MobileUnitAssetManager
  {
    private static HeroAssetManager instance;
    /// <summary>
    /// All the name builders share this builder and clear it first. A name is therefore only valid
    /// as the string returned, never as the builder's content after a later call.
    /// </summary>
    private StringBuilder stringBuilder;
    
    public static HeroAssetManager Instance
    {
      get
      {
        if (instance == null)
        {
          instance = new HeroAssetManager();
        }
        return instance;
      }
    }
    
    private HeroAssetManager()
    {
      stringBuilder = new StringBuilder();
    }
    
    /// <summary>
    /// Removes the animation group cached under pHeroId itself, then removes the material and the
    /// base-context prefab from this manager's caches. The assets are only dropped from the
    /// dictionaries, not destroyed here.
    /// </summary>
    public void UnloadHero(int pHeroId)
    {
      MeshAnimationLoader.Instance.UnloadAnimationGroupFromCache(pHeroId);
      
      string materialName = GetHeroMaterialName(pHeroId, GameAssetContext.Base);
      UnloadMaterial(materialName);
      
      string prefabName = GetHeroPrefabName(pHeroId, GameAssetContext.Base);
      UnloadPrefab(prefabName);
    }
    
    /// <summary>
    /// If the hero has no data, the animation name is empty and the method returns without loading
    /// anything or calling pCallback. The material uses pContext, but the prefab is always the Base
    /// context one, so pContext mainly travels through to LoadedUnitInfo.
    /// </summary>
    public void GetHero(int pHeroId, int pHeroLevel, GameAssetContext pContext, Action<UnityEngine.GameObject, LoadedUnitInfo> pCallback)
    {
      string animationName = GetHeroAnimationName(pHeroId, GameAssetContext.Base);
      if (!string.IsNullOrEmpty(animationName))
      {
        // Animation groups are keyed by a derived id, not the hero id itself. See
        // GetMeshAnimationId.
        int meshAnimationId = GetMeshAnimationId(pHeroId);
        LoadMeshAnimationGroup(meshAnimationId, animationName, pAnimationGroup =>
                               {
          string materialName = GetHeroMaterialName(pHeroId, pContext);
          LoadMaterial(materialName, pMaterial =>
                       {
            string prefabName = GetHeroPrefabName(pHeroId, GameAssetContext.Base);
            LoadPrefab(prefabName, pPrefabObject =>
                       {
              UnityEngine.GameObject gameObject = CreateUnitObject(pPrefabObject, pMaterial, pAnimationGroup);
              
              BlobShadow.ShadowType shadowType = GetShadowType(pHeroId);
              
              // A BlobShadow already on the prefab is reused; otherwise one is added, so every
              // returned hero has exactly one to initialise.
              BlobShadow shadow = gameObject.GetComponent<BlobShadow>();
              shadow = shadow != null ? shadow : gameObject.AddComponent<BlobShadow>();
              // The callback is deferred until the shadow reports that Init is done. It receives
              // the object created above, not the one Init passes back.
              shadow.Init(gameObject, shadowType, pGameObject =>
                          {
                pCallback(gameObject, new LoadedUnitInfo(pHeroId, pHeroLevel, pContext));
              });
            });
          });
        });
      }
    }
    
    /// <summary>
    /// Subtracts the star level and adds one, so star variants with consecutive ids can map to one
    /// group. For example, id 105 with Star 3 gives 103.
    /// </summary>
    private int GetMeshAnimationId(int pHeroId)
    {
      HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
      int meshAnimationId = pHeroId - heroData.Star + 1;
      return meshAnimationId;
    }
    
    /// <summary>
    /// Green, Blue and Purple heroes get hero shadows. Any other quality keeps the soldier shadow.
    /// </summary>
    private BlobShadow.ShadowType GetShadowType(int pHeroId)
    {
      BlobShadow.ShadowType shadowType = BlobShadow.ShadowType.SoldierShadow;
      HeroQuality heroQuality          = GameData.Instance.HeroData.GetHeroData(pHeroId).Quality;
      switch (heroQuality)
      {
      case HeroQuality.Green:
        shadowType = BlobShadow.ShadowType.OrdinaryHeroShadow;
        break;
      case HeroQuality.Blue:
        shadowType = BlobShadow.ShadowType.EliteHeroShadow;
        break;
      case HeroQuality.Purple:
        shadowType = BlobShadow.ShadowType.LegendaryHeroShadow;
        break;
      default:
        break;
      }
      return shadowType;
    }
    
    
    public void GetHeroIcon(int pHeroId, Action<UnityEngine.Texture2D> pCallback)
    {
      HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
      
      // The icon comes from the hero's IconA field and is cached as a texture under that name.
      string iconName = heroData.IconA;
      LoadTexture(iconName, result =>
                  {
        pCallback(result);
      });
    }
    
    
    public void GetHeroSkillUIFx(int pSkillId, Action<UnityEngine.ParticleSystem, int> pCallback)
    {
      HeroSkillData heroSkillData = GameData.Instance.HeroSkillData.GetSkillData(pSkillId);
      
      // The skill's UI effect prefab is looked up as "uifx_" plus the skill icon name. The
      // callback gets the particle system of the cached prefab itself, since nothing is
      // instantiated here.
      string prefabName = "uifx_" + heroSkillData.Icon;
      LoadPrefab(prefabName, result =>
                 {
        pCallback(result.particleSystem, pSkillId);    
      });
      
    }
    
    
    /// <summary>
    /// pContext is not used, and the material level is fixed at 1. For example, AssetName "knight"
    /// gives "knight_1_material".
    /// </summary>
    public string GetHeroMaterialName(int pHeroId, GameAssetContext pContext)
    {
      stringBuilder.Clear();
      HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
      stringBuilder.Append(heroData.AssetName);
      stringBuilder.Append("_1_material");
      return stringBuilder.ToString();
    }
    
    /// <summary>
    /// Returns an empty string when the hero has no data. GetHero and PreloadHero test for this to
    /// skip loading.
    /// </summary>
    public string GetHeroAnimationName(int pHeroId, GameAssetContext pContext)
    {
      stringBuilder.Clear();
      HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
      if(heroData != null)
      {
        stringBuilder.Append(heroData.AssetName);
        stringBuilder.Append("_animation");
      }
      return stringBuilder.ToString();
    }
    
    /// <summary>
    /// The name has the form AssetName, underscore, the context string from
    /// ZenriTiaAssetManagerUtils, then "_prefab". Different contexts therefore load different
    /// prefabs.
    /// </summary>
    public string GetHeroPrefabName(int pHeroId, GameAssetContext pContext)
    {
      stringBuilder.Clear();
      HeroData heroData = GameData.Instance.HeroData.GetHeroData(pHeroId);
      stringBuilder.Append(heroData.AssetName);
      stringBuilder.Append("_");
      stringBuilder.Append(ZenriTiaAssetManagerUtils.GetContextString(pContext));
      stringBuilder.Append("_prefab");
      return stringBuilder.ToString();
    }
    
    
    /// <summary>
    /// Unlike GetHero, the prefab is loaded for pContext, not Base, and nothing is instantiated.
    /// pCallback reports LoadingAssetType.Hero only after all three assets are cached. When no
    /// animation name exists it logs an error and never calls back.
    /// </summary>
    public void PreloadHero(int pHeroId, int pHeroLevel, GameAssetContext pContext, Action<JALVEDOR.ZenriTia.SharedData.LoadingAssetType> pCallback)
    {
      string animationName = GetHeroAnimationName(pHeroId, pContext);
      if (!string.IsNullOrEmpty(animationName))
      {
        int meshAnimationId = GetMeshAnimationId(pHeroId);
        LoadMeshAnimationGroup(meshAnimationId, animationName, pAnimationGroup =>
                               {
          string materialName = GetHeroMaterialName(pHeroId, pContext);
          LoadMaterial(materialName, pMaterial =>
                       {
            string prefabName = GetHeroPrefabName(pHeroId, pContext);
            LoadPrefab(prefabName, pObj =>
                       {
              pCallback(JALVEDOR.ZenriTia.SharedData.LoadingAssetType.Hero);
            });
          });
        });
      }
      else
      {
        UnityEngine.Debug.LogError("Hero with id " + pHeroId + " has no animation to load");
      }
    }
  }
}
