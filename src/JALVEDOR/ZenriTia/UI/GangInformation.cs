/*
 * Shows the player's gang: its name, rank, wealth, member count, notice and flag, plus a paged
 * list of member rows, and shows or hides the edit, disband and leave buttons by the player's job.
 * The header is redrawn from the shared gang data container on each change event and again on
 * every enable. Member rows arrive through a notification that answers a member-list request,
 * which is sent on enable and on each page change. Opening the edit panel hides the list, pager
 * and info block, and the panel's close callback shows them again. Awake subscribes to the data
 * container, the pager and the member-list notification, and OnDestroy removes those
 * subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangInformation : MonoBehaviour
    {
        // The flag & name
        [SerializeField]
        private UISprite GuildFlag;

        [SerializeField]
        private UILabel GuildName;

        [SerializeField]
        private UILabel RankingLabel;

        [SerializeField]
        private UILabel GuildCoin;

        [SerializeField]
        private UILabel MembersLabel;

        [SerializeField]
        private UILabel GuildNoticeLabel;

        [SerializeField]
        private UIPageController PageController;

        /// <summary>
        /// Pool of row components, filled on demand by UIUtil.GetItem in SetMemberItems. Entries
        /// stay in the list across page loads and are only hidden when the panel is enabled again.
        /// </summary>
        private List<GangMemberItem> GangMemberItemList = new List<GangMemberItem>();

        [SerializeField]
        private GameObject GangMemberItemPrefab;

        [SerializeField]
        private UIScrollView ItemScrollView;

        [SerializeField]
        private UIGrid ItemRoot;

        [SerializeField]
        private GangInformationEdit GangEdit;

        [SerializeField]
        private GameObject InfoBlockRoot;

        [SerializeField]
        private GameObject EditButton;

        [SerializeField]
        private GameObject DisbandButton;

        [SerializeField]
        private GameObject LeaveButton;
        
        [SerializeField]
        private GangMemberMenu MembersMenu;

        private DataContainer<GangSharedData> GangDataContainer;

        #region Functions

        private void Awake()
        {
            // The pager starts at page 0 of 0 until the first member-list response supplies the
            // real page and total.
            this.PageController.SetUIToPage(0, 0);

            GangEdit.CloseCallback = OnEditClose;
            PageController.pageChangeCallback = OnPageChange;

            // Shared gang data. The header is rebuilt from it on every change event, so changes
            // made elsewhere appear without reopening the panel.
            GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
            GangDataContainer.OnDataChanged += OnGangDataChange;

            // Member-list responses are routed to SetMemberItems, which rebuilds the rows.
            NotificationCenter.Instance.AddListener<GangSharedData.GangMemberList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_MEMBER_LIST", SetMemberItems);
        }

        private void OnEnable()
        {
            // Hides rows left from an earlier visit so that old members are not visible before the
            // new response arrives.
            for (int i = 0; i < GangMemberItemList.Count; i++)
                GangMemberItemList[i].Hide();

            OnGangDataChange(GangDataContainer.Data);
            // Asks for page index 0 of this gang's member list. The answer comes back through
            // SetMemberItems.
            NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_MEMBER_LIST", GangDataContainer.Data.PlayerGangInfo.GangID, 0, 0);
        }

        private void OnGangDataChange(GangSharedData pData)
        {
            SetGuildInformation(pData.PlayerGangInfo.Name, pData.PlayerGangInfo.RankID, pData.PlayerGangInfo.Wealth,
                pData.PlayerGangInfo.MemberCount, pData.PlayerGangInfo.MaxMemberCount, pData.PlayerGangInfo.Notice);
            // Maps the gang's icon ID to a sprite name through game data. OnEditPress later reads
            // this sprite name back to fill the edit panel.
            GuildFlag.spriteName = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(pData.PlayerGangInfo.IconID).ImageIcon;

            // The set of visible action buttons depends on the player's own job, not on the member
            // list.
            SetUIToJob(pData.PlayerGangMemberInfo.Job);
        }

        private void SetGuildInformation(
            string pName,
            int pRank,
            uint pCoins,
            int pCurrentMembers,
            int pMaxMembers,
			string pGuildNotice)
        {
            GuildName.text = pName;
            // The N0 format adds group separators and drops decimals. For example, 12345 shows as
            // 12,345 in an en-US culture.
            RankingLabel.text = pRank.ToString("N0");
            GuildCoin.text = pCoins.ToString("N0");
            MembersLabel.text = TextHelper.GetDividedText(pCurrentMembers, pMaxMembers);
            GuildNoticeLabel.text = pGuildNotice;
        }

        public void OnEditPress()
        {
            // Most edit fields are filled from the labels on screen, but the battle-power
            // requirement has no label and is read from the data container.
            GangEdit.Open(GuildFlag.spriteName, GuildName.text, GuildNoticeLabel.text, GangDataContainer.Data.PlayerGangInfo.MinBattlePowerRequirement);
            
            // Hides the list, pager and info block while the edit panel is open. OnEditClose shows
            // them again through GangEdit.CloseCallback.
            UIUtil.SetActive(ItemScrollView.gameObject, false);
            UIUtil.SetActive(PageController.gameObject, false);
            UIUtil.SetActive(InfoBlockRoot, false);
        }

        private void OnEditClose()
        {
            UIUtil.SetActive(ItemScrollView.gameObject, true);
            UIUtil.SetActive(PageController.gameObject, true);
            UIUtil.SetActive(InfoBlockRoot, true);
        }

        public void OnDisbandPress()
        {
            // OnDisband runs only when the user confirms. The other callback closes all dialogs.
            PromptPopup.OpenWindow(
                TextHelper.GetText(36109),
                TextHelper.GetText(36121),
                TextHelper.GetText(1),
                OnDisband,
                () =>
                {
                    WindowManager.Instance.PopAllDialogs();
                });
        }

        private void OnDisband()
        {
            // The delete-member request carries the player's own user ID.
            NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DEL_MEMBER", AuthManager.Instance.UserID);
        }

        public void OnLeavePress()
        {
            PromptPopup.OpenWindow(
                TextHelper.GetText(36108),
                TextHelper.GetText(36120),
                TextHelper.GetText(1),
                OnDisband,
                () =>
                {
                    WindowManager.Instance.PopAllDialogs();
                });
        }

        private void OnLeave()
        {
            NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DEL_MEMBER", AuthManager.Instance.UserID);
        }

        private void OnPageChange(int pPage)
        {
            // The pager counts pages from 1, while the request uses a zero-based index. For
            // example, pPage 3 requests index 2.
            NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_MEMBER_LIST", GangDataContainer.Data.PlayerGangInfo.GangID, pPage - 1, 0);
        }

        private void SetMemberItems(GangSharedData.GangMemberList pList)
        {
            // The pool is trimmed to the returned member count before the loop, so the loop only
            // reuses or creates rows at indices 0 to Count-1.
            UIUtil.TrimList(GangMemberItemList, pList.MemberInfos.Count);

            GangMemberItem item;
            GangSharedData.GangMemberInfo memberInfo;

            for (int i = 0; i < pList.MemberInfos.Count; ++i)
            {
                memberInfo = pList.MemberInfos[i];

                item = UIUtil.GetItem(GangMemberItemList, i, ItemRoot.gameObject, GangMemberItemPrefab);

                item.SetData(memberInfo.UserID, memberInfo.Name, memberInfo.Job, memberInfo.BattlePower, memberInfo.HeroChipDonation, memberInfo.LogoutDay);
                // Zero-padded names keep alphabetical order equal to list order, for example index
                // 7 becomes item_07, so any sorting by name follows the list.
                item.setSortableName(i);
                // Every row shares this single menu instance. It is assigned after SetData, so the
                // first SetData call on a new row runs while menu is still null.
                item.menu = MembersMenu;
            }

            // The grid is laid out and the scroll view reset only after all rows are filled, so
            // the new page starts at the top.
            ItemRoot.Reposition();
            ItemScrollView.ResetPosition();

            // Ten members per page, using ceiling division. 25 members gives (25+9)/10 = 3 pages,
            // 20 gives 2, and 0 gives 0.
            int lTotalPage = (pList.MemberCount + 9) / 10;
            // The response's PageId is zero-based, so it is shifted by one for the one-based
            // pager.
            PageController.SetUIToPage(pList.PageId + 1, lTotalPage);
            PageController.PageDataReceived();
        }

        private void SetUIToJob(int pJobID)
        {
            // Job 1 gets edit and disband but no leave. Job 2 gets edit and leave. Any other job
            // gets only leave.
            UIUtil.SetActive(EditButton, (pJobID == 1) || (pJobID == 2));
            UIUtil.SetActive(DisbandButton, (pJobID == 1));
            UIUtil.SetActive(LeaveButton, (pJobID != 1));
        }

        private void OnDestroy()
        {
            // Undoes each subscription made in Awake so the destroyed panel is no longer called
            // back.
            GangEdit.CloseCallback = null;
            PageController.pageChangeCallback = null;
            GangDataContainer.OnDataChanged -= OnGangDataChange;

            NotificationCenter.Instance.RemoveListener<GangSharedData.GangMemberList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_MEMBER_LIST", SetMemberItems);
        }

        #endregion
    }
}
