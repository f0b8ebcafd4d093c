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

			// The screen: the turf mode's button asks for the best records, the ranking tab lists the waves, a wave's item asks for its ranking.
			using Thrown thrown = new Thrown();
			HBGSection section = OpenMode(HBGMode.TurfTactics);
			int waves = tiers.Sum(t => t.EndID - t.BeginID + 1);
			Assert.True(game.RunUntil(() => hbg.GetWaveRecordCount() == waves));
			GameServer.HbgProgress progress = game.Servers.Game.HbgOf(game.UserId);
			var best = tiers.SelectMany(t => Enumerable.Range(t.BeginID, t.EndID - t.BeginID + 1).Select(w => progress.BestTimes.TryGetValue(t.Level * 1000 + w, out uint b) ? b : 0u));
			Assert.Equal(best, Enumerable.Range(0, waves).Select(i => hbg.GetWaveRecord(i)));
			// Tiers below the highest one the server's top wave opens show as completed.
			int open = GameData.Instance.DefensiveBattleData.GetTopEnterTierLevel((ushort)progress.TopWave);
			Assert.Equal(tiers.Select(t => t.Level < open), hbg.GetClearanceInfo().Select(c => c.IsCompleted));

			// The tabs listen from their first frame.
			Assert.True(game.RunUntil(() => section.MainTabController.tabItems[(int)HBGSection.CustomTab.RANKING].OnClick != null));
			section.MainTabController.tabItems[(int)HBGSection.CustomTab.RANKING].OnItemClick();
			HBGTierItem item = null;
			Assert.True(game.RunUntil(() => (item = section.WaveGridPanel.GetComponentsInChildren<HBGTierItem>().SingleOrDefault(i => i.ID == wave)) != null && item.GetComponent<UIEventListener>()?.onClick != null));
			Assert.Equal(waves, section.WaveGridPanel.GetComponentsInChildren<HBGTierItem>().Length);
			item.SendMessage("OnClick");
			Assert.True(game.RunUntil(() => hbg.GetRankingWave() == wave));
			int ranked = game.Servers.Players.All().Count(p => game.Servers.Game.HbgOf(p.UserId).BestTimes.Keys.Any(k => k % 1000 == wave));
			Assert.Equal(System.Math.Min(10, ranked), hbg.GetRankingInfo(HBGRanking.GLOBAL)?.Count ?? 0);
			Assert.Equal(System.Math.Min(10, ranked), section.RankingGridPanel.GetComponentsInChildren<HBGRankingItem>().Length);
			JALVEDOR.UI.WindowManager.Instance.PopAllDialogs();
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<HBGSection>() == null));
			thrown.None();
		}

		/// <summary>The HBG window opened and the mode's button pressed.</summary>
		private HBGSection OpenMode(HBGMode pMode)
		{
			HBGSection.OpenWindow();
			Assert.True(game.RunUntil(() => JALVEDOR.UI.WindowManager.Instance.GetDialogAtDepth(0) is JALVEDOR.UI.DialogInfo top && top.name == "HereBeGangsters"
				&& top.state == JALVEDOR.UI.DialogInfo.DialogState.ShowAnimationFinished));
			HBGSection section = UnityEngine.Object.FindObjectOfType<HBGSection>();
			if (pMode == HBGMode.TurfTactics)
			{
				section.OnSelectTurfTacticsMode();
			}
			else
			{
				section.OnSelectBigBadBossesMode();
			}
			return section;
		}

		/// <summary>
		/// A turf tactics run of the lowest tier (1830-1836: waves asked for and started, the end button's finish), then
		/// a boss fight (1850-1855), each from HBGSection's challenge to the results screen's button and back to the base.
		/// </summary>
		[Fact]
		public void WavesAndTheBossRunToTheirResultsAndBackToTheBase()
		{
			GameServer.HbgProgress progress = game.Servers.Game.HbgOf(game.UserId);
			int turf = progress.TurfTries.Used, boss = progress.BossTries.Used;
			Battle(HBGMode.TurfTactics, GameData.Instance.DefensiveBattleData.GetTierDatas().First().Level);
			Assert.Equal(turf + 1, progress.TurfTries.Used);
			// The bosses' button opens their tiers at the first tier's might.
			uint power = (uint)GameData.Instance.HeroInvadeData.GetFirstTierData().NeedPower;
			game.ServerSetsMoney(GameServer.MoneyType.Might, s => s.Might = System.Math.Max(s.Might, power));
			Battle(HBGMode.BigBadBosses, progress.BossLevel + 1);
			Assert.Equal(boss + 1, progress.BossTries.Used);
		}

		private void Battle(HBGMode pMode, int pLevel)
		{
			HBGContextNotification.ResultData? result = null;
			NotifyDelegate<HBGContextNotification.ResultData> onResult = r => result = r;
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.HBGContex.SHOW_RESULT", onResult);
			// The screen: the mode's button, the tier's item in the mode's tier list, the challenge button.
			using Thrown thrown = new Thrown();
			HBGSection section = OpenMode(pMode);
			HBGTierItem tier = null;
			Assert.True(game.RunUntil(() => (tier = section.UIReferences[(int)pMode].TierGridPanel.GetComponentsInChildren<HBGTierItem>().SingleOrDefault(i => i.ID == pLevel)) != null
				&& tier.GetComponent<UIEventListener>()?.onClick != null));
			HereBeGangstersDataBag tiers = pMode == HBGMode.TurfTactics ? GameData.Instance.DefensiveBattleData : GameData.Instance.HeroInvadeData;
			Assert.Equal(tiers.GetTierCount(), section.UIReferences[(int)pMode].TierGridPanel.GetComponentsInChildren<HBGTierItem>().Length);
			Assert.True(tier.boxCollider.enabled);
			tier.SendMessage("OnClick");
			Assert.True(tier.Selected.activeSelf);
			section.OnChallenge();
			Assert.True(game.RunUntil(() => GameContextManager.Instance.GetCurrentContext<HBGBattleContext>()?.BattleManager.State == HBGBattleManager.InternalState.Battling
				&& game.Servers.Game.SocialOf(game.UserId).Battle != null, 30));
			Assert.Equal(pLevel, game.Servers.Game.HbgOf(game.UserId).Run.Tier);
			UnityEngine.Object.FindObjectOfType<HBGBattleMenu>().OnEndBattleButtonPress();
			bool shown = game.RunUntil(() => result != null, 20);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.HBGContex.SHOW_RESULT", onResult);
			Assert.True(shown);
			// The end button gives up the wave: the server finished the battle (1019) and answered it lost.
			Assert.Null(game.Servers.Game.SocialOf(game.UserId).Battle);
			Assert.False(result.Value.isWin);
			UnityEngine.Object.FindObjectOfType<HBGBattleResultsFX>().ButtonClicked();
			game.BackAtBase();
			thrown.None();
			// Back at the base, a save still in the tutorial is greeted again (the next challenge closes it).
			Assert.True(TutorialManager.Instance.IsStepCompleted(TutorialManager.GameTutorial.TROOPS)
				|| game.RunUntil(() => UnityEngine.Object.FindObjectOfType<MascotGreeting>() != null));
		}
	}
}
