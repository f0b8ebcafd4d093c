/*
 * Gang chat tab built on the shared chat-log tab. It reads the gang chat log, and clicking another
 * player's line opens an info popup beside it. The popup offers view base, private chat and, for
 * non-friends only, add friend. Each choice hides the popup and is re-raised as this tab's event.
 * Sending posts the label's text as gang chat.
 */
using System;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class GangChatTab : AbstractChatLogTab
	{
		public UILabel chatList;
		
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
			// Cooldown value handed to the base class. The world tab uses the same value, and the
			// private tab uses 4.
			ChatCoolTime = 15;
			ChatEnabled = true;
			chatContainer = DataCenter.Instance.GetData<ChatLogSharedData>("JALVEDOR.SharedData.ChatLogSharedData.DataGang");
			chatFriendsDataContainer = DataCenter.Instance.GetData<ChatFriendSharedData>("JALVEDOR.SharedData.ChatFriendSharedData.Data");
		}
		
		protected override void Start()
		{
			base.Start();
			// The popup is a child of ItemRoot's parent, not of ItemRoot, so it is not placed as a
			// chat row when ItemRoot repositions.
			GameObject infoObj = NGUITools.AddChild(ItemRoot.transform.parent.gameObject, chatInfoBoxPrefab);
			NGUITools.SetActive(infoObj, false);
			chatInfoBox = infoObj.GetComponent<ChatUserInfo>();
			chatInfoBox.OnViewPlayerBase += OnViewPlayerBase_Relay;
			chatInfoBox.OnPrivateChat += OnPrivateChat_Relay;
			chatInfoBox.OnAddFriend += OnAddFriend_Relay;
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
			
			long gangChatUserId = item.ChatData.UserId;
			if (gangChatUserId != AuthManager.Instance.UserID)
			{
				// The self-check repeats the enclosing test, so IsFriend alone decides whether the
				// add button shows.
				bool showAddButton = !chatFriendsDataContainer.Data.IsFriend(gangChatUserId) && !(AuthManager.Instance.UserID == gangChatUserId);
				// Opens the popup one world unit to the right of the clicked line.
				chatInfoBox.SetItem(item.transform.position + Vector3.right*1f, item.ChatData, showAddButton);
				NGUITools.SetActive(chatInfoBox.gameObject, true);
				ItemRoot.Reposition();
			}
			else
			{
				// Clicking your own line hides any open popup instead of showing one.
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
			string chatMsg = chatList.text;
			// An empty label sends nothing and is left as is. The label is cleared only after a
			// send.
			if (chatMsg.Length > 0)
			{
				NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Manager.Chat.CHAT_SEND_GANG", chatMsg);
				chatList.text = string.Empty;
			}
		}
		
	}
}
