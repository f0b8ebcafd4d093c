using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.Platform
{
    /// <summary>Mail goods, gift box tasks and the daily login reward, claimed from the gift box's rows; achievements.</summary>
    public class RewardTests : ThrownLog
    {
        private readonly StartedGame game = StartedGame.Instance;

        private static PlayerData Player
        {
            get { return StartedGame.Player; }
        }

        /// <summary>Opens the gift box from the main menu's button (over no other window) and runs until it is shown.</summary>
        public static GiftBoxSection OpenGiftBox(StartedGame pGame)
        {
            WindowManager.Instance.PopAllDialogs();
            // The result of this wait is not checked; the main menu's button is pressed either
            // way.
            pGame.RunUntil(() => WindowManager.Instance.GetLoadedDialogsCount() == 0, 5);
            UnityEngine.Object.FindObjectOfType<MainMenu>().OnGiftBoxButtonPress();
            return Shown(pGame);
        }

        /// <summary>Runs until the gift box is the window shown on top, and gives it.</summary>
        public static GiftBoxSection Shown(StartedGame pGame)
        {
            Func<DialogInfo> top = () => WindowManager.Instance.GetDialogAtDepth(0);
            // Waiting for the show animation to finish means the box's rows exist before callers
            // read them.
            Assert.True(pGame.RunUntil(() => top() != null && top().name == "GiftBox" && top().state == DialogInfo.DialogState.ShowAnimationFinished));
            // The dialog's scene controller is cast to Component so its children can be searched
            // for the section.
            return ((Component)top().dialogSceneController).GetComponentInChildren<GiftBoxSection>();
        }

        /// <summary>The row of pPage that stands for the entry pId (its press carries the id), or null.</summary>
        internal static UILabel Row(GameObject pPage, int pId)
        {
            // The parameter is boxed, so rows whose parameter is not an int are skipped; the first
            // match wins.
            UIEventListener row = pPage.GetComponentsInChildren<UIEventListener>().FirstOrDefault(l => l.parameter is int && (int)l.parameter == pId);
            // Null here is what callers wait for once an entry has been claimed and its row
            // removed.
            return row != null ? row.GetComponent<UILabel>() : null;
        }

        [Fact]
        public void AMailedGoodsPackIsListedAndClaimedIntoTheGold()
        {
            PlayerSave save = game.Save;
            GiftMail mail;
            lock (save)
            {
                // The mail is added under the save's lock; its amount 75 is what the row text and
                // the gold check below expect.
                mail = game.Servers.Game.AddGiftMail(save, "Welcome back", 4 /* GoodsEmailType.OperationsResource */, 75, 0, 0, 0, 0);
            }
            GiftBoxSection box = OpenGiftBox(game);
            box.OnMailTabPress();
            Assert.True(game.RunUntil(() => Row(box.MailRoot, mail.AutoId) != null));
            Assert.Equal("Welcome back +75", Row(box.MailRoot, mail.AutoId).text);

            int gold = save.Gold;
            Row(box.MailRoot, mail.AutoId).SendMessage("OnClick");
            // The claim counts as done only when the row is gone and the client's gold equals the
            // save's; the result is asserted after the dialogs are popped.
            bool claimed = game.RunUntil(() => Row(box.MailRoot, mail.AutoId) == null && Player.Gold == save.Gold);
            WindowManager.Instance.PopAllDialogs();
            Assert.True(claimed);
            // With 1000 gold before the claim, the save must hold 1075 after it.
            Assert.Equal(gold + 75, save.Gold);
            Assert.DoesNotContain(save.GiftMails, m => m.AutoId == mail.AutoId);
        }

        [Fact]
        public void AGiftBoxTaskShowsItsCurrentLevelAndIsClaimedOnce()
        {
            // The number 9 is both the task's id and the parameter its row carries.
            const int collector = 9;
            GiftBoxData gifts = DataCenter.Instance.GetData<GiftBoxData>(GiftBoxData.GIFT_BOX_DATA_ID).Data;
            ExtendTaskSharedData task = gifts.GetExtendTaskSharedDataById(collector);
            ValueAchievementLevelData level = GameData.Instance.AchievementData.GetValueAchievementLevelData(GameData.Instance.AchievementData.GetAchievementData(collector), task.LevelId);
            GiftBoxSection box = OpenGiftBox(game);
            // The row shows the reward of the level the server reports (levels count from 1).
            Assert.EndsWith(" " + task.Num + "/" + level.AchievedValue + " +" + level.Reward.Amount, Row(box.GiftsRoot, collector).text);

            // Raising the hires counter by the level's AchievedValue takes the task to its goal,
            // so the row becomes claimable.
            game.Servers.Game.AddCounter(game.UserId, GameServer.CounterHeroesHired, level.AchievedValue);
            int shards = game.Save.Shards;
            Row(box.GiftsRoot, collector).SendMessage("OnClick");
            // GainFlag is read from the same shared task object fetched above, which the client
            // updates in place.
            bool claimed = game.RunUntil(() => task.GainFlag == 1 && Player.Shards == game.Save.Shards && Row(box.GiftsRoot, collector) == null);
            WindowManager.Instance.PopAllDialogs();
            Assert.True(claimed);
            // Worked through: 40 shards and a reward of 20 must leave 60 in the save.
            Assert.Equal(shards + level.Reward.Amount, game.Save.Shards);
            Assert.Equal(GiftBoxDataStatus.Claimed, gifts.GetExtendTaskSharedDataById(collector).Status);
        }

        [Fact]
        public void AnAchievementRewardMovesItToItsNextLevel()
        {
            // The achievement's current level is read from the client's data before its counter is
            // raised.
            const int looter = 2;
            AchievementSharedData achievements = DataCenter.Instance.GetData<AchievementSharedData>("JALVEDOR.SharedData.AchievementSharedData.Data").Data;
            int level = achievements.GetAchievementInfo(looter).Level;
            ValueAchievementLevelData goal = GameData.Instance.AchievementData.GetValueAchievementLevelData(GameData.Instance.AchievementData.GetAchievementData(looter), level);
            game.Servers.Game.AddCounter(game.UserId, GameServer.CounterGoldLooted, goal.AchievedValue);
            int honor = game.Save.Honor;

            // The client's achievement manager claims on this notification, without any window.
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Achievement.ACHIEVEMENT_GAIN_REWARD", looter);
            Assert.True(game.RunUntil(() => achievements.GetAchievementInfo(looter).Level == level + 1 && Player.Honor == game.Save.Honor));
            Assert.Equal(honor + goal.Reward.Amount, game.Save.Honor);
            // The save's record for this achievement must also stand at the next level.
            Assert.Equal(level + 1, game.Save.Achievements.Single(a => a.TaskId == looter).LevelId);
        }

        [Fact]
        public void TodaysLoginRewardIsClaimedOnceAndItsCardRedeemed()
        {
            DailyLoginSharedData daily = DataCenter.Instance.GetData<DailyLoginSharedData>(DailyLoginSharedData.DAILYLOGIN_SHARED_DATA_ID).Data;
            DailyLoginItemInfo claimed = null;
            // The listener keeps the item info the claim response carries; it stays null until the
            // response arrives.
            NotifyDelegate<DailyLoginItemInfo> onClaimed = pItem => claimed = pItem;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", onClaimed);
            int honor = game.Save.Honor;
            GiftBoxSection box = OpenGiftBox(game);
            box.OnEventsTabPress();
            DailyLoginItem[] cells = box.EventsRoot.GetComponentsInChildren<DailyLoginItem>();
            // Cell names pad the ID to two digits (ID 3 gives "DailyLoginItem_03"), in the order
            // of the current list, cut to the cells shown.
            Assert.Equal(daily.GetCurrentDailyLoginItemList().Take(cells.Length).Select(d => "DailyLoginItem_" + d.ID.ToString("00")), cells.Select(c => c.name));

            // Another day's cell, pressed: it is marked and the detail shows it, not claimable; then today's again.
            DailyLoginItemInfo today = daily.SelectedItemInfo;
            // At least two cells are needed, or First throws.
            DailyLoginItem other = cells.First(c => c.name != "DailyLoginItem_" + today.ID.ToString("00"));
            other.SendMessage("OnClick");
            DailyLoginItemInfo chosen = daily.SelectedItemInfo;
            bool marked = other.transform.Find("ItemSelected").gameObject.activeSelf;
            // The claim button is a non-public field read by reflection; its collider being
            // enabled stands for the detail allowing a claim.
            Collider claim = ((UIButton)typeof(DailyLoginItemDetail).GetField("buttonClaim", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(box.EventsRoot.GetComponentInChildren<DailyLoginItemDetail>())).GetComponent<Collider>();
            bool shut = !claim.enabled;
            cells.Single(c => c.name == "DailyLoginItem_" + today.ID.ToString("00")).SendMessage("OnClick");
            // These values were captured before today's cell was pressed again, which changes the
            // selection and the button.
            Assert.Equal(("DailyLoginItem_" + chosen.ID.ToString("00"), true, false, true), (other.name, marked, chosen.CanClaim, shut));
            Assert.Equal((today.ID, true), (daily.SelectedItemInfo.ID, claim.enabled));

            box.EventsRoot.GetComponentInChildren<DailyLoginItemDetail>().ButtonClaimTrigger();
            bool answered = game.RunUntil(() => claimed != null && Player.Honor == game.Save.Honor);
            // The listener is removed before any assert, so it never outlives the test.
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_RESPONSE_CLAIM", onClaimed);
            // This is only evaluated when the claim was answered, since claimed is null otherwise.
            bool greyed = answered && cells.Single(c => c.name == "DailyLoginItem_" + claimed.ID.ToString("00")).transform.Find("spriteIcon").GetComponent<UISprite>().IsGrayscaled;
            WindowManager.Instance.PopAllDialogs();

            Assert.True(answered);
            // The day's game data gives the honor reward as StreetCredit; for example 500 honor
            // and a credit of 50 must leave 550.
            DailyLoginData day = GameData.Instance.DailyLoginData.GetDataList().Single(d => d.ID == claimed.ID);
            Assert.Equal(honor + day.StreetCredit, game.Save.Honor);
            Assert.Equal(DailyLoginItemState.Redeemed, claimed.State);
            // Its cell shows it redeemed (greyed).
            Assert.True(greyed);
        }
    }
}
