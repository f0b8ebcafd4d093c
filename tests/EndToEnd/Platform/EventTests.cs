using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.SOP;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>
    /// The events the platform service publishes, in the gift box's events tab, and its app promotion, shown when
    /// the login gift box closes; both as the SDK's start (its auto login) loads them.
    /// </summary>
    public class EventTests : ThrownLog
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void AnOpenWebEventFromTheServiceIsListedAndItsButtonOpensTheSignedLink()
        {
            // Both events must be listed before the box opens. The web event's Url carries the
            // {signed_key} placeholder that the game fills in.
            Assert.True(Published(new Dictionary<string, string>
            {
                { "Name", "Gold rush" }, { "Comment", "Double loot" }, { "Time", "" }, { "RewardComment", "" }, { "TaskID", "2" },
                { "ImageIcon", "2" }, { "SmallIcon", "1" }, { "Url", game.Servers.Http.BaseUrl + "/rush?key={signed_key}" },
                { "StartTime", "" }, { "EndTime", "" }, { "Remark", "" },
            }, GemWeek()));

            GiftBoxSection box = RewardTests.OpenGiftBox(game);
            box.OnEventsTabPress();
            EventCarnivalItem[] items = box.EventsRoot.GetComponentsInChildren<EventCarnivalItem>();
            EventCarnivalItem item = items[0];
            // items[0] is the first event published, and its button shows text 1879.
            Assert.Equal(("Gold rush", TextHelper.GetText(1879)), (item.labelTitle.text, item.labelButtonComment.text));
            item.ButtonGetClick();
            // The click hands the SDK a LoadWebView call whose link has the placeholder replaced
            // by the player's signed key. That call is the newest entry in the SDK's call log.
            Assert.Equal("LoadWebView:" + game.Servers.Http.BaseUrl + "/rush?key=" + SopGameProperty.Instance.SignedKey, IGGSDKPlugin.Calls[IGGSDKPlugin.Calls.Count - 1]);

            // A shop event's button opens the shop on its stash page.
            Assert.Equal(("Gem week", TextHelper.GetText(1878)), (items[1].labelTitle.text, items[1].labelButtonComment.text));
            items[1].ButtonGetClick();
            bool shop = game.RunUntil(() => Screens.Top<ShopSection>() != null);
            // Gives -1 when the shop never opened, so the assertion below fails on a count
            // mismatch instead of a null reference.
            int packs = shop ? Screens.Top<ShopSection>().ItemRoot.GetComponentsInChildren<ShopPurchaseItem>().Length : -1;
            WindowManager.Instance.PopAllDialogs();
            Assert.Equal(JALVEDOR.ZenriTia.Data.GameData.Instance.ShopData.getPurchaseGemAndResourcesShopData().ShopItems.Length, packs);
        }

        [Fact]
        public void AnEventWithoutALinkIsListedWithTheOthers()
        {
            // A plain event sent without a Url, then a shop event.
            Assert.True(Published(new Dictionary<string, string>
            {
                { "Name", "Town fair" }, { "Comment", "" }, { "Time", "" }, { "RewardComment", "" }, { "TaskID", "0" },
                { "ImageIcon", "1" }, { "SmallIcon", "" }, { "StartTime", "" }, { "EndTime", "" }, { "Remark", "" },
            }, GemWeek()));
            // The event data is marked open even when one of its events was sent without a Url.
            Assert.True(DataCenter.Instance.GetData<EventCarnivalData>(EventCarnivalData.EVENT_CARNIVAL_DATA_ID).Data.IsOpen);
        }

        /// <summary>The platform service publishes pEvents to the next sign-in and takes them back; true once the game lists them all.</summary>
        private bool Published(params Dictionary<string, string>[] pEvents)
        {
            lock (game.Servers.Http.Events)
            {
                game.Servers.Http.Events.AddRange(pEvents);
            }
            game.Servers.Http.EventsOpen = true;

            IGGSDKPlugin.AutoLogin();
            // Matching pEvents.Length exactly means a sign-in that returned more or fewer events
            // never counts as loaded.
            bool loaded = game.RunUntil(() => DataCenter.Instance.GetData<EventCarnivalData>(EventCarnivalData.EVENT_CARNIVAL_DATA_ID).Data.GetCount() == pEvents.Length);
            // The events are closed and cleared even when loading failed, so later sign-ins
            // publish nothing.
            game.Servers.Http.EventsOpen = false;
            lock (game.Servers.Http.Events)
            {
                game.Servers.Http.Events.Clear();
            }
            return loaded;
        }

        /// <summary>A shop event (task 1).</summary>
        private static Dictionary<string, string> GemWeek() => new Dictionary<string, string>
        {
            { "Name", "Gem week" }, { "Comment", "" }, { "Time", "" }, { "RewardComment", "" }, { "TaskID", "1" },
            { "ImageIcon", "1" }, { "SmallIcon", "" }, { "Url", "" }, { "StartTime", "" }, { "EndTime", "" }, { "Remark", "" },
        };

        [Fact]
        public void ThePromotedAppOpensWhenTheLoginGiftBoxCloses()
        {
            game.Servers.Http.Promotion = new Dictionary<string, string>
            {
                { "id", "7" }, { "title", "Try our racer" }, { "content", "Install and get 50 gems" }, { "img", game.Servers.Http.BaseUrl + "/promo.png" },
                { "points", "50" }, { "points_name", "gems" }, { "target_app_sign", "example.racer" }, { "click_url", game.Servers.Http.BaseUrl + "/racer" },
            };
            // Removing the stored viewing date lets the promotion show, and the end of the test
            // checks that the key is written again.
            PlayerPrefs.DeleteKey(GameSceneContext.LAST_PROMOTION_VIEWED_DATE_KEY);
            // The start-up config the game asks first, then the SDK's start.
            SopGameMaintanceManager.Instance.Init();
            // Waits for the start-up config to set the promotion flag before the SDK's start runs.
            bool flagged = game.RunUntil(() => SopGameMaintanceManager.IsMaintenanceCheckDone && SopGameProperty.Instance.IsPromotionShowFlag);
            DataContainer<PromotionData> shared = DataCenter.Instance.GetData<PromotionData>(PromotionData.PROMOTION_DATA_ID);
            // The earlier object is kept so the wait below notices a newly loaded promotion rather
            // than an old one.
            PromotionData before = shared.Data;
            IGGSDKPlugin.AutoLogin();
            bool loaded = game.RunUntil(() => shared.Data != null && shared.Data != before);
            // Cleared so that later sign-ins receive no promotion.
            game.Servers.Http.Promotion = null;
            Assert.True(flagged && loaded);

            // The box the base opens on login, closed by its close button.
            WindowManager.Instance.PopAllDialogs();
            game.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, 5);
            GiftBoxSection.OpenWindowToEvents();
            // Clicking the section window closes the gift box, and that close is what brings up
            // the promotion.
            RewardTests.Shown(game).mSectionWindow.SendMessage("OnClick");
            // The promotion must be the top dialog, not merely loaded behind another one.
            bool shown = game.RunUntil(() => Object.FindObjectOfType<PromotionSection>() != null && WindowManager.Instance.GetDialogAtDepth(0).name == "Promotion");
            string title = shown ? Object.FindObjectOfType<PromotionSection>().mSectionWindow.TitleLabel.text : null;
            WindowManager.Instance.PopAllDialogs();

            Assert.Equal("Try our racer", title);
            Assert.True(PlayerPrefs.HasKey(GameSceneContext.LAST_PROMOTION_VIEWED_DATE_KEY));
            // The shared data keeps the id and click link sent by the server.
            Assert.Equal(("7", game.Servers.Http.BaseUrl + "/racer"), (shared.Data.PromotionId, shared.Data.ClickUrl));
        }
    }
}
