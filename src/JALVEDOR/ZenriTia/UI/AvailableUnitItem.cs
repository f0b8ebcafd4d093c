/*
 * Shows one unit the player can hire or has not unlocked yet, and turns taps and held presses into
 * actions. setData must run first: it loads the soldier's data and the camp's creating-soldier
 * data, sets up the icon, cost and lock visuals, and picks the click callback. That callback is
 * hiring when the level is above zero and a training-center redirect otherwise. While the item is
 * held, Update repeats OnItemBodyClick on a fixed real-time interval, and a drag, a release or a
 * failed hire clears the held flag to stop the repeats. Hires are requested through notifications,
 * and during the tutorial a tap advances the tutorial instead.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class AvailableUnitItem : MonoBehaviour
    {
        private delegate void BodyClickCallback();

        public UISprite UnitIcon;
        public UILabel CostLabel;
        public UISprite CostIcon;
        public UILabel StarLabel;
        public UILabel LockLabel;
        public GameObject StarSprite;

        // Change these to define spawning rate for units
        private float spawnTickTime = 0.5f;

        private int armyCampID;
        private int armyCampMaxCapacity;
        private int soldierID;
        private int level;
        private int cost;
        private Data.SoldierData soldierData;
        /// <summary>
        /// True when the level passed to setData is above zero; a level of 0 marks a soldier that
        /// is not yet available.
        /// </summary>
        private bool isUnlocked;

        /// <summary>
        /// Whether the player is continuously holding this item
        /// </summary>
        private bool isPressed;
        /// <summary>
        /// Timestamp of when we spawn a new unit
        /// </summary>
        private float lastSpawnTime;

        /// <summary>
        /// Chosen in setData, HireSoldier when unlocked and RedirectToTrainingCenter when locked;
        /// OnItemBodyClick does nothing until setData has set it.
        /// </summary>
        private BodyClickCallback bodyClickCallback;

        public TutorialStepItem TutorialItem;

        /// <summary>
        /// Read once in setData and kept; IsCapacityForNewRecruit counts its queued units against
        /// the camp's maximum.
        /// </summary>
        private SharedData.ArmyCampSharedData campDataContainerCreating;

        private GameObject screenRoot;

        private void Update()
        {
            if (this.isPressed)
            {
                // realtimeSinceStartup ignores time scale. Because OnPress stamps the press time,
                // the first repeat fires one spawnTickTime after the press and then again every
                // interval.
                if (UnityEngine.Time.realtimeSinceStartup >= this.lastSpawnTime + this.spawnTickTime)
                {
                    this.OnItemBodyClick();
                    this.lastSpawnTime = UnityEngine.Time.realtimeSinceStartup;
                }
            }
        }

        public void setData(int pSoldierID, int pLevel, int pArmyCampID, int pArmyCampMaxCapacity, GameObject pScreenRoot)
        {
            this.armyCampID = pArmyCampID;
            this.armyCampMaxCapacity = pArmyCampMaxCapacity;

            this.soldierID = pSoldierID;
            this.level = pLevel;

            this.soldierData = Data.GameData.Instance.SoldierData.GetSoldierData(this.soldierID);
            this.isUnlocked = this.level > 0;

            this.screenRoot = pScreenRoot;

            this.campDataContainerCreating = JALVEDOR.DC.DataCenter.Instance.GetData<SharedData.ArmyCampSharedData>(SharedData.ArmyCampSharedData.GetCreatingSoldierSharedDataId(this.armyCampID)).Data;

            // A locked item has level 0, so the index clamps to 0 and the icon comes from the
            // first level entry; a level past the table, such as 5 with three entries, uses index
            // 2.
            int index = Mathf.Clamp(this.level - 1, 0, this.soldierData.LevelData.Length - 1);
            Data.SoldierLevelData currentLevelData = Data.GameData.Instance.SoldierData.GetSoldierLevelData(this.soldierID, index);

            this.UnitIcon.spriteName = currentLevelData.Icon_s;
            this.UnitIcon.MakePixelPerfect();

            // Soldier 1 is the one item tied to step 3 of the HIRE tutorial; every other item
            // clears its guide step.
            if (this.soldierID == 1)
            {
                this.TutorialItem.SetGuideStep(Tutorial.TutorialManager.GameTutorial.HIRE, 3);
            }
            else
            {
                this.TutorialItem.SetGuideStep(Tutorial.TutorialManager.GameTutorial.NONE, 0);
            }

            NGUITools.SetActive(this.LockLabel.gameObject, !this.isUnlocked);
            NGUITools.SetActive(this.CostLabel.gameObject, this.isUnlocked);
            NGUITools.SetActive(this.CostIcon.gameObject, this.isUnlocked);

            if (this.isUnlocked)
            {
                Data.SoldierLevelData data = this.soldierData.LevelData[this.level - 1];

                this.UnitIcon.IsGrayscaled = false;

                this.LockLabel.text = string.Empty;
                // BuildCrystal is truncated to an int and shown with group separators, so 1500
                // becomes "1,500" under an English culture.
                this.cost = (int)data.BuildCrystal;
                this.CostLabel.text = this.cost.ToString("N0");

                this.StarLabel.text = this.level.ToString();     // for now this controls the level

                NGUITools.SetActive(this.StarSprite, true);

                // The "0_" prefix for unlocked items, "1_" for locked ones and a two-digit id
                // (soldier 7 becomes "0_07") mean that, ordered by name, unlocked units come first
                // in id order.
                base.name = "0_" + this.soldierID.ToString("D2");

                this.bodyClickCallback = new BodyClickCallback(HireSoldier);
            }
            else
            {
                this.UnitIcon.IsGrayscaled = true;

                this.LockLabel.text = TextHelper.GetText(1845);

                // Locked items show the cost from the first level entry.
                Data.SoldierLevelData data = this.soldierData.LevelData[0];
                this.cost = (int)data.BuildCrystal;
                this.CostLabel.text = this.cost.ToString("N0");

                base.name = "1_" + this.soldierID.ToString("D2");

                this.StarLabel.text = string.Empty;
                NGUITools.SetActive(this.StarSprite, false);

                this.bodyClickCallback = new BodyClickCallback(RedirectToTrainingCenter);
            }
        }

        private void OnDrag(Vector2 pDelta)
        {
            // A drag ends any repeat hiring that the press started.
            this.isPressed = false;
        }

        public void OnPress(bool pIsPressed)
        {
            this.isPressed = pIsPressed;
            // Resetting the stamp on both press and release makes the next repeat wait a full
            // interval.
            this.lastSpawnTime = UnityEngine.Time.realtimeSinceStartup;
        }

        public void OnItemBodyClick()
        {
            if (this.bodyClickCallback != null)
            {
                this.bodyClickCallback();
            }
        }

        /// <summary>
        /// Handles the hiring of soldiers
        /// </summary>
        private void HireSoldier()
        {
            // Do not allow hire during tutorial
            if (!Tutorial.TutorialManager.Instance.IsTutorialInProgress())
            {
                // Only units still being created are counted against capacity here, not completed
                // ones.
                bool hasEnoughRoom = this.IsCapacityForNewRecruit(this.soldierID);

                if (hasEnoughRoom)
                {
                    if (JALVEDOR.UI.UIUtil.getPlayerMana() >= cost)
                    {
                        NC.NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", this.armyCampID, this.soldierID);
                    }
                    else
                    {
                        int playerCrytals = JALVEDOR.UI.UIUtil.getPlayerMana();
                        // Example: a cost of 1000 with 600 mana gives a shortfall of 400, which is
                        // handed to the gem-hire window.
                        int gemCost = cost - playerCrytals;
                        CostPromptPopup.OpenHireWithGemsWindow(this.armyCampID, this.soldierID, gemCost);
                        // Clearing the held flag stops Update from reopening the prompt every
                        // interval.
                        this.isPressed = false;
                    }
                }
                else
                {
                    Data.TextDataEntry dataEntry = Data.GameData.Instance.Textdata.GetTextEntry(34160);                                           //You lack space to train this unit.
                    OverScreenText.Push(dataEntry.Text, OverScreenText.Intention.Error);
                    this.isPressed = false;
                }
            }
            else
            {
                // While the tutorial runs, a tap queues the starting unit set (TutorialManager) and
                // advances the HIRE step to HIRE2 instead of hiring one unit.
                this.isPressed = false;
                NC.NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_QUEUE_STARTING_UNIT_SET", this.armyCampID);

                // Now that we have selected the unit, move us to the HIRE2 step in the tutorial
                NC.NotificationCenter.Instance.Notify<Tutorial.TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", Tutorial.TutorialManager.GameTutorial.HIRE);
                NC.NotificationCenter.Instance.Notify<Tutorial.TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_START_STEP", Tutorial.TutorialManager.GameTutorial.HIRE2);

                // Creates the guide for step 3 of HIRE2 under the screen root passed to setData.
                TutorialUICollector.Create(Tutorial.TutorialManager.GameTutorial.HIRE2, 3, this.screenRoot);
            }
        }

        private bool IsCapacityForNewRecruit(int soldierId)
        {
            int creationSpace = HireUnitSection.GetQueueSpaceUsed(this.campDataContainerCreating);
            int newUnitSize = HireUnitSection.GetUnitSize(soldierId);
            int totalPlannedCapacity = creationSpace + newUnitSize;
            // Example: 20 space already queued plus a unit of size 5 against a maximum of 25 gives
            // 25, which still fits; a unit of size 6 would not.
            bool newRecruitFits = totalPlannedCapacity <= this.armyCampMaxCapacity;
            return newRecruitFits;
        }

        private void RedirectToTrainingCenter()
        {
            // Clearing the held flag means the redirect prompt opens once rather than every
            // interval.
            this.isPressed = false;

            PromptPopup.OpenRedirectToTrainingCenterWindow();
        }

        /// <summary>
        /// Bring up the soldier info window for the soldier that this panel represents
        /// </summary>
        public void OnInfoButtonClick()
        {
            // Do not draw a window during the tutorial
            if (!Tutorial.TutorialManager.Instance.IsTutorialInProgress())
            {
                // A locked item passes level 0 here.
                UnitInfoSection.OpenInfoWindow(soldierID, (int)this.level);
            }
        }
    }
}
