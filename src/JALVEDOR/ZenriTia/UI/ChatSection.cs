/*
 * A sliding chat window whose setup instantiates four tab prefabs under TabPoint and routes their
 * view, private-chat and add-friend events here. The mode methods show one tab, hide the others
 * and record themselves in lastSetTabAction. During setup, every tab is hidden and ignoreTabs
 * blocks toggle callbacks. When the show animation finishes, the recorded tab is replayed and the
 * toggles are unblocked. Viewing a player's base stores the current tab in a static field and
 * closes all dialogs. It also hands the game scene a callback that reopens this window at the
 * stored tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;

namespace JALVEDOR.ZenriTia.UI
{
    public class ChatSection : SlidingWindowSceneController
    {
        private const string WINDOW_SCENE_NAME = "Chat";

        enum Tab
        {
            World,
            Private,
            Friends,
            Gang,
        }

        public UIToggleEx worldTaggle;
        public UIToggleEx privateTaggle;
        public UIToggleEx friendsTaggle;
        public UIToggleEx gangTaggle;

        /// <summary>
        /// Static so it survives between window instances; SetupDialog consumes it and then resets
        /// it to World.
        /// </summary>
        private static Tab previousInstanceTab = Tab.World;

        public GameObject gangChatPrefab;
        public GameObject worldChatPrefab;
        public GameObject privateChatPrefab;
        public GameObject friendsListPrefab;
        public GameObject TabPoint;

        GangChatTab gangChatTab;
        WorldChatTab worldChatTab;
        PrivateChatTab privateChatTab;
        FriendsTab friendsTab;

        /// <summary>
        /// Compared by delegate equality in GetCurrentTab; delegates built from the same instance
        /// method on the same object compare equal.
        /// </summary>
        private Action lastSetTabAction;
        /// <summary>
        /// True from setup until the show animation ends, so toggle events fired while the window
        /// builds do not switch tabs.
        /// </summary>
        private bool ignoreTabs;


        /// <summary>
        /// Instantiates the prefab as a child via NGUITools and returns its component; the result
        /// is null if the prefab lacks that component.
        /// </summary>
        T CreatePrefab<T>(GameObject prefab, GameObject parent) where T : Component
        {
            GameObject obj = NGUITools.AddChild(parent, prefab);
            T tab = obj.GetComponent<T>();            
            return tab;
        }

        void Init()
        {
            gangChatTab = CreatePrefab<GangChatTab>(gangChatPrefab, TabPoint);
            worldChatTab = CreatePrefab<WorldChatTab>(worldChatPrefab, TabPoint);
            privateChatTab = CreatePrefab<PrivateChatTab>(privateChatPrefab, TabPoint);
            friendsTab = CreatePrefab<FriendsTab>(friendsListPrefab, TabPoint);

            worldChatTab.OnViewPlayerBase += OnView;
            friendsTab.OnViewPlayerBase += OnView;
            gangChatTab.OnViewPlayerBase += OnView;

            worldChatTab.OnPrivateChat += OnBeginPrivateChat;
            friendsTab.OnPrivateChat += OnBeginPrivateChat;

            worldChatTab.OnAddFriend += OnAddFriend;

            OnWorldMode();
        }
                
        public void OnWorldMode_NGUI()
        {
            // UIToggle.current is the toggle now firing. Acting only when it turns on keeps the
            // handler from running for the toggle being switched off.
            if (UIToggle.current.value && !ignoreTabs)
            {
                OnWorldMode();
            }
        }

        public void OnPrivateMode_NGUI()
        {
            if (UIToggle.current.value && !ignoreTabs)
            {
                OnPrivateMode();
            }
        }

        public void OnFriendsMode_NGUI()
        {
            if (UIToggle.current.value && !ignoreTabs)
            {
                OnFriendsMode();
            }
        }

        public void OnBeginPrivateChat(long id, string name)
        {
            // The target is set before the tab is shown, so the private tab opens on that
            // conversation.
            privateChatTab.SetChatTarget(id, name);
            OnPrivateMode();
        }

        void OnAddFriend(long id, string name)
        {
            // Asks the chat manager to add the friend, then switches to the friends tab.
            NotificationCenter.Instance.Notify<FriendData>("JALVEDOR.NC.Manager.Chat.CHAT_AddFriend", new FriendData() { Id = id, Name = name });
            OnFriendsMode();
        }


        public void OnWorldMode()
        {
            NGUITools.SetActive(worldChatTab.gameObject, true);
            NGUITools.SetActive(privateChatTab.gameObject, false);
            NGUITools.SetActive(friendsTab.gameObject, false);
            NGUITools.SetActive(gangChatTab.gameObject, false);

            lastSetTabAction = OnWorldMode;
        }

        public void OnPrivateMode()
        {
            NGUITools.SetActive(privateChatTab.gameObject, true);
            NGUITools.SetActive(worldChatTab.gameObject, false);
            NGUITools.SetActive(friendsTab.gameObject, false);
            NGUITools.SetActive(gangChatTab.gameObject, false);
            lastSetTabAction = OnPrivateMode;
        }

        public void OnFriendsMode()
        {
            NGUITools.SetActive(worldChatTab.gameObject, false);
            NGUITools.SetActive(privateChatTab.gameObject, false);
            NGUITools.SetActive(gangChatTab.gameObject, false);
            NGUITools.SetActive(friendsTab.gameObject, true);
            lastSetTabAction = OnFriendsMode;
        }

        public void OnGangMode()
        {
            DataContainer<GangSharedData> singleton = DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData");

            // Without a gang, it shows error text 2551 and leaves the current tab and
            // lastSetTabAction unchanged.
            if (!singleton.Data.IsPlayerHaveGang)
            {
                string error = TextHelper.GetText(2551);
                OverScreenText.Push(error, OverScreenText.Intention.Error);
            }
            else
            {
                NGUITools.SetActive(worldChatTab.gameObject, false);
                NGUITools.SetActive(privateChatTab.gameObject, false);
                NGUITools.SetActive(friendsTab.gameObject, false);
                NGUITools.SetActive(gangChatTab.gameObject, true);
                lastSetTabAction = OnGangMode;
            }
        }

        /// <summary>
        /// Hides three tabs; the gang tab is not touched here.
        /// </summary>
        private void OnNoneMode()
        {
            NGUITools.SetActive(worldChatTab.gameObject, false);
            NGUITools.SetActive(privateChatTab.gameObject, false);
            NGUITools.SetActive(friendsTab.gameObject, false);
        }

        /// <summary>
        /// Maps the recorded action back to a tab. Gang mode and a null action both fall through to
        /// World, so a gang view is restored as World.
        /// </summary>
        private Tab GetCurrentTab()
        {
            Tab newTab = Tab.World;

            if (lastSetTabAction == OnWorldMode)
            {
                newTab = Tab.World;
            }
            else if (lastSetTabAction == OnPrivateMode)
            {
                newTab = Tab.Private;
            }
            else if (lastSetTabAction == OnFriendsMode)
            {
                newTab = Tab.Friends;
            }

            return newTab;
        }

        private Action GetSetupActionForTab(Tab pTab)
        {
            Action newAction = OnWorldMode;

            if (pTab == Tab.World)
            {
                newAction = OnWorldMode;
            }
            else if (pTab == Tab.Private)
            {
                newAction = OnPrivateMode;
            }
            else if (pTab == Tab.Friends)
            {
                newAction = OnFriendsMode;
            }

            return newAction;
        }

        public void OnView(long id, string name)
        {            
            // Captured before OnClose, while lastSetTabAction still reflects this window.
            previousInstanceTab = GetCurrentTab();

            OnClose();
            // The callback is static, so it targets no instance of this window; it reopens a fresh
            // one that reads previousInstanceTab.
            NotificationCenter.Instance.Notify<Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
            JALVEDOR.NC.NotificationCenter.Instance.Notify<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", id, 0);
        }

        static void OnWindowRestored()
        {
            OpenWindow();
        }

        /// <summary>
        /// Tabs are created first, because GetSetupActionForTab and OnNoneMode use them. The stored
        /// tab is only recorded here; it is shown later, in ShowAnimationFinished.
        /// </summary>
        public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
        {
            Init();

            ignoreTabs = true;

            lastSetTabAction = GetSetupActionForTab(previousInstanceTab);
            previousInstanceTab = Tab.World;

            OnNoneMode();
            base.SetupDialog(parameters, onSetupDone);
        }

        static public void OpenWindow()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Makes the window slide in from the left.
            parameters[PARAM_SLIDE_START] = SlidePosition.Left;

            WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null);
        }

        /// <summary>
        /// Hides the tabs once the window is out of view.
        /// </summary>
        protected override void HideAnimationFinished()
        {
            OnNoneMode();
            base.HideAnimationFinished();
        }

        protected override void ShowAnimationFinished()
        {
            // Activates the tab chosen during setup, or the last one the user picked.
            if (lastSetTabAction != null)
            {
                lastSetTabAction();
            }

            ignoreTabs = false;

            base.ShowAnimationFinished();
        }

        public void OnClose()
        {
            WindowManager.Instance.PopAllDialogs();
        }

        /// <summary>
        /// Removes the handlers that Init added; the gang tab's view handler is not removed here.
        /// </summary>
        void OnDestroy()
        {
            worldChatTab.OnViewPlayerBase -= OnView;
            friendsTab.OnViewPlayerBase -= OnView;
            worldChatTab.OnPrivateChat -= OnBeginPrivateChat;
            friendsTab.OnPrivateChat -= OnBeginPrivateChat;
            worldChatTab.OnAddFriend -= OnAddFriend;
        }

    }
}
