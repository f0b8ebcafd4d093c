/*
 * Drives the dialog for joining or creating a gang. OpenWindow pushes the dialog scene.
 * SetupDialog then runs InitData, which registers the listeners, subscribes to the shared gang
 * data, wires every join row to send a join request, and asks for the first ranking page. The
 * caller of RequestGangRank records whether the request was a ranking page or a name search in
 * RankingType. OnGangResponseRank uses that value to pick which UI to fill, then clears it.
 * Creating a gang first checks for a name and enough gold. Once the shared data reports that the
 * player has a gang, all dialogs close and the management window opens.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    /// <summary>
    /// 控制幫會加入Section
    /// </summary>
    public class GangJoinSection : Subsection
    {
        /// <summary>
        /// Scene name that OpenWindow loads through WindowSceneLoader.
        /// </summary>
        private const string WINDOW_SCENE_NAME = "GangJoin";
        private DataContainer<GangSharedData> GangSharedDataContainer;
        [SerializeField]
        private GameObject PanelJoinGang;
        [SerializeField]
        private GameObject PanelCreateGang;
        [SerializeField]
        private GameObject PanelSubBanner;
        [SerializeField]
        private GameObject PanelSubCreateGang;
        [SerializeField]
        private GameObject PanelSubSearch;
        [SerializeField]
        private GameObject ButtonBack;
        [SerializeField]
        private GameObject ButtonSearch;
        [SerializeField]
        private GameObject PayGangLogo;

        [SerializeField]
        private UILabel labelName;
        [SerializeField]
        private UILabel labelNotice;
        [SerializeField]
        private UILabel labelReputation;

        [SerializeField]
        private UILabel labelSearchName;
        [SerializeField]
        private GangBanners GangBanner;
        [SerializeField]
        private UISprite BannerSprite;

        /// <summary>
        /// Form model for a new gang. InitData creates it, OnBannersCallBack sets its icon, and the
        /// create handlers fill in the name, notice and reputation.
        /// </summary>
        private GangSharedData.GangInfo playerGangInfo = null;
        [SerializeField]
        private GangJoinItem[] GangItemList;
        [SerializeField]
        private GangJoinItem GangItemSearch;
        [SerializeField]
        private UILabel labelSearchResult;
        [SerializeField]
        private UIGrid GridGangItemList;
        /// <summary>
        /// Total page count after UpdateGangRankingUI converts the gang count. RequestGangRank uses
        /// it as the bound for Next and Last.
        /// </summary>
        private int SumPage = 0;
        /// <summary>
        /// Current page, counted from 0, as the last ranking response reported it.
        /// </summary>
        private int CurrentPage = 0;

        [SerializeField]
        private UILabel labelPageString;

        /// <summary>
        /// The instance
        /// </summary>
        private GangJoinSection Instance = null;
        /// <summary>
        /// Kind of the request last sent. The next GANG_RESP_RANK is routed by it and then reset to
        /// None, so a response arriving with None set is ignored.
        /// </summary>
        private RankingRequestType RankingType = RankingRequestType.None;

        #region 開關視窗
        /// <summary>
        /// 開啟視窗
        /// </summary>
        public static void OpenWindow()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Pushes the dialog with an empty parameter set and no completion callback.
            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null);
        }

        #endregion

        /// <summary>
        /// 當視窗開啟時呼叫
        /// </summary>
        public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
        {
            // The title is set before the base setup. Data and listeners are set up only after it.
            SetTitle();
            base.SetupDialog(parameters, onSetupDone);
            InitData();
        }

        #region MonoBehavior

        /// <summary>
        /// Instance is non-null only while the dialog is enabled. OnGangResponseJoin checks it to
        /// ignore join results while the dialog is hidden.
        /// </summary>
        private void OnEnable()
        {
            Instance = this;
        }

        private void OnDisable()
        {
            Instance = null;
        }

        private void OnDestroy()
        {
            // Removes the listeners and the data subscription that InitData added.
            OnUnRegisterMessage();
        }

        #endregion

        #region Private Methods

        private void OnRegisterMessage()
        {
            // Registered from InitData, so the listeners exist only after SetupDialog has run.
            NotificationCenter.Instance.AddListener<GangSharedData.GangList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_RANK", OnGangResponseRank);
            NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2", OnGangResponseJoin);
        }

        private void OnUnRegisterMessage()
        {
            // Unsubscribes from the container that InitData stored, so that field is expected to
            // be set by then.
            GangSharedDataContainer.OnDataChanged -= OnGangSharedDataGetChanged;
            NotificationCenter.Instance.RemoveListener<GangSharedData.GangList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_RANK", OnGangResponseRank);
            NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2", OnGangResponseJoin);
        }

        private void InitData()
        {
            OnRegisterMessage();
            CurrentPage = 0;
            playerGangInfo = new GangSharedData.GangInfo();
            // Starting icon ID for a new gang, kept until the banner picker reports a choice.
            playerGangInfo.IconID = 21;
            GangBanner.BannersCallBack = this.OnBannersCallBack;
            GangSharedDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
            GangSharedDataContainer.OnDataChanged += OnGangSharedDataGetChanged;
            for (int i = 0; i < GangItemList.Length; i++)
            {
                // The ranking rows and the search row all send a join request with the gang ID
                // they report.
                GangItemList[i].ButtonCallBack = this.OnButtonApplyJoinGang;
            }
            GangItemSearch.ButtonCallBack = this.OnButtonApplyJoinGang;
            // An empty name makes this a ranking request for the first page.
            RequestGangRank(RankingPage.First, string.Empty);
        }

        private void RequestGangRank(RankingPage pPage, string pName)
        {
            // An empty name means a ranking page. Any other text is a name search.
            if (string.IsNullOrEmpty(pName) == true)
            {
                RankingType = RankingRequestType.Ranking;
            }
            else
            {
                RankingType = RankingRequestType.Name;
            }
            int _Page = 0;
            switch (pPage)
            {
                case RankingPage.First:
                    _Page = 0;
                    break;
                // Next past the last page sends nothing, e.g. CurrentPage 2 with SumPage 3 gives 3
                // > 2 and returns.
                case RankingPage.Next:
                    _Page = CurrentPage + 1;
                    if (_Page > (SumPage - 1))
                    {
                        return;
                    }
                    break;
                // Previous from the first page gives -1 and returns without a request.
                case RankingPage.Previous:
                    _Page = CurrentPage - 1;
                    if (_Page < 0)
                    {
                        return;
                    }
                    break;
                // Last uses the page count from the most recent ranking response.
                case RankingPage.Last:
                    _Page = SumPage - 1;
                    break;
                default:
                    _Page = 0;
                    break;
            }
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_RANK", 0, _Page, pName);
        }
        /// <summary>
        /// Shows a message for the join result code as an error-style overlay text.
        /// </summary>
        private void OnGangResponseJoin(int pResult)
        {
            // A result that arrives while the dialog is disabled is dropped.
            if (Instance == null)
            {
                return;
            }
            // Codes 0 to 3 each map to a text ID. Any other code keeps this default, which is the
            // same text as code 0.
            string _message = TextHelper.GetText(2555);
            switch (pResult)
            {
                case 0:
                    _message = TextHelper.GetText(2555);
                    break;
                case 1:
                    _message = TextHelper.GetText(2563);
                    break;
                case 2:
                    _message = TextHelper.GetText(2564);
                    break;
                case 3:
                    _message = TextHelper.GetText(2554);
                    break;
                default:
                    break;
            }

            OverScreenText.Push(_message, OverScreenText.Intention.Error);
        }

        /// <summary>
        /// 更新幫會列表UI
        /// </summary>
        /// <param name="pList"></param>
        private void UpdateGangRankingUI(GangSharedData.GangList pList)
        {
            // Converts the gang count to a page count rounded up for 10 gangs per page, e.g. 23
            // gives 2+1 = 3 pages and 30 gives 3. A count of 0 gives 0, so the label reads "1/0".
            SumPage = pList.GangCount;
            CurrentPage = pList.PageId;
            if ((SumPage % 10) > 0)
            {
                SumPage = (SumPage / 10) + 1;
            }
            else
            {
                SumPage = (SumPage / 10);
            }
            // The label counts pages from 1, e.g. PageId 0 of 3 pages shows "1/3".
            labelPageString.text = string.Format("{0}/{1}", (CurrentPage + 1), SumPage);
            for (int i = 0; i < pList.GangInfos.Count; i++)
            {
                GangSharedData.GangInfo _data = pList.GangInfos[i];
                // Entries beyond the fixed row count are skipped.
                if (i >= GangItemList.Length)
                {
                    continue;
                }
                // Rows also get whether the player already has a gang, taken from the shared data.
                GangItemList[i].SetData(_data, GangSharedDataContainer.Data.IsPlayerHaveGang);
                UIUtil.SetActive(GangItemList[i].gameObject, true);
            }
            // Rows with no entry on this page are hidden, e.g. 4 results hide rows 4 onward.
            for (int i = pList.GangInfos.Count; i < GangItemList.Length; i++)
            {
                UIUtil.SetActive(GangItemList[i].gameObject, false);
            }
            GridGangItemList.Reposition();
        }

        /// <summary>
        /// 更新幫會搜尋UI
        /// </summary>
        /// <param name="pList"></param>
        private void UpdateGangSearchingUI(GangSharedData.GangList pList)
        {
            // With no match the result label shows a message, and the search row stays hidden
            // because OnButtonRearchGang hid it.
            if (pList.GangInfos.Count == 0)
            {
                labelSearchResult.text = TextHelper.GetText(2569);
                return;
            }
            // Only the first match is shown, in the single search row.
            GangSharedData.GangInfo _data = pList.GangInfos[0];
            GangItemSearch.SetData(_data, GangSharedDataContainer.Data.IsPlayerHaveGang);
            UIUtil.SetActive(GangItemSearch.gameObject, true);
        }
        #endregion

        #region NC Event

        /// <summary>
        /// 獲取幫會列表回應
        /// </summary>
        /// <param name="pList"></param>
        private void OnGangResponseRank(GangSharedData.GangList pList)
        {
            // Routes the response by the request kind recorded in RequestGangRank.
            if (RankingType == RankingRequestType.Name)
            {
                UpdateGangSearchingUI(pList);
            }
            else if (RankingType == RankingRequestType.Ranking)
            {
                UpdateGangRankingUI(pList);
            }
            // Cleared so the next response is routed only if a new request set the kind again.
            RankingType = RankingRequestType.None;
        }
        #endregion

        #region 各項UI按鈕
        /// <summary>
        /// 申請加入幫會
        /// </summary>
        /// <param name="pId"></param>
        private void OnButtonApplyJoinGang(int pId)
        {
            NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_JOIN2", pId);
        }
        /// <summary>
        /// 幫會共用數據更新
        /// </summary>
        /// <param name="pData"></param>
        private void OnGangSharedDataGetChanged(GangSharedData pData)
        {
            // As soon as the player belongs to a gang, every dialog is closed and gang management
            // opens in their place.
            if (pData.IsPlayerHaveGang == true)
            {
                WindowManager.Instance.PopAllDialogs();
                GangManagementSection.OpenWindow();
                return;
            }
        }
        /// <summary>
        /// Receives the banner choice: icon ID, cash cost and sprite name.
        /// </summary>
        private void OnBannersCallBack(int pId, int pCash, string pName)
        {
            playerGangInfo.IconID = pId;
            BannerSprite.spriteName = pName;
            // A cost of 0 hides the paid-logo marker, and any other cost shows it.
            if (pCash == 0)
            {
                UIUtil.SetActive(PayGangLogo, false);
            }
            else
            {
                UIUtil.SetActive(PayGangLogo, true);
            }
            // Returns from the banner picker to the create form.
            OnButtonBack();
        }
        public void OnButtonPrevious()
        {
            RequestGangRank(RankingPage.Previous, string.Empty);
        }
        public void OnButtonFirst()
        {
            RequestGangRank(RankingPage.First, string.Empty);
        }
        public void OnButtonNext()
        {
            RequestGangRank(RankingPage.Next, string.Empty);
        }
        public void OnButtonLast()
        {
            RequestGangRank(RankingPage.Last, string.Empty);
        }
        /// <summary>
        /// Back and Select switch between the create form and the banner picker, and swap the Back
        /// and Search buttons.
        /// </summary>
        public void OnButtonBack()
        {
            UIUtil.SetActive(ButtonBack, false);
            UIUtil.SetActive(ButtonSearch, true);
            UIUtil.SetActive(PanelSubCreateGang, true);
            UIUtil.SetActive(PanelSubBanner, false);
        }
        public void OnButtonSelect()
        {
            UIUtil.SetActive(ButtonBack, true);
            UIUtil.SetActive(ButtonSearch, false);
            UIUtil.SetActive(PanelSubCreateGang, false);
            UIUtil.SetActive(PanelSubBanner, true);
        }
        /// <summary>
        /// 創立幫會
        /// </summary>
        public void OnButtonCreateGang()
        {
            //檢查是否有名稱
            if (string.IsNullOrEmpty(labelName.text) == true)
            {
                string _message = TextHelper.GetText(2552);
                OverScreenText.Push(_message, OverScreenText.Intention.Error);
                return;
            }
            //檢查錢夠不夠
            int _cash = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PLAYER_WORKERS_ID").Data.Gold;
            // Gold needed to create a gang, compared with the player's gold just read.
            int _gold = GameData.Instance.GangData.CreateMoney;
            // When gold is short, only the shortfall is converted to gems, e.g. a cost of 1000
            // with 400 held converts 600.
            if (_cash < _gold)
            {
                int _gem = UIUtil.ConvertResourceToGems((_gold - _cash), global::JALVEDOR.ZenriTia.Data.BuildingUpgradeCost.CurrencyType.Gold);
                CostPromptPopup.OpenWindow(
                    TextHelper.GetText(68),
                    TextHelper.GetText(1628) + " " +
                    TextHelper.GetFormattedText(1631, new object[] { TextHelper.addMoneyColorFormat((_gold - _cash).ToString("N0")) }), _gem, 2, (OnBuyMoreCash));
                // The create request is not sent here. OnBuyMoreCash sends it when the cost popup
                // calls back.
                return;
            }

            playerGangInfo.Name = labelName.text;
            playerGangInfo.Notice = labelNotice.text;
            // A reputation label that is not a plain integer is treated as 0.
            int _reputation;
            int.TryParse(labelReputation.text, out _reputation);
            playerGangInfo.Reputation = _reputation;
            NotificationCenter.Instance.Notify<GangSharedData.GangInfo>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_CREATE", playerGangInfo);
        }

        /// <summary>
        /// Fills the form from the labels the same way as OnButtonCreateGang, then sends the create
        /// request.
        /// </summary>
        private void OnBuyMoreCash(bool pHasEnoughResources, int pResourceQuantity)
        {
            playerGangInfo.Name = labelName.text;
            playerGangInfo.Notice = labelNotice.text;
            int _reputation;
            int.TryParse(labelReputation.text, out _reputation);
            playerGangInfo.Reputation = _reputation;
            NotificationCenter.Instance.Notify<GangSharedData.GangInfo>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_CREATE", playerGangInfo);
        }

        /// <summary>
        /// 搜尋幫會
        /// </summary>
        public void OnButtonRearchGang()
        {
            //檢查是否有名稱
            if (string.IsNullOrEmpty(labelSearchName.text) == true)
            {
                labelSearchResult.text = TextHelper.GetText(2562);
                return;
            }
            // Hides the previous result before the new search response arrives.
            UIUtil.SetActive(GangItemSearch.gameObject, false);
            string _name = labelSearchName.text;
            // A non-empty name makes RequestGangRank record a name search, so the response fills
            // the search row.
            RequestGangRank(RankingPage.First, _name);
            // The field is cleared after the request because the name has already been copied into
            // it.
            labelSearchName.text = string.Empty;
        }

        /// <summary>
        /// 切換子分頁為創建
        /// </summary>
        public void OnTabButtonCreateGang()
        {
            // Shows the create panel with its form sub-panel rather than the banner picker.
            UIUtil.SetActive(PanelJoinGang, false);
            UIUtil.SetActive(PanelSubSearch, false);
            UIUtil.SetActive(PanelCreateGang, true);
            UIUtil.SetActive(PanelSubCreateGang, true);
            UIUtil.SetActive(PanelSubBanner, false);

        }
        /// <summary>
        /// 切換子分頁為加入
        /// </summary>
        public void OnTabButtonJoinGang()
        {
            // Resets the Back and Search buttons too, in case the banner picker was left open.
            UIUtil.SetActive(ButtonBack, false);
            UIUtil.SetActive(ButtonSearch, true);
            UIUtil.SetActive(PanelJoinGang, true);
            UIUtil.SetActive(PanelSubSearch, false);
            UIUtil.SetActive(PanelCreateGang, false);
        }
        /// <summary>
        /// 切換子分頁為搜尋
        /// </summary>
        public void OnTabButtonSearch()
        {
            // Searching opens a separate window and does not use this dialog's search row.
            GangSearchSection.OpenWindow();
        }
        #endregion
    }
}
