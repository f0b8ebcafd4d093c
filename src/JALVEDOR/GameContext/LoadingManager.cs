/*
 * Tracks whether game loading has finished by combining two flags with per-asset-type counts kept
 * in a shared data entry registered with DataCenter. Create replaces any existing instance, so
 * each reload starts with fresh counts and flags, and Dispose removes the shared entry. Every
 * change to the counts or to IsAllInfoReceived is followed by NotifyChange on the container.
 */
using System;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;

namespace JALVEDOR.GameContext
{
    public class LoadingManager 
    {
        public static LoadingManager Instance { get; private set; }
        public bool IsAllInfoReceived { get; private set; }
        /// <summary>
        /// Starts true, so only code that sets it to false can hold loading back.
        /// </summary>
        public bool AreNonLoadingCalculationComplete { get; set; }

        private LoadingSharedData loadingData;
        private DataContainer<LoadingSharedData> loadingDataContainer;

        private LoadingManager()
        {
            loadingData = new LoadingSharedData();
            // Dispose removes this same key; Create disposes first, so the entry is re-created
            // rather than added twice.
            loadingDataContainer = DataCenter.Instance.CreateData("JALVEDOR.SharedData.LoadingSharedData", loadingData);
            IsAllInfoReceived = false;
            AreNonLoadingCalculationComplete = true;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.UI.FRESH_LOADING_MANAGER");
        }

        public static void Create()
        {
            if (Instance != null)
            {
                Dispose();
            }
            Instance = new LoadingManager();
        }

        public static void Dispose()
        {
            if (Instance != null)
            {
                DataCenter.Instance.Remove("JALVEDOR.SharedData.LoadingSharedData");
                Instance = null;
            }
        }

        public void AddAssetToLoading(LoadingAssetType pType)
        {
            loadingData.AddItem(pType);
            loadingDataContainer.NotifyChange();
        }

        public void RemoveAssetFromLoading(LoadingAssetType pType)
        {
            loadingData.RemoveItem(pType);
            loadingDataContainer.NotifyChange();
        }

        /// <summary>
        /// Returns false until SetAllInfoReceived has been called and
        /// AreNonLoadingCalculationComplete is true. It then checks every LoadingAssetType value,
        /// and any type whose current count is below its max count keeps loading open. Example: 3
        /// of 5 for one type gives false; once every type reaches its max, the result is true.
        /// </summary>
        public bool IsLoadingDone()
        {
            if (!this.IsAllInfoReceived || !this.AreNonLoadingCalculationComplete)
            {
                return false;
            }
            
            foreach (LoadingAssetType type in Enum.GetValues(typeof(LoadingAssetType)))
            {
                int currentAssetCount = loadingDataContainer.Data.GetCount(type);
                int maxCountAsset = loadingDataContainer.Data.GetMaxCount(type);

                if (currentAssetCount < maxCountAsset)
                {
                    return false;
                }
            }
            return true;
        }

        public void SetAllInfoReceived()
        {
            IsAllInfoReceived = true;
            loadingDataContainer.NotifyChange();
        }
    }
}
