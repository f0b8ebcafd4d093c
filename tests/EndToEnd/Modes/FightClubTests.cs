using System;
using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Tests.EndToEnd.Base;
using Xunit;
using FightClubBattleResult = JALVEDOR.ZenriTia.FightClub.FightClubBattleResult;

namespace Tests.EndToEnd.Modes
{
	/// <summary>
	/// The fight club screen: the server's arena rank, tries and opponents reach the screen's data; an arena challenge
	/// (1704/1705) fought until a base falls (1711) to its result, its replay, then extra tries (1712/1713); a challenge left
	/// before its battle starts. Run in this order: the report the left challenge files would otherwise be the first report row,
	/// which the replay step plays.
	/// </summary>
	[TestCaseOrderer("Tests.EndToEnd.DeclarationOrder", "EndToEndTests")]
	public class FightClubTests
	{
		private const string CONTEXT = "JALVEDOR.NC.Context.FightClubContext.";
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void OpeningTheArenaShowsTheServersRankTriesAndOpponents()
		{
			FightClubData arena = DataCenter.Instance.GetData<FightClubData>(FightClubData.FIGHT_CLUB_DATA_ID).Data;
			int rank = game.Servers.Game.ArenaRank(game.UserId);

			FightClubSection.OpenWindow();
			Assert.True(game.RunUntil(() => arena.hasBeenSet && arena.RankingId == rank && UnityEngine.Object.FindObjectOfType<FightClubSection>() != null));
			// A tile per opponent.
			Assert.Equal(arena.GetRacingEnemyList().Select(e => e.UserId), UnityEngine.Object.FindObjectOfType<FightClubSection>().gridPanel.GetComponentsInChildren<FightClubItem>().Select(i => i.Data.UserId));
			WindowManager.Instance.PopDialog();
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<FightClubSection>() == null));

