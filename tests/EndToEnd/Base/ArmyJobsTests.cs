using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>P12 training soldiers in an army camp, P13 upgrading a soldier type, P14 re-arming traps.</summary>
	// Run after the battles: the heroes and the spell left behind join the attacking army, whose HUD the host cannot show yet.
	[Collection("Zz army, hero and magic jobs")]
	public class ArmyJobsTests
	{
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void TrainedSoldierJoinsTheCampQueue()
		{
			BuildingState camp = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.Barrack);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Mana, 500);
			ArmyCampSharedData shown = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(camp.IndexId)).Data;
			int queued = game.Save.CampTraining[camp.IndexId].Where(e => e.SoldierId == 1).Sum(e => e.Num);

			// A tutorial left running (the tutorial test's) turns a tap into its next step: its skip button ends it.
			if (JALVEDOR.ZenriTia.Tutorial.TutorialManager.Instance.IsTutorialInProgress())
			{
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_SKIP_ALL");
			}
			// The camp's hire button: the window shows a unit button per soldier kind, the brawler's (soldier 1) unlocked.
			HireUnitSection window = Screens.Open<HireUnitSection>(game, () => HireUnitSection.OpenWindow(camp.IndexId, camp.Level));
			Assert.Equal(GameData.Instance.SoldierData.SoldierData.Length, window.AvailableUnitItemArray.Length);
			window.AvailableUnitItemArray.Single(i => i.name == "0_01").OnItemBodyClick();
			Assert.True(game.RunUntil(() => shown.GetCreatingSoldiers().Any(s => s.SoldierId == 1 && s.Quantity == queued + 1)));
			Assert.Equal(queued + 1, game.Save.CampTraining[camp.IndexId].Single(e => e.SoldierId == 1).Num);
			Assert.True(game.RunUntil(() => window.QueueItemRoot.GetComponentsInChildren<QueuedUnitItem>().Length == shown.GetCreatingSoldiers().Count));
			Assert.False(window.spaceLabel.text.StartsWith("0/"));
			Screens.Close(game);
		}

		[Fact]
		public void SoldierUpgradeAtTheTrainingCenterEndsOneLevelUpWithTheSpeedUp()
		{
			ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.TrainingCenter);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 500);
			TrainingCenterSharedData shown = DataCenter.Instance.GetData<TrainingCenterSharedData>(DataNames.TrainingCenterData).Data;
			int level = shown.GetLevelForSoldier(1);
			int saved = game.Save.SoldierLevels[1];
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, GameData.Instance.SoldierData.GetSoldierData(1).LevelData[saved + 1].UpgradeMoney);

			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_UPGRADE_SOLDIER", 1);
			Assert.True(game.RunUntil(() => shown.SoldierBeingUpgraded == 1));
			Assert.Equal(1, game.Save.UpgradingSoldierId);
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_SPEED_UPGRADE_SOLDIER");
			Assert.True(game.RunUntil(() => shown.GetLevelForSoldier(1) == level + 1 && shown.SoldierBeingUpgraded == -1));
			Assert.Equal(saved + 1, game.Save.SoldierLevels[1]);
		}

		[Fact]
		public void RearmAllTrapsRearmsATriggeredTrap()
		{
			BuildingState trap = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.BombTrap);
			// Re-arming costs the trap's second level entry (what the screen shows).
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, (int)GameData.Instance.BuildingData.GetBuildingLevelData(trap.BuildingId, 1).UpgradeCost.Amount);
			// A lost defence triggered it (the server's save and the battle report 2001 on the client).
			lock (game.Save)
			{
				trap.Storage = 0;
			}
			TrapsManager.Instance.SetPlayerTrapTriggeredInBattle(trap.IndexId);
			TrapsManager.Instance.SetTriggeredTraps();

			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.TrapManager.REARM_ALL_TRAPS");
			PlayerBuildingData buildings = DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data").Data;
			Assert.True(game.RunUntil(() => buildings.TryGetBuilding(trap.IndexId).Storage == 1));
			Assert.Equal(1, trap.Storage);
		}
	}
}
