/*
 * Pop-up menu for one gang member. All rows share it, and it is positioned on the row that opened
 * it. Show picks the leader, vice-leader or regular variant from the player's job and the target's
 * job, sets the name labels and friend buttons, and stores the target ID and anchor. Update then
 * follows the anchor while it moves. The view, friend, promote and demote actions send a
 * notification with the stored ID and hide the menu. Remove and transfer first open a confirmation
 * prompt.
 */
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.GA;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Data;

namespace JALVEDOR.ZenriTia.UI
{
    public class GangMemberMenu : MonoBehaviour
    {
		[SerializeField]
		private UILabel[] NameLabels;
		[SerializeField]
		private GameObject RegularMenu;
		[SerializeField]
		private GameObject ViceLeaderMenu;
		[SerializeField]
		private GameObject LeaderMenu;
		[SerializeField]
		private UISprite[] FriendButtons;
		[SerializeField]
		private GameObject PromoteButton;
		[SerializeField]
		private GameObject DemoteButton;

		/// <summary>
		/// The row transform the menu follows, or null while the menu is hidden. GangMemberItem
		/// compares against it to tell whether the menu belongs to that row.
		/// </summary>
		private Transform anchor;
        private long id;

		/// <summary>
		/// The data containers are fetched on the first Show, not in Awake.
		/// </summary>
		private bool hasInit = false;
		private DataContainer<ChatFriendSharedData> chatFriendsDataContainer;
		private DataContainer<GangSharedData> GangDataContainer;
		
		private void Setup()
		{
			if(!hasInit)
			{
				chatFriendsDataContainer = DataCenter.Instance.GetData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data");
				GangDataContainer = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");

				hasInit = true;
			}
		}

		void Update()
		{
			// hasChanged is reset after each copy, so the position is rewritten only after the
			// anchor moves, for example while the list scrolls.
			if(anchor != null && anchor.hasChanged)
			{
				transform.position = anchor.position;
				anchor.hasChanged = false;
			}
		}

		public void Show(long pMembersID, string pName, GangSharedData.GangJob pJob, Transform pAnchor)
		{
			Setup();

			// No menu is shown for the player's own row. A menu that is already open elsewhere
			// stays as it is.
			if(pMembersID == AuthManager.Instance.UserID)
			{
				return;
			}
			
			for (int i = 0; i < NameLabels.Length; i++)
			{
				NameLabels[i].text = pName;
			}

			UIUtil.SetActive(RegularMenu, false);
			UIUtil.SetActive(ViceLeaderMenu, false);
			UIUtil.SetActive(LeaderMenu, false);
			
			// A leader sees the leader menu for any target. A vice leader sees the vice-leader
			// menu only for targets who are neither leader nor vice leader. Every other case falls
			// back to the regular menu.
			GangSharedData.GangJob playerJob = (GangSharedData.GangJob)GangDataContainer.Data.PlayerGangMemberInfo.Job;

			if(playerJob == GangSharedData.GangJob.Leader)
			{
				UIUtil.SetActive(LeaderMenu, true);
				// Exactly one of promote and demote is shown: demote for a vice leader, promote
				// for anyone else.
				UIUtil.SetActive(PromoteButton, pJob != GangSharedData.GangJob.ViceLeader);
				UIUtil.SetActive(DemoteButton, pJob == GangSharedData.GangJob.ViceLeader);
			}
			else if(playerJob == GangSharedData.GangJob.ViceLeader && pJob != GangSharedData.GangJob.Leader && pJob != GangSharedData.GangJob.ViceLeader)
			{
				UIUtil.SetActive(ViceLeaderMenu, true);
			}
			else
			{
				UIUtil.SetActive(RegularMenu, true);
			}

			bool isFriend = chatFriendsDataContainer.Data.IsFriend(pMembersID);

			for (int i = 0; i < FriendButtons.Length; i++)
			{
				// Friend buttons are disabled when the member is already a friend.
				UIUtil.SetButtonEnabled(FriendButtons[i], !isFriend);
			}

			id = pMembersID;
			anchor = pAnchor;
			transform.position = anchor.position;
			// Clears hasChanged so Update does not move the menu again until the anchor moves.
			anchor.hasChanged = false;
			NGUITools.SetActive(gameObject, true);
		}

		public bool isAnchoredTo(Transform pTransform)
		{
			return anchor == pTransform;
		}

        public void Hide()
        {
			anchor = null;
			NGUITools.SetActive(gameObject, false);
        }
        private static void OnWindowRestored()
        {
			GangManagementSection.OpenWindow();
        }

        public void OnViewClick()
        {
            // The saved-menu-state notification carries OnWindowRestored, which reopens the gang
            // management window. It is sent before the view request.
            NotificationCenter.Instance.Notify<System.Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
            NotificationCenter.Instance.Notify<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", id, 1);
            NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Context.GameScene.ENEMY_BASE_VIEWED", "Gang View Player");

			Hide();
        }

        public void OnAddFriendClick()
		{
            // The friend name comes from the first name label, which Show set to the member's
            // name, so NameLabels needs at least one entry.
            NotificationCenter.Instance.Notify<FriendData>("JALVEDOR.NC.Manager.Chat.CHAT_AddFriend", new FriendData 
                { 
					Id = id, 
					Name = NameLabels[0].text
				});
			
			// The friend buttons are disabled at once, without waiting for any response.
			for (int i = 0; i < FriendButtons.Length; i++)
			{
				UIUtil.SetButtonEnabled(FriendButtons[i], false);
			}

			Hide();
        }

        public void OnRemoveMemberClick()
        {
            PromptPopup.OpenWindow(
				TextHelper.GetText(36110), 
				TextHelper.GetFormattedText(36142, NameLabels[0].text), 
				TextHelper.GetText(1), 
				OnRemoveConfirm,
				null
			);
        }

        private void OnRemoveConfirm()
        {
            NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DEL_MEMBER", id);

			Hide();
        }

        public void OnTransferLeaderClick()
        {
            PromptPopup.OpenWindow(
				TextHelper.GetText(36111), 
				TextHelper.GetFormattedText(36119, NameLabels[0].text),
				TextHelper.GetText(1), 
				OnTransferConfirm,
				null
			);
        }

        private void OnTransferConfirm()
        {
			NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_GIVEN", id);
			
			Hide();
        }

        public void OnPromoteClick()
        {
            // Promote and demote send the same first two values and differ only in the last
            // argument: 0 here and 1 in OnDemoteClick.
            NotificationCenter.Instance.Notify<long, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_SET_JOB", id, 2, 0);
			
			Hide();
        }

        public void OnDemoteClick()
        {
			NotificationCenter.Instance.Notify<long, int, int>("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_SET_JOB", id, 2, 1);
			
			Hide();
		}
    }
}
