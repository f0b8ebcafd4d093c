/*
 * Runs the hire window for one army camp: it lists the hireable units, shows the creation queue
 * and reports space used against the camp's capacity. OpenWindow pushes the dialog with the camp
 * id and level. SetupDialog reads them back, looks up the capacity for that level and subscribes
 * to the camp's completed and creating containers and to the training-center container. Each camp
 * change recomputes space, whether the first queued unit fits and the total queue time, then
 * refreshes the status display, the queue items and the space label. Each training change
 * refreshes the available unit items, and OnDestroy removes the three subscriptions.
 */
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;
using JALVEDOR.DC;

namespace JALVEDOR.ZenriTia.UI
{
    public class HireUnitSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "HireUnit";
        private const string PARAM_BUILDING_ID = "__building_id__";
        private const string PARAM_BUILDING_LEVEL = "__building_level__";

        public UIScrollView QueueItemDraggablePanel;
        public UIGrid QueueItemRoot;
        public QueuedUnitItem QueuedUnitPrefab;

        public UIScrollView AvailableItemDraggablePanel;
        public UIGrid AvailableItemRoot;
        public AvailableUnitItem[] AvailableUnitItemArray;

        public HireQueueStatusDisplay QueueStatusDisplay;

        public UILabel spaceLabel;

        private int armyCampID;
        private int armyCampLevel;

        private int armyCampSpaceUsed;
        private int armyCampQueueSpaceUsed;
        private int armyCampMaxCapacity;

        /// <summary>
        /// Both camp containers feed CampDataChangeHandler, which works on whichever data object it
        /// is given.
        /// </summary>
        private DataContainer<ArmyCampSharedData> campDataContainerComplete;
        private DataContainer<ArmyCampSharedData> campDataContainerCreating;
        private ArmyCampSharedData campData;

        private DataContainer<TrainingCenterSharedData> trainingDataContainer;
        private TrainingCenterSharedData trainingData;

        /// <summary>
        /// Queue item views are kept in the same order as the creating-soldier list, so they can be
        /// reused instead of rebuilt.
        /// </summary>
        private List<QueuedUnitItem> unitQueue = new List<QueuedUnitItem>();

        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            this.armyCampID = (int)parameters[PARAM_BUILDING_ID];
            this.armyCampLevel = (int)parameters[PARAM_BUILDING_LEVEL];

            BuildingData<BarrackBuildingLevelData> barrackBuildingData = Data.GameData.Instance.BuildingData.GetBarrackData();
            // The camp level indexes the barrack level table directly.
            BarrackBuildingLevelData currentBarrackLevelData = barrackBuildingData.Levels[this.armyCampLevel];
            this.armyCampMaxCapacity = currentBarrackLevelData.SoldiersTotalNumber;