			Assert.Equal(game.Save.RacingNum, arena.BattleChances);
			// Opponents are arena players ranked near the player, never the player.
			var ladder = game.Servers.Game.ArenaOrder();
			Assert.All(arena.GetRacingEnemyList(), e => Assert.True(e.UserId != game.UserId && ladder.IndexOf(e.UserId) + 1 == e.RankId));
		}

		[Fact]
		public void ChallengeRunsToItsResultAndReplayThenTriesAreBought()
		{
			Fighters();
			FightClubData arena = DataCenter.Instance.GetData<FightClubData>(FightClubData.FIGHT_CLUB_DATA_ID).Data;
			FightClubBattleHudData hud = DataCenter.Instance.GetData<FightClubBattleHudData>(FightClubBattleHudData.FIGHT_CLUB_BATTLE_HUD_DATA_ID).Data;
			int tries = game.Save.RacingNum;
			using Thrown thrown = new Thrown();

			// The arena window's opponent tile (one with a fighting hero), its challenge button.
			FightClubSection section = Open();
			FightClubItem tile = null;
			Assert.True(game.RunUntil(() => (tile = section.gridPanel.GetComponentsInChildren<FightClubItem>().FirstOrDefault(i => i.Data.HeroLen > 0)) != null));
			RacingEnemyEntity enemy = tile.Data;
			Assert.Equal(enemy.Name, tile.labelName.text);
			tile.SendMessage("OnClick");
			Assert.True(section.ChallengeButton.isEnabled);
			section.OnChallenge();
			Func<FightClubContext> fight = () => GameContextManager.Instance.GetCurrentContext<FightClubContext>();
			Assert.True(game.RunUntil(() => fight()?.BattleManager.GetBattleController() is FightClubBattleController c && c.CurrentStage == FightClubBattleController.Stage.Deployment, 30));
			Assert.Equal(tries - 1, game.Save.RacingNum);

			// The HUD: a hero's item in its list, a tap on a lane's front spot, the start button.
			FightClubBattleHud battleHud = UnityEngine.Object.FindObjectOfType<FightClubBattleHud>();
			FightClubDeployItem heroItem = null;
			Assert.True(game.RunUntil(() => (heroItem = battleHud.gridPanel.GetComponentsInChildren<FightClubDeployItem>().FirstOrDefault()) != null));
			heroItem.SendMessage("OnClick");
			UnityEngine.Object.FindObjectsOfType<SpawnLocation>().Single(l => l.GetTeam() == FightClubConsts.Team.Attacker && l.GetLane() == FightClubConsts.DeploymentPosition.Center
				&& l.GetDepth() == FightClubConsts.SubPosition.Front).SendMessage("OnClick");
			Assert.True(game.RunUntil(() => hud.GetHeroEntityMap().Values.Any(h => h.Deployed)));
			// The fight goes on until a base falls (the pre-end notice its fall sends tells who won), the fight and its replay alike.
			FightClubBattleResult? fell = null;
			NotifyDelegate<FightClubBattleResult> onFall = r => fell = r;
			NotificationCenter.Instance.AddListener(CONTEXT + "PRE_END_BATTLE", onFall);
			battleHud.ButtonStartGetClick();
			Assert.True(game.RunUntil(() => ((FightClubBattleController)fight().BattleManager.GetBattleController()).CurrentStage == FightClubBattleController.Stage.Fight));
			Assert.True(game.RunUntil(() => fell != null, 120));
			bool won = fell == FightClubBattleResult.Won;
			fell = null;
			Func<BattleReport> report = () => game.Servers.Game.SocialOf(game.UserId).RacingReports.LastOrDefault(r => r.ReportId == fight().ReportId);
			uint reportId = fight().ReportId;
			Assert.True(game.RunUntil(() => report() != null && UnityEngine.Object.FindObjectOfType<JALVEDOR.ZenriTia.UI.FightClubBattleResult>() != null, 15));
			Assert.Equal((enemy.UserId, won ? 0 : 1), (report().DefenderId, report().Type));
			UnityEngine.Object.FindObjectOfType<JALVEDOR.ZenriTia.UI.FightClubBattleResult>().ButtonExitGetClick();
			AtBase();

			// The window's report row plays the replay the battle uploaded to the same end; its end button leaves it.
			Assert.True(game.RunUntil(() => game.Servers.Http.FindReplay("replay_" + reportId + ".gz") != null));
			section = Open();
			FightClubReport row = null;
			Assert.True(game.RunUntil(() => (row = section.ReportItemList.FirstOrDefault(r => r.gameObject.activeInHierarchy)) != null));
			FightClubResultsData played = null;
			NotifyDelegate<FightClubResultsData> onEnd = r => played = r;
			NotificationCenter.Instance.AddListener(CONTEXT + "BATTLE_ENDED", onEnd);
			row.ButtonGetClick();
			bool ended = game.RunUntil(() => played != null, 60);
			NotificationCenter.Instance.RemoveListener(CONTEXT + "BATTLE_ENDED", onEnd);
			NotificationCenter.Instance.RemoveListener(CONTEXT + "PRE_END_BATTLE", onFall);
			Assert.True(ended);
			Assert.Equal((won ? FightClubBattleResult.Won : FightClubBattleResult.Lost, won), (fell, played.IsAttackerVictorious));
			UnityEngine.Object.FindObjectOfType<ReplayMenu>().OnButtonEndGetClick();
			AtBase();

			// Extra tries: the window and its buy button's prompt; the server takes the fee in gems
			// and gives the day's tries back.
			section = Open();
			int gems = game.Save.Gems;
			int fee = arena.BuyBattleChancesFee;
			Assert.True(section.BuyMoreBattleChance.activeSelf);
			section.OnBuyBattleChances();
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CostPromptPopup>() != null));
			UnityEngine.Object.FindObjectOfType<CostPromptPopup>().OnConfirmButton();
			Assert.True(game.RunUntil(() => game.Save.Gems == gems - fee && arena.BattleChances == game.Save.RacingNum && game.Save.RacingNum > tries - 1));
			Assert.Equal(game.Save.RacingNum.ToString(), section.labelBattleChances.text);
			Screens.PopAll(game, 10);
			thrown.None();
		}

		[Fact]
		public void LeavingBeforeTheBattleStartsTakesTheCamerasBattleStartListenerAlong()
		{
			Fighters();
			string startBattle = CONTEXT + "START_BATTLE";
			int listening = Listeners(startBattle);
			using Thrown thrown = new Thrown();

			// A challenge up to its deployment, where the attacker's camera waits for the battle start beside the battle manager.
			FightClubSection section = Open();
			FightClubItem tile = null;
			Assert.True(game.RunUntil(() => (tile = section.gridPanel.GetComponentsInChildren<FightClubItem>().FirstOrDefault(i => i.Data.HeroLen > 0)) != null));
			long opponentId = tile.Data.UserId;
			tile.SendMessage("OnClick");
			section.OnChallenge();
			Func<FightClubContext> fight = () => GameContextManager.Instance.GetCurrentContext<FightClubContext>();
			Assert.True(game.RunUntil(() => fight()?.BattleManager.GetBattleController() is FightClubBattleController c && c.CurrentStage == FightClubBattleController.Stage.Deployment, 30));
			uint reportId = fight().ReportId;
			Assert.Equal(listening + 2, Listeners(startBattle));

			// The HUD leaves the arena on a game server login that succeeds (a new login before the start).
			UnityEngine.Object.FindObjectOfType<FightClubBattleHud>().SendMessage("OnMessageReceived_MSG_GAMESERVER_LOGINRESP", MsgFactory.Create<MSG_GAMESERVER_LOGINRESP>());
			AtBase();
			// The next battle start reaches no listener of the left arena.
			Assert.Equal(listening, Listeners(startBattle));

			// The server's challenge, which no battle ended, is ended as lost so the next challenge is taken.
			MSG_REQUEST_RACINGBATTLEEND end = MsgFactory.Create<MSG_REQUEST_RACINGBATTLEEND>();
			end.UserId = game.UserId;
			end.ObjUserId = opponentId;
			end.ReportId = reportId;
			ZenriTiaServerConnection.Instance.SendMessage(end);
			Assert.True(game.RunUntil(() => game.Servers.Game.SocialOf(game.UserId).RacingReports.Any(r => r.ReportId == reportId)));
			Screens.PopAll(game, 10);
			thrown.None();
		}

		/// <summary>The number of listeners NotificationCenter lists for the key.</summary>
		private static int Listeners(string pKey)
		{
			string line = NotificationCenter.Instance.GetAllListeners().Split('\n').FirstOrDefault(l => l.StartsWith("Notification " + pKey + " has "));
			return line == null ? 0 : int.Parse(line.Substring(("Notification " + pKey + " has ").Length).Split(' ')[0]);
		}

		/// <summary>A living fighting hero set at a hero base, which the arena takes, and an opponent for it.</summary>
		private void Fighters()
		{
			Func<HeroState, bool> fights = h => JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(h.HeroId).UnFight != 1;
			if (!UIUtil.DoesPlayerHaveHeroes(true, true) || !game.Save.Heroes.Any(fights))
			{
				BuildingState heroBase = ArmyJobSetup.Building(game, JALVEDOR.ZenriTia.Data.BuildingDataBag.BuildingType.HeroBase);
				ArmyJobSetup.SetAtHeroBase(game, heroBase, game.Save.Heroes.FirstOrDefault(fights) ?? ArmyJobSetup.HireFighter(game));
			}
			Opponent();
		}

		/// <summary>Back at the base, where a save still in the tutorial is greeted over the window the battle or replay opened again.</summary>
		private void AtBase()
		{
			game.BackAtBase();
			Assert.True(JALVEDOR.ZenriTia.Tutorial.TutorialManager.Instance.IsStepCompleted(JALVEDOR.ZenriTia.Tutorial.TutorialManager.GameTutorial.TROOPS)
				|| game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MascotGreeting>() != null));
		}

		/// <summary>The arena window on top (the one shown, else a new one), with the server's arena info.</summary>
		private FightClubSection Open()
		{
			FightClubData arena = DataCenter.Instance.GetData<FightClubData>(FightClubData.FIGHT_CLUB_DATA_ID).Data;
			Func<bool> shown = () => WindowManager.Instance.GetDialogAtDepth(0) is DialogInfo top && top.name == "FightClub" && top.state == DialogInfo.DialogState.ShowAnimationFinished;
			if (!shown())
			{
				FightClubSection.OpenWindow();
			}
			Assert.True(game.RunUntil(() => shown() && arena.hasBeenSet && arena.BattleChances == game.Save.RacingNum));
			return (FightClubSection)WindowManager.Instance.GetDialogAtDepth(0).dialogSceneController;
		}

		/// <summary>A second player of the stand-in server, signed in through its own account registry, with a fighting hero.</summary>
		private void Opponent()
		{
			PlayerSave opponent = game.Servers.Players.GetOrCreate(game.Servers.Accounts.SignInGuest("arena-opponent").JalvedorId);
			if (opponent.Heroes.Count == 0)
			{
				int heroId = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData().First(h => h.Star == 1 && h.UnFight != 1).Id;
				opponent.Heroes.Add(new HeroState { IndexId = opponent.NextHeroIndexId++, HeroId = heroId });
			}
		}
	}
}
