/*
 * Runs a paged leaderboard dialog with three views: individual ranking, arena, and guild, where
 * the guild view lists gangs or the members of one gang. OpenWindow pushes the dialog with a
 * starting tab and page. SetupDialog subscribes to the shared RankingData container and sends a
 * page request through NotificationCenter. Each data change is routed by its DataType to a
 * matching Update method, which fills pooled row items. Buttons only send requests and reset the
 * visible panel, because rows are filled when the container reports new data. Before leaving for a
 * player view or an attack, the tab and page are kept in static fields so OnWindowRestored can
 * reopen the dialog at the same place.
 */
using UnityEngine;
using SharedData;
using JALVEDOR.NC;
using JALVEDOR.DC;
using System.Collections.Generic;
using System;
using UISpine;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia;
using JALVEDOR.CC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Data;


namespace JALVEDOR.ZenriTia.UI
{
    public class RankingSection : Subsection
    {
        private static string WINDOW_SCENE_NAME = "Ranking";
        /// <summary>
        /// The key strings are shared between the dictionary built by OpenWindow and the lookups in
        /// SetupDialog, so both sides must use the same constants.
        /// </summary>
        private static string INITIAL_PAGE_KEY = "INITIAL_PAGE_KEY";

        /// <summary>
        /// A page of -1 means no particular page: SetupDialog then requests the Current page
        /// instead of a numbered one.
        /// </summary>
        public const int DEFAULT_INITIAL_PAGE = -1;

        private static string INITIAL_TAB_KEY = "INITIAL_TAB_KEY";

        public const RankingDataType DEFAULT_INITIAL_TAB = RankingDataType.Ranking;

        private DataContainer<RankingData> rankingDataContainer;
        /// <summary>
        /// Set in SetupDialog and cleared in OnDestroy.
        /// </summary>
        public static RankingSection Instance;

        [SerializeField]
        private GameObject rankingItemPrefab;

        [SerializeField]
        private GameObject rankingGangItemPrefab;

        /// <summary>
        /// These are pooled rows, one list per grid. Rows are reused from page to page and hidden
        /// rather than destroyed when a page has fewer entries. Arena rows use the same item type
        /// but keep their own list because they sit in their own grid.
        /// </summary>
        List<RankingItem> RankingItemList;
        List<RankingItem> ArenaItemList;
        List<RankingGangItem> GangItemList;

        [SerializeField]
        GameObject backButton;
        [SerializeField]
        UIScrollView RankingScrollPanel = null;
        [SerializeField]
        UIGrid pUIGridRanking = null;
        [SerializeField]
        UIGrid pUIGridArena = null;
        [SerializeField]
        UIGrid pUIGridGang = null;
        [SerializeField]
        UILabel labelPage = null;
        [SerializeField]
        PersonalRank personalRank = null;


        [SerializeField]
        UIToggleEx individualTabToggle;

        [SerializeField]
        UIToggleEx fightClubTabToggle;

        [SerializeField]
        UIToggleEx guildCoinsTabToggle;

        [SerializeField]
        UIToggleEx guildRepTabToggle;

        /// <summary>
        /// The view now selected. It decides which panel is shown and which type every page request
        /// carries.
        /// </summary>
        RankingDataType dataType;

        /// <summary>
        /// The saved tab and page are static so they outlive this dialog while another screen is
        /// open. Only OnWindowRestored reads them.
        /// </summary>
        private static RankingDataType previousInstanceTab;

        /// <summary>
        /// One-based. The Update methods set it from the data's zero-based page index plus one.
        /// </summary>
        int currentPage = DEFAULT_INITIAL_PAGE;

        private static int previousInstancePage = DEFAULT_INITIAL_PAGE;

