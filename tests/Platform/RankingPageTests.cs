using System.Linq;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>RankingManager's pager: which page a pager button or a typed page asks the server for, after a page of 10 arrived.</summary>
    [Collection("Engine")]
    public class RankingPageTests
    {
        private const long UserId = 4242;

        /// <summary>The manager as the server's page pPage of a 25-player ranking (3 pages) left it.</summary>
        private static void ShowPlayerPage(int pPage)
        {
            EngineLoop.Reset();
            GameData.Instance.LoadAsynchronous();
            GameLink.RegisterOverScreenText();
            GameLink.SignIn(UserId);
            MSG_RESP_RANKINFO page = MsgFactory.Create<MSG_RESP_RANKINFO>();
            page.Type = 0;
            page.UserId = UserId;
            page.PageId = pPage;
            page.UserCount = 25;
            page.DataLen = pPage == 2 ? 5 : 10;
            GameLink.Deliver(RankingManager.Instance, page);
            GameLink.TakeSent();
        }

        private static int[] RequestedPages()
        {
            return GameLink.TakeSent().OfType<MSG_REQUEST_RANKINFO>().Select(m => m.PageId).ToArray();
        }

        [Theory]
        [InlineData(1, RankingDataPageType.Next, new[] { 2 })]
        [InlineData(2, RankingDataPageType.Next, new int[0])]      // already the last page
        [InlineData(0, RankingDataPageType.Previous, new int[0])]  // already the first page
        [InlineData(0, RankingDataPageType.Last, new[] { 2 })]
        [InlineData(0, RankingDataPageType.First, new int[0])]     // the page shown is not asked for again
        public void PagerButtonsAskForTheNeighbouringPageWithinTheRanking(int pShown, RankingDataPageType pButton, int[] pRequested)
        {
            ShowPlayerPage(pShown);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", pButton, RankingDataType.Ranking);

            Assert.Equal(pRequested, RequestedPages());
        }

        [Theory]
        [InlineData("2/3", new[] { 1 })]   // typed pages count from 1, the server's from 0
        [InlineData("9/3", new[] { 2 })]   // past the end: the last page
        [InlineData("x/3", new int[0])]    // not a number: refused
        public void ATypedPageIsReadUpToTheSlashAndKeptWithinTheRanking(string pTyped, int[] pRequested)
        {
            ShowPlayerPage(0);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO_NUMBER", pTyped, RankingDataType.Ranking);

            Assert.Equal(pRequested, RequestedPages());
        }

        [Fact]
        public void TheGangListPagesByTenThroughTheGangRankRequest()
        {
            ShowPlayerPage(0);
            MSG_RESP_RANKCONSORTIA gangs = MsgFactory.Create<MSG_RESP_RANKCONSORTIA>();
            gangs.UserId = UserId;
            gangs.Type = 0;
            gangs.PageId = 0;
            gangs.ConsortiaCount = 11;
            gangs.DataLen = 0;
            GameLink.Deliver(RankingManager.Instance, gangs);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", RankingDataPageType.Next, RankingDataType.GuildBattlePower);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Ranking.RANKING_REQUEST_RANKINFO", RankingDataPageType.Next, RankingDataType.GuildBattlePower);

            // 11 gangs make two pages: the second Next is past the end.
            MSG_REQUEST_RANKCONSORTIA request = Assert.Single(GameLink.TakeSent().OfType<MSG_REQUEST_RANKCONSORTIA>());
            Assert.Equal(1, request.PageId);
            Assert.Equal(0, request.Type);
        }
    }
}
