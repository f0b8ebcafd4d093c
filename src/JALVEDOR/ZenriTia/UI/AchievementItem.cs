/*
 * Shows one achievement row. SetData looks up the achievement's static data by ID, names the row
 * object, lights the stars and fills the description, the progress bar and either the claim button
 * or the completed marker. Star glow effects are added once per item, on its first SetData. A
 * static list shared by every item records the IDs whose claim button was pressed, so rows rebuilt
 * later are named as if already collected. Destroying any item clears that list.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class AchievementItem : MonoBehaviour
    {
        public UISprite Icon;
        public GameObject[] Stars;
        public UILabel InfoLabel;
        public UILabel ProgressLabel;
        public UIProgressBar ProgressBar;
        public GameObject CompleteObject;
        public GameObject GainButtonRoot;
        public UILabel CostLabel;
        public UISprite CurrencySprite;
        public UISprite ButtonActiveSprite;
        public BoxCollider ButtonCollider;

        private int achievementID;


        [SerializeField]
        private GameObject[] UIFXStarGlowRoots;

        [SerializeField]
        private GameObject UIFXStarGlowPrefab;

        private bool hasUIFXs;

        private static List<int> previousCollectedIDs;

        public void SetData(int pAchievementID, int pLevel, uint pProgressAmount, bool isGain, bool isComplete)
        {
            if (previousCollectedIDs == null)
            {
                previousCollectedIDs = new List<int>();
            }

            // The flag keeps repeated SetData calls from adding more glow children under each
            // root.
            if (!hasUIFXs)
            {
                foreach (GameObject starRoot in UIFXStarGlowRoots)
                {
                    NGUITools.AddChild(starRoot, UIFXStarGlowPrefab);
                }

                hasUIFXs = true;
            }


            achievementID = pAchievementID;

            BaseAchievementData baseData = GameData.Instance.AchievementData.GetAchievementData(pAchievementID);

            // For ID 7 the name starts with "007_", followed by the localized achievement name.
            this.name = pAchievementID.ToString("D3") + "_" + TextHelper.GetDescription(baseData.NameId);
            // The "0_" prefix goes to levels that are complete but not yet gained, and to IDs
            // pressed in this session's list; every other row gets "1_".
            this.name = (!isGain && isComplete) || previousCollectedIDs.Contains(achievementID) ? "0_" + this.name : "1_" + this.name;

            Icon.spriteName = baseData.ImageIcon;

            // A level that is not yet gained counts one star less: level 2 not gained lights one
            // star, and level 2 gained lights two.
            int starLevel = isGain ? pLevel : pLevel - 1;

            for (int i = 0; i < Stars.Length; i++)
            {
                NGUITools.SetActive(Stars[i], i < starLevel);
            }

            // Building achievements measure progress against the level's build level, and every
            // other type uses the level's achieved value. In both branches the claim button shows
            // only while the level is not yet gained.
            if (baseData.Type == BaseAchievementData.AchievementType.BUILDING)
            {
                BuildingAchievementLevelData data = (BuildingAchievementLevelData)GameData.Instance.AchievementData.GetBuildingAchievementLevelData(baseData, pLevel);
                InfoLabel.text = GameData.Instance.Textdata.GetTextEntry(data.TextId).Text;

                SetProgressBar(pProgressAmount, data.BuildLevel);

                if (isGain)
                {
                    HideGainButton();
                }
                else
                {
                    SetGainButton(data.Reward.Amount, isComplete);
                }
            }
            else
            {
                ValueAchievementLevelData data = (ValueAchievementLevelData)GameData.Instance.AchievementData.GetValueAchievementLevelData(baseData, pLevel);
                InfoLabel.text = GameData.Instance.Textdata.GetTextEntry(data.TextId).Text;
                SetProgressBar(pProgressAmount, data.AchievedValue);

                if (isGain)
                {
                    HideGainButton();
                }
                else
                {
                    SetGainButton(data.Reward.Amount, isComplete);
                }
            }
        }

        /// <summary>
        /// Keeps the value at most max and max at least 1. For example, 150 of 100 shows a full bar
        /// labelled 100 over 100, and a max of 0 is treated as 1.
        /// </summary>
        public void SetProgressBar(uint pNumber, int pMax)
        {
            // Prevent zero-division exception
            pMax = Mathf.Max(1, pMax);

            // Prevent weird UI display
            pNumber = (uint)Mathf.Min(pNumber, pMax);

            float percent = (float)pNumber / pMax;

            ProgressBar.value = percent;
            ProgressLabel.text = TextHelper.GetDividedText(pNumber.ToString("N0"), pMax.ToString("N0"));
        }

        public void SetGainButton(int pCost, bool isActive)
        {
            NGUITools.SetActive(GainButtonRoot, true);
            NGUITools.SetActive(CompleteObject, false);

            // An inactive button is grayed out and its collider is disabled, so it cannot be
            // pressed.
            CurrencySprite.IsGrayscaled = ButtonActiveSprite.IsGrayscaled = !isActive;
            ButtonCollider.enabled = isActive;
            // N0 adds digit grouping for the current culture, e.g. 1500 becomes 1,500.
            CostLabel.text = pCost.ToString("N0"); ;
        }

        public void HideGainButton()
        {
            NGUITools.SetActive(GainButtonRoot, false);
            NGUITools.SetActive(CompleteObject, true);
        }

        public void OnGainButtonPress()
        {
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", achievementID);
            // Recording the ID lets later SetData calls give this row the "0_" prefix, even before
            // the shared data reports it as gained.
            previousCollectedIDs.Add(achievementID);
        }

        private void OnDestroy()
        {
            // The list is static, so this clears the record for every item; the next SetData
            // creates a fresh list.
            previousCollectedIDs = null;
        }
    }
}
