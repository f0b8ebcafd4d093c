/// <summary>
/// Drives a tower's turret aiming once per frame. The constructor hooks Update into a shared
/// per-frame event, SetSceneObject finds the aim controller and seeds it, and Dispose unhooks
/// Update.
/// </summary>
public class PlayerTowerEntity : JALVEDOR.ZenriTia.Buildings.PlayerBuildingEntity {
    private MultiTurretAimController aimController;

    public PlayerTowerEntity(int pIndexId, JALVEDOR.ZenriTia.Buildings.BuildingManager pBuildingMan, JALVEDOR.ZenriTia.Data.BaseBuildingData pEntityData, int pLevel, int pRemainingUpgradeTime, Point2D pTopLeftCoord, UnityEngine.GameObject pInstantiatedObject) : base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject) {
        // The shared utility keeps a reference to this entity until Dispose removes the handler.
        JALVEDOR.Util.MonoBehaviourUtility.Instance.OnUpdateEvent += Update;
    }

    public override void SetSceneObject(UnityEngine.GameObject pSceneObject) {
        base.SetSceneObject(pSceneObject);

        aimController = pSceneObject.GetComponent<MultiTurretAimController>();
        if(aimController != null) {
            // Reinterprets the bits of the float startup time as an int seed, so different start
            // times give different seeds.
            aimController.Init(new JALVEDOR.JalvedorRandom(System.BitConverter.ToInt32(System.BitConverter.GetBytes(UnityEngine.Time.realtimeSinceStartup), 0)));
        }
    }

    private void Update() {
        // Until a scene object with an aim controller is attached, each frame does nothing.
        if(aimController != null) {
            aimController.UpdateTurret(JALVEDOR.Time.Default);
        }
    }

    public override void Dispose() {
        JALVEDOR.Util.MonoBehaviourUtility.Instance.OnUpdateEvent -= Update;
        base.Dispose();
    }
}
