/*
 * World chat tab, built like the gang tab but reading the world log. Messages are picked from a
 * popup list of four fixed phrases instead of typed. Clicking another player's line opens an info
 * popup whose view-base, private-chat and add-friend choices hide it and are re-raised as this
 * tab's events.
 */
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class WorldChatTab : AbstractChatLogTab
	{
		public UIPopupList chatList;
		
		public GameObject chatInfoBoxPrefab;
		private ChatUserInfo chatInfoBox;
		
		public UIScrollView scrollView;
		
		private DataContainer<ChatFriendSharedData> chatFriendsDataContainer;
		
		public event Action<long, string> OnPrivateChat;
		public event Action<long, string> OnViewPlayerBase;
		public event Action<long, string> OnAddFriend;
		
		public override void Awake()
		{
			base.Awake();
			ChatCoolTime = 15;
			ChatEnabled = true;
			chatContainer = DataCenter.Instance.GetData<ChatLogSharedData>("JALVEDOR.SharedData.ChatLogSharedData.DataWorld");
			chatFriendsDataContainer = DataCenter.Instance.GetData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data");
		}
		
		protected override void Start()
		{
			base.Start();
			// The popup is a child of ItemRoot's parent, so it is not placed as a chat row when
			// ItemRoot repositions.
			GameObject infoObj = NGUITools.AddChild(ItemRoot.transform.parent.gameObject, chatInfoBoxPrefab);
			NGUITools.SetActive(infoObj, false);
			chatInfoBox = infoObj.GetComponent<ChatUserInfo>();
			chatInfoBox.OnViewPlayerBase += OnViewPlayerBase_Relay;
			chatInfoBox.OnPrivateChat += OnPrivateChat_Relay;
			chatInfoBox.OnAddFriend += OnAddFriend_Relay;
			
			// Four localized preset phrases. The player chooses one rather than typing free text.
			List<string> textList = new List<string>{
				TextHelper.GetText(160),
				TextHelper.GetText(161),
				TextHelper.GetText(162),
				TextHelper.GetText(163),
			};
			// Hands the popup list its own copy of the phrases.
			chatList.items = new List<string>(textList);
		}
		
		private void OnDisable()
		{
			if (chatInfoBox != null)
			{
				NGUITools.SetActive(chatInfoBox.gameObject, false);
			}
		}
		
		protected override void OnChatItemClick(ChatItem item)
		{
			base.OnChatItemClick(item);
			
			long chatUserId = item.ChatData.UserId;
			if (chatUserId != AuthManager.Instance.UserID)
			{
				// The self-check repeats the enclosing test, so IsFriend alone decides whether the
				// add button shows.
				bool showAddButton = !chatFriendsDataContainer.Data.IsFriend(chatUserId) && !(AuthManager.Instance.UserID == chatUserId);
				// Opens the popup one world unit to the right of the clicked line.
				chatInfoBox.SetItem(item.transform.position + Vector3.right*1f, item.ChatData, showAddButton);
				NGUITools.SetActive(chatInfoBox.gameObject, true);
				ItemRoot.Reposition();
			}
			else
			{
				// Clicking your own line hides any open popup.
				NGUITools.SetActive(chatInfoBox.gameObject, false);
			}
		}
		
		private void OnViewPlayerBase_Relay(long id, string name)
		{
			// Without a listener, the popup stays open and the click does nothing.
			if (OnViewPlayerBase != null)
			{
				NGUITools.SetActive(chatInfoBox.gameObject, false);
				OnViewPlayerBase(id, name);		
			}
		}
		
		private void OnPrivateChat_Relay(long id, string name)
		{
			if (OnPrivateChat != null)
			{
				NGUITools.SetActive(chatInfoBox.gameObject, false);
				OnPrivateChat(id, name);		
			}
		}
		private void OnAddFriend_Relay(long id, string name)
		{
			if (OnAddFriend != null)
			{
				NGUITools.SetActive(chatInfoBox.gameObject, false);
				OnAddFriend(id, name);		
			}
		}
		
		protected override void OnSendMessage()
		{
			base.OnSendMessage();
			// The selected phrase is sent as is. The selection is not cleared, so the same phrase
			// can be sent again once the cooldown allows.
			string chatMsg = chatList.value;
			if (chatMsg.Length > 0)
			{
				NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.Chat.CHAT_SEND_WORLD", chatMsg);
			}
		}
		
	}
}
