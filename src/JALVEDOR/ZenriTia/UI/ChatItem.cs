/*
 * A single chat row that hides itself in Awake until SetChat supplies data; passing null hides it
 * again. Own messages show the own-name label, align right and hide both mute sprites. Other
 * players' messages show the regular name label, align left and show whichever mute sprite matches
 * the current state. Clicks are forwarded through the OnItemClick and OnMute events to the owning
 * chat tab.
 */
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using System;

namespace JALVEDOR.ZenriTia.UI
{

    public class ChatItem : MonoBehaviour
    {
        public UILabel OwnNameLabel;
        public UILabel NameLabel;
        public UILabel TextLabel;        
    	public UISprite muteOnSprite;
    	public UISprite muteOffSprite;

        public ChatData ChatData
        {
            get;
            private set;
        }

        private int id = 0;

        public event System.Action<ChatItem> OnMute;
        public event System.Action<ChatItem> OnItemClick;

        void Awake()
        {
            NGUITools.SetActive(this.gameObject, false);
        }

        public void SetChat(ChatData cd, bool ownChat, bool mute)
        {
            ChatData = cd;
            if (ChatData == null)
            {
                NGUITools.SetActive(this.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(this.gameObject, true);

                // Both labels get the same text from format 1864; the ownChat flag below decides
                // which one is visible.
                OwnNameLabel.text = TextHelper.GetFormattedText(1864, ChatData.PlayerName);
                NameLabel.text = TextHelper.GetFormattedText(1864, ChatData.PlayerName);
                TextLabel.text = ChatData.Message;

                NGUITools.SetActive(NameLabel.gameObject, !ownChat);
                NGUITools.SetActive(OwnNameLabel.gameObject, ownChat);

                
                if (ownChat)
                {
                    TextLabel.pivot = UIWidget.Pivot.Right;
                    NGUITools.SetActive(muteOnSprite.gameObject, false);
                    NGUITools.SetActive(muteOffSprite.gameObject, false);
                }
                else
                {
                    TextLabel.pivot = UIWidget.Pivot.Left;
                    // The "on" sprite shows while the user is muted and the "off" sprite
                    // otherwise, so exactly one appears for other players.
                    NGUITools.SetActive(muteOnSprite.gameObject, mute);
                    NGUITools.SetActive(muteOffSprite.gameObject, !mute);
                }
            }
        }

        public int Id
        {
            get
            {
                return this.id;
            }
            set
            {
                if (value != this.id)
                {
                    this.id = value;
                    // Renames the object only when the id changes; for example, 42 becomes
                    // "00042item".
                    gameObject.name = this.id.ToString("D5") + "item";
                }
            }
        }

        /// <summary>
        /// Both click handlers check for null because no listener may have subscribed.
        /// </summary>
        public void OnMuteClick()
        {
            if (OnMute != null)
                OnMute.Invoke(this);
        }


        public void OnClick()
        {
            if (OnItemClick != null)
                OnItemClick.Invoke(this);
        }
    }
}
