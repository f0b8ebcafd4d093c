using System;
using System.Linq;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Tests.EndToEnd.UI;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>Training soldiers in an army camp, upgrading a soldier type, re-arming traps.</summary>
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

		/// <summary>
		/// The camp's own rule (HireUnitSection, AvailableUnitItem): the queue holds the camp's space even while finished
		/// soldiers fill the camp; its head then waits for room. The hire tile's notice (the host's hire window has no tiles).
		/// </summary>
		[Fact]
		public void FullCampStillQueuesWhatTheHireScreenAllows()
		{
			BuildingState camp = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.Barrack);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Mana, 3000);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 300);
			ArmyCampSharedData creating = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCreatingSoldierSharedDataId(camp.IndexId)).Data;
			ArmyCampSharedData completed = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(camp.IndexId)).Data;
			int capacity = GameData.Instance.BuildingData.GetBarrackData().Levels[camp.Level].SoldiersTotalNumber;
			Action hire = () =>
			{
				int queued = HireUnitSection.GetQueueSpaceUsed(creating);
				NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CREATE_SOLDIER", camp.IndexId, 1);
				Assert.True(game.RunUntil(() => HireUnitSection.GetQueueSpaceUsed(creating) == queued + 1));
			};

			// Finished soldiers fill the camp: trained, then sped up.
			while (HireUnitSection.GetSpaceUsed(completed) + HireUnitSection.GetQueueSpaceUsed(creating) < capacity)
			{
				hire();
			}
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_SPEED_SOLDIERS", camp.IndexId);
			Assert.True(game.RunUntil(() => HireUnitSection.GetSpaceUsed(completed) == capacity && HireUnitSection.GetQueueSpaceUsed(creating) == 0));

			hire();
			Assert.Equal(1, game.Save.CampTraining[camp.IndexId].Sum(e => e.Num));
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_CANCEL_SOLDIER", camp.IndexId, 1);
			Assert.True(game.RunUntil(() => HireUnitSection.GetQueueSpaceUsed(creating) == 0));
			Assert.Equal(capacity, game.Save.CampSoldiers[camp.IndexId].Sum(c => c.Num));
		}

		/// <summary>
		/// From the upgrade screen (UnitInfoSection): it shows the current level's price; short of gold, its prompt asks
		/// the gems for the rest, and the server takes the shown gold and those gems.
		/// </summary>
		[Fact]
		public void SoldierUpgradeCostsTheShownPriceWithTheGemsItsPromptAsksAndEndsOneLevelUpWithTheSpeedUp()
		{
			ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.TrainingCenter);
			TrainingCenterSharedData shown = DataCenter.Instance.GetData<TrainingCenterSharedData>(DataNames.TrainingCenterData).Data;
			int level = shown.GetLevelForSoldier(1);
			int saved = game.Save.SoldierLevels[1];
			int price = GameData.Instance.SoldierData.GetSoldierData(1).LevelData[level].UpgradeMoney;
			int gemsForTheRest = UIUtil.ConvertResourceToGems(1000, BuildingUpgradeCost.CurrencyType.Gold);
			game.ServerSetsMoney(GameServer.MoneyType.Gold, pSave => pSave.Gold = price - 1000);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, gemsForTheRest + 500);
			int gems = game.Save.Gems;
			UnitInfoSection.OpenUpgradeWindow(1, level + 1);
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<UnitInfoSection>() != null));
			UnitInfoSection screen = UnityEngine.Object.FindObjectOfType<UnitInfoSection>();
			Assert.Contains(price.ToString("N0"), screen.UpgradeCostLabel.text);

			screen.OnUpgradeUnitButtonPress();
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CostPromptPopup>() != null));
			UnityEngine.Object.FindObjectOfType<CostPromptPopup>().OnConfirmButton();
			Assert.True(game.RunUntil(() => shown.SoldierBeingUpgraded == 1));
			Assert.Equal((1, 0, gems - gemsForTheRest), (game.Save.UpgradingSoldierId, game.Save.Gold, game.Save.Gems));
			WindowManager.Instance.PopAllDialogs();
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.TrainingCenter.TRAINING_CENTER_SPEED_UPGRADE_SOLDIER");
			Assert.True(game.RunUntil(() => shown.GetLevelForSoldier(1) == level + 1 && shown.SoldierBeingUpgraded == -1));
			Assert.Equal(saved + 1, game.Save.SoldierLevels[1]);
		}

		[Fact]
		public void RearmAllTrapsRearmsATriggeredTrap()
		{
			BuildingState trap = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.BombTrap);
			// Re-arming costs the trap's level entry (what the screen shows).
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, (int)GameData.Instance.BuildingData.GetBuildingLevelData(trap.BuildingId, trap.Level).UpgradeCost.Amount);
			SetOff(trap);

			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.TrapManager.REARM_ALL_TRAPS");
			Assert.True(game.RunUntil(() => Buildings.TryGetBuilding(trap.IndexId).Storage == 1));
			Assert.Equal(1, trap.Storage);
		}

		/// <summary>
		/// From a set-off trap's menu: its re-arm button shows the trap's level price; with 10 gold, pressed, it opens the
		/// gem prompt for the rest, and confirmed, the server arms the trap for the gold and those gems.
		/// </summary>
		[Fact]
		public void TrapRearmedShortOfGoldTakesTheGoldAndTheGemsItsPromptAsks()
		{
			BuildingState trap = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.BombTrap);
			int price = (int)GameData.Instance.BuildingData.GetBuildingLevelData(trap.BuildingId, trap.Level).UpgradeCost.Amount;
			int gemsForTheRest = UIUtil.ConvertResourceToGems(price - 10, BuildingUpgradeCost.CurrencyType.Gold);
			game.ServerSetsMoney(GameServer.MoneyType.Gold, pSave => pSave.Gold = 10);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, gemsForTheRest);
			int gems = game.Save.Gems;
			SetOff(trap);

			TargetFollowingMenuButton rearm = BuildingMenuTests.Select(game, ArmyJobSetup.OnGrid(trap.IndexId)).Single(b => BuildingMenuTests.Icon(b) == "button_menu_rearm_trap");
			Assert.Equal(price.ToString("N0"), BuildingMenuTests.Price(rearm));
			rearm.ButtonClicked();
			Assert.True(game.RunUntil(() => Screens.Top<CostPromptPopup>() != null));
			Screens.Top<CostPromptPopup>().OnConfirmButton();
			Assert.True(game.RunUntil(() => Buildings.TryGetBuilding(trap.IndexId).Storage == 1));
			Assert.Equal((1, 0, gems - gemsForTheRest), (trap.Storage, game.Save.Gold, game.Save.Gems));
			Assert.True(game.RunUntil(() => StartedGame.Player.Gems == game.Save.Gems && StartedGame.Player.Gold == 0));
			GameContextManager.Instance.GetCurrentContext<GameSceneContext>().BuildingManager.DeselectBuilding();
			Screens.Close(game);
		}

		private static PlayerBuildingData Buildings
		{
			get { return DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data").Data; }
		}

		/// <summary>A lost defence sets the trap off: the server's save, and the battle report 2001 on the client.</summary>
		private void SetOff(BuildingState pTrap)
		{
			lock (game.Save)
			{
				pTrap.Storage = 0;
			}
			TrapsManager.Instance.SetPlayerTrapTriggeredInBattle(pTrap.IndexId);
			TrapsManager.Instance.SetTriggeredTraps();
		}
	}
}
