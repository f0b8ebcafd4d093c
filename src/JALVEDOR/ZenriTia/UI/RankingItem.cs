/*
 * Shows one player row in the personal or arena ranking list from a MSG_RANKUSERINFO record.
 * InitRankingData and InitArenaData store the record, call Setup to subscribe once to the shared
 * chat friend data, set DataType and fill the matching layout. Later changes to the friend data
 * refresh the add-friend button. Clicking the row body toggles an add-friend panel, and a static
 * field keeps at most one such panel open across all rows. View and attack clicks hand this row to
 * delegates set by outside code, and OnDestroy drops them along with the friend data subscription.
 */
using System.Text;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ST;
using JALVEDOR.Social;

namespace JALVEDOR.ZenriTia.UI
{
	public class RankingItem : MonoBehaviour
	{
        /// <summary>
        /// Both delegate types receive the clicked row, so a handler can read its Data and
        /// DataType.
        /// </summary>
        public delegate void DelegateRankingItemAttackPlayer(RankingItem pRankingItem);
        public delegate void DelegateRankingItemViewPlayer(RankingItem pRankingItem);

        public MSG_RANKUSERINFO Data;

        private int rankingID;
        private int rewardValue;

	    // the label for the name of the user
	    public UILabel NameLabel;
	    // the label for the battle power of the user
	    public UILabel BattlePowerLabel;
	    // the label for the number of fires of the user
	    public UILabel FiresLabel;
	    // the label for the rank of the user
	    public UILabel RankingIDLabel;
		// the label for the arena reward of this player
		public UILabel ArenaRewardLabel;
		// arena rank icon
		[SerializeField]
		private UISprite ArenaRankIcon;

	    // the root object for the attack button
	    public GameObject AttackButtonRoot;
        // the root object for the view player button (individual)
        public GameObject ViewButtonRoot;
        // the root object for the view player button (arena)
        public GameObject ViewArenaButtonRoot;
        // the root object for the shared data in arena
        public GameObject ArenaRankingUIRoot;
        // the root object for the shared data on the personal ranking
        public GameObject IndividualRankingUIRoot;
		public UISprite AttackButton;
        public DelegateRankingItemViewPlayer delegateAttackPlayer;
        public DelegateRankingItemViewPlayer delegateViewPlayer;
        public RankingDataType DataType;

        [SerializeField]
        private GameObject AddFriendRoot;
        /// <summary>
        /// Shared by every row, so opening the panel on one row closes the panel open on another.
        /// </summary>
        static private GameObject shownAddFriend;
        [SerializeField]
        private UISprite AddFriendButton;

        private DataContainer<ChatFriendSharedData> chatFriendsDataContainer;

        public void Setup()
        {
            // The null check subscribes only once, even though both Init methods call Setup on
            // every refresh.
            if (chatFriendsDataContainer == null)
            {
                chatFriendsDataContainer = DataCenter.Instance.GetData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data");
                chatFriendsDataContainer.OnDataChanged += OnFriendsDataChanged;
            }
        }

        private void OnFriendsDataChanged(ChatFriendSharedData pData)
        {
            UIUtil.SetButtonEnabled(AddFriendButton, !IsYourFriend());
        }

        public void InitArenaData(MSG_RANKUSERINFO db, int RankingID, int RewardValue)
        {
            Data = db;

            Setup();

            DataType = RankingDataType.Arena;

            rankingID = RankingID;
            rewardValue = RewardValue;

            UpdateArenaUI();
        }

        public void InitRankingData(MSG_RANKUSERINFO db, int RankingID)
        {
            Data = db;

            Setup();

            DataType = RankingDataType.Ranking;

            rankingID = RankingID;

            UpdateRankingUI();
	    }

        private void UpdateRankingUI()
        {
            NGUITools.SetActive(IndividualRankingUIRoot, true);
            NGUITools.SetActive(ArenaRankingUIRoot, false);

            // Decodes only the first Text.GetCStringSize(Data.Name) bytes of the name buffer as
            // UTF-8.
            NameLabel.text = Encoding.UTF8.GetString(Data.Name, 0, Text.GetCStringSize(Data.Name));
            RankingIDLabel.text = rankingID.ToString();
            BattlePowerLabel.text = Data.BattlePower.ToString();
            FiresLabel.text = Data.MissionStageRating.ToString();

            // The local player's own row hides attack and view, and a UserId of zero or below
            // never counts as the player's own. Other rows enable attack only when Status is 0.
            if (AuthManager.Instance.UserID == Data.UserId && Data.UserId > 0)
            {
                NGUITools.SetActive(AttackButtonRoot, false);
                NGUITools.SetActive(ViewButtonRoot, false);
            }
            else
            {
                NGUITools.SetActive(AttackButtonRoot, true);
                NGUITools.SetActive(ViewButtonRoot, true);
                UIUtil.SetButtonEnabled(AttackButton, Data.Status == 0);
            }

            UIUtil.SetButtonEnabled(AddFriendButton, !IsYourFriend());
        }

