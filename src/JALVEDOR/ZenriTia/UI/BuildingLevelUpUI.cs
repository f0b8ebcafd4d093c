/*
 * Fills a building's level-up panel for level mLevel + 1. If the upgrade conditions hold, it shows
 * the cost icon, the amount (tinted red when unaffordable) and the duration. For building id 1 it
 * also lists what the next level adds. Otherwise it hides the panel and shows which building is
 * required. SetData must run before OnLevelUpButtonPress, because it caches the cost, time,
 * shortfall and player data that the button reads. The button either notifies the building manager
 * directly or opens a cost prompt, whose confirm callback sends the same notification with gem
 * payment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
    public class BuildingLevelUpUI : MonoBehaviour
    {
        private const string MONEY_ICON_NAME = "icon_cash";
        private const string BOOZE_ICON_NAME = "icon_booze";

        #region REFERENCES
        public GameObject LevelUpRoot;
        public UILabel NeedsDependancyLabel;
        public UISprite ResourceIcon;
        public UILabel TimeLabel;
        public UILabel AmountLabel;

        public UIScrollView ItemDragPanel;
        public UIGrid itemRoot;
        public GameObject AvailableBuildingItemPrefab;

        public UILabel ExtraTitle;
        public UISprite ExtraSprite;
        public UILabel ExtraContents;
        #endregion

        #region LOCAL VARIABLES
        private int mSequenceID;
        private int mBuildingID;
        private int mLevel;

        private List<AvailableBuildingItem> BuildingItemList = new List<AvailableBuildingItem>();

        /// <summary>
        /// Set only in SetData against the player data of that moment; later player data changes
        /// replace playerData but do not recompute this or currencyNeeded.
        /// </summary>
        private bool hasEnoughResource = false;
        private BuildingUpgradeCost.CurrencyType resourceType;

        private DataContainer<PlayerData> playerDataContainer;
        private PlayerData playerData;

        /// <summary>
        /// Zero means the upgrade needs no time, which lets it proceed even when every worker is
        /// busy.
        /// </summary>
        private int timeNeeded = 0;
        private BuildingUpgradeCost upgradeInfo;
        private int currencyNeeded;
        #endregion

        public void SetData(int pSequenceID, int pBuildingID, int pLevel)
        {
            mSequenceID = pSequenceID;
            mBuildingID = pBuildingID;
            mLevel = pLevel;

            // Checks the conditions for the next level, not the current one.
            bool showRoot = UIUtil.CheckBuildingUpgradeConditions(mBuildingID, mLevel + 1);

            if (showRoot)
            {
                NGUITools.SetActive(LevelUpRoot, true);
                NGUITools.SetActive(NeedsDependancyLabel.gameObject, false);

                GeneralBuildingLevelData baseLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(mBuildingID, mLevel + 1);

                resourceType = baseLevelData.UpgradeCost.Currency;
                if (resourceType == BuildingUpgradeCost.CurrencyType.Gold)
                {
                    ResourceIcon.spriteName = MONEY_ICON_NAME;
                    // MakePixelPerfect sizes the widget to the sprite, then the scale shrinks it;
                    // gold and the other currency use different factors.
                    ResourceIcon.MakePixelPerfect();
                    ResourceIcon.transform.localScale = new Vector3(0.55f, 0.55f, 0.55f);
                }
                else
                {
                    ResourceIcon.spriteName = BOOZE_ICON_NAME;
                    ResourceIcon.MakePixelPerfect();
                    ResourceIcon.transform.localScale = new Vector3(0.715f, 0.715f, 0.715f);
                }

                timeNeeded = (int)baseLevelData.UpgradeTime;

                upgradeInfo = baseLevelData.UpgradeCost;
                // "N0" adds group separators and drops decimals, so 12500 shows as "12,500" in an
                // English culture.
                AmountLabel.text = upgradeInfo.Amount.ToString("N0");
                TimeLabel.text = UIUtil.GetTimeString(timeNeeded);

                // Fetched and subscribed only once even though SetData can be called repeatedly,
                // which avoids stacking duplicate handlers.
                if (playerDataContainer == null)
                {
                    playerDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData> ("JALVEDOR.SharedData.PlayerData");
                    playerDataContainer.OnDataChanged += PlayerDataChangedHandler;

                    playerData = playerDataContainer.Data;
                }

                if (upgradeInfo.Currency == BuildingUpgradeCost.CurrencyType.Gold)
                {
                    // Example: Gold 800 against an amount of 1000 gives false and currencyNeeded
                    // 200. When affordable, currencyNeeded is zero or negative, and no prompt that
                    // takes it is opened.
                    hasEnoughResource = playerData.Gold >= (int)upgradeInfo.Amount;
                    currencyNeeded = (int)upgradeInfo.Amount - playerData.Gold;
                }
                else
                {
                    // Any currency other than gold is compared against Mana.
                    hasEnoughResource = playerData.Mana >= (int)upgradeInfo.Amount;
                    currencyNeeded = (int)upgradeInfo.Amount - playerData.Mana;
                }

                if(!hasEnoughResource)
                {
                    // NGUI colour markup: the amount turns FF6666 and "[-]" restores the previous
                    // colour.
                    AmountLabel.text = "[FF6666]" + AmountLabel.text + "[-]";
                }


                //Check Extra Contents for TownHall
                if (pBuildingID == 1)
                {
                    // Receives the current level; the town hall helper compares it with the next
                    // level to find what gets unlocked.
                    InitTownHallExtra(pLevel);
                }
                else
                {
                    ClearExtra();
                }
            }
            else
            {
                // Dependency branch: the required building and level come from the next level's
                // upgrade condition.
                GeneralBuildingLevelData baseLevelData = GameData.Instance.BuildingData.GetBuildingLevelData(mBuildingID, mLevel + 1);
                BaseBuildingData requiredBuilding = GameData.Instance.BuildingData.GetBaseBuildingDataById(baseLevelData.UpgradeCondition.BuildingId);

                // Text 1608 is formatted with the condition's level plus one and the required
                // building's localized name.
                NeedsDependancyLabel.text = TextHelper.GetFormattedText(1608, (baseLevelData.UpgradeCondition.BuildingLevel + 1), TextHelper.GetText(requiredBuilding.NameId));

                ClearExtra();

                NGUITools.SetActive(LevelUpRoot, false);
                NGUITools.SetActive(NeedsDependancyLabel.gameObject, true);
            }
        }

        /// <summary>
        /// Keeps the cached reference current for the worker checks in OnLevelUpButtonPress.
        /// </summary>
        private void PlayerDataChangedHandler(PlayerData pPlayerData)
        {
            playerData = pPlayerData;
        }

        /// <summary>
        /// With a free worker or an instant upgrade, it either upgrades directly or prompts for
        /// missing resources. With no free worker and a timed upgrade, it prompts for resources
        /// plus builders, or for builders alone when resources suffice.
        /// </summary>
        public void OnLevelUpButtonPress()
        {
            if (playerData.WorkersUsed < playerData.WorkersMax || timeNeeded == 0)
            {
                if (hasEnoughResource)
                {
                    BuildingManagerNotification.TransactionInfo tInfo = new BuildingManagerNotification.TransactionInfo();
                    tInfo.buildingId = mSequenceID;
                    tInfo.useGems = false;
                    // Sends the building's sequence id (the placed instance), not mBuildingID, the
                    // building type.
                    NotificationCenter.Instance.Notify<BuildingManagerNotification.TransactionInfo>("JALVEDOR.NC.Manager.Building.DO_UPGRADE_BUILDING", tInfo);

                    // Only the direct path closes the dialog; the prompt paths leave it open
                    // behind the popup.
                    WindowManager.Instance.PopDialog();
                }
                else
                {
                    // The context string is built from the building type and the current level.
                    string context = UIUtil.GetBuildingUpgradeContextString(mBuildingID, mLevel);
                    CostPromptPopup.OpenBuildNeedResourcesWindow(
                        mSequenceID,
                        currencyNeeded,
                        upgradeInfo.Currency,
                        OnLevelUpWithGems,
                        true,
                        PlayerManagerNotification.ProductPurchasedWithGold.BuildingUpgradeCost,
                        context);
                }
            }
            else
            {
                string context = UIUtil.GetBuildingUpgradeContextString(mBuildingID, mLevel);
                if (!hasEnoughResource)
                {
                    if (playerData.WorkersUsed >= playerData.WorkersMax && timeNeeded > 0)
                    {
                        // Both resources and a worker are missing, so a single prompt covers the
                        // combined cost.
                        CostPromptPopup.OpenBuildNeedResourcesAndBuilders(
                            mSequenceID,
                            currencyNeeded,
                            upgradeInfo.Currency,
                            OnLevelUpWithGems,
                            true,
                            PlayerManagerNotification.ProductPurchasedWithGold.BuildingUpgradeCost,
                            context);
                    }
                    else
                    {
                        CostPromptPopup.OpenBuildNeedResourcesWindow(
                            mSequenceID,
                            currencyNeeded,
                            upgradeInfo.Currency,
                            OnLevelUpWithGems,
                            true,
                            PlayerManagerNotification.ProductPurchasedWithGold.BuildingUpgradeCost,
                            context);
                    }
                }
                else if (playerData.WorkersUsed >= playerData.WorkersMax && timeNeeded > 0)
                {
                    // Only workers or time are lacking, so it passes the timer product type
                    // instead of the cost type and sends no currency amount.
                    CostPromptPopup.OpenBuildNeedBuildersWindow(
                        mSequenceID,
                        OnLevelUpWithGems,
                        true,
                        PlayerManagerNotification.ProductPurchasedWithGold.BuildingUpgradeTimer,
                        context);
                }
            }
        }

        /// <summary>
        /// Confirm callback for every cost prompt. The id it receives becomes the building id, and
        /// useGems is set; otherwise it is the same notification as the direct path.
        /// </summary>
        void OnLevelUpWithGems(int id)
        {
            BuildingManagerNotification.TransactionInfo tInfo = new BuildingManagerNotification.TransactionInfo();
            tInfo.buildingId = id;
            tInfo.useGems = true;
            NotificationCenter.Instance.Notify<BuildingManagerNotification.TransactionInfo>("JALVEDOR.NC.Manager.Building.DO_UPGRADE_BUILDING", tInfo);
        }

        #region TOWN HALL EXTRA CONTENTS

        /// <summary>
        /// Looks up the town hall's current and next level data by mLevel. For each newly available
        /// building it shows the increase in allowed quantity; for example, 2 allowed now and 4
        /// next gives 2.
        /// </summary>
        private void InitTownHallExtra(int pLevel)
        {
            BuildingData<TownHallBuildingLevelData> townHallBD = GameData.Instance.BuildingData.GetTownHallData();

            TownHallBuildingLevelData previousLevelData = townHallBD.Levels[mLevel];
            TownHallBuildingLevelData nextLevelData = townHallBD.Levels[mLevel + 1];

            List<int> newBuildingList = GameData.Instance.BuildingData.GetNewBuildingsListForNextTownHallLevel(pLevel);
            UIUtil.TrimList<AvailableBuildingItem>(BuildingItemList, newBuildingList.Count);

            ExtraTitle.text = TextHelper.GetText(1866);
            ExtraContents.text = string.Empty;

            AvailableBuildingItem buildingItem;
            string buildingName;

            // One pluralized trap label stands in for all traps, so several traps add a single
            // entry.
            string trapIDText = TextHelper.GetPluralText(10023, 2);
            bool firstTrapFound = false;
            string trapText = string.Empty;

            for (int i = 0; i < newBuildingList.Count; i++)
            {
                buildingName = TextHelper.GetText(GameData.Instance.BuildingData.GetBaseBuildingDataById(newBuildingList[i]).NameId);

                buildingItem = UIUtil.GetItem<AvailableBuildingItem>(BuildingItemList, i, itemRoot.gameObject, AvailableBuildingItemPrefab);
                buildingItem.SetData(newBuildingList[i], nextLevelData.GetBuildingQuantity(newBuildingList[i]) - previousLevelData.GetBuildingQuantity(newBuildingList[i]));

                if (BuildingDataBag.IsTrap(newBuildingList[i]))
                {
                    if (!firstTrapFound)
                    {
                        // Only the first trap appends the label; later traps are skipped.
                        trapText += ", " + trapIDText;
                    }
                    firstTrapFound = true;
                }
                else
                {
                    // Each entry is prefixed with ", ". For example, a building, a trap, another
                    // trap and a building give ", A, Traps, B".
                    trapText = trapText + ", " + buildingName;
                }
            }

            if (!string.IsNullOrEmpty(trapText))
            {
                // Drops the leading ", ", turning ", A, Traps, B" into "A, Traps, B".
                trapText = trapText.Substring(2);
            }

            ExtraContents.text = trapText;

            // The extra section shows only when the next town hall level adds at least one
            // building.
            UIUtil.SetActive(ExtraTitle.gameObject, newBuildingList.Count > 0);
            UIUtil.SetActive(ExtraSprite.gameObject, newBuildingList.Count > 0);
            UIUtil.SetActive(ExtraContents.gameObject, newBuildingList.Count > 0);

            itemRoot.Reposition();
        }

        /// <summary>
        /// Hides the extra section; used for non-town-hall buildings and for the dependency view.
        /// </summary>
        private void ClearExtra()
        {
            UIUtil.TrimList<AvailableBuildingItem>(BuildingItemList, 0);

            UIUtil.SetActive(ExtraTitle.gameObject, false);
            UIUtil.SetActive(ExtraSprite.gameObject, false);
            UIUtil.SetActive(ExtraContents.gameObject, false);
        }

        #endregion

        void OnDestroy()
        {
            //do nothing
        }
    }

}
