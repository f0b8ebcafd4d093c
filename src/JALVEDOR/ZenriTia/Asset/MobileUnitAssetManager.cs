/*
 * Shared base for unit asset managers. It keeps per-instance dictionaries of prefabs, materials
 * and textures keyed by asset name in front of JALVEDOR.Asset.AssetManager. Each Load method
 * answers from its dictionary at once if it can; otherwise it requests the asset, stores the first
 * result and then calls back. Animation groups are cached by MeshAnimationLoader under a unit id
 * instead. CreateUnitObject joins a loaded prefab, material and animation group into a live
 * object. Because each subclass instance owns its own dictionaries, hero and soldier caches are
 * separate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.Animation;
using Object = UnityEngine.Object;

namespace JALVEDOR.ZenriTia.Asset
{
  public class MobileUnitAssetManager
  {
    /// <summary>
    /// Each entry maps an asset name to the asset returned by AssetManager. An entry stays until
    /// the matching Unload method removes it.
    /// </summary>
    private Dictionary<string, UnityEngine.GameObject> cachedPrefabs;
    private Dictionary<string, UnityEngine.Material>   cachedMaterials;
    private Dictionary<string, UnityEngine.Texture2D>  cachedTextures;
    
    
    
    protected MobileUnitAssetManager()
    {
      cachedPrefabs   = new Dictionary<string, UnityEngine.GameObject>();
      cachedMaterials = new Dictionary<string, UnityEngine.Material>();
      cachedTextures  = new Dictionary<string, UnityEngine.Texture2D>();
    }
    
    /// <summary>
    /// Instantiates the prefab and gives the first MeshRenderer found, inactive children included,
    /// the material. The first MeshAnimator gets the group and starts "Idle". The prefab must
    /// contain at least one of each, or the index access throws.
    /// </summary>
    protected UnityEngine.GameObject CreateUnitObject(UnityEngine.GameObject pPrefab, UnityEngine.Material pMaterial, MeshAnimationGroup pAnimationGroup)
    {
      UnityEngine.GameObject obj  = Object.Instantiate(pPrefab) as UnityEngine.GameObject;
      UnityEngine.MeshRenderer[] r  = obj.GetComponentsInChildren<UnityEngine.MeshRenderer>(true);
      r[0].material                 = pMaterial;
      MeshAnimator[] A  = obj.GetComponentsInChildren<MeshAnimator>(true);
      A[0].SetAnimationGroup(pAnimationGroup);
      A[0].Play("Idle", true);
      
      return obj;
    }
    
    protected void LoadMeshAnimationGroup(int pUnitId, string pAnimationName, Action<MeshAnimationGroup> pCallback)
    {
      MeshAnimationGroup animationGroup = MeshAnimationLoader.Instance.GetAnimationGroupFromCache(pUnitId);
      // A cache hit is used only when a callback was given. With a null callback the method always
      // goes on to the asset load.
      if (animationGroup != null && pCallback != null)
      {
        pCallback(animationGroup);
        return;
      }
      
      // The animation arrives as a TextAsset. Its bytes are handed to MeshAnimationLoader, which
      // deserialises them, stores the group under pUnitId and then calls pCallback.
      JALVEDOR.Asset.AssetManager.Instance.LoadAsset(pAnimationName, (obj) =>
                                                {
        //Get the bytes of the load result
        UnityEngine.TextAsset textAsset = obj as UnityEngine.TextAsset;
        byte[] animationBytes           = textAsset.bytes;
        //Deserialize
        MeshAnimationLoader.Instance.LoadAnimationGroup(pUnitId, animationBytes, pCallback);
      }, true);
      
    }
    
    protected void LoadMaterial(string pMaterialName, Action<UnityEngine.Material> pCallback)
    {
      if (cachedMaterials.ContainsKey(pMaterialName))
      {
        UnityEngine.Material material  = cachedMaterials[pMaterialName];
        pCallback(material);
      }
      else
      {
        JALVEDOR.Asset.AssetManager.Instance.LoadAsset(pMaterialName, (obj) =>
                                                  {
          UnityEngine.Material material = obj as UnityEngine.Material;
          // Two loads of the same name may both be pending. Only the first result is stored, but
          // each caller still receives the object its own load returned.
          if (!cachedMaterials.ContainsKey(pMaterialName))
          {
            cachedMaterials[pMaterialName] = material;
          }
          // A load that yields another type gives null after the as-cast, and that null is stored
          // and passed on.
          pCallback(material);
        }, false);
      }
    }
    
    protected void LoadPrefab(string pPrefabName, Action<UnityEngine.GameObject> pCallback)
    {
      if (cachedPrefabs.ContainsKey(pPrefabName))
      {
        UnityEngine.GameObject prefab  = cachedPrefabs[pPrefabName];
        pCallback(prefab);
      }
      else
      {
        JALVEDOR.Asset.AssetManager.Instance.LoadAsset(pPrefabName, (obj) =>
                                                  {
          UnityEngine.GameObject prefab = obj as UnityEngine.GameObject;
          if (!cachedPrefabs.ContainsKey(pPrefabName))
          {
            cachedPrefabs[pPrefabName] = prefab;
          }
          pCallback(prefab);
        }, false);
      }
    }
    
    protected void LoadTexture(string pTextureName, Action<UnityEngine.Texture2D> pCallback)
    {
      if (cachedTextures.ContainsKey(pTextureName))
      {
        UnityEngine.Texture2D texture  = cachedTextures[pTextureName];
        pCallback(texture);
      }
      else
      {
        JALVEDOR.Asset.AssetManager.Instance.LoadAsset(pTextureName, (obj) =>
                                                  {
          UnityEngine.Texture2D texture = obj as UnityEngine.Texture2D;
          if (!cachedTextures.ContainsKey(pTextureName))
          {
            cachedTextures[pTextureName] = texture;
          }
          pCallback(texture);
        }, false);
      }
    }
    
    protected void UnloadMaterial(string pMaterialName)
    {
      if (cachedMaterials.ContainsKey(pMaterialName))
      {
        // Removing the key discards the reference. The asset object itself is not destroyed by
        // this method.
        cachedMaterials[pMaterialName] = null;
        cachedMaterials.Remove(pMaterialName);
      }
    }
    
    protected void UnloadTexture(string pTextureName)
    {
      if (cachedTextures.ContainsKey(pTextureName))
      {
        cachedTextures[pTextureName] = null;
        cachedTextures.Remove(pTextureName);
      }
    }
    
    protected void UnloadPrefab(string pPrefabName)
    {
      if (cachedPrefabs.ContainsKey(pPrefabName))
      {
        cachedPrefabs[pPrefabName] = null;
        cachedPrefabs.Remove(pPrefabName);
      }
    }
    
    /// <summary>
    /// Travels with a loaded object so the receiver knows which unit id, level and context the
    /// request was for.
    /// </summary>
    public struct LoadedUnitInfo
    {
      public int UnitId { get; private set; }
      public int UnitLevel { get; private set; }
      public GameAssetContext Context { get; private set; }
      
      /// <summary>
      /// Chaining to this() assigns every field first, which C# requires before a struct
      /// constructor can call auto-property setters.
      /// </summary>
      public LoadedUnitInfo(int pUnitId, int pUnitLevel, GameAssetContext pContext) : this()
      {
        UnitId     = pUnitId;
        UnitLevel  = pUnitLevel;
        Context    = pContext;
      }
    }
    
    
  }
}
