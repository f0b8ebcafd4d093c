using System;
using System.Linq;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.Network;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.PVP;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using UnityEngine;
using Xunit;
using static JALVEDOR.NC.Manager.PVPBattleNotification;

namespace Tests.EndToEnd.Modes
{
    /// <summary>PvP attack, reports, replay, visit: each from the base screen back to the base.</summary>
    public class PvpTests
    {
        private readonly StartedGame game = StartedGame.Instance;
        /// <summary>Attacking soldiers on the field after the last attack's taps.</summary>
        private int deployed;
        /// <summary>The client's share of the base destroyed when the last attack ended.</summary>
        private float destruction;
        /// <summary>Taps of an attack, each deploying one soldier: ten brawlers bring a vault down in about ten seconds.</summary>
        private const int Taps = 10;

        [Fact]
        public void AttackRandomPlayer_ShowsTheOpponentsBaseFinishesAndReturnsToBase()
        {
            Opponent();
            Fighters();
            int goldBefore = game.Save.Gold, manaBefore = game.Save.Mana;
            BattleResultData result = Attack(RandomAttack, out PvpBattleHasOpenedParams opened, out BattleInProgress battle);

            BattleReport report = game.Servers.Game.SocialOf(game.UserId).Reports.Last();
            Assert.True(battle.Begun);
            // One per tap while the selected slot (the trained soldiers, or the heroes or soldiers other tests left) has any.
            Assert.InRange(deployed, 1, Taps);
            // The soldiers walked to the nearest building, the mana vault, and brought it down: its mana is loot; one of
            // the seven buildings (walls aside) is under half of them and of their health, so no star, and a lost fight gives no honor.
            Assert.InRange(destruction, 0.01f, 0.49f);
            Assert.Contains(game.Servers.Players.Find(opened.opponentId).BuildingsOfType(StartingBase.ManaVault).First().IndexId, battle.BuildingsDestroyed);
            Assert.True(result.EarnedCrystal > 0 && result.EarnedHonorPoints <= 0);
            Assert.Equal((opened.opponentId, 0, result.EarnedMoney, result.EarnedCrystal, result.EarnedHonorPoints), (report.DefenderId, report.Stars, report.Gold, report.Mana, report.Honor));
            Assert.Equal((goldBefore + result.EarnedMoney, manaBefore + result.EarnedCrystal), (game.Save.Gold, game.Save.Mana));
            Assert.Equal(0, game.Save.ProtectEndTime);
        }

        [Fact]
        public void Revenge_FromTheReportRow_AttacksThatPlayerAndReturnsToBase()
        {
            using Thrown thrown = new Thrown();
            BattleReport report = LastAttackReport();
            int reports = game.Servers.Game.SocialOf(game.UserId).Reports.Count;
            Opponent();
            Fighters();
            // The report row selected, the window's attack button.
            BattleReportItem row = ReportRow(report, out ReportsSection window);
            row.SendMessage("OnClick");
            Attack(window.OnButtonAttackUserGetClick, out PvpBattleHasOpenedParams opened, out BattleInProgress battle);
            Assert.Equal(report.DefenderId, opened.opponentId);
            Assert.True(battle.Begun && battle.OpponentId == report.DefenderId);
            Assert.Equal((reports + 1, report.DefenderId), (game.Servers.Game.SocialOf(game.UserId).Reports.Count, game.Servers.Game.SocialOf(game.UserId).Reports.Last().DefenderId));
            // A save still in the tutorial is greeted back at the base; the greeting is closed.
            Assert.True(JALVEDOR.ZenriTia.Tutorial.TutorialManager.Instance.IsStepCompleted(JALVEDOR.ZenriTia.Tutorial.TutorialManager.GameTutorial.TROOPS)
                || game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MascotGreeting>() != null));
            Screens.Close(game);
            thrown.None();
        }

        [Fact]
        public void VisitAnotherPlayer_ShowsThatBaseAndReturnsHome()
        {
            // From the report of the last attack: its row selected, the window's visit button.
            BattleReport report = LastAttackReport();
            PlayerSave other = game.Servers.Players.Find(report.DefenderId);
            BattleReportItem row = ReportRow(report, out ReportsSection window);
            row.SendMessage("OnClick");
            window.OnButtonViewUserGetClick();
            Func<PlayerViewGameSceneContext> view = () => GameContextManager.Instance.GetCurrentContext<PlayerViewGameSceneContext>();
            Assert.True(game.RunUntil(() => view() != null && view().ViewedManager != null
                && view().ViewedManager.BuildingManager.GetAllBuildings().Count == other.Buildings.Count, 20));

            Assert.Equal(other.Buildings.Select(b => (b.IndexId, b.BuildingId)).OrderBy(b => b),
                view().ViewedManager.BuildingManager.GetAllBuildings().Values.Select(b => (b.IndexId, b.EntityData.ID)).OrderBy(b => b));
            UnityEngine.Object.FindObjectOfType<PlayerViewMenu>().OnButtonReturnGetClick();
            game.BackAtBase(15);
            // The reports window comes back over the base.
            Assert.True(game.RunUntil(() => Screens.IsOpen("BattleReport")));
            Screens.Close(game);
        }

