/*
 * Lets the player donate shards to their gang and shows a paged list of member donations. The
 * cached shard balance comes from player data and is kept current by its change event. That
 * balance is the upper bound the donation input is clamped to on every edit and on every balance
 * change. Pressing donate opens a cost confirmation popup, and only a confirming callback sends
 * the donation request. When the panel is enabled it refreshes the gang flag and asks for member
 * page 0. The rows are filled from the GANG_RESP_MEMBER_LIST response.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
    /// <summary>
    /// 控制捐贈幫會籌碼
    /// </summary>
    public class GangDonation : MonoBehaviour
    {
        [SerializeField]
        UISprite FlagIcon;
        [SerializeField]
        UILabel ShardsLabel;
        [SerializeField]
        UIInput DonationInput;

        [SerializeField]
        UIPageController PageController;
        [SerializeField]
        GameObject MemberDonationItemPrefab;
        [SerializeField]
        UIScrollView ItemsScrollView;
        [SerializeField]
        UIGrid ItemRoot;

        DataContainer<PlayerData> playerResourceDataContainer;
        /// <summary>
        /// Cached balance, used both for the label and as the upper limit of a valid donation.
        /// </summary>
        int playerCurrentShards;

        DataContainer<GangSharedData> GangDataContainer;
        List<MemberDonationItem> MemberDonationItemList = new List<MemberDonationItem>();

        void Awake()
        {
            // Starts from an empty page state until the first member list response arrives.
            PageController.SetUIToPage(0, 0);
            playerResourceDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
            playerResourceDataContainer.OnDataChanged += OnPlayerDataChange;
            // The balance is read directly once, because OnPlayerDataChange fires only on later
            // changes.
            playerCurrentShards = playerResourceDataContainer.Data.Shards;
            UpdateShardsUI();

            // Every edit of the input runs the clamp, so the field never holds more than the
            // balance for long.
            EventDelegate.Add(DonationInput.onChange, OnDonationAmountChanged);

            PageController.pageChangeCallback = OnPageChange;

            GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");
            GangDataContainer.OnDataChanged += OnGangDataChange;

            NotificationCenter.Instance.AddListener<GangSharedData.GangMemberList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_MEMBER_LIST", SetDonationMemberItems);
        }

        void OnEnable()
        {
            // Hides rows left from the last visit so stale members do not show while the new
            // request is pending.
            for (int i = 0; i < MemberDonationItemList.Count; i++)
            {
                MemberDonationItemList[i].Hide();
            }
            OnGangDataChange(GangDataContainer.Data);
            // The gang ID comes from the shared gang data, page index 0 is the first page, and the
            // third argument is the same 1 used by OnPageChange.
            NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_MEMBER_LIST", GangDataContainer.Data.PlayerGangInfo.GangID, 0, 1);
        }

        void OnGangDataChange(GangSharedData pData)
        {
            FlagIcon.spriteName = GameData.Instance.GangData.FlagIconsData.GetFlagIconDataByID(pData.PlayerGangInfo.IconID).ImageIcon;
        }

        void OnPlayerDataChange(PlayerData pData)
        {
            playerCurrentShards = pData.Shards;
            UpdateShardsUI();
        }

        void UpdateShardsUI()
        {
            ShardsLabel.text = playerCurrentShards.ToString("N0");
            // Re-clamps after a balance change, e.g. an input of 500 becomes "300" when the
            // balance drops to 300.
            SanatizeDonationShards();
        }

        void OnDonationAmountChanged()
        {
            SanatizeDonationShards();
        }

        /// <summary>
        /// Integers above the balance become the balance, and negatives become "0". Non-numeric or
        /// overflowing text, e.g. "abc" or "99999999999", becomes "0". An empty field is left
        /// empty.
        /// </summary>
        void SanatizeDonationShards()
        {
            int val = 0;
            if (int.TryParse(DonationInput.value, out val))
            {
                if (val > playerCurrentShards)
                {
                    DonationInput.value = playerCurrentShards.ToString();
                }
                else if (val < 0)
                {
                    DonationInput.value = (0).ToString();
                }
            }
            else if (string.IsNullOrEmpty(DonationInput.value) == false)
            {  // We consider inputting empty texts are okay... but typing invalid texts are not.
                DonationInput.value = (0).ToString();
            }
        }

        public void OnDonationPressed()
        {
            SanatizeDonationShards();
            // After the clamp the field is either empty or parses as an int, so int.Parse does not
            // throw here. Empty counts as 0.
            int amount = (string.IsNullOrEmpty(DonationInput.value)) ? 0 : int.Parse(DonationInput.value);

            // A zero amount opens no popup and sends nothing.
            if (amount > 0)
            {   // Are you sure to send X shard?
                CostPromptPopup.OpenWindow(
                    TextHelper.GetText(36122),  // Donation (Gang)
                    TextHelper.GetText(36123), // Are you sure Veteran send X to Gang_____?
                    amount, 3, OnDonateConfirm
                );
            }
        }

        private void OnDonateConfirm(bool hasResources, int pAmount)
        {
            // The donation is sent only when the popup reports that the player has the resources,
            // using the amount the popup passes back.
            if (hasResources == true)
            {
                NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DONATION", 1, pAmount);
            }
        }

        /// <summary>
        /// The UI page counts from 1 and the request counts from 0, with the same gang ID and
        /// trailing 1 as in OnEnable.
        /// </summary>
        void OnPageChange(int pPage)
        {
            // Request for member data
            NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_MEMBER_LIST", GangDataContainer.Data.PlayerGangInfo.GangID, pPage - 1, 1);
        }

        /// <summary>
        /// 設置畫面
        /// </summary>
        /// <param name="pList"></param>
        private void SetDonationMemberItems(GangSharedData.GangMemberList pList)
        {
            // Rows are reused by index, so row i shows member i of the current page.
            UIUtil.TrimList<MemberDonationItem>(MemberDonationItemList, pList.MemberInfos.Count);

            MemberDonationItem _item;
            GangSharedData.GangMemberInfo _data;
            for (int i = 0; i < pList.MemberInfos.Count; i++)
            {
                _data = pList.MemberInfos[i];
                _item = UIUtil.GetItem<MemberDonationItem>(MemberDonationItemList, i, ItemRoot.gameObject, MemberDonationItemPrefab);
                _item.Set(i, _data.Name, _data.Job, _data.HeroChipDonation, _data.HeroChipDonation);
            }

            ItemRoot.Reposition();
            ItemsScrollView.ResetPosition();

            // Ceiling division by 10 members per page, e.g. 11 members give (11+9)/10 = 2 pages.
            int _maxPages = (pList.MemberCount + 9) / 10;
            // PageId counts from 0, and the controller shows it counting from 1.
            PageController.SetUIToPage(pList.PageId + 1, _maxPages);
            PageController.PageDataReceived();
        }

        void OnDestroy()
        {
            // Undoes every subscription made in Awake so the containers and notification center
            // stop calling into a destroyed object.
            EventDelegate.Remove(DonationInput.onChange, OnDonationAmountChanged);
            if (playerResourceDataContainer != null)
            {
                playerResourceDataContainer.OnDataChanged -= OnPlayerDataChange;
            }
            if (GangDataContainer != null)
            {
                GangDataContainer.OnDataChanged -= OnGangDataChange;
            }
            PageController.pageChangeCallback = null;
            NotificationCenter.Instance.RemoveListener<GangSharedData.GangMemberList>("JALVEDOR.NC.Manager.GangManager.GANG_RESP_MEMBER_LIST", SetDonationMemberItems);
        }
    }
}