        private void UpdateArenaUI()
        {
            IndividualRankingUIRoot.SetActive(false);
            ArenaRankingUIRoot.SetActive(true);

            // if the data is boss entry or this user, don't allow to see the user
            if (AuthManager.Instance.UserID == Data.UserId && Data.UserId > 0 ||
                Data.UserId < 0) //boss battle
            {
                // Because && binds tighter than ||, the view button is hidden for the player's own
                // positive ID or for any negative ID. For example, UserId -3 hides it and another
                // player's UserId 5 shows it.
                ViewArenaButtonRoot.SetActive(false);
            }
            else
            {
                ViewArenaButtonRoot.SetActive(true);
            }
            ArenaRewardLabel.text = TextHelper.GetFormattedText(1857, rewardValue.ToString("N0"));

            // rankingID also keys the arena rank icon that is set below.
            RankingIDLabel.text = rankingID.ToString();

            NameLabel.text = Encoding.UTF8.GetString(Data.Name, 0, Text.GetCStringSize(Data.Name));

            // set the icon
		    ArenaRankIcon.spriteName = GameData.Instance.RacingRewardData.GetRankProperties(rankingID).Icon;

            UIUtil.SetButtonEnabled(AddFriendButton, !IsYourFriend());
        }

		public void OnButtonViewGetClick()
		{
            if(delegateViewPlayer != null)
            {
                delegateViewPlayer(this);
                // The notification is sent only when a view handler exists, and only after that
                // handler has run.
                NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Context.GameScene.ENEMY_BASE_VIEWED", "Ranking View Player");
            }
		}

		public void OnButtonAttackGetClick()
		{
            if (delegateAttackPlayer != null)
            {
                delegateAttackPlayer(this);
           }
		}

        public void OnAddFriendClick()
        {
            // The button is not disabled here. It changes only when the friend data changes and
            // OnFriendsDataChanged runs.
            NotificationCenter.Instance.Notify<FriendData>("JALVEDOR.NC.Manager.Chat.CHAT_AddFriend",
                new FriendData() { Id = Data.UserId, Name = Encoding.UTF8.GetString(Data.Name, 0, Text.GetCStringSize(Data.Name))});
        }

        public void OnBodyClick()
        {

            // Read before ClearShownAddFriends, which would hide this panel if it is the open one.
            // Clicking the row of an open panel therefore closes it and leaves it closed.
            bool selfIsShown = AddFriendRoot.activeSelf;
            bool isMyself = AuthManager.Instance.UserID == Data.UserId;
            bool isRegularUser = Data.UserId > 0;
            bool helpfulDataType = DataType == RankingDataType.Arena || DataType == RankingDataType.Ranking;

            // The panel opens only for another regular user's row in the Arena or Ranking list.
            bool addFriendShouldBeEnabled = !selfIsShown && !isMyself && isRegularUser && helpfulDataType;

            ClearShownAddFriends();

            NGUITools.SetActive(AddFriendRoot, addFriendShouldBeEnabled);

            if (addFriendShouldBeEnabled)
            {
                RankingItem.shownAddFriend = AddFriendRoot;
            }
        }

        private void ClearShownAddFriends()
        {
            if(shownAddFriend != null)
            {
                NGUITools.SetActive(shownAddFriend, false);
                shownAddFriend = null;
            }
        }

        private bool IsYourFriend()
        {
            // Before Setup there is no friend data, so every player counts as not a friend.
            if (chatFriendsDataContainer != null)
            {
                return chatFriendsDataContainer.Data.IsFriend(Data.UserId);
            }
            return false;
        }

        void OnDestroy()
        {
            delegateViewPlayer = null;
            delegateAttackPlayer = null;

            if(chatFriendsDataContainer != null)
            {
                // Unsubscribing keeps the shared container from calling into this destroyed row.
                chatFriendsDataContainer.OnDataChanged -= OnFriendsDataChanged;
            }
        }
    }
}
