using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Context;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.HBG;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd.Modes
{
	/// <summary>The HBG screen's ranking and best-record requests, answered from the server's HBG progress.</summary>
	public class HbgTests
	{
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void RankingAndBestRecordsComeFromTheServersProgress()
		{
			HBGData hbg = DataCenter.Instance.GetData<HBGData>(HBGData.HBG_DATA_ID).Data;
			var tiers = GameData.Instance.DefensiveBattleData.GetTierDatas();
			int wave = tiers.First().BeginID + 1;

			// What HBGSection sends for its ranking tab and its contents page.
			NotificationCenter.Instance.Notify<HBGRanking, int>("JALVEDOR.NC.Context.HBGContex.REQUEST_RANK", HBGRanking.GLOBAL, wave);
			Assert.True(game.RunUntil(() => hbg.GetRankingWave() == wave));
			int ranked = game.Servers.Players.All().Count(p => game.Servers.Game.HbgOf(p.UserId).BestTimes.Keys.Any(k => k % 1000 == wave));
			Assert.Equal(System.Math.Min(10, ranked), hbg.GetRankingInfo(HBGRanking.GLOBAL)?.Count ?? 0);

			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.HBGContex.REQUEST_BEST_RECORDS");
			int waves = tiers.Sum(t => t.EndID - t.BeginID + 1);
			Assert.True(game.RunUntil(() => hbg.GetWaveRecordCount() == waves));
			GameServer.HbgProgress progress = game.Servers.Game.HbgOf(game.UserId);
			var best = tiers.SelectMany(t => Enumerable.Range(t.BeginID, t.EndID - t.BeginID + 1).Select(w => progress.BestTimes.TryGetValue(t.Level * 1000 + w, out uint b) ? b : 0u));
			Assert.Equal(best, Enumerable.Range(0, waves).Select(i => hbg.GetWaveRecord(i)));
			// Tiers below the highest one the server's top wave opens show as completed.
			int open = GameData.Instance.DefensiveBattleData.GetTopEnterTierLevel((ushort)progress.TopWave);
			Assert.Equal(tiers.Select(t => t.Level < open), hbg.GetClearanceInfo().Select(c => c.IsCompleted));
		}

		/// <summary>
		/// P40: a turf tactics run of the lowest tier (1830-1836: waves asked for and started, the end button's finish), then
		/// a boss fight (1850-1855), each from HBGSection's challenge to the results screen's button and back to the base.
		/// </summary>
		[Fact]
		public void WavesAndTheBossRunToTheirResultsAndBackToTheBase()
		{
			GameServer.HbgProgress progress = game.Servers.Game.HbgOf(game.UserId);
			int turf = progress.TurfTries.Used, boss = progress.BossTries.Used;
			Battle(HBGMode.TurfTactics, GameData.Instance.DefensiveBattleData.GetTierDatas().First().Level);
			Assert.Equal(turf + 1, progress.TurfTries.Used);
			Battle(HBGMode.BigBadBosses, progress.BossLevel + 1);
			Assert.Equal(boss + 1, progress.BossTries.Used);
		}

		private void Battle(HBGMode pMode, int pLevel)
		{
			HBGContextNotification.ResultData? result = null;
			NotifyDelegate<HBGContextNotification.ResultData> onResult = r => result = r;
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.HBGContex.SHOW_RESULT", onResult);
			// What HBGSection.OnChallenge does for the selected mode and tier.
			JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
			LoadingSection.OpenWindow(() => GameContextManager.Instance.PushContext(new HBGBattleContext(pMode, pLevel)));
			Assert.True(game.RunUntil(() => GameContextManager.Instance.GetCurrentContext<HBGBattleContext>()?.BattleManager.State == HBGBattleManager.InternalState.Battling
				&& game.Servers.Game.SocialOf(game.UserId).Battle != null, 30));
			UnityEngine.Object.FindObjectOfType<HBGBattleMenu>().OnEndBattleButtonPress();
			bool shown = game.RunUntil(() => result != null, 20);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.HBGContex.SHOW_RESULT", onResult);
			Assert.True(shown);
			// The end button gives up the wave: the server finished the battle (1019) and answered it lost.
			Assert.Null(game.Servers.Game.SocialOf(game.UserId).Battle);
			Assert.False(result.Value.isWin);
			UnityEngine.Object.FindObjectOfType<HBGBattleResultsFX>().ButtonClicked();
			game.BackAtBase();
			// Back at the base, a save still in the tutorial is greeted again (the next challenge closes it).
			Assert.True(TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS)
				|| game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MascotGreeting>() != null));
		}
	}
}
