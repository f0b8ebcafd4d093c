using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>P21: buying a spell at the Relic Hall and upgrading it (with the speed-up).</summary>
	// Run after the battles: the heroes and the spell left behind join the attacking army, whose HUD the host cannot show yet.
	[Collection("Zz army, hero and magic jobs")]
	public class MagicJobsTests
	{
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void BoughtSpellFillsASlotAndItsUpgradeEndsOneLevelUp()
		{
			ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.RelicHall);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, 21000);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 1000);
			MagicSharedData shown = DataCenter.Instance.GetData<MagicSharedData>(MagicSharedData.SHARED_DATA).Data;
			// The spells the hall opened reach the client in the magic info (1604) that its build brings.
			Assert.True(game.RunUntil(() => shown.GetMagicLevel(1) > 0));
			int owned = game.Save.MagicSlots.Count;

			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_BUY_MAGIC", 1);
			Assert.True(game.RunUntil(() => shown.GetSlotMagic(owned) == 1));
			Assert.Equal(1, game.Save.MagicSlots[owned]);

			int level = shown.GetMagicLevel(1);
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.Magic.MAGIC_UPGRADE_MAGIC", 1);
			Assert.True(game.RunUntil(() => shown.MagicBeingUpgraded == 1));
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Magic.MAGIC_SPEED_UPGRADE_MAGIC");
			Assert.True(game.RunUntil(() => shown.GetMagicLevel(1) == level + 1));
			// The server counts levels from 0, the client from 1.
			Assert.Equal(level, game.Save.MagicLevels[1]);
		}
	}
}
