/*
 * Base behaviour for chat log tabs. Start subscribes to the shared chat log container and creates
 * sixteen ChatItem rows under the grid. The rows are refilled on every container change and
 * whenever the tab is re-enabled. Sending calls the subclass hook OnSendMessage, greys out the
 * send button and records the time. Update then counts down ChatCoolTime seconds on the label and
 * re-enables the button. Subclasses must assign chatContainer before Start runs, because Start
 * subscribes to it and reads its data.
 */
using System.Collections.Generic;
using TNetSdk;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
    public abstract class AbstractChatLogTab : MonoBehaviour
    {
        public GameObject chatItemPrefab;
        public UIGrid ItemRoot;
        public List<ChatItem> Items { get; private set; }
        public DataContainer<ChatLogSharedData> chatContainer { get;  protected set; }
        public UIButton sendButton;
        public UISprite sendSprite;
        public UILabel chatCoolLabel;
        public int ChatCoolTime
        {
            get;
            set;
        }

        public bool ChatEnabled
        {
            get;
            set;
        }

        int displayTime;

        /// <summary>
        /// Starts far in the past so the button can unlock on the first Update. For example, with
        /// ChatCoolTime 10 at Time.time 0, timeleft is -40.
        /// </summary>
        float lastSendTime = -50.0f;

        public virtual void Awake()
        {
            SetChatEnabled(false);
            Items = new List<ChatItem>();
        }

        protected virtual void Start()
        {            
            chatContainer.OnDataChanged += RefreshChatLogUi;

            for (int i = 0; i < 16; ++i)
            {
                GameObject item = NGUITools.AddChild(ItemRoot.gameObject, chatItemPrefab);
                item.name = (i+1).ToString("d2") + "ChatItem";
                ChatItem si = item.GetComponent<ChatItem>();

                si.OnItemClick += OnChatItemClick;
                si.OnMute += OnChatItemMute;

                Items.Add(si);
            }

            ItemRoot.Reposition();
            RefreshChatLogUi(chatContainer.Data);
        }

        public virtual void Update()
        {
            // Runs only while the button is disabled and chat is allowed; while ChatEnabled is
            // false the button stays off and the label is left alone.
            if (!sendButton.enabled && ChatEnabled)
            {
                float timeleft = ((lastSendTime + ChatCoolTime) - Time.time);

                if (timeleft <= 0)
                {
                    SetChatEnabled(true);
                    chatCoolLabel.text = string.Empty;
                }
                else
                {
                    // Truncates to whole seconds, so 3.7 shows "3" and the final partial second
                    // shows "0". The label is rewritten only when that whole number changes.
                    int t = (int)timeleft;
                    if (displayTime != t)
                    {
                        displayTime = t;
                        chatCoolLabel.text = displayTime.ToString();

                    }
                }
            }
        }

        void OnEnable()
        {
            // OnEnable can run before Start on first activation, when a subclass may not yet have
            // set the container; Items is also still empty then.
            if (chatContainer != null)
                RefreshChatLogUi(chatContainer.Data);
        }

        protected virtual void OnChatItemClick(ChatItem item)
        {
        }

        protected virtual void OnChatItemMute(ChatItem item)
        {
            chatContainer.Data.ToggleMute(item.ChatData.UserId);
            // Raising the change event makes RefreshChatLogUi run, which redraws every row's mute
            // icons for that user.
            chatContainer.NotifyChange();
        }

        /// <summary>
        /// Reads the container's data directly, not the parameter. Rows past the end of the log get
        /// null, which makes each ChatItem hide itself.
        /// </summary>
        protected virtual void RefreshChatLogUi(ChatLogSharedData data)
        {
            for (int i = 0; i < Items.Count; ++i)
            {                
                if (i < chatContainer.Data.ChatLog.Length)
                {
                    ChatData chat = chatContainer.Data.ChatLog.GetItem(i);
                    // A row counts as the player's own when the player id matches the message's
                    // user id; own rows get no mute buttons.
                    bool ownChat = PlayerManager.Instance.PlayerId == chat.UserId;
                    bool mute = chatContainer.Data.IsMuted(chat.UserId);
                    Items[i].SetChat(chat, ownChat, mute);
                }
                else
                {
                    Items[i].SetChat(null, false, false);
                }
            }
            ItemRoot.Reposition();
        }

        /// <summary>
        /// Disabling the button here is what lets Update start the cooldown, measured from
        /// lastSendTime.
        /// </summary>
        public void OnSendClick()
        {
            OnSendMessage();
            SetChatEnabled(false);
            lastSendTime = Time.time;
        }

        protected virtual void OnSendMessage()
        {
        }

    	/// <summary>
    	/// Update treats a disabled sendButton as "cooling down"; the sprite is greyed whenever the
    	/// button is off.
    	/// </summary>
    	void SetChatEnabled(bool value)
    	{
    		sendButton.enabled = value;
    		sendSprite.IsGrayscaled = !value;
    	}

        protected virtual void OnDestroy()
        {
            // Unsubscribes so the shared container stops calling into this destroyed tab.
            chatContainer.OnDataChanged -= RefreshChatLogUi;
        }
    }
}
