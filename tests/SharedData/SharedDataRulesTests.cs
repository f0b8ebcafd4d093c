using System.Collections.Generic;
using JALVEDOR.ZenriTia.SharedData;
using Xunit;

namespace Tests.SharedData
{
    /// <summary>
    /// Rules of the shared data that the chat and daily login jobs rest on.
    /// </summary>
    public class SharedDataRulesTests
    {
        [Fact]
        public void ChatLogKeepsNewestFirstWithinItsCapAndDropsMutedSenders()
        {
            var log = new ChatLogSharedData(3);
            log.ToggleMute(99);
            for (int i = 1; i <= 5; i++)
            {
                log.Append(i, "player" + i, "message " + i);
                log.Append(99, "muted", "spam " + i);
            }

            Assert.Equal(3, log.ChatLog.Length);
            Assert.Equal(new[] { "message 5", "message 4", "message 3" },
                new[] { log.ChatLog.GetItem(0).Message, log.ChatLog.GetItem(1).Message, log.ChatLog.GetItem(2).Message });
            Assert.Equal(5, log.UnreadMessageCount);
        }

        [Theory]
        [InlineData(29, 0, 1)]   // day 29, award not taken: first page
        [InlineData(30, 0, 31)]  // day 30, award not taken: second page
        [InlineData(30, 1, 1)]   // day 30, award taken: still the first page
        [InlineData(31, 1, 31)]  // day 31, award taken: second page
        public void DailyLoginShowsThePageOfTheCurrentDay(int pContinueDays, int pLoginGainAward, int pFirstShownId)
        {
            var data = new DailyLoginSharedData();
            for (int id = 1; id <= 60; id++)
                data.AddDailyLoginItem(new DailyLoginItemInfo { ID = id });
            data.SetContinueDays(pContinueDays, pLoginGainAward);

            List<DailyLoginItemInfo> page = data.GetCurrentDailyLoginItemList();

            Assert.Equal(pFirstShownId, page[0].ID);
            Assert.Equal(data.MaxItemCount, page.Count);
        }
    }
}
