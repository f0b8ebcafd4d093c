using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>P28-P31: mail goods, gift box tasks, achievements and the daily login reward, claimed on the started game.</summary>
    public class RewardTests
    {
        private readonly StartedGame game = StartedGame.Instance;

        private static PlayerData Player
        {
            get { return StartedGame.Player; }
        }

        [Fact]
        public void AMailedGoodsPackIsListedAndClaimedIntoTheGold()
        {
            PlayerSave save = game.Save;
            GiftMail mail;
            lock (save)
            {
                mail = game.Servers.Game.AddGiftMail(save, "Welcome back", 4 /* GoodsEmailType.OperationsResource */, 75, 0, 0, 0, 0);
            }
            MailBoxData box = DataCenter.Instance.GetData<MailBoxData>(MailBoxData.MAIL_BOX_DATA_ID).Data;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.MailBoxManager.MAILBOX_RELOAD_LIST_OF_MAILS");
            Assert.True(game.RunUntil(() => box.ContainsMailBoxItem(mail.AutoId)));
            MailBoxData.MailBoxItemData item = box.GetList().Single(m => m.ItemId == mail.AutoId);
            Assert.Equal(("Welcome back", MailBoxData.MessageAssetType.Cash, 75), (item.Message, item.AssetType, item.AssetValue));

            int gold = save.Gold;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.MailBoxManager.MAILBOX_CLAIM_MESSAGE_ASSET", mail.AutoId);
            Assert.True(game.RunUntil(() => !box.ContainsMailBoxItem(mail.AutoId) && Player.Gold == save.Gold));
            Assert.Equal(gold + 75, save.Gold);
            Assert.DoesNotContain(save.GiftMails, m => m.AutoId == mail.AutoId);
        }

        [Fact]
        public void AGiftBoxTaskShowsItsCurrentLevelAndIsClaimedOnce()
        {
            const int collector = 9;
            GiftBoxData gifts = DataCenter.Instance.GetData<GiftBoxData>(GiftBoxData.GIFT_BOX_DATA_ID).Data;
            ExtendTaskSharedData task = gifts.GetExtendTaskSharedDataById(collector);
            ValueAchievementLevelData level = GameData.Instance.AchievementData.GetValueAchievementLevelData(GameData.Instance.AchievementData.GetAchievementData(collector), task.LevelId);
            // The card shows the reward of the level the server reports (levels count from 1).
            Assert.Equal((level.AchievedValue, level.Reward.Amount), (task.GetCurrentLevelInfo().Num, task.GetCurrentLevelInfo().RewardAmount));

            game.Servers.Game.AddCounter(game.UserId, GameServer.CounterHeroesHired, level.AchievedValue);
            int shards = game.Save.Shards;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.GiftBox.GIFTBOX_REQUEST_REWARD", collector);
            Assert.True(game.RunUntil(() => task.GainFlag == 1 && Player.Shards == game.Save.Shards));
            Assert.Equal(shards + level.Reward.Amount, game.Save.Shards);
            Assert.Equal(GiftBoxDataStatus.Claimed, gifts.GetExtendTaskSharedDataById(collector).Status);
        }

        [Fact]
        public void AnAchievementRewardMovesItToItsNextLevel()
        {
            const int looter = 2;
            AchievementSharedData achievements = DataCenter.Instance.GetData<AchievementSharedData>("JALVEDOR.SharedData.AchievementSharedData.Data").Data;
            int level = achievements.GetAchievementInfo(looter).Level;
            ValueAchievementLevelData goal = GameData.Instance.AchievementData.GetValueAchievementLevelData(GameData.Instance.AchievementData.GetAchievementData(looter), level);
            game.Servers.Game.AddCounter(game.UserId, GameServer.CounterGoldLooted, goal.AchievedValue);
            int honor = game.Save.Honor;

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", looter);
            Assert.True(game.RunUntil(() => achievements.GetAchievementInfo(looter).Level == level + 1 && Player.Honor == game.Save.Honor));
            Assert.Equal(honor + goal.Reward.Amount, game.Save.Honor);
            Assert.Equal(level + 1, game.Save.Achievements.Single(a => a.TaskId == looter).LevelId);
        }

        [Fact]
        public void TodaysLoginRewardIsClaimedOnceAndItsCardRedeemed()
        {
            DailyLoginSharedData daily = DataCenter.Instance.GetData<DailyLoginSharedData>(DailyLoginSharedData.DAILYLOGIN_SHARED_DATA_ID).Data;
            DailyLoginItemInfo claimed = null;
            NotifyDelegate<DailyLoginItemInfo> onClaimed = pItem => claimed = pItem;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", onClaimed);
            int honor = game.Save.Honor;

            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_REQUEST_CLAIM");
            bool answered = game.RunUntil(() => claimed != null && Player.Honor == game.Save.Honor);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", onClaimed);

            Assert.True(answered);
            DailyLoginData day = GameData.Instance.DailyLoginData.GetDataList().Single(d => d.ID == claimed.ID);
            Assert.Equal(honor + day.StreetCredit, game.Save.Honor);
            Assert.Equal(DailyLoginItemState.Redeemed, claimed.State);
        }
    }
}
