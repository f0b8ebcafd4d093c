using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Asset
{
  /// <summary>
  /// The round shadow under a unit: a child object on the ground, sized by the kind of unit.
  /// </summary>
  public class BlobShadow : MonoBehaviour
  {
    /// <summary>
    /// The shadow object, a child of the unit; null until Init.
    /// </summary>
    public GameObject ShadowObject { get; private set; }

    /// <summary>
    /// Creates (or reuses) the shadow under pParent, then hands pParent to pCallback.
    /// </summary>
    public void Init(GameObject pParent, ShadowType pShadowType, Action<GameObject> pCallback)
    {
      if (ShadowObject == null)
      {
        ShadowObject = new GameObject("BlobShadow");
        ShadowObject.transform.parent = pParent.transform;
      }
      ShadowObject.name = "BlobShadow_" + pShadowType;
      ShadowObject.transform.localPosition = Vector3.zero;
      float size = GetShadowSize(pShadowType);
      ShadowObject.transform.localScale = new Vector3(size, 1f, size);
      if (pCallback != null)
      {
        pCallback(pParent);
      }
    }

    /// <summary>
    /// Diameter of the shadow in world units: heroes of better quality are drawn larger, air
    /// units cast a wider, fainter shadow.
    /// </summary>
    private static float GetShadowSize(ShadowType pShadowType)
    {
      switch (pShadowType)
      {
      case ShadowType.OrdinaryHeroShadow:
        return 1.5f;
      case ShadowType.EliteHeroShadow:
        return 1.75f;
      case ShadowType.LegendaryHeroShadow:
        return 2f;
      case ShadowType.AirMechShadow:
        return 2f;
      default:
        return 1f;
      }
    }

    public enum ShadowType
    {
      SoldierShadow,
      AirMechShadow,
      OrdinaryHeroShadow,
      EliteHeroShadow,
      LegendaryHeroShadow
    }
  }
}