            this.campDataContainerComplete = JALVEDOR.DC.DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(this.armyCampID));
            this.campDataContainerCreating = JALVEDOR.DC.DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(this.armyCampID));
            this.campDataContainerComplete.OnDataChanged += this.CampDataChangeHandler;
            this.campDataContainerCreating.OnDataChanged += this.CampDataChangeHandler;
            // Running the handler once fills the queue, status display and space label before any
            // change arrives.
            this.CampDataChangeHandler(this.campDataContainerComplete.Data);

            this.trainingDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data");
            this.trainingData = this.trainingDataContainer.Data;
            this.trainingDataContainer.OnDataChanged += this.TrainingDataChangeHandler;
            this.TrainingDataChangeHandler(this.trainingData);

            // Both scroll panels stay hidden until ShowAnimationFinished enables them.
            NGUITools.SetActive(AvailableItemDraggablePanel.gameObject, false);
            NGUITools.SetActive(QueueItemDraggablePanel.gameObject, false);

            base.SetupDialog(parameters, onSetupDone);
        }

        public static void OpenWindow(int pBuildingID, int pLevel)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param[PARAM_BUILDING_ID] = pBuildingID;
            param[PARAM_BUILDING_LEVEL] = pLevel;

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), param);
        }

        protected override void ShowAnimationFinished()
        {
            NGUITools.SetActive(AvailableItemDraggablePanel.gameObject, true);
            NGUITools.SetActive(QueueItemDraggablePanel.gameObject, true);
        }

        protected override void HideAnimationFinished()
        {
            NGUITools.SetActive(AvailableItemDraggablePanel.gameObject, false);
            NGUITools.SetActive(QueueItemDraggablePanel.gameObject, false);
        }

        private void CampDataChangeHandler(ArmyCampSharedData pCampData)
        {
            this.campData = pCampData;
            this.armyCampSpaceUsed = GetSpaceUsed(this.campData);
            this.armyCampQueueSpaceUsed = GetQueueSpaceUsed(this.campData);
            bool canFitNext = this.GetCanFitNext(pCampData, this.armyCampMaxCapacity);
            int queueTime = GetQueueTime(this.campData, canFitNext);

            // Unlike GetCanFitNext, this counts the whole queue: 30 completed plus 15 queued
            // against 50 is under the maximum, while 30 plus 25 is not.
            bool isUnderMax = this.armyCampSpaceUsed + this.armyCampQueueSpaceUsed <= this.armyCampMaxCapacity;
            this.QueueStatusDisplay.SetTime(queueTime, this.armyCampID, isUnderMax, canFitNext, this.armyCampLevel);
            // Only the first queued entry may run its countdown, and only when it fits.
            this.BuildQueue(campData.GetCreatingSoldiers(), GetCanFitNext(pCampData, this.armyCampMaxCapacity));

            SetTitle();
        }

        private void TrainingDataChangeHandler(TrainingCenterSharedData pTrainingData)
        {
            this.trainingData = pTrainingData;

            int count = 0;
            foreach (SoldierData soldierData in GameData.Instance.SoldierData.SoldierData)
            {
                // Slots are filled in soldier-data order; soldiers beyond the slot count are
                // skipped, and any slot not reached keeps its earlier data.
                if (count < this.AvailableUnitItemArray.Length)
                {
                    if (this.trainingData.IsSoldierAvailable(soldierData.Id))
                    {
                        // An available soldier gets its training level plus one, so training level
                        // 0 shows as level 1 and unlocks the item; an unavailable one gets 0,
                        // which locks it.
                        this.AvailableUnitItemArray[count].setData(soldierData.Id, this.trainingData.GetLevelForSoldier(soldierData.Id) + 1, this.armyCampID, this.armyCampMaxCapacity, this.animatedRoot);
                    }
                    else
                    {
                        this.AvailableUnitItemArray[count].setData(soldierData.Id, 0, this.armyCampID, this.armyCampMaxCapacity, this.animatedRoot);
                    }
                }
                ++count;
            }

            this.AvailableItemRoot.repositionNow = true;
            this.AvailableItemRoot.Reposition();

            Vector3 curPosition = this.AvailableItemDraggablePanel.transform.localPosition;
            // Moving by the negated local position brings the list back to its start.
            this.AvailableItemDraggablePanel.MoveRelative(new Vector3(-curPosition.x, -curPosition.y, 0));
        }

        private void BuildQueue(IList<ArmyCampSharedData.SoldierCreating> pQueue, bool pCanFitNext)
        {
            // Surplus views are destroyed from the end, then the list is trimmed to match and the
            // panel scrolled back to its start.
            if (this.unitQueue.Count > pQueue.Count)
            {
                for (int i = this.unitQueue.Count - 1; i >= pQueue.Count; --i)
                {
                    NGUITools.Destroy(this.unitQueue[i].gameObject);
                }
                this.unitQueue.RemoveRange(pQueue.Count, this.unitQueue.Count - pQueue.Count);

                Vector3 curPosition = this.QueueItemDraggablePanel.transform.localPosition;
                this.QueueItemDraggablePanel.MoveRelative(new Vector3(-curPosition.x, -curPosition.y, 0));
            }

            // Existing views are reused and given the entry at the same index.
            for (int i = 0; i < this.unitQueue.Count && i < pQueue.Count; ++i)
            {
                this.unitQueue[i].SetData(pQueue[i], this.armyCampID, i == 0 && pCanFitNext);
            }

            if (this.unitQueue.Count < pQueue.Count)
            {
                while (this.unitQueue.Count < pQueue.Count)
                {
                    QueuedUnitItem item = NGUITools.AddChild(this.QueueItemRoot.gameObject, this.QueuedUnitPrefab.gameObject).GetComponent<QueuedUnitItem>();
                    // New views are named by their index with two digits, such as "03".
                    item.name = this.unitQueue.Count.ToString("D2");
                    item.SetData(pQueue[this.unitQueue.Count], this.armyCampID, this.unitQueue.Count == 0 && pCanFitNext);
                    this.unitQueue.Add(item);
                }
            }

            this.QueueItemRoot.Reposition();
        }

        protected override void SetTitle()
        {
            // Example: 30 completed plus 10 queued with a capacity of 50 shows "40/50".
            this.spaceLabel.text = (this.armyCampSpaceUsed + this.armyCampQueueSpaceUsed) + "/" + this.armyCampMaxCapacity;

            if (mSectionWindow != null)
            {
                mSectionWindow.SetTitle(TextHelper.GetText(60018));
            }
        }

        /// <summary>
        /// Space taken by one unit of the soldier; this is public and static, and AvailableUnitItem
        /// uses it for its own capacity check.
        /// </summary>
        public static int GetUnitSize(int pID)
        {
            SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pID);
            return soldierData.Space;
        }

        private int GetUnitTime(int pID)
        {
            SoldierData soldierData = GameData.Instance.SoldierData.GetSoldierData(pID);
            // Always uses the first level's build time, whatever the soldier's level.
            return (int)soldierData.LevelData[0].BuildTime;
        }

        public static int GetSpaceUsed(ArmyCampSharedData pCampData)
        {
            int usedSpace = 0;

            foreach (ArmyCampSharedData.SoldierCompleted soldierCompleted in pCampData.GetCompletedSoldiers())
            {
                usedSpace += GetUnitSize(soldierCompleted.SoldierId) * soldierCompleted.Quantity;
            }

            return usedSpace;
        }

        public static int GetQueueSpaceUsed(ArmyCampSharedData pCampData)
        {
            int usedSpace = 0;

            foreach (ArmyCampSharedData.SoldierCreating soldierCreating in pCampData.GetCreatingSoldiers())
            {
                usedSpace += GetUnitSize(soldierCreating.SoldierId) * soldierCreating.Quantity;
            }

            return usedSpace;
        }

        private bool GetCanFitNext(ArmyCampSharedData pCampData, int pMaxCapacity)
        {
            // Counts completed units plus only one unit of the first queued entry, not its full
            // quantity: 45 completed with a first unit of size 5 still fits a capacity of 50.
            int usedSpace = GetSpaceUsed(pCampData);
            int currentSpace = 0;
            IList<ArmyCampSharedData.SoldierCreating> creating = pCampData.GetCreatingSoldiers();
            if (creating != null && creating.Count > 0)
            {
                currentSpace = GetUnitSize(creating[0].SoldierId);
            }
            return usedSpace + currentSpace <= pMaxCapacity;
        }

        private int GetQueueTime(ArmyCampSharedData pCampData, bool pCanFitNext)
        {
            int time = 0;
            IList<ArmyCampSharedData.SoldierCreating> creating = pCampData.GetCreatingSoldiers();

            foreach (ArmyCampSharedData.SoldierCreating soldierCreating in creating)
            {
                time += GetUnitTime(soldierCreating.SoldierId) * soldierCreating.Quantity;
            }

            if (creating.Count > 0 && pCanFitNext)
            {
                // When the first unit is counting down, one of its base build times is replaced by
                // the seconds left: entries of 60s×2 and 30s×1 total 150, and with 20s left on the
                // first this becomes 150 − 60 + 20 = 110.
                time = time - GetUnitTime(creating[0].SoldierId) + (creating[0].NextCreationTime - Time.GetCurrentTimeStampSec());
            }

            return time;
        }

        /// <summary>
        /// Removes the handlers added in SetupDialog so the shared containers stop calling into
        /// this destroyed section.
        /// </summary>
        void OnDestroy()
        {
            this.campDataContainerComplete.OnDataChanged -= this.CampDataChangeHandler;
            this.campDataContainerCreating.OnDataChanged -= this.CampDataChangeHandler;
            this.trainingDataContainer.OnDataChanged -= this.TrainingDataChangeHandler;
        }
    }
}
