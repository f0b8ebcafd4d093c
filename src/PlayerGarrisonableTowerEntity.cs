/*
 * Keeps a tower's garrison buff ranks, one per HeroQuality, in step with the shared
 * building-to-hero binding data. Each scene object change resubscribes to that data and applies it
 * at once. Each data change copies the Green, Blue and Purple ranks for this building's IndexId
 * and shows them on the TowerGarrisonIndicators component. Dispose removes the subscription.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using UnityEngine;

public class PlayerGarrisonableTowerEntity : PlayerTowerEntity
{
    /// <summary>
    /// Sized to the HeroQuality member count; entries stay 0 until garrison info for this building
    /// arrives.
    /// </summary>
    private int[] effectLevelForHeroQuality = new int[System.Enum.GetValues (typeof (HeroQuality)).Length];

    public PlayerGarrisonableTowerEntity (int pIndexId,
                                       JALVEDOR.ZenriTia.Buildings.BuildingManager pBuildingMan,
                                       BaseBuildingData pEntityData,
                                       int pLevel,
                                       int pRemainingUpgradeTime,
                                       Point2D pTopLeftCoord,
                                       GameObject pInstantiatedObject)
    : base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject)
    {
    }

    /// <summary>
    /// Subscribes on every scene object change, replacing any earlier subscription so that Dispose
    /// removes it once.
    /// </summary>
    public override void SetSceneObject (GameObject pSceneObject)
    {
        base.SetSceneObject (pSceneObject);

        DataContainer<BuildingBindHeroesData> garrisonData = DataCenter.Instance.GetData<BuildingBindHeroesData> ("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO");
        garrisonData.OnDataChanged -= OnBuildingBindHeroesDataChangeHandler;
        garrisonData.OnDataChanged += OnBuildingBindHeroesDataChangeHandler;
        // Applies the current data immediately, so ranks are right without waiting for the next
        // change.
        OnBuildingBindHeroesDataChangeHandler (garrisonData.Data);
    }

    #region Garrison
    /// <summary>
    /// Returns 0 for a quality with no rank received yet.
    /// </summary>
    public int GetGarrisonEffectLevel (HeroQuality pQuality)
    {
        return this.effectLevelForHeroQuality[(int)pQuality];
    }

    private void OnBuildingBindHeroesDataChangeHandler (BuildingBindHeroesData pGarrisonDataContainer)
    {
        // When no garrison info exists for this IndexId, the previous ranks and indicators are
        // left unchanged.
        GarrisonInfo garrisonInfo = pGarrisonDataContainer.GetGarrisonInfoById (this.IndexId);

        if (garrisonInfo != null)
        {
            if (this.effectLevelForHeroQuality == null)
            {
                this.effectLevelForHeroQuality = new int[System.Enum.GetValues(typeof(HeroQuality)).Length];
            }

            this.effectLevelForHeroQuality[0] = garrisonInfo.GetGarrisonBuffRank (HeroQuality.Green);
            this.effectLevelForHeroQuality[1] = garrisonInfo.GetGarrisonBuffRank (HeroQuality.Blue);
            this.effectLevelForHeroQuality[2] = garrisonInfo.GetGarrisonBuffRank (HeroQuality.Purple);

            UpdateGarrisonIndicators();
        }
    }

    private void UpdateGarrisonIndicators()
    {
        TowerGarrisonIndicators garrisonIndicators = SceneObject.GetComponent<TowerGarrisonIndicators>();
        // Indicators are optional; without the component, ranks are still stored for
        // GetGarrisonEffectLevel.
        if (garrisonIndicators != null)
        {
            garrisonIndicators.SetRanks (effectLevelForHeroQuality[0],
                                 effectLevelForHeroQuality[1],
                                 effectLevelForHeroQuality[2]);
        }
    }

    public override void Dispose ()
    {
        // The base is disposed first; the handler is then removed from the same shared container
        // it was added to.
        base.Dispose ();
        DataContainer<BuildingBindHeroesData> garrisonData = DataCenter.Instance.GetData<BuildingBindHeroesData> ("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO");
        garrisonData.OnDataChanged -= OnBuildingBindHeroesDataChangeHandler;
    }
    #endregion
}
