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

namespace Tests.EndToEnd.Modes
{
	/// <summary>
	/// The fight club screen: the server's arena rank, tries and opponents reach the screen's data; P39: an arena challenge
	/// (1704/1705) fought and left (1711) to its result, its replay, then extra tries (1712/1713).
	/// </summary>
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
			// The arena takes a living fighting hero set at a hero base.
			Func<HeroState, bool> fights = h => JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(h.HeroId).UnFight != 1;
			if (!UIUtil.DoesPlayerHaveHeroes(true, true) || !game.Save.Heroes.Any(fights))
			{
				BuildingState heroBase = ArmyJobSetup.Building(game, JALVEDOR.ZenriTia.Data.BuildingDataBag.BuildingType.HeroBase);
				HeroState hero = game.Save.Heroes.FirstOrDefault(fights);
				for (int i = 0; i < 8 && hero == null; i++)
				{
					hero = ArmyJobSetup.HireHero(game);
					hero = fights(hero) ? hero : null;
				}
				NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_SET_BASE", heroBase.IndexId, hero.IndexId);
				Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(hero.IndexId).HeroSiteID == heroBase.IndexId));
			}
			Opponent();
			FightClubData arena = DataCenter.Instance.GetData<FightClubData>(FightClubData.FIGHT_CLUB_DATA_ID).Data;
			FightClubBattleHudData hud = DataCenter.Instance.GetData<FightClubBattleHudData>(FightClubBattleHudData.FIGHT_CLUB_BATTLE_HUD_DATA_ID).Data;
			NotificationCenter.Instance.Notify(CONTEXT + "REQUEST_RACING_INFO");
			Assert.True(game.RunUntil(() => hud.GetHeroCount() > 0 && arena.GetRacingEnemyList().Any(e => e.HeroLen > 0)));
			RacingEnemyEntity enemy = arena.GetRacingEnemyList().First(e => e.HeroLen > 0);
			int tries = game.Save.RacingNum;

			// The opponent's challenge button; the HUD's hero pick on a lane spot, its start and its exit (a loss).
			NotificationCenter.Instance.Notify<long>(CONTEXT + "REQUEST_RACING_BATTLE", enemy.UserId);
			Func<FightClubContext> fight = () => GameContextManager.Instance.GetCurrentContext<FightClubContext>();
			Assert.True(game.RunUntil(() => fight()?.BattleManager.GetBattleController() is FightClubBattleController c && c.CurrentStage == FightClubBattleController.Stage.Deployment, 30));
			Assert.Equal(tries - 1, game.Save.RacingNum);
			NotificationCenter.Instance.Notify(CONTEXT + "DEPLOY", hud.GetHeroEntityMap().Values.First().Id, FightClubConsts.DeploymentPosition.Center, FightClubConsts.SubPosition.Front);
			NotificationCenter.Instance.Notify(CONTEXT + "START_BATTLE");
			Assert.True(game.RunUntil(() => ((FightClubBattleController)fight().BattleManager.GetBattleController()).CurrentStage == FightClubBattleController.Stage.Fight));
			NotificationCenter.Instance.Notify(CONTEXT + "EXIT_BATTLE");
			Func<BattleReport> report = () => game.Servers.Game.SocialOf(game.UserId).RacingReports.LastOrDefault(r => r.ReportId == fight().ReportId);
			uint reportId = fight().ReportId;
			Assert.True(game.RunUntil(() => report() != null && UnityEngine.Object.FindObjectOfType<JALVEDOR.ZenriTia.UI.FightClubBattleResult>() != null, 15));
			Assert.Equal((enemy.UserId, 1), (report().DefenderId, report().Type));
			UnityEngine.Object.FindObjectOfType<JALVEDOR.ZenriTia.UI.FightClubBattleResult>().ButtonExitGetClick();
			game.BackAtBase();

			// The replay the battle uploaded plays back to the recorded loss.
			Assert.True(game.RunUntil(() => game.Servers.Http.FindReplay("replay_" + reportId + ".gz") != null));
			FightClubResultsData played = null;
			NotifyDelegate<FightClubResultsData> onEnd = r => played = r;
			NotificationCenter.Instance.AddListener(CONTEXT + "BATTLE_ENDED", onEnd);
			UIUtil.EnterFightClubReplay(reportId, true);
			bool ended = game.RunUntil(() => played != null, 60);
			NotificationCenter.Instance.RemoveListener(CONTEXT + "BATTLE_ENDED", onEnd);
			Assert.True(ended);
			Assert.False(played.IsAttackerVictorious);
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.BattleReplayContext.REQUEST_EXIT");
			game.BackAtBase();

			// Extra tries: FightClubSection's buy button; the server takes the fee in gems and gives the day's tries back.
			int gems = game.Save.Gems;
			arena.SetBattleChances(game.Save.RacingNum);
			int fee = arena.BuyBattleChancesFee;
			NotificationCenter.Instance.Notify(CONTEXT + "REQUEST_RACING_ADD_BATTLE_NUM");
			Assert.True(game.RunUntil(() => game.Save.Gems == gems - fee && arena.BattleChances == game.Save.RacingNum && game.Save.RacingNum > tries - 1));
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
