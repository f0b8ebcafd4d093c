/*
 * A friend row. SetFriend stores the id and name, fills the label and uses the online flag as
 * ChatEnabled. That flag switches the private-chat button and greys both sprites when the friend
 * is offline. The buttons raise events with the friend's id and name; removal instead passes the
 * row itself.
 */
using TNetSdk;
using UnityEngine;
using System;

namespace JALVEDOR.ZenriTia.UI
{
    public class FriendItem : MonoBehaviour
    {
        public long FriendId { get; private set; }
        public string FriendName { get; private set; }

        public UILabel nameLabel;
        public UISprite privateChatSprite;
        public UIButton privateChatButton;
        public UISprite onlineSprite;

        public event Action<long, string> OnPrivateChat;
        public event Action<long, string> OnViewPlayerBase;
        public event Action<FriendItem> OnRemoveFriend;

        /// <summary>
        /// The getter reads the button's state, so it reflects any direct changes to
        /// privateChatButton.enabled.
        /// </summary>
        public bool ChatEnabled
        {
            get { return this.privateChatButton.enabled; }
            set
            {
                this.privateChatButton.enabled = value;
                this.privateChatSprite.IsGrayscaled = !value;
                this.onlineSprite.IsGrayscaled = !value;
            }
        }

        public void Awake()
        {

        }

        public void Start()
        {

        }

        public void OnView_NGUI()
        {
            if (OnViewPlayerBase != null)
                OnViewPlayerBase(FriendId, FriendName);
        }

        public void OnPrivateChat_NGUI()
        {
            if (OnPrivateChat != null)
                OnPrivateChat(FriendId, FriendName);
        }

        /// <summary>
        /// Passes the item rather than its id, so the listener can also remove this row.
        /// </summary>
        public void OnRemove_NGUI()
        {
            if (OnRemoveFriend != null)
                OnRemoveFriend(this);
        }

        public void SetFriend(long id, string name, bool online)
        {
            this.FriendId = id;
            this.FriendName = name;
            this.ChatEnabled = online;
            nameLabel.text = FriendName;
        }
    }
}
