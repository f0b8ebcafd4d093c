/*
 * Runs a Unity dialog for the two HBG modes, TurfTactics and BigBadBosses. It has a selection page
 * with a countdown cell for each mode, and a contents page with a tier grid, tier records and
 * trophies, and a ranking tab listing waves with their best times. OpenWindow packs mode, tab, top
 * unlocked tier and ranking choice into a parameter dictionary, and SetupDialog unpacks it through
 * ParseParameters. Changes to the shared HBGData container arrive through OnHBGDataGetChanged,
 * which handles the update type it finds and then resets it to NONE. On destroy the countdowns and
 * a frame timestamp are saved so the next open can deduct the time that passed. Static fields keep
 * mode, tab and ranking choices while the player views another base, so OnWindowRestored can
 * reopen the window in that state.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using UnityEngine;
using JALVEDOR.ZenriTia.HBG;

namespace JALVEDOR.ZenriTia.UI
{
    /// <summary>
    /// Every refresh reads HBGData through GetHBGData, so the grid and the labels always show the
    /// data container's current values and keep no copy of their own.
    /// </summary>
    public class HBGSection : Subsection
    {
        /// <summary>
        /// The stored* statics keep the dialog state that StoreCurrentState saves before leaving to
        /// view a player base. They outlive this instance, so the static OnWindowRestored can
        /// reopen the window after the instance is gone.
        /// </summary>
        private static JALVEDOR.ZenriTia.SharedData.HBGMode storedMode = JALVEDOR.ZenriTia.SharedData.HBGMode.NONE;
        private static HBGSection.CustomTab storedTab = HBGSection.CustomTab.NONE;
        private static JALVEDOR.ZenriTia.SharedData.HBGRanking storedRankingMode = JALVEDOR.ZenriTia.SharedData.HBGRanking.NONE;
        /// <summary>
        /// When this is not NONE, SetupDialog skips the passed parameters and opens straight into
        /// that mode's contents page.
        /// </summary>
        private static JALVEDOR.ZenriTia.SharedData.HBGMode directlyEnterMode = JALVEDOR.ZenriTia.SharedData.HBGMode.NONE;
        /// <summary>
        /// Text ID that GetText resolves for the error shown by OnChallenge when no battle chances
        /// are left.
        /// </summary>
        private const int NO_BATTLE_CHANCES_LEFT_ID = 60321;
        /// <summary>
        /// Text ID that GetText resolves for the error shown when the player's Might is below the
        /// first BigBadBosses tier's NeedPower.
        /// </summary>
        private const int UNLOCK_BIG_BAD_BOSSES_MODE_ID = 2566;
        /// <summary>
        /// Vertical distance that AutoScroll moves the tier panel for each full grid line above the
        /// selected tier.
        /// </summary>
        private const int SCORLL_LINE_MOVEMENT = 65;
        /// <summary>
        /// A mode with more tiers than this turns on AutoScroll. With 10 or fewer tiers the panel
        /// stays at its original position.
        /// </summary>
        private const int TIER_DISPLAY_MAX_COUNT = 10;
        /// <summary>
        /// Sprite names that GetTierStatusIcon returns: the finish icon for completed tiers and the
        /// plain icon for the rest.
        /// </summary>
        private const string DISABLE_ICON = "BBB_Level_Icon";
        private const string ENABLE_ICON = "BBB_Level_Finish_Icon";
        /// <summary>
        /// Scene name handed to WindowSceneLoader when the dialog is pushed.
        /// </summary>
        private const string WINDOW_SCENE_NAME = "HereBeGangsters";
        /// <summary>
        /// Dictionary keys written by GetParameters and read by ParseParameters. Both sides must
        /// use the same key and value type, since ParseParameters unboxes each value as an int.
        /// </summary>
        private const string PARAM_MODE = "__param_mode__";
        private const string PARAM_TAB = "__param_tab__";
        private const string PARAM_CHALLENGE = "__param_challenge__";
        private const string PARAM_RANKING_MODE = "__param_ranking_mode__";
        private const string PARAM_RANKING_WAVE = "__param_ranking_wave__";

        public GameObject SelectionModesRoot;
        public GameObject SelectionContentsRoot;
        public GameObject TurfTacticsRoot;
        public GameObject BigBadBossesRoot;
        /// <summary>
        /// Indexed by the integer value of HBGMode in GetUIReference, so the array order must
        /// follow the enum's order.
        /// </summary>
        public HBGUIReference [] UIReferences;

        public UITabController MainTabController;
        public UILabel SelectedTierTime;
        public UILabel NextGoal;
        /// <summary>
        /// Countdown cells on the selection page, one per mode. Their remaining seconds seed the
        /// contents-page cell and are saved into HBGData on destroy.
        /// </summary>
        public AttemptRemainingCell turfTacticsAttemptRemainingInSelectionPage;
        public AttemptRemainingCell bigBadBossesAttemptRemainingInSelectionPage;
        public AttemptRemainingCell attemptRemainingInContentsPage;
        public TrophyItem CurrentTrophy;
        public UITabController RankingTabController;
        public HBGRankingItem RankingItemPrefab;
        public HBGTierItem WaveItemPrefab;
        public UIGrid RankingGridPanel;
        public UIGrid WaveGridPanel;
        public UILabel SelectedWaveTime;
        public HBGRankingUserInfo RankingUserInfo;

        /// <summary>
        /// Current mode and tab of this instance. Only OnHBGModeChanged and OnMainTabPress change
        /// them.
        /// </summary>
        private JALVEDOR.ZenriTia.SharedData.HBGMode hbgMode = JALVEDOR.ZenriTia.SharedData.HBGMode.NONE;
        private HBGSection.CustomTab currentTab = HBGSection.CustomTab.NONE;

        /// <summary>
        /// Pools of spawned grid items: tiers of the current mode, waves for the ranking tab, and
        /// ranking rows.
        /// </summary>
        private UIObjectCache<HBGTierItem> tierItemCache;
        private UIObjectCache<HBGTierItem> waveItemCache;
        private UIObjectCache<HBGRankingItem> rankingItemCache;

        private HBGTierItem selectedTierItem;
        private HBGTierItem selectedWaveItem;
        /// <summary>
        /// Zero-based position of the selected tier in tierItemCache. Drives highlighting, story,
        /// records and scroll position.
        /// </summary>
        private int selectedMainTierIndex;
        /// <summary>
        /// The selected tier's ID, its index plus 1. OnChallenge passes it to the battle context,
        /// and it is only updated when the index is in range.
        /// </summary>
        private int selectedMainTierID;
        /// <summary>
        /// Flat position of the selected wave across all tiers' waves. It is used directly for
        /// GetWaveRecord and mapped to a wave ID before a rank request.
        /// </summary>
        private int selectedRankingWaveIndex;
        private HBGRankingItem selectedRankingItem;
        private JALVEDOR.ZenriTia.SharedData.HBGRanking rankingMode;

        private JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.HBGData> hbgDataContainer;
        private JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.PlayerData> playerDataContainer;

        private HBGSection.CustomPage currentPage;

        private static int storedRankingWaveIndex;
        /// <summary>
        /// Frame-start time taken when the dialog was last destroyed. ProcessPassedTime subtracts
        /// it from the current time to get the seconds spent closed.
        /// </summary>
        private static float exitTimeStamp;
        /// <summary>
        /// Never written in this class, so it holds CustomPage's zero value, SELECTION.
        /// </summary>
        private static CustomPage firstPage;

        /// <summary>
        /// Opens with every choice set to NONE and wave 0, so ParseParameters gets an undefined tab
        /// and top-tier index 0.
        /// </summary>
        public static void OpenWindow() {
            OpenWindow(JALVEDOR.ZenriTia.SharedData.HBGMode.NONE, HBGSection.CustomTab.NONE,
                       JALVEDOR.ZenriTia.SharedData.HBGRanking.NONE, 0);
        }

        /// <summary>
        /// Builds the parameter dictionary and pushes the dialog scene as a dialog. The window
        /// manager later hands the dictionary to SetupDialog.
        /// </summary>
        public static void OpenWindow(JALVEDOR.ZenriTia.SharedData.HBGMode pMode,
                                      HBGSection.CustomTab pTab,
                                      JALVEDOR.ZenriTia.SharedData.HBGRanking pRankingMode,
                                      int pRankingWave) {
            Dictionary<string, object> parameters = GetParameters(pMode, pTab, pRankingMode, pRankingWave);
            JALVEDOR.UI.IWindowLoader loader = JALVEDOR.UI.WindowSceneLoader.Loader(WINDOW_SCENE_NAME);
            JALVEDOR.UI.WindowManager.Instance.PushDialog(loader, parameters);
        }

        /// <summary>
        /// The mode is stored as a boxed enum and the tab as an int. The challenge entry is the
        /// zero-based index of the highest enterable tier for pMode, so ParseParameters can
        /// preselect it on the main screen.
        /// </summary>
        private static Dictionary<string, object> GetParameters(JALVEDOR.ZenriTia.SharedData.HBGMode pMode,
                                                                HBGSection.CustomTab pTab,
                                                                JALVEDOR.ZenriTia.SharedData.HBGRanking pRankingMode,
                                                                int pRankingWave) {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[PARAM_MODE] = pMode;
            parameters[PARAM_TAB] = (int)pTab;

            // TopTierUnLockedID returns 0 when the complete info is null, so a mode without data
            // still preselects the first tier.
            int topTierID = TopTierUnLockedID(GetHBGData().GetCompleteInfo(pMode));
            parameters[PARAM_CHALLENGE] = topTierID;

            parameters[PARAM_RANKING_MODE] = pRankingMode;
            parameters[PARAM_RANKING_WAVE] = pRankingWave;
            return parameters;
        }

        /// <summary>
        /// The order matters here. The caches must exist before any handler that spawns items runs,
        /// and the data handler is called once at once so a pending update type is applied and
        /// cleared.
        /// </summary>
        public override void SetupDialog(Dictionary<string, object> pParameters, Action pOnSetupDone) {
            tierItemCache = new UIObjectCache<HBGTierItem>();
            waveItemCache = new UIObjectCache<HBGTierItem>();
            rankingItemCache = new UIObjectCache<HBGRankingItem>();

            hbgDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<HBGData>("JALVEDOR.SharedData.HBGData");
            // Removing before adding keeps the handler from being subscribed twice if this
            // instance is set up again.
            hbgDataContainer.OnDataChanged -= OnHBGDataGetChanged;
            hbgDataContainer.OnDataChanged += OnHBGDataGetChanged;
            // Runs the handler on the data as it is now. Any pending Attempt, Clearance or Ranking
            // update is drawn here, then reset to NONE.
            OnHBGDataGetChanged(hbgDataContainer.Data);

            playerDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

            if (MainTabController != null) {
                // Appends this dialog's handlers to the tab controllers' click delegates.
                // OnDestroy removes them again.
                MainTabController.OnTabClick = (UITabController.IntDelegate)Delegate.Combine(MainTabController.OnTabClick, new UITabController.IntDelegate(OnMainTabPress));
            }
            if (RankingTabController != null) {
                RankingTabController.OnTabClick = (UITabController.IntDelegate)Delegate.Combine(RankingTabController.OnTabClick, new UITabController.IntDelegate(OnRankingTabPress));
            }

            if (directlyEnterMode == JALVEDOR.ZenriTia.SharedData.HBGMode.NONE) {
                ParseParameters(pParameters);
            }
            else {
                OnSelectMode(directlyEnterMode);
            }

            // Hooks grid-reposition callbacks for both modes' tier grids, so each layout pass
            // re-centres the selected tier through AutoScroll.
            OnUIReferenceInit(JALVEDOR.ZenriTia.SharedData.HBGMode.TurfTactics);
            OnUIReferenceInit(JALVEDOR.ZenriTia.SharedData.HBGMode.BigBadBosses);

            // When the page is still firstPage, the countdowns are brought forward by the time
            // spent closed and then redrawn from HBGData. OnSelectMode has already moved the page
            // to CONTENTS, so it skips this step.
            if (currentPage == firstPage) {
                ProcessPassedTime();
                UpdateAttemptInfo(firstPage, GetHBGData());
            }

            // Replaces rather than appends this delegate, so each setup leaves exactly one
            // view-player handler.
            RankingUserInfo.OnViewPlayerBase = new HBGRankingUserInfo.UserInfoDelegate(OnViewClick);

            SetTitle();
            base.SetupDialog(pParameters, pOnSetupDone);
        }

        /// <summary>
        /// Applies a parameter set in order: the mode first, because the tab handlers build items
        /// for hbgMode, then the ranking choices that the RANKING branch reads, then the tab.
        /// </summary>
        private void ParseParameters(Dictionary<string, object> pParameters) {
            // Unboxing to int works for the boxed HBGMode because it is an int-based enum.
            JALVEDOR.ZenriTia.SharedData.HBGMode mode = (JALVEDOR.ZenriTia.SharedData.HBGMode) ((int)pParameters[PARAM_MODE]);
            OnHBGModeChanged(mode);

            int tab = (int)pParameters[PARAM_TAB];
            rankingMode = (JALVEDOR.ZenriTia.SharedData.HBGRanking) ((int)pParameters[PARAM_RANKING_MODE]);
            selectedRankingWaveIndex = (int)pParameters[PARAM_RANKING_WAVE];

            // Each tab contents can be set before MainTabController.SetTab()
            MainTabController.SetTab(tab);
            // currentTab is only written in OnMainTabPress. This switch therefore sees the new tab
            // only when SetTab has routed the click to that handler; otherwise it uses the earlier
            // value.
            switch (currentTab) {
                case HBGSection.CustomTab.MAIN_SCREEN:
                    int challenge = (int)pParameters[PARAM_CHALLENGE];
                    // The challenge value is a tier index from TopTierUnLockedID, so it selects
                    // the highest enterable tier and scrolls to it.
                    OnMainTierPress(challenge);
                    break;
                case HBGSection.CustomTab.RANKING:
                    // Selecting the ranking sub-tab goes through OnRankingTabPress, which may send
                    // a rank request for the stored wave.
                    RankingTabController.SetTab((int)rankingMode);
                    break;
            }
        }

        /// <summary>
        /// Removing before combining means repeated setups still leave a single reposition callback
        /// on the grid.
        /// </summary>
        private void OnUIReferenceInit(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            HBGUIReference uiReference = GetUIReference(pMode);
            if (uiReference != null) {
                uiReference.TierGridPanel.onReposition = (UIGrid.OnReposition)Delegate.Remove(uiReference.TierGridPanel.onReposition, new UIGrid.OnReposition(OnTierGridRepositionFinished));
                uiReference.TierGridPanel.onReposition = (UIGrid.OnReposition)Delegate.Combine(uiReference.TierGridPanel.onReposition, new UIGrid.OnReposition(OnTierGridRepositionFinished));
            }
        }

        /// <summary>
        /// Deducts the time since the last close from both modes' saved refresh times. Before any
        /// close has stamped exitTimeStamp it is 0, so the whole frame time counts as passed.
        /// </summary>
        private void ProcessPassedTime() {
            float startTimeOfThisFrame = Time.GetTimeAtStartOfCurrentFrame();

            float passedTime = 0f;
            // If the clock is not past the stamp, nothing is deducted and the saved times stay as
            // they were.
            if (startTimeOfThisFrame > exitTimeStamp) {
                passedTime = startTimeOfThisFrame - exitTimeStamp;

                ProcessPassedTime(JALVEDOR.ZenriTia.SharedData.HBGMode.TurfTactics, passedTime);
                ProcessPassedTime(JALVEDOR.ZenriTia.SharedData.HBGMode.BigBadBosses, passedTime);
            }
        }

        /// <summary>
        /// Clamps at zero instead of wrapping the uint. For example, a refresh time of 300 with
        /// 120.7 seconds passed truncates to 120 and saves 180. With 400 seconds passed it saves 0.
        /// </summary>
        private void ProcessPassedTime(JALVEDOR.ZenriTia.SharedData.HBGMode pMode, float pPassedTime) {
            uint refreshTime = GetHBGData().GetRefreshTime(pMode);
            uint savedTime = 0;
            if (refreshTime > pPassedTime) {
                savedTime = refreshTime - (uint)pPassedTime;
            }
            SaveRefreshTime(pMode, savedTime);
        }

        /// <summary>
        /// Reverses every subscription made in SetupDialog and clears the item pools. It then saves
        /// the countdowns and the exit time that the next ProcessPassedTime relies on.
        /// </summary>
        private void OnDestroy() {
            OnUIReferenceDestroy(JALVEDOR.ZenriTia.SharedData.HBGMode.TurfTactics);
            OnUIReferenceDestroy(JALVEDOR.ZenriTia.SharedData.HBGMode.BigBadBosses);

            hbgDataContainer.OnDataChanged -= OnHBGDataGetChanged;
            if (MainTabController != null) {
                MainTabController.OnTabClick = (UITabController.IntDelegate)Delegate.Remove(MainTabController.OnTabClick, new UITabController.IntDelegate(OnMainTabPress));
            }
            if (RankingTabController != null) {
                RankingTabController.OnTabClick = (UITabController.IntDelegate)Delegate.Remove(RankingTabController.OnTabClick, new UITabController.IntDelegate(OnRankingTabPress));
            }
            tierItemCache.Clear();
            waveItemCache.Clear();
            rankingItemCache.Clear();

            UpdateAttemptRemainingSeconds();
        }

        private void OnUIReferenceDestroy(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            HBGUIReference uiReference = GetUIReference(pMode);
            if (uiReference != null) {
                uiReference.TierGridPanel.onReposition = (UIGrid.OnReposition)Delegate.Remove(uiReference.TierGridPanel.onReposition, new UIGrid.OnReposition(OnTierGridRepositionFinished));
            }
        }

        /// <summary>
        /// Copies each selection-page countdown into HBGData before stamping the exit time, so the
        /// saved seconds and the timestamp describe the same moment.
        /// </summary>
        private void UpdateAttemptRemainingSeconds() {
            SaveRemainingSecondsInSelectionPage(JALVEDOR.ZenriTia.SharedData.HBGMode.TurfTactics);
            SaveRemainingSecondsInSelectionPage(JALVEDOR.ZenriTia.SharedData.HBGMode.BigBadBosses);

            exitTimeStamp = Time.GetTimeAtStartOfCurrentFrame();
        }

        /// <summary>
        /// Skips saving when no HBGData is loaded. A mode without a selection cell saves 0.
        /// </summary>
        private void SaveRemainingSecondsInSelectionPage(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            if (GetHBGData() != null) {
                uint remainingSeconds = GetRemainingSecondsInSelectionPage(pMode);
                SaveRefreshTime(pMode, remainingSeconds);
            }
        }

        private void SaveRefreshTime(JALVEDOR.ZenriTia.SharedData.HBGMode pMode, uint pRefreshTime) {
            // HBGData keys refresh times by the mode's byte value.
            GetHBGData().SetRefreshTime((byte) pMode, pRefreshTime);
        }

        /// <summary>
        /// Returns the mode that is not pMode, and NONE for any other input.
        /// </summary>
        private JALVEDOR.ZenriTia.SharedData.HBGMode GetDeactivatedMode(JALVEDOR.ZenriTia.SharedData.HBGMode pCurrentMode) {
            JALVEDOR.ZenriTia.SharedData.HBGMode deactivatedMode = JALVEDOR.ZenriTia.SharedData.HBGMode.NONE;

            if (pCurrentMode == HBGMode.TurfTactics) {
                deactivatedMode = HBGMode.BigBadBosses;
            }
            else if (pCurrentMode == HBGMode.BigBadBosses) {
                deactivatedMode = HBGMode.TurfTactics;
            }
            return deactivatedMode;
        }

        /// <summary>
        /// Handles a main-tab click by storing the tab and rebuilding only that tab's content.
        /// </summary>
        private void OnMainTabPress(int pTabIndex) {
            HBGSection.CustomTab tab = CustomTab.NONE;
            try {
                // Enum.ToObject does not check that the number is a defined member. An index such
                // as 2 becomes currentTab as it is and matches neither case below.
                tab = (HBGSection.CustomTab)Enum.ToObject(typeof(HBGSection.CustomTab), pTabIndex);
                currentTab = tab;
            } catch (ArgumentException) {
            }

            switch (tab) {
                case HBGSection.CustomTab.MAIN_SCREEN:
                    // Rebuilds the tier items first, because the layout, lock, completion and
                    // selection steps that follow walk tierItemCache.
                    UpdateTierName(hbgMode);
                    UpdateTierItemLayout(hbgMode);
                    UpdateTierLockInfo(GetHBGData().GetCompleteInfo(hbgMode), GetHBGData().GetTopBattleID(hbgMode));
                    UpdateTierCompleteInfo(GetHBGData().GetCompleteInfo(hbgMode), GetHBGData().GetTopBattleID(hbgMode));

                    // Re-highlights the stored tier index on the freshly spawned items, since
                    // rebuilding replaces the objects the old highlight referred to.
                    UpdateCurrentSelectTier(selectedMainTierIndex);
                    UpdateAttemptInfo(CustomPage.CONTENTS, GetHBGData());

                    // Best records are only requested for modes that show trophies.
                    if (IsTrophyAvailable(hbgMode)) {
                        NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.HBGContex.REQUEST_BEST_RECORDS");
                    }
                    break;

                case HBGSection.CustomTab.RANKING:
                    // Builds the wave list before RequestRanking, because the request maps the
                    // selected wave index through waveItemCache.
                    UdateWaveName();
                    RequestRanking();
                    UpdateCurrentSelectWave(selectedRankingWaveIndex);
                    UpdateSelectedWaveRecord(selectedRankingWaveIndex);
                    break;
            }
        }

        /// <summary>
        /// Fills the tier grid for pMode with one item per configured tier. Items are named tier00,
        /// tier01 and so on, and their ID is index plus 1, so index 0 is tier 1.
        /// </summary>
        private void UpdateTierName(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            HBGUIReference uiReferences = GetUIReference(hbgMode);
            GameObject itemPrefab = null;
            if (uiReferences != null) {
                itemPrefab = uiReferences.TierItemPrefab.gameObject;
            }

            // The UI reference comes from hbgMode but the tier count and names come from pMode.
            // OnMainTabPress passes hbgMode for both.
            int tierCount = GetSettingData(pMode).GetTierCount();
            tierItemCache.Initialize(uiReferences.TierGridPanel.gameObject, itemPrefab, tierCount);

            int id = 0;
            int item_index = 0;
            while (item_index < tierCount) {
                HBGTierItem item = tierItemCache.SpawnObject(itemPrefab, "tier" + (item_index).ToString("D2"), item_index);
                id = item_index + 1;
                item.ID = id;
                item.ItemIndex = item_index;
                item.SetTierName(GetTierName(pMode, id));
                item.SetTierImage(GetSettingData(pMode).GetTierImage(id));
                // Removing the handler before adding it keeps a reused pooled item from firing
                // OnMainTierPress twice per click.
                item.OnClick = (HBGTierItem.VoidDelegate)Delegate.Remove(item.OnClick, new HBGTierItem.VoidDelegate(OnMainTierPress));
                item.OnClick = (HBGTierItem.VoidDelegate)Delegate.Combine(item.OnClick, new HBGTierItem.VoidDelegate(OnMainTierPress));
                item_index++;
            }
        }

        /// <summary>
        /// A tier click is forwarded by index, so clicks and programmatic selection share one path.
        /// </summary>
        private void OnMainTierPress(HBGTierItem pTierItem) {
            OnMainTierPress(pTierItem.ItemIndex);
        }

        /// <summary>
        /// The index is always stored, but the tier ID only changes for a valid index. An
        /// out-of-range value still clears the highlight in UpdateCurrentSelectTier and leaves the
        /// labels unchanged.
        /// </summary>
        private void OnMainTierPress(int pIndex) {
            selectedMainTierIndex = pIndex;
            if (pIndex >= 0 && pIndex < tierItemCache.GetCount()) {
                selectedMainTierID = tierItemCache.GetObject(selectedMainTierIndex).ID;
            }

            UpdateCurrentSelectTier(selectedMainTierIndex);
            UpdateSelectedStory(selectedMainTierIndex);
            UpdateSelectedTierRecord(GetHBGData().GetClearanceInfo(), selectedMainTierIndex);
        }

        /// <summary>
        /// Shows or hides each tier item's trophy depending on whether pMode has trophies.
        /// </summary>
        private void UpdateTierItemLayout(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            for (int i = 0; i < tierItemCache.GetCount(); i++) {
                HBGTierItem item = tierItemCache.GetObject(i);
                if (item.Trophy != null) {
                    item.Trophy.gameObject.SetActive(IsTrophyAvailable(pMode));
                }
            }
        }

        /// <summary>
        /// For example, 12 tiers is above the limit of 10, so AutoScroll moves the panel; 10 tiers
        /// leaves it where it is.
        /// </summary>
        private bool IsEnableTierDragFunction(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            return GetSettingData(pMode).GetTierCount() > TIER_DISPLAY_MAX_COUNT;
        }

        /// <summary>
        /// Story lookups use the 1-based tier level. A story ID of -1 means the tier has no story
        /// and clears the label.
        /// </summary>
        private void UpdateSelectedStory(int pIndex) {
            int tierLevel = pIndex + 1;
            int storyID = GetSettingData(hbgMode).GetStoryID(tierLevel);
            string storyText = string.Empty;
            if (storyID != -1) {
                storyText = GetText(storyID);
            }
            HBGUIReference uiReference = GetUIReference(hbgMode);
            if (uiReference != null) {
                uiReference.Story.text = storyText;
            }
        }

        /// <summary>
        /// Maps a mode to its UI reference by enum value. NONE or any value outside the array gives
        /// null, which every caller except UpdateTierName checks.
        /// </summary>
        private HBGUIReference GetUIReference(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            int index = (int) pMode;
            HBGUIReference uiReference = null;
            if (index >= 0 && index < UIReferences.Length) {
                uiReference = UIReferences[index];
            }
            return uiReference;
        }

        /// <summary>
        /// Indexes clearance info by tier index and does nothing when the index is out of range.
        /// When NextTrophyTime is 0 the goal label is cleared, and otherwise it shows the goal text
        /// above the time; for example, 95 seconds reads 00:01:35.
        /// </summary>
        private void UpdateSelectedTierRecord(List<JALVEDOR.ZenriTia.SharedData.ClearanceInfo> pClearanceInfos, int pIndex) {
            if (pIndex >= 0 && pIndex < pClearanceInfos.Count) {
                JALVEDOR.ZenriTia.SharedData.ClearanceInfo info = pClearanceInfos [pIndex];
                CurrentTrophy.SetIcon(info.CurrentTrophyIcon);
                SelectedTierTime.text = GetLongTimeString(info.BestRecord);

                string nextGoalText = string.Empty;
                if (info.NextTrophyTime > 0) {
                    nextGoalText = GetText(info.NextGoalDescriptionID) + "\n" + GetLongTimeString(info.NextTrophyTime);
                }
                NextGoal.text = nextGoalText;
            }
        }

        /// <summary>
        /// Deselects the previous item before checking the new index, so an invalid index leaves no
        /// tier highlighted.
        /// </summary>
        private void UpdateCurrentSelectTier(int pIndex) {
            if (selectedTierItem != null) {
                selectedTierItem.Deselect();
            }
            if (pIndex >= 0 && pIndex < tierItemCache.GetCount()) {
                HBGTierItem item = tierItemCache.GetObject(pIndex);
                item.Select();
                selectedTierItem = item;
            }
        }

        /// <summary>
        /// Same highlighting rule as for tiers, applied to the wave grid.
        /// </summary>
        private void UpdateCurrentSelectWave(int pIndex) {
            if (selectedWaveItem != null) {
                selectedWaveItem.Deselect();
            }

            if (pIndex >= 0 && pIndex < waveItemCache.GetCount()) {
                HBGTierItem item = waveItemCache.GetObject(pIndex);
                item.Select();
                selectedWaveItem = item;
            }
        }

        /// <summary>
        /// Lists every wave of every DefensiveBattleData tier in one flat grid. The item index
        /// counts up across tiers, the ID is the wave's own ID, and the label is the tier name plus
        /// the 1-based level within that tier.
        /// </summary>
        private void UdateWaveName() {
            GameObject itemPrefab = WaveItemPrefab.gameObject;
            waveItemCache.Initialize(WaveGridPanel.gameObject, itemPrefab,
                                     GameData.Instance.DefensiveBattleData.GetWaveCount());

            int id = 0;
            int level = 0;
            foreach (DefensiveBattleDataItem tierData in GameData.Instance.DefensiveBattleData.GetTierDatas()) {

                for (int waveIndex = tierData.BeginID; waveIndex <= tierData.EndID; waveIndex ++) {
                    HBGTierItem item = waveItemCache.SpawnObject(itemPrefab, "wave" + (id).ToString("D2"), id);

                    // For example, a tier with BeginID 5 and EndID 8 gives levels 1 to 4, labelled
                    // name-1 through name-4, with IDs 5 to 8.
                    level = waveIndex - tierData.BeginID + 1;
                    string image = GameData.Instance.DefensiveBattleData.GetWaveImage(waveIndex);
                    item.ID = waveIndex;
                    item.ItemIndex = id;
                    item.SetTierName(GetText(tierData.LevelNameID) + "-" + level);
                    item.SetTierImage(image);
                    item.OnClick = (HBGTierItem.VoidDelegate)Delegate.Remove(item.OnClick, new HBGTierItem.VoidDelegate(OnRankingWavePress));
                    item.OnClick = (HBGTierItem.VoidDelegate)Delegate.Combine(item.OnClick, new HBGTierItem.VoidDelegate(OnRankingWavePress));
                    id++;
                }
            }
            // Repositions once after all items are spawned, so the grid lays out the full list in
            // one pass.
            WaveGridPanel.Reposition();
        }

        /// <summary>
        /// Selecting a wave updates the highlight and the player's record first, then asks for that
        /// wave's ranking.
        /// </summary>
        private void OnRankingWavePress(HBGTierItem pWaveItem) {
            selectedRankingWaveIndex = pWaveItem.ItemIndex;
            UpdateCurrentSelectWave(selectedRankingWaveIndex);
            UpdateSelectedWaveRecord(selectedRankingWaveIndex);
            RequestRanking();
        }

        /// <summary>
        /// The record lookup takes the flat wave index, not the wave ID.
        /// </summary>
        private void UpdateSelectedWaveRecord(int pWaveIndex) {
            uint record = GetHBGData().GetWaveRecord(pWaveIndex);
            SelectedWaveTime.text = GetLongTimeString(record);
        }

        /// <summary>
        /// An undefined index or NONE leaves rankingMode unchanged. A rank request follows either
        /// way.
        /// </summary>
        private void OnRankingTabPress(int pTabIndex) {
            HBGRanking tab = HBGRanking.NONE;
            try {
                tab = (HBGRanking) Enum.ToObject(typeof(HBGRanking), pTabIndex);
            } catch (ArgumentException) {
            }

            if (tab != HBGRanking.NONE) {
                rankingMode = tab;
            }
            RequestRanking();
        }

        /// <summary>
        /// Sends nothing unless the ranking mode is GLOBAL and the selected wave index is valid.
        /// The request carries the wave's ID from the cached item.
        /// </summary>
        private void RequestRanking() {
            if (!IsSupportedRanking()) {
                return;
            }

            if (selectedRankingWaveIndex >= 0 && selectedRankingWaveIndex < waveItemCache.GetCount()) {
                int waveID = waveItemCache.GetObject(selectedRankingWaveIndex).ID;
                JALVEDOR.NC.NotificationCenter.Instance.Notify<JALVEDOR.ZenriTia.SharedData.HBGRanking, int>
                    ("JALVEDOR.NC.Context.HBGContex.REQUEST_RANK", rankingMode, waveID);
            }
        }

        private bool IsSupportedRanking() {
            return rankingMode == JALVEDOR.ZenriTia.SharedData.HBGRanking.GLOBAL;
        }

        /// <summary>
        /// Shows one page root and hides the other. MAX or any other value only stores the page.
        /// </summary>
        private void OnPageChanged(CustomPage pPage) {
            currentPage = pPage;
            switch (currentPage) {
                case CustomPage.SELECTION:
                    SelectionModesRoot.SetActive(true);
                    SelectionContentsRoot.SetActive(false);
                    break;
                case CustomPage.CONTENTS:
                    SelectionModesRoot.SetActive(false);
                    SelectionContentsRoot.SetActive(true);
                    break;
            }
        }

        private void OnClick() {
            OnCancelSelectMode();
        }

        /// <summary>
        /// Closes every dialog rather than only this one.
        /// </summary>
        private void OnCancelSelectMode() {
            JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
        }

        public void OnSelectTurfTacticsMode() {
            OnSelectMode(JALVEDOR.ZenriTia.SharedData.HBGMode.TurfTactics);
        }

        /// <summary>
        /// BigBadBosses opens only when the player's Might is at least the first tier's NeedPower.
        /// For example, with a need of 5000 and Might 4999, the error text is shown instead.
        /// </summary>
        public void OnSelectBigBadBossesMode() {
            HeroInvadeData heroInvade = GameData.Instance.HeroInvadeData.GetFirstTierData();
            long unlockPower = heroInvade.NeedPower;
            long playerPower = (long)playerDataContainer.Data.Might;
            if (playerPower >= unlockPower) {
                OnSelectMode(JALVEDOR.ZenriTia.SharedData.HBGMode.BigBadBosses);
            }
            else {
                string error = GetText(UNLOCK_BIG_BAD_BOSSES_MODE_ID);
                OverScreenText.Push(error, OverScreenText.Intention.Error);
            }
        }

        /// <summary>
        /// Enters a mode's contents page by building the same parameter set OpenWindow would: main
        /// screen, GLOBAL ranking for TurfTactics and NONE otherwise, and wave 0. ParseParameters
        /// then applies it.
        /// </summary>
        private void OnSelectMode(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            OnPageChanged(HBGSection.CustomPage.CONTENTS);
            // The countdown is seeded before the tab is built, so the contents cell continues from
            // the selection page's remaining seconds.
            InitAttemptInfoInContentsPage(pMode);
            Dictionary<string, object> pParameters = GetParameters(pMode, HBGSection.CustomTab.MAIN_SCREEN, pMode == HBGMode.TurfTactics ? HBGRanking.GLOBAL : HBGRanking.NONE, 0);
            ParseParameters(pParameters);
        }

        private void InitAttemptInfoInContentsPage(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            uint remainingSeconds = GetRemainingSecondsInSelectionPage(pMode);
            attemptRemainingInContentsPage.UpdateRemainingSeconds(remainingSeconds);
            attemptRemainingInContentsPage.SetMaxBattleChance(GetSettingData(pMode).DungenNum);
        }

        /// <summary>
        /// Returns 0 for a mode that has no selection-page cell.
        /// </summary>
        private uint GetRemainingSecondsInSelectionPage(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            uint remainingSeconds = 0;
            AttemptRemainingCell attemptRemainingCell = GetAttemptRemainingCellInSelectionPage(pMode);
            if (attemptRemainingCell != null) {
                remainingSeconds = attemptRemainingCell.GetRemainingSeconds();
            }
            return remainingSeconds;
        }

        private AttemptRemainingCell GetAttemptRemainingCellInSelectionPage(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            AttemptRemainingCell attemptRemainingCell = null;
            switch (pMode) {
                case HBGMode.TurfTactics:
                    attemptRemainingCell = turfTacticsAttemptRemainingInSelectionPage;
                    break;
                case HBGMode.BigBadBosses:
                    attemptRemainingCell = bigBadBossesAttemptRemainingInSelectionPage;
                    break;
            }
            return attemptRemainingCell;
        }

        /// <summary>
        /// The mode is stored even when it is NONE, but the roots are only switched for the two
        /// known modes.
        /// </summary>
        private void OnHBGModeChanged(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            hbgMode = pMode;
            if (hbgMode != JALVEDOR.ZenriTia.SharedData.HBGMode.NONE) {
                switch (hbgMode) {
                    case HBGMode.TurfTactics:
                        TurfTacticsRoot.SetActive(true);
                        BigBadBossesRoot.SetActive(false);
                        break;
                    case HBGMode.BigBadBosses:
                        TurfTacticsRoot.SetActive(false);
                        BigBadBossesRoot.SetActive(true);
                        break;
                }
            }
        }

        // Social Ranking can be different by game play mode or cilent update
        private bool IsRankingAvailable(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            return JALVEDOR.ZenriTia.SharedData.HBGData.HasSocialRanking(pMode);
        }

        // Trophy feature can be different by game play mode or cilent update
        private bool IsTrophyAvailable(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            return JALVEDOR.ZenriTia.SharedData.HBGData.HasTrophy(pMode);
        }

        /// <summary>
        /// Looks the container up on every call, so static code such as GetParameters can read
        /// HBGData before any instance exists.
        /// </summary>
        private static JALVEDOR.ZenriTia.SharedData.HBGData GetHBGData() {
            JALVEDOR.DC.DataContainer<JALVEDOR.ZenriTia.SharedData.HBGData> hbgDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.HBGData>("JALVEDOR.SharedData.HBGData");
            return hbgDataContainer.Data;
        }

        private void OnTierGridRepositionFinished() {
            AutoScroll();
        }

        private void AutoScroll() {
            HBGUIReference uiReference = GetUIReference(hbgMode);
            if (uiReference == null) {
                return;
            }

            if (IsEnableTierDragFunction(hbgMode)) {
                float newY = uiReference.TierPanelOriginalPosition.y + (selectedMainTierIndex / uiReference.TierGridPanel.maxPerLine) * SCORLL_LINE_MOVEMENT;
                Vector3 originalToMove = new Vector3(uiReference.TierPanelOriginalPosition.x, newY, uiReference.TierPanelOriginalPosition.z);
                // SpringPanel animates the tier panel root toward the target at strength 13
                // instead of jumping there.
                SpringPanel.Begin(uiReference.TierPanelRoot, originalToMove, 13f);
            }
        }

        /// <summary>
        /// Handles the update type that HBGData reports. It always resets the type to NONE, so a
        /// later call, such as the one at setup, does not apply the same change twice.
        /// </summary>
        private void OnHBGDataGetChanged(JALVEDOR.ZenriTia.SharedData.HBGData pData) {
            switch (pData.GetUpdateType()) {
                case JALVEDOR.ZenriTia.SharedData.HBGData.UpdateType.Attempt:
                    UpdateAllAttemptInfo(pData);
                    break;

                case JALVEDOR.ZenriTia.SharedData.HBGData.UpdateType.Clearance:
                    // Clearance updates are ignored until a mode is chosen, because the tier grid
                    // belongs to hbgMode.
                    if (hbgMode != JALVEDOR.ZenriTia.SharedData.HBGMode.NONE) {
                        UpdateTrophyInfo(pData.GetClearanceInfo());
                        UpdateTierLockInfo(pData.GetCompleteInfo(hbgMode), pData.GetTopBattleID(hbgMode));
                        UpdateTierCompleteInfo(pData.GetCompleteInfo(hbgMode), pData.GetTopBattleID(hbgMode));

                        // After new clearances the selection jumps to the highest enterable tier,
                        // so a newly unlocked tier becomes the selected one.
                        selectedMainTierIndex = TopTierUnLockedID(pData.GetCompleteInfo(hbgMode));
                        OnMainTierPress(selectedMainTierIndex);
                        UpdateSelectedTierRecord(pData.GetClearanceInfo(), selectedMainTierIndex);
                    }
                    break;

                case JALVEDOR.ZenriTia.SharedData.HBGData.UpdateType.Ranking:
                    UpdateRanking(pData.GetRankingInfo(rankingMode), rankingMode, pData.GetRankingWave());
                    break;
            }

            pData.SetUpdateType(JALVEDOR.ZenriTia.SharedData.HBGData.UpdateType.NONE);
        }

        /// <summary>
        /// Loops over the values below MAX, which are SELECTION and CONTENTS, so both pages'
        /// countdowns are refreshed.
        /// </summary>
        private void UpdateAllAttemptInfo(JALVEDOR.ZenriTia.SharedData.HBGData pData) {
            for (int i = 0; i < (int)CustomPage.MAX; i++) {
                UpdateAttemptInfo((CustomPage) i, pData);
            }
        }

        /// <summary>
        /// The selection page shows both modes. The contents page shows only the current mode.
        /// </summary>
        private void UpdateAttemptInfo(CustomPage pPage, JALVEDOR.ZenriTia.SharedData.HBGData pData) {
            switch (pPage) {
                case CustomPage.SELECTION:
                    CallUpdateAttemptInfo(turfTacticsAttemptRemainingInSelectionPage, pData.GetAttemptInfo(JALVEDOR.ZenriTia.SharedData.HBGMode.TurfTactics));
                    CallUpdateAttemptInfo(bigBadBossesAttemptRemainingInSelectionPage, pData.GetAttemptInfo(JALVEDOR.ZenriTia.SharedData.HBGMode.BigBadBosses));
                    break;
                case CustomPage.CONTENTS:
                    CallUpdateAttemptInfo(attemptRemainingInContentsPage, pData.GetAttemptInfo(hbgMode));
                    break;
            }
        }

        /// <summary>
        /// Skips the update when the cell or the info is missing, such as a mode with no attempt
        /// data.
        /// </summary>
        private void CallUpdateAttemptInfo(AttemptRemainingCell pCell, JALVEDOR.ZenriTia.SharedData.AttemptInfo pInfo) {
            if (pCell == null || pInfo == null) {
                return;
            }
            pCell.UpdateAttemptInfo(pInfo);
        }

        /// <summary>
        /// Formats whole seconds as a TimeSpan. For example, 3725 becomes 01:02:05, and 90000
        /// becomes 1.01:00:00 once a day is reached.
        /// </summary>
        private static string GetLongTimeString(uint pTime) {
            TimeSpan ts = TimeSpan.FromSeconds(pTime);
            return ts.ToString();
        }

        /// <summary>
        /// Only tiers that have a clearance entry get a trophy icon; later items keep their current
        /// icon.
        /// </summary>
        private void UpdateTrophyInfo(List<JALVEDOR.ZenriTia.SharedData.ClearanceInfo> pClearanceInfos) {
            if (IsTrophyAvailable(hbgMode)) {
                for (int i = 0; i < tierItemCache.GetCount(); i++) {
                    HBGTierItem item = tierItemCache.GetObject(i);
                    if (i < pClearanceInfos.Count) {
                        JALVEDOR.ZenriTia.SharedData.ClearanceInfo info = pClearanceInfos[i];
                        if (item.Trophy != null) {
                            item.Trophy.SetIcon(info.CurrentTrophyIcon);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A tier item is enabled only when CanPlayerEnterTier allows it, which means the previous
        /// tier is completed. The first tier is always enabled.
        /// </summary>
        private void UpdateTierLockInfo(List<JALVEDOR.ZenriTia.SharedData.CompleteInfo> pCompleteInfos, ushort pTopBattleID) {
            if (pCompleteInfos == null) {
                return;
            }

            for (int tierItemIndex = 0; tierItemIndex < tierItemCache.GetCount(); tierItemIndex++) {
                HBGTierItem item = tierItemCache.GetObject(tierItemIndex);
                if (CanPlayerEnterTier(pCompleteInfos, tierItemIndex)) {
                    item.Enable();
                }
                else {
                    item.Disable();
                }
            }
        }

        /// <summary>
        /// Sets each tier's status icon from its own completion flag. Items without a matching
        /// entry keep their current icon.
        /// </summary>
        private void UpdateTierCompleteInfo(List<JALVEDOR.ZenriTia.SharedData.CompleteInfo> pCompleteInfos, ushort pTopBattleID) {
            if (pCompleteInfos == null) {
                return;
            }

            for (int tierItemIndex = 0; tierItemIndex < tierItemCache.GetCount(); tierItemIndex++) {
                HBGTierItem item = tierItemCache.GetObject(tierItemIndex);
                if (tierItemIndex >= 0 && tierItemIndex < pCompleteInfos.Count) {
                    JALVEDOR.ZenriTia.SharedData.CompleteInfo completeInfo = pCompleteInfos[tierItemIndex];
                    string statusImage = GetTierStatusIcon(completeInfo.IsCompleted);
                    item.SetTierStatusImage(statusImage);
                }
            }
        }

        private string GetTierStatusIcon(bool isEnabled) {
            if (isEnabled) {
                return ENABLE_ICON;
            }
            return DISABLE_ICON;
        }

        /// <summary>
        /// Returns the highest enterable tier index, or 0 for null or empty info. For example,
        /// completions true, true, false, false make indexes 0, 1 and 2 enterable, so it returns 2.
        /// </summary>
        private static int TopTierUnLockedID(List<JALVEDOR.ZenriTia.SharedData.CompleteInfo> pCompleteInfos) {
            if (pCompleteInfos == null) {
                return 0;
            }

            int topID = 0;
            for (int tierID = 0; tierID < pCompleteInfos.Count; tierID ++) {
                if (CanPlayerEnterTier(pCompleteInfos, tierID)) {
                    topID = Mathf.Max(topID, tierID);
                }
            }
            return topID;
        }

        /// <summary>
        /// Index 0 is always enterable. Any other index needs the previous entry to exist and be
        /// completed, so an index past the end plus one returns false.
        /// </summary>
        private static bool CanPlayerEnterTier(List<JALVEDOR.ZenriTia.SharedData.CompleteInfo> pCompleteInfos, int pTierIndex) {
            if (pTierIndex == 0) {
                return true;
            }

            int prevTierIndex = pTierIndex - 1;
            if (prevTierIndex >= 0 && prevTierIndex < pCompleteInfos.Count) {
                JALVEDOR.ZenriTia.SharedData.CompleteInfo completeInfo = pCompleteInfos[prevTierIndex];
                return completeInfo.IsCompleted;
            }
            return false;
        }

        /// <summary>
        /// Hides every existing child of the ranking grid first. When the info list is null the
        /// grid stays empty.
        /// </summary>
        private void UpdateRanking(List<MSG_RESP_MONSTER_ATTACK_RANK_TEMP> pRankingInfos, JALVEDOR.ZenriTia.SharedData.HBGRanking
                                   pRankingMode, ushort pRaningWave) {
            if (IsRankingAvailable(hbgMode) && RankingItemPrefab != null) {
                GameObject itemPrefab = RankingItemPrefab.gameObject;
                DisableObjects(RankingGridPanel.gameObject);
                if (pRankingInfos != null) {
                    // The user-info popup is hidden, since the row it pointed at is being
                    // replaced.
                    NGUITools.SetActive(RankingUserInfo.gameObject, false);
                    rankingItemCache.Initialize(RankingGridPanel.gameObject, itemPrefab, pRankingInfos.Count);
                    int rankingIndex = 1; // From 1st place
                    for (int i = 0; i < pRankingInfos.Count; i++) {
                        HBGRankingItem item = rankingItemCache.SpawnObject(itemPrefab, "item" + (i).ToString("D2"), i);
                        MSG_RESP_MONSTER_ATTACK_RANK_TEMP rankingInfo = pRankingInfos[i];
                        item.gameObject.SetActive(true);
                        // Ranks count from 1 in list order, and each row's value is shown as a
                        // duration.
                        item.SetRankingInfo(rankingIndex, rankingInfo.UserId, rankingInfo.GetDisplayName(), GetLongTimeString((uint)rankingInfo.Value));
                        item.ItemClickDelegate = new HBGRankingItem.ItemDelegate(OnRankingItemClick);
                        rankingIndex ++;
                    }
                    RankingGridPanel.Reposition();
                }
            }
        }

        /// <summary>
        /// Clicking the same row again closes the popup. Clicking another row moves the popup
        /// there. The last argument is true when the row is not the signed-in user.
        /// </summary>
        private void OnRankingItemClick(HBGRankingItem pRankingItem) {
            if (pRankingItem != selectedRankingItem) {
                NGUITools.SetActive(RankingUserInfo.gameObject, true);
                RankingUserInfo.SetUserInfo(pRankingItem.transform.position, pRankingItem.UserID, pRankingItem.UserName, pRankingItem.UserID != AuthManager.Instance.UserID);
                selectedRankingItem = pRankingItem;
            }
            else {
                NGUITools.SetActive(RankingUserInfo.gameObject, false);
                selectedRankingItem = null;
            }
        }

        /// <summary>
        /// Saves the dialog state before the view request, so the callback registered there can
        /// reopen the window as it was.
        /// </summary>
        private void OnViewClick(HBGRankingUserInfo pRankingUserInfo) {
            StoreCurrentState();

            long userID = pRankingUserInfo.UserID;
            byte viewFrom = 1;
            NotificationCenter.Instance.Notify<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", userID, viewFrom);
        }

        /// <summary>
        /// Copies the instance state into statics and hands OnWindowRestored to the game scene as
        /// the callback for returning to this menu.
        /// </summary>
        private void StoreCurrentState() {
            storedMode = hbgMode;
            storedTab = currentTab;
            storedRankingMode = rankingMode;
            storedRankingWaveIndex = selectedRankingWaveIndex;

            NotificationCenter.Instance.Notify<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
        }

        /// <summary>
        /// Replaces each NONE with a default before reopening: TurfTactics, the main screen and
        /// FRIEND ranking. The saved wave index is used as it is.
        /// </summary>
        private static void OnWindowRestored() {
            if (storedMode == HBGMode.NONE) {
                storedMode = HBGMode.TurfTactics;
            }
            if (storedTab == CustomTab.NONE) {
                storedTab = CustomTab.MAIN_SCREEN;
            }
            if (storedRankingMode == HBGRanking.NONE) {
                storedRankingMode = HBGRanking.FRIEND;
            }

            OpenWindow(storedMode, storedTab, storedRankingMode, storedRankingWaveIndex);
        }

        /// <summary>
        /// Only direct children of pRoot are hidden.
        /// </summary>
        private void DisableObjects(GameObject pRoot) {
            if (pRoot != null) {
                foreach (Transform t in pRoot.transform) {
                    t.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// With at least one battle chance, it closes all dialogs and opens the loading window. The
        /// loading callback then pushes a battle context for the current mode and the selected tier
        /// ID. With no chances left, it shows an error instead.
        /// </summary>
        public void OnChallenge() {
            int battleChances = GetHBGData().GetBattleChances(hbgMode);
            if (battleChances > 0) {
                WindowManager.Instance.PopAllDialogs();
                LoadingSection.OpenWindow(new Action(() => {
                    HBGBattleContext context = new HBGBattleContext(hbgMode, selectedMainTierID);
                    GameContextManager.Instance.PushContext(context);
                }));
            }
            else {
                string error = GetText(NO_BATTLE_CHANCES_LEFT_ID);
                OverScreenText.Push(error, OverScreenText.Intention.Error);
            }
        }

        /// <summary>
        /// -1 is the "no text" ID and always gives an empty string.
        /// </summary>
        private static string GetText(int pID) {
            if (pID == -1) {
                return string.Empty;
            }
            return TextHelper.GetText(pID);
        }

        /// <summary>
        /// Returns the configuration for a mode. Any other value gets a new empty bag instead of
        /// null, so callers can use the result directly.
        /// </summary>
        private static JALVEDOR.ZenriTia.Data.HereBeGangstersDataBag GetSettingData(JALVEDOR.ZenriTia.SharedData.HBGMode pMode) {
            JALVEDOR.ZenriTia.Data.HereBeGangstersDataBag settingData = null;
            switch (pMode) {
                case HBGMode.TurfTactics:
                    settingData = GameData.Instance.DefensiveBattleData;
                    break;
                case HBGMode.BigBadBosses:
                    settingData = GameData.Instance.HeroInvadeData;
                    break;
                default:
                    settingData = new HereBeGangstersDataBag();
                    break;
            }
            return settingData;
        }

        /// <summary>
        /// pTierLevel is the 1-based tier level, the same value as a tier item's ID.
        /// </summary>
        private string GetTierName(JALVEDOR.ZenriTia.SharedData.HBGMode pMode, int pTierLevel) {
            int nameID = GetSettingData(pMode).GetTierNameID(pTierLevel);
            return GetText(nameID);
        }

        /// <summary>
        /// MAX is a count marker that UpdateAllAttemptInfo loops up to, not a real page.
        /// </summary>
        public enum CustomPage {
            SELECTION,
            CONTENTS,
            MAX,
        }
        [Serializable]
        public enum CustomTab {
            NONE = -1,
            MAIN_SCREEN,
            RANKING,
        }
    }
}
