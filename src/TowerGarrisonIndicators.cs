/*
 * Shows a tower's garrison as up to three rank indicators: ordinary, elite and legendary. Each
 * indicator is a base prefab instance parented to this transform, with a number model placed under
 * a named child anchor of the base and given that tier's material. SetRanks rebuilds only the
 * tiers whose rank changed. A positive rank creates the base if needed and replaces the number,
 * while zero or less destroys both.
 */
using UnityEngine;
using JALVEDOR.Core;
using JALVEDOR.ZenriTia.Buildings;

public class TowerGarrisonIndicators : MonoBehaviourBase
{
    #region Prefabs
    
    [SerializeField] private GameObject  OrdinaryBasePrefab = null;
    [SerializeField] private Material  OrdinaryNumberMaterial = null;
    
    [SerializeField] private GameObject  EliteBasePrefab = null;
    [SerializeField] private Material  EliteNumberMaterial = null;

    [SerializeField] private GameObject LegendaryBasePrefab = null;
    [SerializeField] private Material LegendaryNumberMaterial = null;
    
    [SerializeField] private GameObject[] NumberPrefabsInOrder = null;
    #endregion
    #region Settings
    /// <summary>
    /// Name passed to Transform.Find on each base instance to locate where the number goes.
    /// </summary>
    [SerializeField] private string NumberPositionTransformName = null;
    #endregion
    #region Internal
    /// <summary>
    /// Last applied ranks; because they start at 0, a first SetRanks with a zero rank creates
    /// nothing for that tier.
    /// </summary>
    private int ordinaryRank = 0;
    private int eliteRank    = 0;
    private int legendaryRank = 0;

    private GameObject ordinaryIndicatorBaseInstance   = null;
    private GameObject ordinaryIndicatorNumberInstance = null;

    private GameObject eliteIndicatorBaseInstance   = null;
    private GameObject eliteIndicatorNumberInstance = null;

    private GameObject legendaryIndicatorBaseInstance = null;
    private GameObject legendaryIndicatorNumberInstance = null;
    #endregion
    #region Unity event methods
    private Transform findIndicatorRankNumberAnchor(GameObject pBaseInstance)
    {
        // Transform.Find searches children by name or slash-separated path and returns null when
        // nothing matches.
        return pBaseInstance.transform.Find(NumberPositionTransformName);
    }

    private GameObject loadIndicatorNumberInstance(int rank, Transform parent, Material pMaterial)
    {
        // With no number prefabs configured, a bare unparented GameObject is returned, so the
        // caller still has an object to destroy on the next change.
        if (NumberPrefabsInOrder == null || NumberPrefabsInOrder.Length == 0) {
            return new GameObject();
        }

        // The rank maps to a zero-based prefab index clamped to the array: rank 1 picks the first
        // prefab, and rank 7 with five prefabs picks the last, index 4.
        GameObject instance = (GameObject)Instantiate(NumberPrefabsInOrder[Mathf.Clamp(rank - 1, 0, NumberPrefabsInOrder.Length - 1)]);
        Transform obj = instance.transform;
        obj.parent = parent;
        // A zero local position puts the number exactly on the anchor.
        obj.localPosition = Vector3.zero;

        instance.renderer.material = pMaterial;

        return instance;
    }

    /// <summary>
    /// The instance fields are passed by ref, so creating or destroying them here updates the
    /// caller's fields directly.
    /// </summary>
    private void SetupIndicator(GameObject pBasePrototype, ref GameObject pIndicatorBaseInstance, ref GameObject pIndicatorNumberInstance, int pRank, Material pNumberMaterial, Transform pGameObjectParentTransform)
    {
        if (pRank > 0)
        {
            if (pIndicatorBaseInstance == null)
            {
                // Spawned at the parent's pose before parenting, so it starts aligned with the
                // tower.
                pIndicatorBaseInstance = (GameObject)Instantiate(pBasePrototype, pGameObjectParentTransform.position, pGameObjectParentTransform.rotation);
                pIndicatorBaseInstance.transform.parent = pGameObjectParentTransform;
            }

            // The number is rebuilt on every positive change, so the old one is destroyed first;
            // Destroy takes effect at the end of the frame.
            if (pIndicatorNumberInstance != null) {
                Destroy(pIndicatorNumberInstance);
            }

            Transform indicatorRankNumberAnchor = this.findIndicatorRankNumberAnchor(pIndicatorBaseInstance);
            pIndicatorNumberInstance = this.loadIndicatorNumberInstance(pRank, indicatorRankNumberAnchor, pNumberMaterial);
        }
        else if (pIndicatorBaseInstance != null)
        {
            // A rank of zero or less removes the tier; the number is cleaned up here only when a
            // base exists.
            Destroy(pIndicatorBaseInstance);
            pIndicatorBaseInstance = null;

            if (pIndicatorNumberInstance != null) {
                Destroy(pIndicatorNumberInstance);
                pIndicatorNumberInstance = null;
            }
        }
    }
    #endregion
    #region Public interface
    public void SetRanks(int pOrdinaryRank, int pEliteRank, int pLegendaryRank)
    {
        // Unchanged ranks are skipped, so repeated calls with the same values instantiate nothing.
        if (pOrdinaryRank != ordinaryRank)
        {
            this.SetupIndicator(OrdinaryBasePrefab, ref this.ordinaryIndicatorBaseInstance, ref this.ordinaryIndicatorNumberInstance, pOrdinaryRank, this.OrdinaryNumberMaterial, this.transform);
            this.ordinaryRank = pOrdinaryRank;
        }
         
        if (pEliteRank != eliteRank)
        {
            this.SetupIndicator(EliteBasePrefab, ref this.eliteIndicatorBaseInstance, ref this.eliteIndicatorNumberInstance,  pEliteRank, this.EliteNumberMaterial, this.transform);
            this.eliteRank = pEliteRank;
        }
        if (pLegendaryRank != legendaryRank)
        {
            this.SetupIndicator(LegendaryBasePrefab, ref this.legendaryIndicatorBaseInstance, ref this.legendaryIndicatorNumberInstance, pLegendaryRank, this.LegendaryNumberMaterial, this.transform);
            this.legendaryRank = pLegendaryRank;
        }
    }

    #endregion
}
