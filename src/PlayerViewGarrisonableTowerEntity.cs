/// <summary>
/// Shows a tower's garrison buff ranks. It reads hero bindings from a shared data container, keeps
/// one rank per hero quality and pushes the ranks to the tower's indicator component. Ranks are
/// recomputed whenever the container's data changes and are pushed again when a scene object is
/// attached, so either event may come first.
/// </summary>
public class PlayerViewGarrisonableTowerEntity : JALVEDOR.ZenriTia.Buildings.BuildingEntity {

    /// <summary>
    /// Sized by the number of HeroQuality values; entries 0, 1 and 2 hold the Green, Blue and
    /// Purple ranks and stay 0 until a garrison entry is found.
    /// </summary>
    private int[] effectLevelForHeroQuality = new int[System.Enum.GetValues(typeof(JALVEDOR.ZenriTia.Data.HeroQuality)).Length];

    public PlayerViewGarrisonableTowerEntity(int pIndexId, JALVEDOR.ZenriTia.Buildings.BuildingManager pBuildingMan, JALVEDOR.ZenriTia.Data.BaseBuildingData pEntityData, int pLevel, Point2D pTopLeftCoord, UnityEngine.GameObject pInstantiatedObject) : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject) {
        JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData> bindData = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
        // The handler stays subscribed until Dispose removes it.
        bindData.OnDataChanged += HandleOnDataChanged;
        // The data may not have arrived yet; in that case the ranks wait for the first change
        // notification.
        if(bindData.Data != null) {
            DetermineGarrisonBuffRanks(bindData.Data);
        }
    }

    public override void Dispose() {
        base.Dispose();
        JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData> bindData = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
        // Uses the same key as the constructor, so the handler is removed from the container it
        // was added to.
        bindData.OnDataChanged -= HandleOnDataChanged;
    }

    private void HandleOnDataChanged(JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData pData) {
        DetermineGarrisonBuffRanks(pData);
    }

    private void DetermineGarrisonBuffRanks(JALVEDOR.ZenriTia.SharedData.BuildingBindHeroesData pData) {
        JALVEDOR.ZenriTia.SharedData.GarrisonInfo garrison = pData.GetGarrisonInfoById(IndexId);
        // When no garrison is stored under this building's IndexId, the earlier ranks stay and the
        // indicators are not refreshed.
        if(garrison != null) {
            this.effectLevelForHeroQuality[0] = garrison.GetGarrisonBuffRank(JALVEDOR.ZenriTia.Data.HeroQuality.Green);
            this.effectLevelForHeroQuality[1] = garrison.GetGarrisonBuffRank(JALVEDOR.ZenriTia.Data.HeroQuality.Blue);
            this.effectLevelForHeroQuality[2] = garrison.GetGarrisonBuffRank(JALVEDOR.ZenriTia.Data.HeroQuality.Purple);
            UpdateGarrisonIndicators();
        }
    }

    public override void SetSceneObject(UnityEngine.GameObject pSceneObject) {
        base.SetSceneObject(pSceneObject);
        UpdateGarrisonIndicators();
    }

    private void UpdateGarrisonIndicators() {
        // Before a scene object exists the ranks are only kept, and SetSceneObject pushes them
        // later.
        if(SceneObject != null) {
            TowerGarrisonIndicators indicators = SceneObject.GetComponent<TowerGarrisonIndicators>();
            if(indicators != null) {
                indicators.SetRanks(this.effectLevelForHeroQuality[0], this.effectLevelForHeroQuality[1], this.effectLevelForHeroQuality[2]);
            }
        }
    }
}
