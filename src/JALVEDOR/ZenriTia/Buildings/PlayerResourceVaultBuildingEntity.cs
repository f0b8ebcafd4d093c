/*
 * Models a storage building holding an integer amount up to its level's StorageAmount. AddContent
 * and SetContent fill it and return the part that did not fit. Every StoredAmount change pushes
 * the new fill fraction to the scene object's fullness visualization. The amount starts at 0 and
 * changes only through these two methods.
 */
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class PlayerResourceVaultBuildingEntity : PlayerBuildingEntity
    {
        public PlayerResourceVaultBuildingEntity(int pIndexId,
                                                 BuildingManager pBuildingMan,
                                                 BaseBuildingData pEntityData,
                                                 int pLevel,
                                                 int pRemainingUpgradeTime,
                                                 Point2D pTopLeftCoord,
                                                 GameObject pInstantiatedObject)
        : base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject)
        {
            this.storageLevelData = BuildingDataBag.ExtractLevelInfo<StorageBuildingLevelData> (pEntityData);
            StoredAmount = 0;
        }

        #region Properties

        /// <summary>
        /// Writing through the setter keeps the visualization in step with every change.
        /// </summary>
        public int StoredAmount
        {
            get
            {
                return this.storedAmount;
            }

            private set
            {
                this.storedAmount = value;
                UpdateGraphics();
            }
        }

        /// <summary>
        /// Read from the table on each access, so it follows Level changes.
        /// </summary>
        public int StorageAmount
        {
            get
            {
                return this.storageLevelData[Level].StorageAmount;
            }
        }

        #endregion //Properties

        #region Public Methods

        public bool IsGoldVault
        {
            get
            {
                return EntityData.ID == 6;
            }
        }

        public bool IsCrystalVault
        {
            get
            {
                return EntityData.ID == 7;
            }
        }

        /// <summary>
        /// Capacity 1000 with 900 stored: adding 50 stores 950 and returns 0, while adding 150
        /// stores 1000 and returns 50. When free space exactly equals the amount, the else branch
        /// runs and still returns 0.
        /// </summary>
        public int AddContent(int pValueToAdd)
        {
            if (StorageAmount - StoredAmount > pValueToAdd)
            {
                this.StoredAmount += pValueToAdd;
                pValueToAdd = 0;
            }
            else
            {
                pValueToAdd -= StorageAmount - this.StoredAmount;
                this.StoredAmount = StorageAmount;
            }
            return pValueToAdd;
        }

        /// <summary>
        /// Replaces rather than adds: with capacity 1000, SetContent(1200) stores 1000 and returns
        /// 200, and SetContent(400) stores 400 and returns 0.
        /// </summary>
        public int SetContent(int pValue)
        {
            if (StorageAmount > pValue)
            {
                this.StoredAmount = pValue;
                pValue = 0;
            }
            else
            {
                pValue -= StorageAmount;
                this.StoredAmount = StorageAmount;
            }
            return pValue;
        }

        #endregion //Public Methods

        #region ISceneObject Implementation

        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);

            // Shows the current fill on the newly bound object.
            UpdateGraphics();
        }
        public void UpdateGraphics()
        {
            if (this.SceneObject != null)
            {
                ResourceBuildingFullnessVisualization visualization = this.SceneObject.GetComponent<ResourceBuildingFullnessVisualization>();
                // Level is tested before StorageAmount, so the table is never indexed with a
                // negative level, and zero capacity is skipped to avoid dividing by zero; 250 of
                // 1000 sends 0.25.
                if (visualization != null && visualization.enabled && Level >= 0 && StorageAmount != 0)
                {
                    visualization.NotifyFullnessChanged((float)this.StoredAmount / (float)StorageAmount);
                }
            }
        }

        #endregion //ISceneObject

        #region Members

        private StorageBuildingLevelData[]			storageLevelData;
        int storedAmount;

        #endregion
    }
}
