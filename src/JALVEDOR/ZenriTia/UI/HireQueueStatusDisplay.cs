/*
 * Shows the remaining hire-queue time and its gem price, and offers either a speed-up or an
 * explanation when the camp is full. SetTime turns a duration into an absolute end timestamp, and
 * Update then recomputes the remaining seconds each frame. It only does this while the first
 * queued unit fits, and when the time reaches zero the display hides itself.
 */
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class HireQueueStatusDisplay : MonoBehaviour
    {
        private const int MESSAGE_INDEX_FOR_HIRE = 53;
        private const int MESSAGE_INDEX_FOR_UPGRADE_ARMY_CAMPS_FOR_MORE_CAPACITY = 121;
        private const int MESSAGE_INDEX_FOR_MAX_CAPACITY_NO_MORE_UPGRADES_AVAILABLE = 122;

        public UILabel TimeLabel;
        public UILabel CostLabel;
        public GameObject ActiveButton;

        /// <summary>
        /// Absolute end time in seconds on the JALVEDOR.Time clock, so each frame only has to
        /// subtract the current stamp.
        /// </summary>
        private int endTimeStamp;
        private int armyCampID;
        private int armyCampLevel;
        private bool isUnderMax;
        private bool canFitNext;

        private void Update()
        {
            if (this.canFitNext)
            {
                int currentTime = this.getCurrentTime();

                if (currentTime > 0)
                {
                    this.setDisplay(currentTime);
                }
                else
                {
                    NGUITools.SetActive(gameObject, false);
                }
            }
        }

        /// <summary>
        /// This overload also stores the camp id and level that OnFinishQueue needs, then delegates
        /// to the shorter overload.
        /// </summary>
        public void SetTime(int pTime, int pArmyCampID, bool pIsUnderMax, bool pCanFitNext, int pArmyCampLevel)
        {
            this.armyCampID = pArmyCampID;
            this.armyCampLevel = pArmyCampLevel;

            this.SetTime(pTime, pIsUnderMax, pCanFitNext);
        }

        public void SetTime(int pTime, bool pIsUnderMax, bool pCanFitNext)
        {
            this.endTimeStamp = JALVEDOR.Time.GetCurrentTimeStampSec() + pTime;

            this.setDisplay(pTime);

            this.isUnderMax = pIsUnderMax;

            // A queue time of zero or less hides the whole display.
            NGUITools.SetActive(gameObject, (pTime > 0));

            // The finish button turns gray when completed plus queued space exceeds the camp
            // maximum.
            this.ActiveButton.GetComponent<UISprite>().IsGrayscaled = !this.isUnderMax;

            this.canFitNext = pCanFitNext;
        }

        private void setDisplay(int pTime)
        {
            this.TimeLabel.text = JALVEDOR.UI.UIUtil.GetTimeString(pTime);
            this.CostLabel.text = JALVEDOR.UI.UIUtil.ConvertSoldierTimeToGems(pTime).ToString("N0");
        }

        private int getCurrentTime()
        {
            int currentTime = this.endTimeStamp - JALVEDOR.Time.GetCurrentTimeStampSec();
            // Clamped at zero so a passed end time never shows a negative time or cost.
            currentTime = Mathf.Max(0, currentTime);
            return currentTime;
        }

        /// <summary>
        /// Finish the current creation time of the army
        /// </summary>
        public void OnFinishQueue()
        {
            if (this.isUnderMax)
            {
                // The gem price is recomputed from the seconds left at click time, not taken from
                // the value last shown.
                CostPromptPopup.OpenSpeedUpHireWindow(this.armyCampID, JALVEDOR.UI.UIUtil.ConvertSoldierTimeToGems(this.getCurrentTime()));
            }
            else
            {
                Data.BuildingData<Data.BarrackBuildingLevelData> barrackBuildingData = Data.GameData.Instance.BuildingData.GetBarrackData();
                // The camp is at its top level when its level equals the last index of the barrack
                // level table, and this picks which of the two capacity messages is shown.
                bool isArmyCampMaxLevel = this.armyCampLevel == (barrackBuildingData.Levels.Length - 1);
                int messageIndex = (isArmyCampMaxLevel) ? MESSAGE_INDEX_FOR_MAX_CAPACITY_NO_MORE_UPGRADES_AVAILABLE : MESSAGE_INDEX_FOR_UPGRADE_ARMY_CAMPS_FOR_MORE_CAPACITY;
                InfoPopup.OpenWindow(TextHelper.GetText(MESSAGE_INDEX_FOR_HIRE), TextHelper.GetText(messageIndex));
            }
        }
    }
}
