using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.Network;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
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
            using Thrown thrown = new Thrown();
            SocialPeer leader = SocialPeer.Get(game, 1);
            int gangId = leader.OwnGang();
            LeaveGang();
            // The guild hall's join button: a row per gang of the first page.
            GangJoinSection window = Screens.Open<GangJoinSection>(game, GangJoinSection.OpenWindow);
            GangJoinItem found = Widget<GangJoinItem>(window, "GangItemSearch");
            Assert.True(game.RunUntil(() => Gangs.GangListBuffer.GangInfos.Count > 0
                && window.GetComponentsInChildren<GangJoinItem>().Count(r => r != found) == System.Math.Min(10, Gangs.GangListBuffer.GangInfos.Count)));

            // The search page: the gang's name typed, the search button, the found row's apply button.
            Widget<UILabel>(window, "labelSearchName").text = leader.Name + "Gang";
            window.OnButtonRearchGang();
            Assert.True(game.RunUntil(() => found.gameObject.activeSelf && found.Name.text == leader.Name + "Gang"));
            found.OnButtonApply();
            Assert.True(game.RunUntil(() => game.Servers.Game.FindGang(gangId).Applicants.Contains(game.UserId)));

            MSG_REQUEST_DEALCONSORTIAAUTHUSER accept = MsgFactory.Create<MSG_REQUEST_DEALCONSORTIAAUTHUSER>();
            accept.ObjUserId = game.UserId;
            accept.Agree = 1;
            leader.Send(accept);
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.GangID == gangId));
            Assert.Equal(gangId, game.Save.GangId);
            Assert.Equal(leader.UserId, Gangs.PlayerGangInfo.LeaderID);
            // Now in a gang, the window gives way to the gang's own, on its info tab.
            GangManagementSection management = null;
            Assert.True(game.RunUntil(() => (management = Screens.Top<GangManagementSection>()) != null && !Screens.IsOpen("GangJoin")));
            Assert.True(game.RunUntil(() => Widget<UILabel>(management, "GuildName").text == leader.Name + "Gang"));

            // The info tab's leave button and the prompt's confirm: the prompt closes every window, the player is out of the gang;
            // the server's gang info then clears the gang data (the info tab, gone, no longer shows its banner).
            management.GetComponentInChildren<GangInformation>().OnLeavePress();
            Screens.Open<PromptPopup>(game, () => { }).OnConfirmButton();
            Assert.True(game.RunUntil(() => game.Servers.Game.GangOf(game.Save) == null && !Gangs.IsPlayerHaveGang && WindowManager.Instance.GetLoadedDialogsCount() == 0));
            Assert.DoesNotContain(game.UserId, game.Servers.Game.FindGang(gangId).Members.Keys);
            game.Servers.Game.ConnectionsOf(game.UserId).Single().Send(game.Servers.Game.BuildGangInfoFull(game.Save));
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.IconID < 0));
            thrown.None();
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
        public void ACreateTheServerRefusesShowsWhy()
        {
            SocialPeer leader = SocialPeer.Get(game, 1);
            int gangId = leader.OwnGang();
            LeaveGang();
            GangJoinSection window = Screens.Open<GangJoinSection>(game, GangJoinSection.OpenWindow);
            window.OnTabButtonCreateGang();
            // Taken into the other gang while the create page is open: the server refuses, the page says why.
            game.Servers.Game.FindGang(gangId).Members[game.UserId] = GameServer.JobMember;
            game.Save.GangId = gangId;
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, GameServer.SharedGameData().GangData.CreateMoney);
            Widget<UILabel>(window, "labelName").text = "Second" + System.Environment.TickCount % 100000;
            window.OnButtonCreateGang();
            Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<OverScreenTextLine>().Any(l => l.GetComponent<UILabel>().text == TextHelper.GetText(2575))));
            Screens.Close(game);
            // The price granted goes back: full vaults would turn later tests' gold away.
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, -GameServer.SharedGameData().GangData.CreateMoney);
        }

        [Fact]
        public void TheLeaderEditsDonatesAndSeesTheMembers()
        {
            int gangId = NewOwnGang();
            // The gang window (the guild hall's enter button) on its info tab: the members' rows, the leader's own among them.
            GangManagementSection window = Screens.Open<GangManagementSection>(game, GangManagementSection.OpenWindow);
            Assert.True(game.RunUntil(() => window.GetComponentsInChildren<GangMemberItem>().Length == Gangs.PlayerGangInfo.MemberCount));
            // The info tab's edit button: the edit page, the requirement (up to the player's might) and notice typed, its confirm button.
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Might, 7);
            int banner = Gangs.PlayerGangInfo.IconID;
            window.GetComponentInChildren<GangInformation>().OnEditPress();
            GangInformationEdit edit = window.GetComponentInChildren<GangInformationEdit>();
            Widget<UIInput>(edit, "RequiredRepInput").value = "7";
            Widget<UIInput>(edit, "NoticeInput").value = "Strong only";
            edit.OnEditConfirm();
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.Notice == "Strong only" && Gangs.PlayerGangInfo.MinBattlePowerRequirement == 7));
            Assert.Equal(7, game.Servers.Game.FindGang(gangId).LimitBattlePower);
            Assert.Equal(banner, Gangs.PlayerGangInfo.IconID);
            Assert.Equal("Strong only", Widget<UILabel>(window, "GuildNoticeLabel").text);

            // The donation tab (its type 1 gives shards): 5 typed, its donate button and the prompt's confirm; shown again, it lists the donation.
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Shards, 5);
            int shards = game.Save.Shards;
            window.DonationPressed();
            GangDonation donation = window.GetComponentInChildren<GangDonation>();
            Widget<UIInput>(donation, "DonationInput").value = "5";
            donation.OnDonationPressed();
            Screens.Open<CostPromptPopup>(game, () => { }).OnConfirmButton();
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.Wealth == 5));
            Assert.Equal(shards - 5, game.Save.Shards);
            Assert.Equal(5, game.Servers.Game.FindGang(gangId).Wealth);
            window.GuildInfoPressed();
            window.DonationPressed();
            Assert.True(game.RunUntil(() => Gangs.MemberListBuffer.MemberInfos.Any(m => m.UserID == game.UserId && m.HeroChipDonation == 5)));
            Screens.Close(game);
        }

        [Fact]
        public void TheLeaderAcceptsAnApplicantIntoTheGangThenRemovesThem()
        {
            int gangId = NewOwnGang();
            SocialPeer applicant = SocialPeer.Get(game, 2);
            applicant.LeaveGang();
            MSG_REQUEST_JOINCONSORTIA2 join = MsgFactory.Create<MSG_REQUEST_JOINCONSORTIA2>();
            join.ConsortiaId = gangId;
            Assert.Equal(0, applicant.Ask<MSG_RESP_JOINCONSORTIA2>(join).ErrorCode);

            // The gang window's applicants tab: the applicant's row and its accept button.
            GangManagementSection window = Screens.Open<GangManagementSection>(game, () => GangManagementSection.OpenWindowToTab(GangManagementSection.GangManagementTabType.MemberApplications));
            GangApplicantItem row = null;
            Assert.True(game.RunUntil(() => (row = window.GetComponentsInChildren<GangApplicantItem>().FirstOrDefault(a => a.name == "item_" + applicant.UserId.ToString("D9"))) != null));
            row.OnAcceptClicked();
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.MemberCount == 2));
            Assert.True(game.Servers.Game.FindGang(gangId).Members.ContainsKey(applicant.UserId));

            // The info tab: the new member's row opens the member menu, its Remove; the prompt names the member, its confirm.
            using Thrown thrown = new Thrown();
            window.GuildInfoPressed();
            GangMemberItem member = null;
            Assert.True(game.RunUntil(() => (member = window.GetComponentsInChildren<GangMemberItem>().FirstOrDefault(m => Widget<UILabel>(m, "NameLabel").text == applicant.Name)) != null));
            member.OnBodyClicked();
            member.menu.OnRemoveMemberClick();
            PromptPopup prompt = Screens.Open<PromptPopup>(game, () => { });
            Assert.Equal(TextHelper.GetFormattedText(36142, applicant.Name), prompt.ContentsLabel.text);
            prompt.OnConfirmButton();
            Assert.True(game.RunUntil(() => !game.Servers.Game.FindGang(gangId).Members.ContainsKey(applicant.UserId) && Gangs.PlayerGangInfo.MemberCount == 1));
            Screens.Close(game);
            thrown.None();
        }

        [Fact]
        public void TheGangLevelsUpStudiesAFlagAndBuysItsUses()
        {
            using Thrown thrown = new Thrown();
            int gangId = NewOwnGang();
            Gang gang = game.Servers.Game.FindGang(gangId);
            gang.Wealth = 100000;
            game.Servers.Game.ConnectionsOf(game.UserId).Single().Send(game.Servers.Game.BuildGangInfoFull(game.Save));
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.Wealth == 100000));

            // The gang window's study tab: a row for the gang's level, then one per flag (riches, protection).
            GangManagementSection window = Screens.Open<GangManagementSection>(game, () => GangManagementSection.OpenWindowToTab(GangManagementSection.GangManagementTabType.Study));
            GangStudyItem level = Widget<GangStudyItem>(window, "GangStudyItemList0");
            GangStudyItem protection = Widget<GangStudyItem>(window, "GangStudyItemList2");
            level.OnUpgrade();
            Upgrade();
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.Level + 1 == gang.Level && gang.Level == 2));
            Assert.Equal(GameServer.SharedGameData().GangData.LevelsData.GetLevelDataByLevel(2).LeaguerNum, Gangs.PlayerGangInfo.MaxMemberCount);

            GangDataBag.GangFlagLevelData flag = Gangs.GetFlagLevelDataFromMagicID(101);
            protection.OnUpgrade();
            Upgrade();
            Assert.True(game.RunUntil(() => Gangs.GetFlagLevelDataFromMagicID(101).Level == flag.Level + 1));
            int studied = Gangs.GetFlagLevelDataFromMagicID(101).ID;

            protection.OnActivateClicked();
            Screens.Open<PromptPopup>(game, () => { }).OnConfirmButton();
            Assert.True(game.RunUntil(() => Gangs.PlayerGangInfo.ActivatedFlagID == studied && Gangs.PlayerGangInfo.ActivatedFlagNum == 1));
            Assert.Equal(100000 - GameServer.SharedGameData().GangData.LevelsData.GetLevelDataByLevel(1).UpgradeMoney - flag.UpgradeMoney - GameServer.SharedGameData().GangData.FlagsData.GetFlagDataByID(studied).CostMoney, gang.Wealth);

            // The row's buy button: the flags window, a slot per flag kind, the active flag and its uses on the buy panel.
            ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.GuildHall);
            protection.OnBuyClicked();
            GangFlagsSection flags = Screens.Open<GangFlagsSection>(game, () => { });
            Assert.True(game.RunUntil(() => Widget<UILabel>(flags, "AmountLabel").text == "1"
                && Widget<UILabel>(flags, "FlagName").text == TextHelper.GetText(GameServer.SharedGameData().GangData.FlagsData.GetFlagDataByID(studied).NameID)));
            // The player's own guild wealth (what donations earn), as the server's role info brings it; the buy button.
            int price = GameServer.SharedGameData().GangData.FlagsData.GetFlagDataByID(studied).Buy_PersonalMoney;
            lock (game.Save)
            {
                game.Save.GuildWealth += price;
            }
            game.Servers.Game.ConnectionsOf(game.UserId).Single().Send(game.Servers.Game.BuildRoleInfo(game.Save));
            Assert.True(game.RunUntil(() => Gangs.PlayerGangMemberInfo.HeroChipDonation == game.Save.GuildWealth));
            flags.OnBuyClick();
            Assert.True(game.RunUntil(() => Gangs.PlayerGangFlagInfo.AvailableFlagsByMagicID[101].UsesRemaining == 1));
            Assert.Equal("1", Widget<UILabel>(flags.GetComponentsInChildren<GangFlagItem>(true).First(), "CountLabel").text);
            // The next role info (a login's) still holds the bought use.
            lock (game.Save)
            {
                game.Save.GuildWealth += price;
            }
            game.Servers.Game.ConnectionsOf(game.UserId).Single().Send(game.Servers.Game.BuildRoleInfo(game.Save));
            Assert.True(game.RunUntil(() => Gangs.PlayerGangMemberInfo.HeroChipDonation == game.Save.GuildWealth && game.Save.GuildWealth >= price));
            Assert.Equal(1, Gangs.PlayerGangFlagInfo.AvailableFlagsByMagicID[101].UsesRemaining);
            Screens.Close(game);
            thrown.None();
        }

        /// <summary>The level-up page the row's upgrade button opened: its upgrade button, the prompt's confirm, its back button.</summary>
        private void Upgrade()
        {
            GangFlagInfoSection info = Screens.Open<GangFlagInfoSection>(game, () => { });
            info.OnUpgradeClick();
            Screens.Open<PromptPopup>(game, () => { }).OnConfirmButton();
            Assert.True(game.RunUntil(() => Screens.Top<GangFlagInfoSection>() != null));
            info.OnBackPress();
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

        /// <summary>Leaves any gang the player is in with the notice the gang window's leave prompt sends (the button itself: the first test).</summary>
        private void LeaveGang()
        {
            if (game.Servers.Game.GangOf(game.Save) == null)
            {
                return;
            }
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_DEL_MEMBER", game.UserId);
            Assert.True(game.RunUntil(() => game.Servers.Game.GangOf(game.Save) == null && !Gangs.IsPlayerHaveGang));
        }

        /// <summary>
        /// A new gang the player leads, made on the join window's create page (the name typed, the create button; the price
        /// granted first); the window gives way to the gang's own, which shows its name.
        /// </summary>
        private int NewOwnGang()
        {
            LeaveGang();
            ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, GameServer.SharedGameData().GangData.CreateMoney);
            int gold = game.Save.Gold;
            string name = "Ours" + System.Environment.TickCount % 100000;
            GangJoinSection window = Screens.Open<GangJoinSection>(game, GangJoinSection.OpenWindow);
            window.OnTabButtonCreateGang();
            Widget<UILabel>(window, "labelName").text = name;
            Widget<UILabel>(window, "labelNotice").text = "welcome";
            window.OnButtonCreateGang();
            Assert.True(game.RunUntil(() => Gangs.IsPlayerHaveGang && Gangs.PlayerGangInfo.Name == name));
            Assert.Equal(gold - GameServer.SharedGameData().GangData.CreateMoney, game.Save.Gold);
            GangManagementSection management = null;
            Assert.True(game.RunUntil(() => (management = Screens.Top<GangManagementSection>()) != null && Widget<UILabel>(management, "GuildName").text == name));
            Screens.Close(game);
            return Gangs.PlayerGangInfo.GangID;
        }

        /// <summary>The window's widget pName (a label the player types into, an item the code fills), found by its name in the scene.</summary>
        private static T Widget<T>(UnityEngine.Component pWindow, string pName) where T : UnityEngine.Component
        {
            return pWindow.GetComponentsInChildren<T>(true).First(w => w.name == pName);
        }
    }
}
