using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>P15–P20: hiring, the hero bag, consuming and re-rolling, hero base, garrison and revive.</summary>
	// Run after the battles: the heroes and the spell left behind join the attacking army, whose HUD the host cannot show yet.
	[Collection("Zz army, hero and magic jobs")]
	public class HeroJobsTests
	{
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void HireWithGemsAndShardExchangeAddHeroes()
		{
			HeroState hired = ArmyJobSetup.HireHero(game);
			Assert.Equal(hired.HeroId, ArmyJobSetup.Heroes.GetHeroInfoByID(hired.IndexId).HeroID);

			// The shard exchange's first offer (the hire above is random: its hero may have none).
			ExchangeChipData exchange = GameData.Instance.ExchangeChipData.GetExchangeChipDataByKind(0)[0];
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 50);
			ArmyJobSetup.MakeRoom(game);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Shards, exchange.HeroChipNum);
			int shards = StartedGame.Player.Shards;
			int next = game.Save.NextHeroIndexId;
			NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Coin, 1, exchange.ID);
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(next) != null));
			Assert.Equal(exchange.ID, game.Save.Heroes.Single(h => h.IndexId == next).HeroId);
			Assert.Equal(shards - exchange.HeroChipNum, StartedGame.Player.Shards);
		}

		[Fact]
		public void LockedHeroAndBoughtSlotShowInTheBag()
		{
			HeroState hero = ArmyJobSetup.HireHero(game);
			NotificationCenter.Instance.Notify<int, bool>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ISLOCK_HERO", hero.IndexId, true);
			Assert.True(ArmyJobSetup.Heroes.CheckHeroLocked(hero.IndexId));

			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 50);
			int slots = ArmyJobSetup.Heroes.GetCurrentUsableHeroSlotCount();
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ADD_NEW_HERO_GRID");
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetCurrentUsableHeroSlotCount() == slots + 1));
			Assert.Equal(StartedGame.Player.ChargeHeroNumber, GameServer.ExtraOf(game.Save).BoughtHeroSlots);
		}

		[Fact]
		public void ConsumedHeroFeedsTheOtherAndATalentReRollIsConfirmed()
		{
			HeroState main = ArmyJobSetup.HireHero(game);
			HeroState meal = ArmyJobSetup.HireHero(game);
			int skillExp = main.SkillExp;
			JALVEDOR.NC.Manager.HeroManagerNotification.HeroMeal request = new JALVEDOR.NC.Manager.HeroManagerNotification.HeroMeal();
			request.consumingHeroIndexId = main.IndexId;
			request.consumedHeroIndexId = new[] { meal.IndexId, 0, 0, 0, 0 };
			request.consumedHeroCount = 1;
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONSUME_HERO", request);
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(meal.IndexId) == null));
			Assert.DoesNotContain(meal, game.Save.Heroes);
			Assert.True(main.SkillExp > skillExp);
			Assert.Equal(main.SkillExp, ArmyJobSetup.Heroes.GetHeroInfoByID(main.IndexId).SkillExp);

			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 300);
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", main.IndexId, 0);
			Assert.True(game.RunUntil(() => GameServer.ExtraOf(game.Save).OfferedTalents.ContainsKey(main.IndexId)));
			int offered = GameServer.ExtraOf(game.Save).OfferedTalents[main.IndexId];
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONFIRM_REROLL_TALENT", main.IndexId, 1);
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(main.IndexId).TalentId == offered));
			Assert.Equal(offered, main.TalentId);
		}

		[Fact]
		public void HeroSetToDefendTheHeroBase()
		{
			BuildingState heroBase = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.HeroBase);
			HeroState hero = ArmyJobSetup.HireHero(game);
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_SET_BASE", heroBase.IndexId, hero.IndexId);
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(hero.IndexId).HeroSiteID == heroBase.IndexId));
			Assert.Equal(hero.IndexId, heroBase.Storage);
		}

		[Fact]
		public void GarrisonedHeroIsBoundToTheTower()
		{
			BuildingState tower = game.Save.BuildingsOfType((int)BuildingDataBag.BuildingType.WatchTower).First();
			HeroState hero = ArmyJobSetup.HireHero(game);
			// The garrison lists only heroes that fight.
			while (GameData.Instance.HeroData.GetHeroData(hero.HeroId).UnFight == 1)
			{
				hero = ArmyJobSetup.HireHero(game);
			}
			BuildingBindHeroesData shown = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO").Data;
			// The tower's garrison button: the free heroes listed, the tower's hero slots above them; a tap on the hero places it.
			GarrisonSection window = Screens.Open<GarrisonSection>(game, () => GarrisonSection.OpenWindow(tower.IndexId, tower.BuildingId, tower.Level));
			HeroConsumeItem[] slots = window.GetComponentsInChildren<HeroConsumeItem>(true).Where(i => i.name.StartsWith("HeroBindingItem")).ToArray();
			Assert.Equal(3, slots.Length);
			window.GetComponentsInChildren<HeroConsumeItem>(true).Single(i => !slots.Contains(i) && i.pMainHeroEntity.ServerIndexId == hero.IndexId).SendMessage("OnClick");
			Assert.True(game.RunUntil(() => shown.GetBuildingBindHeroInfoByID(tower.IndexId).HeroIndexId.Take(1).Contains((byte)hero.IndexId)));
			Assert.Equal(new[] { hero.IndexId }, GameServer.ExtraOf(game.Save).Garrisons[tower.IndexId]);
			Assert.True(game.RunUntil(() => slots[0].gameObject.activeSelf && slots[0].pMainHeroEntity.ServerIndexId == hero.IndexId));
			Screens.Close(game);
		}

		[Fact]
		public void DeadHeroIsRevivedForGems()
		{
			HeroState hero = ArmyJobSetup.HireHero(game);
			// It fell in a battle: dead for an hour on the server and on the client.
			lock (game.Save)
			{
				hero.DeathEndTime = GameServer.Now() + 3600;
			}
			ArmyJobSetup.Heroes.GetHeroInfoByID(hero.IndexId).DeathEndTime = 3600;
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 10);
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REVIVE_HERO", hero.IndexId);
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(hero.IndexId).DeathEndTime <= 0));
			Assert.Equal(0, hero.DeathEndTime);
		}
	}
}
