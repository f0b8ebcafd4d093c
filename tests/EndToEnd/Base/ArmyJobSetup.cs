using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.SharedData;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>What the army, hero and magic jobs need first: currency the server grants, and buildings placed through the build job.</summary>
	internal static class ArmyJobSetup
	{
		public static PlayerData Player
		{
			get { return DataCenter.Instance.GetData<PlayerData>(PlayerData.PLAYER_DATA_ID).Data; }
		}

		/// <summary>The server adds pAmount of pType to the save and sends 1006, as a reward would; runs until the client holds it.</summary>
		public static void Grant(StartedGame pGame, GameServer.MoneyType pType, int pAmount)
		{
			PlayerSave save = pGame.Save;
			long total;
			lock (save)
			{
				GameServer.AddMoney(save, pType, pAmount);
				total = GameServer.Money(save, pType);
				foreach (MessageConnection connection in pGame.Servers.Game.ConnectionsOf(pGame.UserId))
				{
					GameServer.SendMoney(connection, save, pType);
				}
			}
			Assert.True(pGame.RunUntil(() => ClientMoney(pType) == total));
		}

		private static long ClientMoney(GameServer.MoneyType pType)
		{
			switch (pType)
			{
				case GameServer.MoneyType.Gold: return Player.Gold;
				case GameServer.MoneyType.Mana: return Player.Mana;
				case GameServer.MoneyType.Honor: return Player.Honor;
				case GameServer.MoneyType.Gems: return Player.Gems;
				case GameServer.MoneyType.Shards: return Player.Shards;
				default: return -1;
			}
		}

		public static PlayerHeroData Heroes
		{
			get { return DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST").Data; }
		}

		/// <summary>A new hero hired with gems at the Hero Altar (HeroHireSection), a slot bought first when the bag is full.</summary>
		public static HeroState HireHero(StartedGame pGame)
		{
			Building(pGame, BuildingDataBag.BuildingType.HeroAltar);
			Grant(pGame, GameServer.MoneyType.Gems, 200);
			MakeRoom(pGame);
			int next = pGame.Save.NextHeroIndexId;
			NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Gold, 1, 0);
			Assert.True(pGame.RunUntil(() => Heroes.GetHeroInfoByID(next) != null));
			return pGame.Save.Heroes.Single(h => h.IndexId == next);
		}

		/// <summary>A hero slot bought with gems (the bag's add-slot button) when the bag is full.</summary>
		public static void MakeRoom(StartedGame pGame)
		{
			if (Heroes.GetHeroCount() >= Heroes.GetCurrentUsableHeroSlotCount())
			{
				int bought = Player.ChargeHeroNumber;
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ADD_NEW_HERO_GRID");
				Assert.True(pGame.RunUntil(() => Player.ChargeHeroNumber > bought));
			}
		}

		/// <summary>A finished building of the type, placed first through the ghost building and its confirm button when there is none.</summary>
		public static BuildingState Building(StartedGame pGame, BuildingDataBag.BuildingType pType)
		{
			BuildingState found = pGame.Save.Buildings.FirstOrDefault(b => b.BuildingId == (int)pType && b.Level >= 0 && b.UpgradeEndTime == 0);
			if (found != null)
			{
				return found;
			}
			BuildingUpgradeCost cost = GameData.Instance.BuildingData.GetBuildingLevelData((int)pType, 0).UpgradeCost;
			Grant(pGame, GameServer.MoneyOf(cost.Currency), (int)cost.Amount);
			bool ghost = false;
			NotifyDelegate<BuildingManagerNotification.GhostBuildingInfo> onGhost = pInfo => ghost = true;
			NotificationCenter.Instance.AddListener(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, onGhost);
			// A free strip along the south edge of the grid, a place per building type.
			NotificationCenter.Instance.Notify<int, Point2D>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING_WITH_POSITION, (int)pType, new Point2D(4 + (int)pType % 16 * 5, 74));
			Assert.True(pGame.RunUntil(() => ghost));
			NotificationCenter.Instance.RemoveListener(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, onGhost);
			NotificationCenter.Instance.Notify<bool>(BuildingManagerNotification.DO_CONFIRM_GHOST_BUILDING, false);
			Assert.True(pGame.RunUntil(() => pGame.Save.Buildings.Any(b => b.BuildingId == (int)pType)
				&& DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data").Data.TryGetBuilding(pGame.Save.Buildings.Last(c => c.BuildingId == (int)pType).IndexId) != null));
			found = pGame.Save.Buildings.Last(b => b.BuildingId == (int)pType);
			pGame.RunUntil(() => false, 0.5);
			return found;
		}
	}
}
