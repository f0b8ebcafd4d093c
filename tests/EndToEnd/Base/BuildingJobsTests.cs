using System;
using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Network;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using UnityEngine;
using Xunit;

namespace Tests.EndToEnd.Base
{
	/// <summary>
	/// The base's building jobs from the started game: the notification each screen sends goes through
	/// PlayerBaseBuildingManager to the stand-in server, which changes the save, and the answer shows on the grid.
	/// </summary>
	[TestCaseOrderer("Tests.EndToEnd.DeclarationOrder", "EndToEndTests")]
	public class BuildingJobsTests
	{
		private const int GoldMine = 4;
		private const int ManaMine = 5;
		private const int Wall = 13;
		private const int Stump = 201;

		private readonly StartedGame game = StartedGame.Instance;

		private static GameSceneContext Context { get { return GameContextManager.Instance.GetCurrentContext<GameSceneContext>(); } }
		private static PlayerBaseBuildingManager Manager { get { return Context.BuildingManager; } }
		private static PlayerData Player { get { return StartedGame.Player; } }
		private static PlayerBuildingData Shared { get { return DataCenter.Instance.GetData<PlayerBuildingData>(PlayerBuildingData.BUILDING_DATA).Data; } }

		private BuildingState Saved(int pIndexId)
		{
			return ArmyJobSetup.Saved(game, pIndexId);
		}

		private static PlayerBuildingEntity OnGrid(int pIndexId)
		{
			return ArmyJobSetup.OnGrid(pIndexId);
		}

		[Fact]
		public void PlacedGhostBecomesTheServersBuilding()
		{
			int mana = Player.Mana;
			int index = Place(GoldMine);

			BuildingState saved = Saved(index);
			PlayerBuildingEntity placed = OnGrid(index);
			Assert.Equal((GoldMine, 0), (saved.BuildingId, saved.Level));
			Assert.Equal((saved.PosX, saved.PosY), (placed.TopLeftCoords.x, placed.TopLeftCoords.y));
			Assert.Equal(GoldMine, Shared.TryGetBuilding(index).BuildingType);
			Assert.Equal(game.Save.Mana, Player.Mana);
			Assert.True(Player.Mana < mana);
		}

		/// <summary>A gold mine with too little mana: the shop's cost prompt buys the rest with gems, the ghost is confirmed with them.</summary>
		[Fact]
		public void ShopBuildingShortOfManaIsPaidWithGems()
		{
			game.ServerSetsMoney(GameServer.MoneyType.Mana, s => s.Mana = 20);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 100);
			int gems = Player.Gems;
			using Thrown thrown = new Thrown();

			int index = ArmyJobSetup.GhostThenConfirm(game, () =>
			{
				PressInShop(GoldMine);
				Assert.True(game.RunUntil(() => Screens.Top<CostPromptPopup>() != null));
				Screens.Top<CostPromptPopup>().OnConfirmButton();
			});
			Manager.DeselectBuilding();

			Assert.Equal((GoldMine, 0), (Saved(index).BuildingId, Saved(index).Level));
			Assert.True(game.RunUntil(() => Player.Gems < gems && Player.Mana == 0));
			Assert.Equal((game.Save.Gems, 0), (Player.Gems, game.Save.Mana));
			thrown.None();
		}

		[Fact]
		public void CancelledUpgradeRefundsItsCost()
		{
			int index = IdleLevelZeroMine();
			BuyWithGems(600, false);
			int mana = Player.Mana;

			Notify(BuildingManagerNotification.DO_UPGRADE_BUILDING, new BuildingManagerNotification.TransactionInfo { buildingId = index });
			Assert.True(game.RunUntil(() => Manager.GetRegisteredBuildingEntity(index) is PlayerBuildingEntity e && e.RemainingUpgradeTime > 0));
			Assert.True(Saved(index).UpgradeEndTime > 0);
			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_CANCEL_BUILDING, index);