        [Fact]
        public void VisitABaseWithATower_AfterReturning_TheTowerNoLongerListensToTheOpponentsGarrisons()
        {
            PlayerSave other = Opponent();
            // An archer tower in the visited base: the view builds a garrisonable tower for it.
            BuildingState tower = other.AddBuilding((int)JALVEDOR.ZenriTia.Data.BuildingDataBag.BuildingType.ArcherTower, 1, 60, 42);
            try
            {
                // What a player's visit button (reports, ranking, chat, gang) sends.
                NotificationCenter.Instance.Notify<long, byte>("JALVEDOR.NC.Context.PlayerViewContext.PLAYERVIEW_CONTEXT_REQUEST_VIEW_PLAYER_BASE", other.UserId, 0);
                Func<PlayerViewGameSceneContext> view = () => GameContextManager.Instance.GetCurrentContext<PlayerViewGameSceneContext>();
                Assert.True(game.RunUntil(() => view() != null && view().ViewedManager != null
                    && view().ViewedManager.BuildingManager.GetAllBuildings().ContainsKey(tower.IndexId), 20));
                // The handlers the opponent's garrison data calls on a change that are viewed towers.
                var garrisons = JALVEDOR.DC.DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Opponent.BUILDING_BIND_HERO");
                Func<int> towersListening = () => ((Delegate)typeof(JALVEDOR.DC.DataContainer<BuildingBindHeroesData>)
                    .GetField("OnDataChanged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(garrisons))
                    ?.GetInvocationList().Count(d => d.Target is PlayerViewGarrisonableTowerEntity) ?? 0;
                Assert.Equal(1, towersListening());

                UnityEngine.Object.FindObjectOfType<PlayerViewMenu>().OnButtonReturnGetClick();
                game.BackAtBase(15);
                Assert.Equal(0, towersListening());
                Screens.PopAll(game);
            }
            finally
            {
                other.Buildings.Remove(tower);
            }
        }

        [Fact]
        public void BattleReports_ListAndReadTheServersReport()
        {
            BattleReport report = LastAttackReport();
            BattleReportItem row = ReportRow(report, out ReportsSection window);
            Assert.Equal((report.DefenderId, (-report.Gold).ToString(), (-report.Mana).ToString()), (row.GetUserID(), row.labelMoney.text, row.labelMana.text));

            // The row's result button: the battle HUD over the window shows the report's result (1105); its exit brings the window back.
            MSG_RESP_READEMAIL read = null;
            NotifyDelegate<MSG_RESP_READEMAIL> onRead = r => read = r;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", onRead);
            row.ButtonShowBattleResultGetClick();
            bool shown = game.RunUntil(() => read != null && UnityEngine.Object.FindObjectOfType<BattleMenu>()?.BattleFinishedHUDRoot.activeSelf == true);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", onRead);
            Assert.True(shown && report.Read && read.AutoId == report.AutoId);
            Assert.False(window.animatedRoot.activeSelf);
            UnityEngine.Object.FindObjectOfType<BattleMenu>().OnExitButtonPress();
            Assert.True(game.RunUntil(() => window.animatedRoot.activeSelf && UnityEngine.Object.FindObjectOfType<BattleMenu>() == null));
            Screens.Close(game);
        }

        [Fact]
        public void Replay_UploadedAfterTheBattle_PlaysBackToTheRecordedResult()
        {
            BattleReport report = LastAttackReport();
            BattleResultData played = null;
            NotifyDelegate<BattleResultData> onEnd = r => played = r;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_END_BATTLE", onEnd);
            Assert.True(game.RunUntil(() => game.Servers.Http.FindReplay("replay_" + report.ReportId + ".gz") != null));

            // The report row's replay button.
            ReportRow(report, out _).ButtonViewBattleVideoGetClick();
            Assert.True(game.RunUntil(() => played != null, 30));
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_END_BATTLE", onEnd);
            BattleReplayContext replay = GameContextManager.Instance.GetCurrentContext<BattleReplayContext>();
            PlayerSave defender = game.Servers.Players.Find(report.DefenderId);
            Assert.Equal(defender.Buildings.Count, replay.BattleManager.GetBattleController().BuildingManager.GetAllBuildings().Count);
            Assert.Equal((report.Stars, report.Gold), (played.StarsEarned, played.EarnedMoney));
            UnityEngine.Object.FindObjectOfType<ReplayMenu>().OnButtonEndGetClick();
            game.BackAtBase(15);
            Assert.True(game.RunUntil(() => Screens.IsOpen("BattleReport")));
            Screens.Close(game);
        }

        /// <summary>The main menu's reports button: the window lists a row per report of the server's page (1103); pReport's row.</summary>
        private BattleReportItem ReportRow(BattleReport pReport, out ReportsSection pWindow)
        {
            ReportsSection window = pWindow = Screens.Open<ReportsSection>(game, ReportsSection.OpenWindow);
            BattleReportItem row = null;
            // A window the base shows meanwhile (a new save's mascot greeting) may cover it.
            Assert.True(game.RunUntil(() => (row = window.GetComponentsInChildren<BattleReportItem>(true).FirstOrDefault(r => r.GetEmailID() == pReport.AutoId)) != null));
            return row;
        }

        /// <summary>A second player of the stand-in server, signed in through its own account registry, without shield, with mana to loot.</summary>
        private PlayerSave Opponent()
        {
            PlayerSave opponent = game.Servers.Players.GetOrCreate(game.Servers.Accounts.SignInGuest("pvp-opponent").JalvedorId);
            opponent.ProtectEndTime = 0;
            opponent.Mana = Math.Max(opponent.Mana, 1000);
            return opponent;
        }

        /// <summary>Ten brawlers trained in the army camp and sped up with gems.</summary>
        private void Fighters()
        {
            int camp = game.Save.BuildingsOfType(StartingBase.ArmyCamp).First().IndexId;
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_MULTIPLE_SOLDIERS_WITH_GEMS", camp, 1, Taps);
            Assert.True(game.RunUntil(() => game.Save.CampTraining[camp].Count > 0));
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS", camp);
            Assert.True(game.RunUntil(() => UIUtil.DoesPlayerHaveFighters() && game.Save.CampTraining[camp].Count == 0));
        }

        /// <summary>The main menu's fight button past its prompts (StartPVPBattle: loading screen, then a PVPBattleContext for a random opponent).</summary>
        private static void RandomAttack()
        {
            LoadingSection.OpenWindow(() => GameContextManager.Instance.PushContext(new PVPBattleContext(PVPBattleManager.RANDOM_OPPONENT_ID)), null);
        }

        /// <summary>The server's report of this player's last attack; one attack is made first when there is none.</summary>
        private BattleReport LastAttackReport()
        {
            Func<BattleReport> last = () => game.Servers.Game.SocialOf(game.UserId).Reports.LastOrDefault(r => r.AttackerId == game.UserId);
            if (last() == null)
            {
                Opponent();
                Attack(RandomAttack, out _, out _);
            }
            return last();
        }

        /// <summary>
        /// pStart (a screen's attack button), taps on the ground east of the mana vault (the first starts the fight, each deploys the selected soldier while
        /// any is left), frames until a building fell, the end button, and the results screen's exit.
        /// </summary>
        private BattleResultData Attack(Action pStart, out PvpBattleHasOpenedParams pOpened, out BattleInProgress pBattle)
        {
            PvpBattleHasOpenedParams? opened = null;
            BattleResultData result = null;
            NotifyDelegate<PvpBattleHasOpenedParams> onOpened = p => opened = p;
            NotifyDelegate<BattleResultData> onFinished = r => result = r;
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", onOpened);
            NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", onFinished);

            pStart();
            Assert.True(game.RunUntil(() => opened != null, 20));
            pBattle = game.Servers.Game.SocialOf(game.UserId).Battle;
            GameObject ground = UnityEngine.Object.FindObjectOfType<GroundCollider>().gameObject;
            UICamera.lastHit.point = new Vector3(10f, 0f, 4f);
            for (int i = 0; i < Taps; i++)
            {
                ground.SendMessage("OnPress", true);
                ground.SendMessage("OnPress", false);
                game.RunUntil(() => false, 0.2);
            }
            BattleInProgress battle = pBattle;
            Assert.True(game.RunUntil(() => battle.Begun));
            BattleMobileUnitManager units = GameContextManager.Instance.GetCurrentContext<PVPBattleContext>().BattleManager.GetBattleController().MobileUnitManager;
            deployed = units.GetAttackerSoldiers().GetAllSoldiers().Count + units.GetAttackerHeroes().GetAllHeros().Count;
            game.RunUntil(() => battle.BuildingsDestroyed.Count > 0, 20);
            destruction = JALVEDOR.DC.DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData").Data.DestructionPercent;
            UnityEngine.Object.FindObjectOfType<BattleMenu>().OnEndBattleButtonPress();
            Assert.True(game.RunUntil(() => result != null, 10));
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", onOpened);
            NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", onFinished);
            UnityEngine.Object.FindObjectOfType<BattleMenu>().OnExitButtonPress();
            game.BackAtBase(15);
            pOpened = opened.Value;
            return result;
        }
    }
}
