/*
 * A small popup for a chat user. SetItem places it just above a given position, shows the name and
 * sets the friend button from the friendable flag. It also disables the private-message button and
 * asks the chat manager whether that user is online. The button is enabled only when a matching
 * online response arrives. Its buttons raise events carrying the user's id and name.
 */
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using System;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{

    public class ChatUserInfo : MonoBehaviour
    {
        public UILabel NameLabel;
        public UISprite friendButtonSprite;
        public GameObject priavteMessageButton;

        public event Action<long, string> OnPrivateChat;
        public event Action<long, string> OnViewPlayerBase;
        public event Action<long, string> OnAddFriend;

        ChatData chatData;
        void Awake()
        {
            // Registered for the whole lifetime of the component and removed in OnDestroy, so
            // responses are filtered by id rather than by timing.
            NotificationCenter.Instance.AddListener<long, bool>("JALVEDOR.NC.Manager.Chat.RESPONSE_ID_ONLINE", OnResponseOnline);
        }

        void OnDestroy()
        {
            NotificationCenter.Instance.RemoveListener<long, bool>("JALVEDOR.NC.Manager.Chat.RESPONSE_ID_ONLINE", OnResponseOnline);
        }

        public void SetItem(Vector3 pos, ChatData chatData, bool friendable)
        {
            this.chatData = chatData;
            transform.position = pos;
            // Moves to the given world position first, then shifts 16 units up in local space.
            transform.localPosition += new Vector3(0, 16.0f, 0);
            NameLabel.text = this.chatData.PlayerName;

            UIUtil.SetButtonEnabled(friendButtonSprite, friendable);
            UIUtil.SetButtonEnabled(priavteMessageButton, false);

            NotificationCenter.Instance.Notify<long>("JALVEDOR.NC.Manager.Chat.CHECK_ID_ONLINE", chatData.UserId);
        }

        private void OnResponseOnline(long id, bool online)
        {
            // Offline replies and replies for other users are ignored, leaving the button
            // disabled.
            if (online && id == chatData.UserId)
            {                
                UIUtil.SetButtonEnabled(priavteMessageButton, true);
            }
        }

        public void OnView_NGUI()
        {
            if (OnViewPlayerBase != null)
                OnViewPlayerBase(chatData.UserId, chatData.PlayerName);
        }

        public void OnPrivateChat_NGUI()
        {
            if (OnPrivateChat != null)
                OnPrivateChat(chatData.UserId, chatData.PlayerName);
        }

        public void OnAddFriend_NGUI()
        {
            if (OnAddFriend != null)
                OnAddFriend(chatData.UserId, chatData.PlayerName);
        }
    }
}
