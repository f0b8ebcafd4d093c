using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>Gangs through GangManager: search, join, create, management, flags and studies, gang chat.</summary>
    public class GangTests : System.IDisposable
    {
        private readonly StartedGame game = StartedGame.Instance;

        /// <summary>Gangs are entered from the guild hall, which this player lacks: leave the gang for the tests after.</summary>
        public void Dispose()
        {
            LeaveGang();
            // The server's gang info after the leave, as the next login brings it: the client forgets the gang's flag.
            game.Servers.Game.ConnectionsOf(game.UserId).Single().Send(game.Servers.Game.BuildGangInfoFull(game.Save));
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.ActivatedFlagID <= 0));
        }

        private GangSharedData Gangs
        {
            get { return DataCenter.Instance.GetData<GangSharedData>("JALVEDOR.SharedData.GangSharedData").Data; }
        }

        [Fact]
        public void SearchingAndApplyingJoinsTheOtherPlayersGangOnceTheyAccept()
        {
            SocialPeer leader = SocialPeer.Get(game, 1);
            int gangId = leader.OwnGang();
            LeaveGang();
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_RANK", 0, 0, leader.Name + "Gang");
            Assert.True(game.RunUntil(() => Gangs.GangListBuffer.GangInfos.Any(g => g.GangID == gangId)));

            int? answer = null;
            NotifyDelegate<int> onJoin = pError => answer = pError;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2", onJoin);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_JOIN2", gangId);
            bool answered = game.RunUntil(() => answer != null);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.GangManager.GANG_RESP_JOIN2", onJoin);
            Assert.True(answered && answer == 0);
            Assert.Contains(game.UserId, game.Servers.Game.FindGang(gangId).Applicants);

            MSG_REQUEST_DEALCONSORTIAAUTHUSER accept = MsgFactory.Create<MSG_REQUEST_DEALCONSORTIAAUTHUSER>();
            accept.ObjUserId = game.UserId;
            accept.Agree = 1;
            leader.Send(accept);
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.GangID == gangId));
            Assert.Equal(gangId, game.Save.GangId);
            Assert.Equal(leader.UserId, Gangs.PlayerGangInfo.LeaderID);
        }

        [Fact]
        public void CreatingAGangPaysItsPriceAndMakesThePlayerLeader()
        {
            int gangId = NewOwnGang();

            Gang gang = game.Servers.Game.FindGang(gangId);
            Assert.Equal(game.UserId, gang.LeaderId);
            Assert.Equal(gang.Name, Gangs.PlayerGangInfo.Name);
            Assert.Equal((int)GangSharedData.GangJob.Leader, Gangs.PlayerGangMemberInfo.Job);
            Assert.True(game.RunUntil(() => StartedGame.Player.Gold == game.Save.Gold));
        }

        [Fact]
        public void TheLeaderEditsDonatesAndSeesTheMembers()
        {
            int gangId = NewOwnGang();
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_EDIT", 7, 2, "Strong only");
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.Notice == "Strong only" && Gangs.PlayerGangInfo.IconID == 2));
            Assert.Equal(7, game.Servers.Game.FindGang(gangId).LimitBattlePower);

            // The donation screen's type 1 gives shards (GangDonation.OnDonateConfirm).
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Shards, 5);
            int shards = game.Save.Shards;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DONATION", 1, 5);
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.Wealth == 5));
            Assert.Equal(shards - 5, game.Save.Shards);
            Assert.Equal(5, game.Servers.Game.FindGang(gangId).Wealth);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_MEMBER_LIST", gangId, 0, 1);
            Assert.True(game.RunUntil(() => Gangs.MemberListBuffer.MemberInfos.Any(m => m.UserID == game.UserId && m.HeroChipDonation == 5)));
        }

        [Fact]
        public void TheLeaderAcceptsAnApplicantIntoTheGang()
        {
            int gangId = NewOwnGang();
            SocialPeer applicant = SocialPeer.Get(game, 2);
            applicant.LeaveGang();
            MSG_REQUEST_JOINCONSORTIA2 join = MsgFactory.Create<MSG_REQUEST_JOINCONSORTIA2>();
            join.ConsortiaId = gangId;
            Assert.Equal(0, applicant.Ask<MSG_RESP_JOINCONSORTIA2>(join).ErrorCode);

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_APPLICANT_LIST", 0);
            Assert.True(game.RunUntil(() => Gangs.ApplicantListBuffer.ApplicantInfos.Any(a => a.UserID == applicant.UserId && a.Name == applicant.Name)));
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_PROCESS_APPLICANT_ACCEPT", applicant.UserId);
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.MemberCount == 2));
            Assert.True(game.Servers.Game.FindGang(gangId).Members.ContainsKey(applicant.UserId));
        }

        [Fact]
        public void TheGangLevelsUpStudiesAFlagAndBuysItsUses()
        {
            int gangId = NewOwnGang();
            Gang gang = game.Servers.Game.FindGang(gangId);
            gang.Wealth = 100000;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_UPGRADE", 0, 0);
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.Level + 1 == gang.Level && gang.Level == 2));
            Assert.Equal(GameServer.SharedGameData().GangData.LevelsData.GetLevelDataByLevel(2).LeaguerNum, Gangs.PlayerGangInfo.MaxMemberCount);

            GangDataBag.GangFlagLevelData flag = Gangs.GetFlagLevelDataFromMagicID(101);
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_UPGRADE", 1, flag.ID);
            Assert.True(game.RunUntil(() => Gangs.GetFlagLevelDataFromMagicID(101).Level == flag.Level + 1));
            int studied = Gangs.GetFlagLevelDataFromMagicID(101).ID;

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_BUY_FLAG", 0, studied, 1);
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.ActivatedFlagID == studied && Gangs.PlayerGangInfo.ActivatedFlagNum == 1));
            Assert.Equal(100000 - GameServer.SharedGameData().GangData.LevelsData.GetLevelDataByLevel(1).UpgradeMoney - flag.UpgradeMoney - GameServer.SharedGameData().GangData.FlagsData.GetFlagDataByID(studied).CostMoney, gang.Wealth);
        }

        [Fact]
        public void GangChatComesBackFromTheGang()
        {
            if (game.Servers.Game.GangOf(game.Save) == null)
            {
                NewOwnGang();
            }
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Chat.CHAT_SEND_GANG", "gang meets at dawn");

            Assert.True(game.RunUntil(() => SocialTests.Lines(ChatLogSharedData.SHARED_DATA_GANG).Contains("gang meets at dawn")));
        }

        /// <summary>Leaves any gang the player is in (the leave button of the gang screen).</summary>
        private void LeaveGang()
        {
            if (game.Servers.Game.GangOf(game.Save) == null)
            {
                return;
            }
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DEL_MEMBER", game.UserId);
            Assert.True(game.RunUntil(() => game.Servers.Game.GangOf(game.Save) == null && !Gangs.IsPlayerHaveGang));
        }

        /// <summary>A new gang the player leads, created through the create screen's request (the price added first).</summary>
        private int NewOwnGang()
        {
            LeaveGang();
            game.Save.Gold += GameServer.SharedGameData().GangData.CreateMoney;
            int gold = game.Save.Gold;
            GangSharedData.GangInfo info = new GangSharedData.GangInfo { Name = "Ours" + System.Environment.TickCount % 100000, Notice = "welcome", IconID = 1 };
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_CREATE", info);
            Assert.True(game.RunUntil(() => Gangs.IsPlayerHaveGang && Gangs.PlayerGangInfo.Name == info.Name));
            Assert.Equal(gold - GameServer.SharedGameData().GangData.CreateMoney, game.Save.Gold);
            return Gangs.PlayerGangInfo.GangID;
        }
    }
}
