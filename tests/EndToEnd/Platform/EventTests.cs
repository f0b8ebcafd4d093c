using System.Collections.Generic;
using JALVEDOR.DC;
using JALVEDOR.SOP;
using JALVEDOR.Util;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>P43: the event list the platform service publishes, loaded by SopEventCarnivalManager into the gift box's events.</summary>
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
    }
}
