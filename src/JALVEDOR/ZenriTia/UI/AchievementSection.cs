/*
 * Fills the achievements window with one AchievementItem per visible achievement, plus a header
 * that gives stars earned out of stars possible. On setup it subscribes to the shared achievement
 * data and rebuilds the rows and header on every change, reusing item instances by index. The
 * scroll view stays hidden until the window's show animation ends and is hidden again when the
 * hide animation ends. OpenWindow pushes the window by its scene name.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public class AchievementSection : Subsection
    {
        private const string WINDOW_SCENE_NAME = "Achievements";

        public GameObject AchievementItemPrefab;
        public UIScrollView ItemScrollPanel;
        public UIGrid ItemRoot;

        public UILabel CompletedLabel;

        private DataContainer<AchievementSharedData> achievementDataContainer;

        private List<AchievementItem> itemList = new List<AchievementItem>();

        private int achievementStarCount;
        private int achievementMaxStarCount;

        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            achievementDataContainer = DataCenter.Instance.GetData<AchievementSharedData>("JALVEDOR.SharedData.AchievementSharedData.Data");
            // Subscribing first and then calling the handler directly fills the list with the
            // current data instead of waiting for the next change.
            achievementDataContainer.OnDataChanged += AchievementDataChangeHandler;
            AchievementDataChangeHandler(achievementDataContainer.Data);
            NGUITools.SetActive(ItemScrollPanel.gameObject, false);
            base.SetupDialog(parameters, onSetupDone);
        }

        private void AchievementDataChangeHandler(AchievementSharedData pNewData)
        {
            List<int> visibleAchievementList = GameData.Instance.AchievementData.GetVisibleList();
            achievementStarCount = 0;
            // Every visible achievement counts for three stars, so 10 visible achievements give 30
            // possible.
            achievementMaxStarCount = visibleAchievementList.Count * 3;// 3 stars for each achivement type

            UIUtil.TrimList(itemList, visibleAchievementList.Count);

            for (int i = 0; i < visibleAchievementList.Count; i++)
            {
                AchievementProgressData data = pNewData.GetAchievementInfo(visibleAchievementList[i]);

                // Achievements with no progress data get no row update and add no stars, but they
                // still count toward the maximum.
                if (data == null)
                {
                    continue;
                }


                SetAchievementItem(visibleAchievementList[i], data.Level, data.progressAmount, data.isGained, data.isCompleted, itemList, i, ItemRoot.gameObject, AchievementItemPrefab);
                // Uses the same star rule as AchievementItem: level 3 gained adds 3, and level 3
                // not gained adds 2.
                achievementStarCount += data.isGained ? data.Level : data.Level - 1;
            }

            SetTitle();

            ItemRoot.Reposition();
        }

        protected override void SetTitle()
        {
            mSectionWindow.SetTitle(TextHelper.GetText(34009));
            // The prefix is wrapped in an NGUI color tag. The star counts come from the most
            // recent data change.
            CompletedLabel.text = "[FFA50F]" + TextHelper.GetText(34010) + "[-] " + TextHelper.GetFormattedText(1829, achievementStarCount, achievementMaxStarCount);
        }

        public static void OpenWindow()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), dictionary);
        }

        protected override void ShowAnimationFinished()
        {
            NGUITools.SetActive(ItemScrollPanel.gameObject, true);
        }

        protected override void HideAnimationFinished()
        {
            NGUITools.SetActive(ItemScrollPanel.gameObject, false);
        }

        private void SetAchievementItem(int pID, int pLevel, uint pProgressNum, bool pIsGain, bool pIsComplete, List<AchievementItem> pList, int pIndex, GameObject itemRoot, GameObject prefab)
        {
            AchievementItem item = UIUtil.GetItem(pList, pIndex, itemRoot, prefab);
            item.SetData(pID, pLevel, pProgressNum, pIsGain, pIsComplete);
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps the container from calling this handler after the section is
            // destroyed.
            achievementDataContainer.OnDataChanged -= AchievementDataChangeHandler;
        }
    }    
}
