using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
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
	}
}
