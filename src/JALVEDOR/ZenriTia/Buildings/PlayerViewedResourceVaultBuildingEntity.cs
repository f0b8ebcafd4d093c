/*
 * Keeps a resource vault's current stored amount and its capacity, which comes from the storage
 * level data for the vault's level. When a scene object is attached, it passes the
 * stored-to-capacity ratio to the model's fullness visual.
 */
namespace JALVEDOR.ZenriTia.Buildings {
    public class PlayerViewedResourceVaultBuildingEntity : BuildingEntity {
        public PlayerViewedResourceVaultBuildingEntity(int pIndexId, BuildingManager pBuildingMan, JALVEDOR.ZenriTia.Data.BaseBuildingData pEntityData, int pLevel, int pStorage, Point2D pTopLeftCoord, UnityEngine.GameObject pInstantiatedObject) : base(pIndexId, pBuildingMan, pEntityData, pLevel, pTopLeftCoord, pInstantiatedObject) {
            JALVEDOR.ZenriTia.Data.StorageBuildingLevelData[] levelInfoSet = JALVEDOR.ZenriTia.Data.BuildingDataBag.ExtractLevelInfo<JALVEDOR.ZenriTia.Data.StorageBuildingLevelData>(pEntityData);
            // Level is used directly as an index into the level info array, so it must fall inside
            // that array.
            this.StorageAmount = levelInfoSet[this.Level].StorageAmount;
            this.StoredAmount = pStorage;
        }

        public float StoredAmount {
            get;
            private set;
        }

        public float StorageAmount {
            get;
            private set;
        }

        public bool IsGoldVault {
            get {
                // Compares the building data ID with a fixed value; the crystal check below works
                // the same way.
                return this.EntityData.ID == 6;
            }
        }

        public bool IsCrystalVault {
            get {
                return this.EntityData.ID == 7;
            }
        }

        public override void SetSceneObject(UnityEngine.GameObject pSceneObject) {
            base.SetSceneObject(pSceneObject);
            UpdateGraphics();
        }

        private void UpdateGraphics() {
            if(this.SceneObject != null) {
                ResourceBuildingFullnessVisualization fullness = this.SceneObject.GetComponent<ResourceBuildingFullnessVisualization>();
                // Skipped when capacity is zero, so the division cannot run; for example, 500
                // stored in a vault that holds 2000 reports 0.25.
                if(fullness != null && fullness.enabled && this.Level >= 0 && this.StorageAmount != 0f) {
                    fullness.NotifyFullnessChanged(this.StoredAmount / this.StorageAmount);
                }
            }
        }
    }
}
