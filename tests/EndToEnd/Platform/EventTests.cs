using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.SOP;
using JALVEDOR.Util;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>P43: the event list and the app promotion the platform service publishes, loaded by SopEventCarnivalManager and SopAppPromotionManager.</summary>
    public class EventTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        [Fact]
        public void AnOpenWebEventFromTheServiceIsListedWithTheSignedLink()
        {
            lock (game.Servers.Http.Events)
            {
                game.Servers.Http.Events.Add(new Dictionary<string, string>
                {
                    { "Name", "Gold rush" }, { "Comment", "Double loot" }, { "Time", "" }, { "RewardComment", "" }, { "TaskID", "2" },
                    { "ImageIcon", "2" }, { "SmallIcon", "1" }, { "Url", game.Servers.Http.BaseUrl + "/rush?key={signed_key}" },
                    { "StartTime", "" }, { "EndTime", "" }, { "Remark", "" },
                });
            }
            game.Servers.Http.EventsOpen = true;

            new SopEventCarnivalManager().InitData(MonoBehaviourUtility.Instance);
            EventCarnivalData events = DataCenter.Instance.GetData<EventCarnivalData>(EventCarnivalData.EVENT_CARNIVAL_DATA_ID).Data;
            bool loaded = game.RunUntil(() => events.IsOpen && events.GetCount() == 1);
            game.Servers.Http.EventsOpen = false;
            lock (game.Servers.Http.Events)
            {
                game.Servers.Http.Events.Clear();
            }

            Assert.True(loaded);
            EventCarnivalItemData item = events.GetList()[0];
            Assert.Equal(("Gold rush", EventTaskType.Web, TextHelper.GetText(1879)), (item.Name, item.Type, item.ButtonComment));
            Assert.Equal(game.Servers.Http.BaseUrl + "/rush?key=" + SopGameProperty.Instance.SignedKey, item.Url);
        }

        [Fact]
        public void ThePromotedAppIsLoadedWithItsImageAndLink()
        {
            game.Servers.Http.Promotion = new Dictionary<string, string>
            {
                { "id", "7" }, { "title", "Try our racer" }, { "content", "Install and get 50 gems" }, { "img", game.Servers.Http.BaseUrl + "/promo.png" },
                { "points", "50" }, { "points_name", "gems" }, { "target_app_sign", "example.racer" }, { "click_url", game.Servers.Http.BaseUrl + "/racer" },
            };

            DataContainer<PromotionData> shared = DataCenter.Instance.GetData<PromotionData>(PromotionData.PROMOTION_DATA_ID);
            PromotionData before = shared.Data;
            new SopAppPromotionManager().InitData(MonoBehaviourUtility.Instance);
            bool loaded = game.RunUntil(() => shared.Data != null && shared.Data != before);
            game.Servers.Http.Promotion = null;

            Assert.True(loaded);
            PromotionData promotion = shared.Data;
            Assert.Equal(("7", "example.racer", "Try our racer", game.Servers.Http.BaseUrl + "/racer"), (promotion.PromotionId, promotion.PromotedAppId, promotion.Title, promotion.ClickUrl));
            Assert.NotNull(promotion.BackgroundImage);
        }
    }
}
