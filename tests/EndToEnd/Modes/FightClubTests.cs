using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using Xunit;

namespace Tests.EndToEnd.Modes
{
	/// <summary>The fight club screen: the server's arena rank, tries and opponents reach the screen's data.</summary>
	public class FightClubTests
	{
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
	}
}
