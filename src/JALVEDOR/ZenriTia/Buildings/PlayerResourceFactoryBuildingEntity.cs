/*
 * Models a resource-producing building whose StoredAmount grows with elapsed time at the level's
 * Productivity, capped at the level's StorageAmount. Update is called with a time step and reports
 * the step in which the fill first reaches the collect threshold. A click on the notification
 * widget, or picking a ready factory, sends a collection request by IndexId.
 * SetAmountAfterCollection then sets the remaining amount.
 */
using JALVEDOR.ZenriTia.Asset;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.Buildings
{
    public class PlayerResourceFactoryBuildingEntity : PlayerBuildingEntity
    {
        public PlayerResourceFactoryBuildingEntity(int pIndexId,
                                                   BuildingManager pBuildingMan,
                                                   BaseBuildingData pEntityData,
                                                   int pLevel,
                                                   int pRemainingUpgradeTime,
                                                   Point2D pTopLeftCoord,
                                                   GameObject pInstantiatedObject,
                                                   float pCurrentlyStoredAmount)
        : base(pIndexId, pBuildingMan, pEntityData, pLevel, pRemainingUpgradeTime, pTopLeftCoord, pInstantiatedObject)
        {
            // Per-level table indexed directly by Level in StoredPercentage and Update.
            this.factoryLevelData = BuildingDataBag.ExtractLevelInfo <MineBuildingLevelData> (pEntityData);
            
            if (Level >= 0)
            {
            }
            this.StoredAmount = pCurrentlyStoredAmount;
        }

        #region Properties

        public float StoredAmount { get; private set; }

        #endregion

        #region Scene Object Methods

        public override void SetSceneObject(GameObject pSceneObject)
        {
            base.SetSceneObject(pSceneObject);

            this.readyToCollectGraphics = pSceneObject.GetComponent<FactoryReadyToCollectNotificationGraphics>();
            this.readyToCollectGraphics.NotificationWidgetClicked += OnReadyToCollectGraphicsClicked;

            // Runs alongside the base pick handler, so picking a ready factory also requests
            // collection.
            EntityInput.OnEntityPicked += OnEntityPicked;
            
        }

        private void OnEntityPicked()
        {
            if (IsReadyToCollect)
            {
                OnReadyToCollectGraphicsClicked();
            }
        }

        private void OnReadyToCollectGraphicsClicked()
        {
            NotificationCenter.Instance.Notify ("JALVEDOR.NC.Manager.Building.FACTORY_RESOURCES_COLLECTION_REQUEST", this.IndexId);
        }

        #endregion

        #region Public Methods

        public bool IsGoldFactory
        {
            get
            {
                return this.EntityData.ID == 4;
            }
        }

        public bool IsCrystalFactory
        {
            get
            {
                return this.EntityData.ID == 5;
            }
        }

        public bool IsReadyToCollect
        {
            get
            {
                return StoredPercentage >= MINIMUM_STORED_PERCENTAGE;
            }
        }

        /// <summary>
        /// Fraction of capacity from 0 to 1: 150 stored of 3000 gives 0.05, which IsReadyToCollect
        /// counts as ready. A negative Level yields 0, so such a factory is never ready.
        /// </summary>
        public float StoredPercentage
        {
            get
            {
                if (Level >= 0)
                {
                    MineBuildingLevelData levelData = this.factoryLevelData [Level];
                    return this.StoredAmount / levelData.StorageAmount;
                }
                return 0.0f;
            }
        }

        public void SetAmountAfterCollection(float pNewAmount)
        {
            StoredAmount = pNewAmount;
        }

        private const float	MINIMUM_STORED_PERCENTAGE		= 0.05f;

        #endregion //Public Methods

        // 'ReadyToCollect' Dialog Methods

        public void UpdateReadyToCollectGraphics(bool pShowIfCollectable)
        {
            // The widget shows only when the caller allows it and the factory is ready; otherwise
            // it is hidden.
            if(this.readyToCollectGraphics != null)
            {
                this.readyToCollectGraphics.ShowNotification(pShowIfCollectable && IsReadyToCollect);
            }
        }

        #region Protocol

        /// <summary>
        /// Update the amount in the factory
        /// </summary>
        /// <returns><c>true</c> iff the factory just became ready to collect</returns>
        public bool Update(float pDeltaTime)
        {
            // Adds Productivity × 0.000278 × pDeltaTime and clamps the total to StorageAmount:
            // Productivity 1000 over a step of 10 adds 2.78. It returns true only on the call that
            // crosses the threshold, so callers react once; a factory that is already ready or
            // full returns false.
            if (Level >= 0)
            {
                MineBuildingLevelData levelData = this.factoryLevelData[Level];
                
                bool previousReadyToCollect = IsReadyToCollect;
                
                float amountGenerated = (float)levelData.Productivity * 0.000278F * pDeltaTime;
                
                if (amountGenerated + this.StoredAmount > levelData.StorageAmount)
                {
                    this.StoredAmount = levelData.StorageAmount;
                }
                else
                {
                    this.StoredAmount += amountGenerated;
                }

                return !previousReadyToCollect && IsReadyToCollect;
            }
            return false;
        }

        #endregion //Protocol

        #region Members

        /// <summary>
        /// One entry per level, taken from the building data at construction.
        /// </summary>
        private MineBuildingLevelData[]				factoryLevelData;
        private FactoryReadyToCollectNotificationGraphics readyToCollectGraphics;

        #endregion //Members
    }
}