        public static void OpenWindow(RankingDataType pInitialTab = DEFAULT_INITIAL_TAB, int pInitialPage = DEFAULT_INITIAL_PAGE)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { INITIAL_TAB_KEY, pInitialTab }, {INITIAL_PAGE_KEY, pInitialPage}
            };

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null);
        }

        /// <summary>
        /// The item lists must exist before ResetUI and the first OnRankingDataGetChanged call,
        /// because both walk them. The parameters must hold both keys with a RankingDataType and an
        /// int, otherwise the lookup or the unboxing casts throw. OpenWindow always supplies both.
        /// </summary>
        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            Instance = this;
            RankingItemList = new List<RankingItem>();
            ArenaItemList = new List<RankingItem>();
            GangItemList = new List<RankingGangItem>();
            dataType = (RankingDataType)parameters[INITIAL_TAB_KEY];
            SetSelectedTab();

            ResetUI();

            rankingDataContainer = DataCenter.Instance.GetData<RankingData>("JALVEDOR.SharedData.RankingData");
            rankingDataContainer.OnDataChanged += OnRankingDataGetChanged;
            // The data changed handler is called once by hand so whatever the container already
            // holds is drawn before any new response arrives.
            OnRankingDataGetChanged(rankingDataContainer.Data);

            int lInitialPage = (int)parameters[INITIAL_PAGE_KEY];
            // With the default page the Current page is requested. Any other value is sent as a
            // numbered page in string form, the same form the search button sends.
            if(lInitialPage == DEFAULT_INITIAL_PAGE)
            {             
                RequestRankingData(RankingDataPageType.Current, dataType);
            }
            else
            {
                NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO_NUMBER", (lInitialPage.ToString()), dataType);
            }

            SetTitle();
            base.SetupDialog(parameters, onSetupDone);
        }

        /// <summary>
        /// The guild tab counts as checked for all three guild data types, because they share one
        /// panel.
        /// </summary>
        void SetSelectedTab()
        {
            bool isRankingSelected = dataType == RankingDataType.Ranking;
            bool isFightClubSelected = dataType == RankingDataType.Arena;
            bool isGuildCoinsSelected = dataType == RankingDataType.GuildBattlePower || dataType == RankingDataType.GuildWealth || dataType == RankingDataType.GuildMember;

            individualTabToggle.SetChecked(isRankingSelected);
            fightClubTabToggle.SetChecked(isFightClubSelected);
            guildCoinsTabToggle.SetChecked(isGuildCoinsSelected);
        }

        /// <summary>
        /// The fight club and guild tabs stay hidden until the data reports the matching building
        /// is available. This method only ever shows them, never hides them again.
        /// </summary>
        private void OnRankingDataGetChanged(RankingData pRankingData)
        {
            if (!fightClubTabToggle.gameObject.activeSelf && pRankingData.IsFightClubBuildingAvailable)
            {
                NGUITools.SetActive(fightClubTabToggle.gameObject, true);

                if (guildCoinsTabToggle.gameObject.activeSelf)
                {     
                    // The guild tab may have been moved into the fight club slot earlier.
                    // ResetPosition returns it to the position it had in its own Awake, now that
                    // the fight club tab fills that slot.
                    guildCoinsTabToggle.ResetPosition();
                }
            }         

            if (!guildCoinsTabToggle.gameObject.activeSelf && pRankingData.IsGangBuildingAvailable)
            {
                NGUITools.SetActive(guildCoinsTabToggle.gameObject, true);

                if(!fightClubTabToggle.gameObject.activeSelf)
                {
                     // With no fight club tab, the guild tab takes that slot so the tab row has no
                     // gap.
                     guildCoinsTabToggle.transform.localPosition = fightClubTabToggle.transform.localPosition;
                }
            }         

            // Data whose type matches none of these branches is ignored and leaves the rows as
            // they are.
            if (pRankingData.DataType == RankingDataType.Ranking)
                UpdateRankingData(pRankingData);
            else if (pRankingData.DataType == RankingDataType.Arena)
                UpdateArenaData(pRankingData);
            else if (pRankingData.DataType == RankingDataType.GuildBattlePower || pRankingData.DataType == RankingDataType.GuildWealth || pRankingData.DataType == RankingDataType.GuildMember)
                UpdateGuildData(pRankingData, pRankingData.DataType);
        }

        /// <summary>
        /// GuildBattlePower and GuildWealth read the gang list buffer, and any other type reads the
        /// member list buffer of one gang.
        /// </summary>
        private void UpdateGuildData(RankingData pRankingData, RankingDataType pType)
        {
            int lDataLen = 0;
            GangSharedData.GangMemberInfo memberInfo = null;
            GangSharedData.GangInfo lGangInfo = null;
            int maxPages = 0;
            if (pType == RankingDataType.GuildBattlePower || pType == RankingDataType.GuildWealth)
            {
                lDataLen = pRankingData.GangListBuffer.GangInfos.Count;
                currentPage = pRankingData.GangListBuffer.PageId + 1;
                // This is ceiling division at ten per page. For example, 25 gangs give (25+9)/10 =
                // 3 pages, 30 also give 3, and 0 give 0.
                maxPages = (pRankingData.GangListBuffer.GangCount + 9) / 10;
                labelPage.text = TextHelper.GetDividedText(currentPage, maxPages);
            }
            else
            {
                lDataLen = pRankingData.MemberListBuffer.MemberInfos.Count;
                currentPage = pRankingData.MemberListBuffer.PageId + 1;
                maxPages = (pRankingData.MemberListBuffer.MemberCount + 9) / 10;
                labelPage.text = TextHelper.GetDividedText(currentPage, maxPages);
            }

            var showBattlePower = pType == RankingDataType.GuildBattlePower ? true : false;

            for (int i = 0; i < lDataLen; i++)
            {
                RankingGangItem rankingItem = null;
                // An existing row is simply shown again. A new row gets its view callbacks once,
                // when it is created.
                if (i < GangItemList.Count)
                {
                    rankingItem = GangItemList[i];
                    UIUtil.SetActive(rankingItem.gameObject, true);
                }
                else
                {
                    rankingItem = UIUtil.GetItem<RankingGangItem>(GangItemList, i, pUIGridGang.gameObject, rankingGangItemPrefab);
                    rankingItem.ButtonViewGangCallBack = ButtonViewGangCallBack;
                    rankingItem.ButtonViewMemberCallBack = ButtonViewGangMemberCallBack;
                }
                if (rankingItem == null)
                    continue;

                if (pType == RankingDataType.GuildBattlePower || pType == RankingDataType.GuildWealth)
                {
                    lGangInfo = pRankingData.GangListBuffer.GangInfos[i];
                    rankingItem.InitData(lGangInfo, showBattlePower);
                    // This runs once per row with the same arguments. It passes the dataType
                    // field, not pType.
                    personalRank.SetToGang(dataType, pRankingData.PersonalRankData);
                }
                else
                {
                    memberInfo = pRankingData.MemberListBuffer.MemberInfos[i];
                    rankingItem.InitData(memberInfo);
                    personalRank.SetToMember(dataType, pRankingData.PersonalRankData);
                }
            }

            // Rows left over from a longer earlier page are hidden.
            for (int i = lDataLen; i < GangItemList.Count; i++)
            {
                UIUtil.SetActive(GangItemList[i].gameObject, false);
            }
            UIGridResetPosition();
        }

        /// <summary>
        /// State is saved first so coming back from the player view reopens this tab and page. Gang
        /// members are always requested as non-attackable.
        /// </summary>
        private void ButtonViewGangMemberCallBack(long pID)
        {

            StoreCurrentState();
            NotificationCenter.Instance.Notify<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", pID, (byte)PLAYER_STATUS.NONATTACKABLE);
        }

        /// <summary>
        /// Switches to the member list of the chosen gang. The rows are filled later, when the
        /// container reports the requested gang's data.
        /// </summary>
        private void ButtonViewGangCallBack(GangSharedData.GangInfo pGangInfo)
        {
            dataType = RankingDataType.GuildMember;
            ResetUI();
            UIUtil.SetActive(backButton, true);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_VIEW_GANG", pGangInfo.GangID);
        }

        private void UpdateRankingData(RankingData pRankingData)
        {
            // nCurPage is zero-based.
            currentPage = pRankingData.nCurPage + 1;
            labelPage.text = TextHelper.GetDividedText(currentPage, pRankingData.nSumPage);
            for (int i = 0; i < pRankingData.nDataLen; i++)
            {
                MSG_RANKUSERINFO lMSG_RANKUSERINFO = pRankingData.Data[i];
                // The rank assumes ten rows per page. For example, nCurPage 2 and i 3 give 3 + 1 +
                // 20 = 24.
                int rank = i + 1 + pRankingData.nCurPage * 10;

                // The personal rank line is updated only when the signed-in user appears on this
                // page.
                if (lMSG_RANKUSERINFO.UserId == AuthManager.Instance.UserID)
                {
                    personalRank.SetToIndividual(PlayerManager.Instance.PlayerName, rank, lMSG_RANKUSERINFO.BattlePower, lMSG_RANKUSERINFO.MissionStageRating);
                }
                RankingItem rankingItem = UIUtil.GetItem<RankingItem>(RankingItemList, i, pUIGridRanking.gameObject, rankingItemPrefab);

                // Zero-padding to ten digits makes the string order of row names match rank order.
                // For example, rank 24 becomes "RankingItem0000000024".
                rankingItem.name = "RankingItem" + rank.ToString("D10");
                rankingItem.delegateViewPlayer = OnDelegateRankingViewPlayer;
                rankingItem.delegateAttackPlayer = OnDelegateRankingAttackPlayer;
                rankingItem.InitRankingData(lMSG_RANKUSERINFO, rank);
            }


            for (int i = 0; i < RankingItemList.Count; i++)
            {
                // The first nDataLen rows stay visible and the rest are hidden.
                RankingItemList[i].gameObject.SetActive(i < pRankingData.nDataLen);
            }
            UIGridResetPosition();
        }

        private void UpdateArenaData(RankingData pRankingData)
        {
            currentPage = pRankingData.nCurPage + 1;
            labelPage.text = TextHelper.GetDividedText(currentPage, pRankingData.nSumPage);
            for (int i = 0; i < pRankingData.nDataLen; i++)
            {
                MSG_RANKUSERINFO lMSG_RANKUSERINFO = pRankingData.Data[i];
                int rank = i + 1 + pRankingData.nCurPage * 10;
                // The same fight club reward table is looked up for every row.
                RacingRewardData lArenaReward = GameData.Instance.RacingRewardData.GetRacingRewardDataByType((byte)ArenaType.FightClub);
                // -1 is passed to the row when no reward table exists.
                int lSilverValue = -1;
                if (lArenaReward != null)
                {
                    lSilverValue = lArenaReward.GetRacingAwardValue(rank);
                }

                if (lMSG_RANKUSERINFO.UserId == AuthManager.Instance.UserID)
                {
                    personalRank.SetToArena(PlayerManager.Instance.PlayerName, rank);
                }
                RankingItem rankingItem = UIUtil.GetItem<RankingItem>(ArenaItemList, i, pUIGridArena.gameObject, rankingItemPrefab);

                rankingItem.name = "RankingItem" + rank.ToString("D10");
                rankingItem.delegateViewPlayer = OnDelegateRankingViewPlayer;
                rankingItem.InitArenaData(lMSG_RANKUSERINFO, rank, lSilverValue);
            }


            for (int i = 0; i < ArenaItemList.Count; i++)
            {
                ArenaItemList[i].gameObject.SetActive(i < pRankingData.nDataLen);
            }
            UIGridResetPosition();
        }

        /// <summary>
        /// Saves the page and tab, then hands OnWindowRestored to the game scene so it can reopen
        /// this dialog later.
        /// </summary>
        private void StoreCurrentState()
        {
            previousInstancePage = currentPage;
            previousInstanceTab = dataType;

            NotificationCenter.Instance.Notify<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
        }

        private void OnDelegateRankingViewPlayer(RankingItem pRankingItem)
        {
            StoreCurrentState();
            NotificationCenter.Instance.Notify<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", pRankingItem.Data.UserId, pRankingItem.Data.Status);
        }

        private void OnDelegateRankingAttackPlayer(RankingItem pRankingItem)
        {
            // State is saved only once the attack is confirmed, through OnPvpAttackConfirmed.
            NotificationCenter.Instance.Notify<long, Action>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_ATTACK_PLAYER_BASE_FROM_OWN_BASE", pRankingItem.Data.UserId, OnPvpAttackConfirmed);
        }

        private void OnPvpAttackConfirmed()
        {
            StoreCurrentState();
        }

        /// <summary>
        /// This is static because it can run after this dialog instance is gone. It resets the
        /// saved values to defaults so a later restore without a new save opens the default tab.
        /// </summary>
        private static void OnWindowRestored()
        {
            // The one-based currentPage becomes the initial page, which SetupDialog then sends as
            // a numbered page request.
            RankingSection.OpenWindow(previousInstanceTab, previousInstancePage);
            previousInstanceTab = DEFAULT_INITIAL_TAB;
            previousInstancePage = DEFAULT_INITIAL_PAGE;
        }

        /// <summary>
        /// The scroll view is reset first, and then only the grids that are active are
        /// repositioned.
        /// </summary>
        private void UIGridResetPosition()
        {
            RankingScrollPanel.ResetPosition();
            if (pUIGridRanking.gameObject.activeSelf)
            {
                pUIGridRanking.Reposition();
            }
            if (pUIGridArena.gameObject.activeSelf)
            {
                pUIGridArena.Reposition();
            }
            if (pUIGridGang.gameObject.activeSelf)
            {
                pUIGridGang.Reposition();
            }
        }

        /// <summary>
        /// Goes back from a gang's member list to the battle power gang list. It redraws at once
        /// from the container's current data and then requests fresh gang data.
        /// </summary>
        public void OnButtonBack()
        {
            UIUtil.SetActive(backButton, false);
            personalRank.SetBackToGang();
            dataType = RankingDataType.GuildBattlePower;
            ResetUI();
            UpdateGuildData(rankingDataContainer.Data, dataType);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKING_GANGDATA");
        }

        /// <summary>
        /// The paging buttons send relative requests for the current view. No page bounds are
        /// checked here.
        /// </summary>
        public void OnButtonPrevious()
        {
            RequestRankingData(RankingDataPageType.Previous, dataType);
        }

        public void OnButtonFirst()
        {
            RequestRankingData(RankingDataPageType.First, dataType);
        }
        public void OnButtonNext()
        {
            RequestRankingData(RankingDataPageType.Next, dataType);
        }

        public void OnButtonLast()
        {
            RequestRankingData(RankingDataPageType.Last, dataType);
        }

        /// <summary>
        /// The page label's text is sent as the requested page number.
        /// </summary>
        public void OnButtonSearchGetClick()
        {
            string lPage = labelPage.text;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO_NUMBER", (lPage), dataType);
        }

        private void RequestRankingData(RankingDataPageType pPage, RankingDataType pType)
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", pPage, pType);
        }

        /// <summary>
        /// This changes the view type and requests the first page but, unlike OnButtonGuild, does
        /// not reset the panels.
        /// </summary>
        public void ButtonGangRankCallBack()
        {
            dataType = RankingDataType.GuildBattlePower;
            RequestRankingData(RankingDataPageType.First, dataType);
        }

        public void OnButtonRanking()
        {
            dataType = RankingDataType.Ranking;
            RequestRankingData(RankingDataPageType.Current, dataType);
            ResetUI();
        }

        public void OnButtonArena()
        {
            dataType = RankingDataType.Arena;
            RequestRankingData(RankingDataPageType.Current, dataType);
            ResetUI();
        }

        /// <summary>
        /// The guild tab always opens on battle power, first page, with the personal line taken
        /// from the container's current data.
        /// </summary>
        public void OnButtonGuild()
        {
            dataType = RankingDataType.GuildBattlePower;
            RequestRankingData(RankingDataPageType.First, dataType);
            ResetUI();
            personalRank.SetToGang(dataType, rankingDataContainer.Data.PersonalRankData);
        }

        /// <summary>
        /// Clears the personal line, shows only the panel for dataType, and hides the pooled rows
        /// of that view alone.
        /// </summary>
        private void ResetUI()
        {
            personalRank.Clear();
            SetUIPanel(dataType);
            switch (dataType)
            {
                case RankingDataType.Ranking:
                    HideItemList(RankingItemList);
                    break;
                case RankingDataType.Arena:
                    HideItemList(ArenaItemList);
                    break;
                case RankingDataType.GuildBattlePower:
                    ResetGangItemList();
                    break;
                case RankingDataType.GuildMember:
                    ResetGangItemList();
                    break;
                case RankingDataType.GuildWealth:
                    ResetGangItemList();
                    break;
            }
        }

        private void ResetGangItemList()
        {
            for (int i = 0; i < GangItemList.Count; i++)
            {
                UIUtil.SetActive(GangItemList[i].gameObject, false);
            }
        }

        private void HideItemList(List<RankingItem> pList)
        {
            // The lists are null after OnDestroy.
            if (pList != null)
            {
                for (int i = 0; i < pList.Count; i++)
                {
                    pList[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// At most one of the three grid panels is active at a time. The back button shows only in
        /// the gang member view.
        /// </summary>
        private void SetUIPanel(RankingDataType pType)
        {
            NGUITools.SetActive(pUIGridRanking.transform.parent.gameObject, pType == RankingDataType.Ranking);
            NGUITools.SetActive(pUIGridArena.transform.parent.gameObject, pType == RankingDataType.Arena);
            NGUITools.SetActive(pUIGridGang.transform.parent.gameObject, pType == RankingDataType.GuildBattlePower || pType == RankingDataType.GuildWealth || pType == RankingDataType.GuildMember);
            UIUtil.SetActive(backButton, pType == RankingDataType.GuildMember);
        }

        /// <summary>
        /// Unsubscribing stops the shared container from calling back into a destroyed dialog.
        /// </summary>
        void OnDestroy()
        {
            Instance = null;
            rankingDataContainer.OnDataChanged -= OnRankingDataGetChanged;
            RankingItemList.Clear();
            ArenaItemList.Clear();
            GangItemList.Clear();
            RankingItemList = null;
            ArenaItemList = null;
            GangItemList = null;
        }
    }
}
