using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using UnityEngine;
using Xunit;

namespace Tests.Platform
{
    /// <summary>The day cards DailyLoginManager builds from the server's streak (1913), over the shipped 7-day DailyLogin data.</summary>
    [Collection("Engine")]
    public class DailyLoginTests
    {
        private static DailyLoginManager Start()
        {
            EngineLoop.Reset();
            GameData.Instance.LoadAsynchronous();
            return GameLink.NewManager<DailyLoginManager>();
        }

        private static MSG_RESP_GAINDAILYAWARD Streak(int pDays, int pTaken, int pHeroId = 0)
        {
            MSG_RESP_GAINDAILYAWARD message = MsgFactory.Create<MSG_RESP_GAINDAILYAWARD>();
            message.ContinueLoginDay = (byte)pDays;
            message.LoginGainAward = (byte)pTaken;
            message.HeroId = pHeroId;
            return message;
        }

        private static DailyLoginSharedData Data()
        {
            return DataCenter.Instance.GetData<DailyLoginSharedData>(DailyLoginSharedData.DAILYLOGIN_SHARED_DATA_ID).Data;
        }

        /// <summary>R redeemed, C current (today's, claimable), A awards still to come.</summary>
        private static string States()
        {
            return string.Concat(Data().GetAllDailyLoginItemList().Select(i => i.State == DailyLoginItemState.Redeemed ? 'R' : i.State == DailyLoginItemState.Current ? 'C' : 'A'));
        }

        [Theory]
        [InlineData(3, 0, "RRRCAAA", 4, true)]   // three days behind, today's not taken: day 4 is today's and selected
        [InlineData(3, 1, "RRRAAAA", 3, false)]  // today's (day 3) already taken: it stays selected, nothing to claim
        public void TheStreakMarksPastDaysRedeemedAndOnlyTodaysUnclaimedCardClaimable(int pDays, int pTaken, string pStates, int pSelected, bool pCanClaim)
        {
            DailyLoginManager manager = Start();

            GameLink.Deliver(manager, Streak(pDays, pTaken));

            Assert.Equal(pStates, States());
            Assert.Equal(pSelected, Data().SelectedItemInfo.ID);
            Assert.Equal(pCanClaim, Data().SelectedItemInfo.CanClaim);
        }

        [Fact]
        public void TheClaimAnswerRedeemsTodaysCardAndTellsTheScreen()
        {
            DailyLoginManager manager = Start();
            GameLink.Deliver(manager, Streak(6, 0));
            DailyLoginItemInfo claimed = null;
            NotifyDelegate<DailyLoginItemInfo> onClaim = pItem => claimed = pItem;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", onClaim);

            // Day 7 gives hero 101 (Heroes.xml): the card shows the hero the server granted.
            GameLink.Deliver(manager, Streak(7, 1, 101));
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", onClaim);

            Assert.Equal("RRRRRRR", States());
            Assert.Equal(7, claimed.ID);
            Assert.False(claimed.CanClaim);
            Assert.Equal(GameData.Instance.HeroData.GetHeroData(101).Name, claimed.HeroName);
        }
    }
}