			Assert.True(game.RunUntil(() => ((PlayerBuildingEntity)Manager.GetRegisteredBuildingEntity(index)).RemainingUpgradeTime == 0 && Player.Mana == mana));
			Assert.Equal((0, 0L, mana), (Saved(index).Level, Saved(index).UpgradeEndTime, game.Save.Mana));
		}

		[Fact]
		public void SpedUpUpgradeCompletesAtOnce()
		{
			int index = IdleLevelZeroMine();
			BuyWithGems(600, false);
			Notify(BuildingManagerNotification.DO_UPGRADE_BUILDING, new BuildingManagerNotification.TransactionInfo { buildingId = index });
			Assert.True(game.RunUntil(() => ((PlayerBuildingEntity)Manager.GetRegisteredBuildingEntity(index)).RemainingUpgradeTime > 0));
			int gems = Player.Gems;

			NotificationCenter.Instance.Notify<int>(BuildingManagerNotification.DO_SPEED_BUILDING, index);

			Assert.True(game.RunUntil(() => Manager.GetRegisteredBuildingEntity(index).Level == 1));
			Assert.Equal((1, 0L), (Saved(index).Level, Saved(index).UpgradeEndTime));
			Assert.Equal(1, Shared.TryGetCompletedBuilding(index).Level);
			Assert.True(Player.Gems < gems);
			Assert.Equal(game.Save.Gems, Player.Gems);
		}

		[Fact]
		public void MovedBuildingIsKeptWhereItWasDropped()
		{
			PlayerBuildingEntity vault = Context.GroundGrid.EntityList.OfType<PlayerResourceVaultBuildingEntity>().First();
			Grid grid = Context.GroundGrid;
			grid.RemoveGridEntity(vault, true);
			vault.TopLeftCoords = GridUtil.GetPlaceablePoint(grid, vault.TopLeftCoords + new Point2D(4, 0), vault.Size, 2);
			grid.AddGridEntity(vault, true);

			Manager.BuildingMoved(vault);

			int x = vault.TopLeftCoords.x + vault.EntityData.Lattice2;
			Assert.True(game.RunUntil(() => Shared.TryGetBuilding(vault.IndexId).PosX == x));
			Assert.Equal((x, vault.TopLeftCoords.y + vault.EntityData.Lattice2), (Saved(vault.IndexId).PosX, Saved(vault.IndexId).PosY));
		}

		[Fact]
		public void SoldBuildingLeavesSaveAndGrid()
		{
			int index = Place(ManaMine);

			Notify(BuildingManagerNotification.DO_SELL_BUILDING, new BuildingManagerNotification.TransactionInfo { buildingId = index });

			Assert.True(game.RunUntil(() => Manager.GetRegisteredBuildingEntity(index) == null));
			Assert.Null(Saved(index));
			Assert.Null(OnGrid(index));
			Assert.Null(Shared.TryGetBuilding(index));
		}

		[Fact]
		public void RemovedObstacleIsGone()
		{
			int index = ArmyJobSetup.Spawn(game, Stump);
			int gold = Player.Gold;

			Notify(BuildingManagerNotification.DO_DELETE_BUILDING, new BuildingManagerNotification.TransactionInfo { buildingId = index });

			Assert.True(game.RunUntil(() => Manager.GetRegisteredBuildingEntity(index) == null && Player.Gold < gold));
			Assert.Null(Saved(index));
			Assert.Null(OnGrid(index));
			Assert.Equal(game.Save.Gold, Player.Gold);
		}

		[Fact]
		public void SwappedTowerTakesTheNewType()
		{
			int[] towers = { 8, 9, 10, 18 };
			PlayerBuildingEntity tower = Context.GroundGrid.EntityList.OfType<PlayerBuildingEntity>().First(b => towers.Contains(b.EntityData.ID) && b.Level >= 0);
			int index = tower.IndexId;
			int original = tower.EntityData.ID;
			int wanted = towers.First(t => t != original);

			Swap(index, wanted);

			Assert.Equal(wanted, Saved(index).BuildingId);
			Assert.Equal(wanted, Shared.TryGetBuilding(index).BuildingType);
			Assert.Equal(game.Save.Gold, Player.Gold);
			// Back to the base's own type: other tests look for it.
			Swap(index, original);
		}

		/// <summary>The tower's swap button: the window lists an item per tower type (in the types' order); the wanted one's swap button.</summary>
		private void Swap(int pIndexId, int pTowerType)
		{
			BuyWithGems(4000, true);
			BuildingState tower = Saved(pIndexId);
			TowerTypeSwapSection window = Screens.Open<TowerTypeSwapSection>(game, () => TowerTypeSwapSection.OpenWindow(pIndexId, tower.BuildingId, tower.Level));
			TowerTypeSwapItem[] items = window.GetComponentsInChildren<TowerTypeSwapItem>();
			Assert.Equal(Enum.GetValues(typeof(TowerTypeSwapSection.TowerType)).Length, items.Length);
			TowerTypeSwapItem item = items[Array.IndexOf(Enum.GetValues(typeof(TowerTypeSwapSection.TowerType)), (TowerTypeSwapSection.TowerType)pTowerType)];
			// The item shows the level the tower takes (a watch tower's options all at level 0) and its price.
			UILabel[] labels = item.GetComponentsInChildren<UILabel>(true);
			string level = labels.First(l => l.name == "LevelLabel").text;
			int price = int.Parse(labels.First(l => l.name == "SwapCostLabel").text, System.Globalization.NumberStyles.AllowThousands);
			int gold = game.Save.Gold;
			item.OnButtonClick();
			Assert.True(game.RunUntil(() => Manager.GetRegisteredBuildingEntity(pIndexId)?.EntityData.ID == pTowerType));
			Assert.Equal(gold - price, game.Save.Gold);
			Assert.Equal(level, TextHelper.GetFormattedText(60015, Saved(pIndexId).Level + 1));
			Assert.Equal(Saved(pIndexId).Level, ((PlayerBuildingEntity)Manager.GetRegisteredBuildingEntity(pIndexId)).Level);
			Screens.Close(game);
		}

		[Fact]
		public void WallRowBuiltFromAPositionIsUpgradedTogether()
		{
			BuyWithGems(900, true);
			int[] row = WallRow(new Point2D(70, 10), 2);

			// The screen: a tap on the wall, its menu's full-row button, the row menu's level-up button, the cost prompt's confirm.
			using Thrown thrown = new Thrown();
			SelectRow(row[0]);
			LevelUpRow(row);
			Assert.All(row, i => Assert.Equal(1, Saved(i).Level));
			Assert.Equal(game.Save.Gold, Player.Gold);
			Manager.DeselectBuilding();
			Assert.True(game.RunUntil(() => Button<BuildingMenuButton>("button_menu_rotate") == null));
			thrown.None();
		}

		/// <summary>A row of three with 40 gold: the row's level-up button opens the gem prompt for the gold it lacks; confirmed, the server takes the gold and those gems.</summary>
		[Fact]
		public void WallRowShortOfGoldIsUpgradedWithTheGemsItsPromptAsks()
		{
			BuyWithGems(150, true);
			int[] row = WallRow(new Point2D(60, 30), 3);
			int cost = row.Length * (int)JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetWallData().Levels[1].UpgradeCost.Amount;
			int gemsForTheRest = UIUtil.ConvertResourceToGems(cost - 40, JALVEDOR.ZenriTia.Data.BuildingUpgradeCost.CurrencyType.Gold);
			game.ServerSetsMoney(GameServer.MoneyType.Gold, s => s.Gold = 40);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, gemsForTheRest);
			int gems = game.Save.Gems;

			using Thrown thrown = new Thrown();
			SelectRow(row[1]);
			LevelUpRow(row);
			Assert.All(row, i => Assert.Equal(1, Saved(i).Level));
			Assert.True(game.RunUntil(() => Player.Gems == gems - gemsForTheRest));
			Assert.Equal((0, 0, gems - gemsForTheRest), (Player.Gold, game.Save.Gold, game.Save.Gems));
			Manager.DeselectBuilding();
			thrown.None();
		}

		/// <summary>
		/// The row menu's rotate button turns a selected row about its middle wall; dragged to free ground and left, the row
		/// stands there on the grid and in the save. Dropped across another building and left, it goes back to where it
		/// stood, as a moved building does.
		/// </summary>
		[Fact]
		public void RotatedWallRowStandsWhereItIsLeft()
		{
			BuyWithGems(150, true);
			int[] row = WallRow(new Point2D(60, 50), 3);
			Point2D middle = OnGrid(row[1]).TopLeftCoords;
			// The coordinate the walls share once the row is turned: a row along x turns into one along y.
			bool alongX = OnGrid(row[0]).TopLeftCoords.y == middle.y;
			Func<Point2D, int> shared = p => alongX ? p.x : p.y;
			Func<int, Point2D> at = i => Manager.GetRegisteredBuildingEntity(i).TopLeftCoords;

			using Thrown thrown = new Thrown();
			SelectRow(row[1]);
			Button<BuildingMenuButton>("button_menu_rotate").SendMessage("OnClick");
			Assert.All(row, i => Assert.Equal(shared(middle), shared(at(i))));
			game.Drag(Manager.GetRegisteredBuildingEntity(row[1]).SceneObject.transform.position, GridUtil.TileCoordToWorldPoint(middle + new Point2D(-6, 0), Context.GroundGrid));
			Manager.DeselectBuilding();
			Assert.All(row, i => Assert.NotNull(OnGrid(i)));
			Point2D[] placed = row.Select(i => OnGrid(i).TopLeftCoords).ToArray();
			Assert.Single(placed.Select(shared).Distinct());
			Assert.All(placed, p => Assert.True(p.x < middle.x));
			Assert.True(game.RunUntil(() => row.All(i => Saved(i).PosX == OnGrid(i).TopLeftCoords.x && Saved(i).PosY == OnGrid(i).TopLeftCoords.y)));

			// Dropped on the town hall, then left.
			SelectRow(row[1]);
			game.Drag(Manager.GetRegisteredBuildingEntity(row[1]).SceneObject.transform.position, Context.GroundGrid.EntityList.OfType<PlayerBuildingEntity>().First(b => b.EntityData.ID == 1).SceneObject.transform.position);
			Assert.NotEqual(placed, row.Select(at));
			Manager.DeselectBuilding();
			Assert.Equal(placed, row.Select(i => OnGrid(i).TopLeftCoords));
			Assert.True(game.RunUntil(() => row.All(i => Saved(i).PosX == OnGrid(i).TopLeftCoords.x && Saved(i).PosY == OnGrid(i).TopLeftCoords.y)));
			thrown.None();
		}

		[Fact]
		public void CollectedGoldGoesIntoTheVaults()
		{
			PlayerBuildingEntity mine = Context.GroundGrid.EntityList.OfType<PlayerResourceFactoryBuildingEntity>().First(b => b.EntityData.ID == GoldMine && b.Level >= 1);
			lock (game.Save)
			{
				// An hour of production on the server's mine clock.
				GameServer.ExtraOf(game.Save).MineTime[mine.IndexId] -= 3600;
			}
			RoomForGold(1000);
			int gold = Player.Gold;

			NotificationCenter.Instance.Notify<int>(PlayerManagerNotification.FACTORY_RESOURCES_COLLECTION_REQUEST, mine.IndexId);

			Assert.True(game.RunUntil(() => Player.Gold > gold));
			Assert.Equal(game.Save.Gold, Player.Gold);
			var vaults = Context.GroundGrid.EntityList.OfType<PlayerResourceVaultBuildingEntity>().Where(v => v.IsGoldVault).ToList();
			Assert.Equal(Math.Min(Player.Gold, vaults.Sum(v => v.StorageAmount)), vaults.Sum(v => v.StoredAmount));
		}

		[Fact]
		public void GemsBuyGoldABuilderAndAShield()
		{
			game.ServerSetsMoney(GameServer.MoneyType.Gems, s => s.Gems += 700);
			RoomForGold(100);
			int gold = Player.Gold;
			int workers = game.Save.Workers;
			int protect = Player.ProtectTimeStamp;

			NotificationCenter.Instance.Notify<int>(JALVEDOR.NC.Manager.Player.DO_BUY_GOLD_WITH_GEMS, 100);
			NotificationCenter.Instance.Notify(PlayerManagerNotification.DO_INCREASE_WORKERS);
			NotificationCenter.Instance.Notify<int>(JALVEDOR.NC.Manager.Player.DO_BUY_PROTECTION, 1);

			Assert.True(game.RunUntil(() => Player.Gold == gold + 100 && Player.WorkersMax == workers + 1 && Player.ProtectTimeStamp > protect + 86000));
			Assert.Equal((gold + 100, workers + 1), (game.Save.Gold, game.Save.Workers));
			Assert.Equal(game.Save.Gems, Player.Gems);
		}

		/// <summary>
		/// pCount new walls in a row near pNear, built as the player builds them: the wall's ghost at a position, then each
		/// placed wall's chained ghost beside it confirmed, the last one cancelled. Their indexes.
		/// </summary>
		private int[] WallRow(Point2D pNear, int pCount)
		{
			Point2D start = GridUtil.GetPlaceablePoint(Context.GroundGrid, pNear, new Point2D(12, 8), 2);
			int before = game.Save.NextBuildingIndexId;
			ArmyJobSetup.GhostThenConfirm(game, () => NotificationCenter.Instance.Notify<int, Point2D>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING_WITH_POSITION, Wall, start + new Point2D(9, 4)));
			for (int i = 1; i < pCount; i++)
			{
				ArmyJobSetup.GhostThenConfirm(game, null);
			}
			UnityEngine.Object.FindObjectOfType<TargetFollowingBuildButtons>().OnCancel();
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<TargetFollowingBuildButtons>() == null));
			int[] row = Enumerable.Range(before, pCount).ToArray();
			Assert.All(row, i => Assert.Equal((Wall, 0), (Saved(i).BuildingId, Saved(i).Level)));
			return row;
		}

		/// <summary>The row of pWall selected as the player does: a tap on the wall, then its menu's full-row button; the HUD shows the row's menu.</summary>
		private void SelectRow(int pWall)
		{
			game.Tap(Manager.GetRegisteredBuildingEntity(pWall).SceneObject.transform.position);
			TargetFollowingMenuButton fullRow = null;
			Assert.True(game.RunUntil(() => (fullRow = Button<TargetFollowingMenuButton>("button_menu_row")) != null));
			fullRow.ButtonClicked();
			Assert.True(game.RunUntil(() => Button<BuildingMenuButton>("button_menu_rotate") != null));
		}

		/// <summary>The selected row's level-up button, which shows the walls' next level price, and its prompt's confirm; runs until the walls are a level up.</summary>
		private void LevelUpRow(int[] pRow)
		{
			BuildingMenuButton levelUp = Button<BuildingMenuButton>("button_menu_levelup");
			int cost = pRow.Length * (int)JALVEDOR.ZenriTia.Data.GameData.Instance.BuildingData.GetWallData().Levels[1].UpgradeCost.Amount;
			Assert.Equal(cost.ToString("N0"), levelUp.ValueLabel.text);
			levelUp.SendMessage("OnClick");
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CostPromptPopup>() != null));
			UnityEngine.Object.FindObjectOfType<CostPromptPopup>().OnConfirmButton();
			Assert.True(game.RunUntil(() => pRow.All(i => Manager.GetRegisteredBuildingEntity(i).Level == 1)));
		}

		/// <summary>The shown menu button of type T whose icon is pIcon, or null.</summary>
		private static T Button<T>(string pIcon) where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(b => b.gameObject.activeInHierarchy && b.GetComponentsInChildren<UISprite>().Any(s => s.spriteName == pIcon));
		}

		/// <summary>The building chosen in the shop, then its ghost's confirm button; the index the server gave the building.</summary>
		private int Place(int pBuildingId)
		{
			using Thrown thrown = new Thrown();
			int index = ArmyJobSetup.GhostThenConfirm(game, () => PressInShop(pBuildingId));
			Manager.DeselectBuilding();
			thrown.None();
			return index;
		}

		/// <summary>The main menu's shop button, the category button that lists the building, then the building's item.</summary>
		private void PressInShop(int pBuildingId)
		{
			UnityEngine.Object.FindObjectOfType<MainMenu>().OnShopButtonPress();
			Assert.True(game.RunUntil(() => Screens.Top<ShopSection>() != null));
			ShopSection shop = Screens.Top<ShopSection>();
			shop.ChoiceButtons.Single(b => b.ButtonType <= ShopSection.ShopCatagoryType.Offence && JALVEDOR.ZenriTia.Data.GameData.Instance.ShopData.getBuildingCategoryBuildingIDs((int)b.ButtonType).Contains(pBuildingId)).SendMessage("OnClick");
			shop.ItemRoot.GetComponentsInChildren<AvailableBuildingItem>().Single(i => i.name == "item_" + pBuildingId.ToString("D5")).SendMessage("OnClick");
		}

		private int IdleLevelZeroMine()
		{
			PlayerBuildingEntity mine = Context.GroundGrid.EntityList.OfType<PlayerBuildingEntity>()
				.FirstOrDefault(b => b.EntityData.ID == GoldMine && b.Level == 0 && b.RemainingUpgradeTime == 0);
			return mine != null ? mine.IndexId : Place(GoldMine);
		}

		/// <summary>Tops gold (or mana) up to pAmount through the stash's gems-for-resources job.</summary>
		private void BuyWithGems(int pAmount, bool pGold)
		{
			int have = pGold ? Player.Gold : Player.Mana;
			if (have >= pAmount)
			{
				return;
			}
			NotificationCenter.Instance.Notify<int>(pGold ? JALVEDOR.NC.Manager.Player.DO_BUY_GOLD_WITH_GEMS : JALVEDOR.NC.Manager.Player.DO_BUY_MANA_WITH_GEMS, pAmount - have);
			Assert.True(game.RunUntil(() => (pGold ? Player.Gold : Player.Mana) >= pAmount));
		}

		/// <summary>Gold the vaults can still take: other tests' grants may have filled them.</summary>
		private void RoomForGold(int pRoom)
		{
			int capacity = Context.GroundGrid.EntityList.OfType<PlayerResourceVaultBuildingEntity>().Where(v => v.IsGoldVault).Sum(v => v.StorageAmount);
			game.ServerSetsMoney(GameServer.MoneyType.Gold, s => s.Gold = Math.Max(0, Math.Min(s.Gold, capacity - pRoom)));
		}

		private static void Notify<T>(string pKey, T pInfo)
		{
			NotificationCenter.Instance.Notify<T>(pKey, pInfo);
		}
	}
}
