/*
 * Private chat tab with a cooldown value of 4. When no target is chosen, it targets the sender of
 * the first entry in the private log. While active, it resets the unread count on each refresh.
 * Sending posts the input text to the selected player.
 */
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class PrivateChatTab : AbstractChatLogTab
	{
		public UIInput inputLabel;
		public UILabel chatToLabel;
		
		/// <summary>
		/// Zero means no target is chosen yet. RefreshChatLogUi treats it that way.
		/// </summary>
		public long SelectedId { get; private set; }
		public string SelectedName { get; private set; }
		
		private bool canClearPMs;
		
		
		public override void Awake()
		{
			base.Awake();
			ChatCoolTime = 4;
			chatContainer = DataCenter.Instance.GetData<ChatLogSharedData>("JALVEDOR.SharedData.ChatLogSharedData.DataPrivate");
		}
		
		protected override void Start()
		{
			// Set before base.Start, so any refresh before Start leaves the unread count alone.
			canClearPMs = true;
			base.Start();
		}
		
		protected override void RefreshChatLogUi(ChatLogSharedData data)
		{
			base.RefreshChatLogUi(data);
			if (SelectedId == 0 && data.ChatLog.Length > 0)
			{
				ChatData cd = data.ChatLog.GetItem(0);
				// Entry 0 is skipped when it is the local player's own message, leaving the target
				// unset.
				if (cd.UserId != AuthManager.Instance.JalvedorId)
				{
					SetChatTarget(cd.UserId, cd.PlayerName);
				}
			}
			
			if (canClearPMs && gameObject.activeSelf)
			{
				data.UnreadMessageCount = 0;
			}
		}
		
		public void SetChatTarget(long id, string name)
		{
			// This is the only place that enables chat, so sending waits until a target exists.
			ChatEnabled = true;
			SelectedId = id;
			SelectedName = name;
			chatToLabel.text = TextHelper.GetFormattedText(1865, name);
		}
		
		protected override void OnSendMessage()
		{
			base.OnSendMessage();
			string chatMsg = inputLabel.value;
			inputLabel.value = string.Empty;
			NotificationCenter.Instance.Notify<string, long>("JALVEDOR.NC.Manager.Chat.CHAT_SEND_PRIVATE", chatMsg, SelectedId);
		}
	}
}
