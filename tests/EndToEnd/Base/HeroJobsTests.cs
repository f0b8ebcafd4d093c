using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>Hiring, the hero bag, consuming and re-rolling, hero base, garrison and revive.</summary>
	// Run after the battles: the heroes and the spell left behind join the attacking army, whose HUD the host cannot show yet.
	[Collection("Zz army, hero and magic jobs")]
	public class HeroJobsTests
	{
		/// <summary>
		/// The started game is shared, so heroes, money and slots carry over between tests. Tests
		/// therefore read the current value first (shards, slots, gold, skill exp) and assert a
		/// change against it, not a fixed number.
		/// </summary>
		private readonly StartedGame game = StartedGame.Instance;

		[Fact]
		public void HireWithGemsAndShardExchangeAddHeroes()
		{
			const int collector = 9;
			AchievementSharedData achievements = DataCenter.Instance.GetData<AchievementSharedData>("JALVEDOR.SharedData.AchievementSharedData.Data").Data;
			// The progress is read before the hire, so the wait below looks for an increase rather
			// than a particular count.
			uint hires = achievements.GetAchievementInfo(collector).progressAmount;
			HeroState hired = ArmyJobSetup.HireHero(game);
			// The server index of the hire must resolve on the client to the same hero type the
			// server recorded.
			Assert.Equal(hired.HeroId, ArmyJobSetup.Heroes.GetHeroInfoByID(hired.IndexId).HeroID);
			// The hire's progress toward the "hire heroes" achievement arrives in this session (1904).
			Assert.True(game.RunUntil(() => achievements.GetAchievementInfo(collector).progressAmount > hires));
			// Single fails unless the server save holds exactly one entry for this task, and its
			// Num must equal the client's progress.
			Assert.Equal((uint)game.Save.Achievements.Single(a => a.TaskId == collector).Num, achievements.GetAchievementInfo(collector).progressAmount);

			// The shard exchange's first offer (the hire above is random: its hero may have none).
			ExchangeChipData exchange = GameData.Instance.ExchangeChipData.GetExchangeChipDataByKind(0)[0];
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 50);
			ArmyJobSetup.MakeRoom(game);
			// Exactly the offer's chip cost is granted, so the balance check below can measure the
			// spend.
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Shards, exchange.HeroChipNum);
			int shards = StartedGame.Player.Shards;
			// A new hero takes the save's next index id, so this predicts the id that the wait
			// below looks for.
			int next = game.Save.NextHeroIndexId;
			// The exchange's ID goes along with the request, and the check below expects the
			// created hero's HeroId to equal it.
			NotificationCenter.Instance.Notify<HeroConsts.Hero_Hire_Model, int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_MSG_REQUEST_CREATEHERO", HeroConsts.Hero_Hire_Model.Coin, 1, exchange.ID);
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(next) != null));
			Assert.Equal(exchange.ID, game.Save.Heroes.Single(h => h.IndexId == next).HeroId);
			// The balance must fall by exactly the chip cost: with 120 shards and an offer costing
			// 30, 90 remain.
			Assert.Equal(shards - exchange.HeroChipNum, StartedGame.Player.Shards);
		}

		/// <summary>The bag's hero item opens its info, where it is locked; the bag's add-slot button buys a slot.</summary>
		[Fact]
		public void BagItemOpensItsInfoWhereItIsLockedAndASlotIsBought()
		{
			HeroState hero = ArmyJobSetup.HireHero(game);
			BuildingState altar = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.HeroAltar);
			using Thrown thrown = new Thrown();
			HeroBagSection.OpenWindow(altar.Level);
			HeroBagSection bag = Shown<HeroBagSection>("HeroBag");
			// Cells with null Data are skipped, and Single requires exactly one cell bound to this
			// hero's server index.
			HeroItem item = bag.ItemRoot.GetComponentsInChildren<HeroItem>().Single(i => i.Data != null && i.Data.ServerIndexId == hero.IndexId);
			item.SendMessage("OnClick");
			HeroInfoSection info = Shown<HeroInfoSection>("HeroInfo");
			Assert.Equal(GameData.Instance.Textdata.GetTextEntry(GameData.Instance.HeroData.GetHeroData(hero.HeroId).NameId).Text, info.HeroName.text);
			info.OnButtonUnLockGetClick();
			// The lock is checked in the hero manager and in the info window's lock overlay alike.
			Assert.True(ArmyJobSetup.Heroes.CheckHeroLocked(hero.IndexId) && info.gameObjectLock.activeSelf);
			WindowManager.Instance.PopDialog();
			// Popping the info dialog brings the bag back on top, so it is fetched again through
			// Shown.
			bag = Shown<HeroBagSection>("HeroBag");
			Assert.True(bag.ItemRoot.GetComponentsInChildren<HeroItem>().Single(i => i.Data != null && i.Data.ServerIndexId == hero.IndexId).gameObjectLock.activeSelf);

			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 50);
			int slots = ArmyJobSetup.Heroes.GetCurrentUsableHeroSlotCount();
			// Buying a slot must add one to both the usable slot count and the number of cells in
			// the bag.
			int cells = bag.ItemRoot.GetComponentsInChildren<HeroItem>().Length;
			Assert.True(bag.AddNewHeroGridItem.activeSelf);
			bag.ButtonAddNewHeroGridGetClick();
			// The purchase goes through the cost prompt, which Confirm accepts.
			Confirm();
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetCurrentUsableHeroSlotCount() == slots + 1 && bag.ItemRoot.GetComponentsInChildren<HeroItem>().Length == cells + 1));
			// The client's bought-slot number must match what the server stored in the save's
			// extra data.
			Assert.Equal(StartedGame.Player.ChargeHeroNumber, GameServer.ExtraOf(game.Save).BoughtHeroSlots);
			Screens.PopAll(game, 10);
			thrown.None();
		}

		/// <summary>The info's consume button, the trainee picked in the consume window, its consume button; then a talent re-roll.</summary>
		[Fact]
		public void ConsumedHeroFeedsTheOtherAndATalentReRollIsConfirmed()
		{
			HeroState main = ArmyJobSetup.HireHero(game);
			// A trainee a reward gave (the only consumable kind).
			ArmyJobSetup.MakeRoom(game);
			HeroState meal = null;
			// The trainee will take the next index id, so the wait passed to ServerSetsHeroes can
			// look for it before meal is known.
			int mealId = game.Save.NextHeroIndexId;
			ArmyJobSetup.ServerSetsHeroes(game, s => s.Heroes.Add(meal = new HeroState { IndexId = s.NextHeroIndexId++, HeroId = GameData.Instance.HeroData.GetHeroData().First(h => h.IsConsumable).Id }),
				() => ArmyJobSetup.Heroes.GetHeroInfoByID(mealId) != null);
			// The main hero's skill exp before feeding, compared after the consume.
			int skillExp = main.SkillExp;
			using Thrown thrown = new Thrown();
			HeroInfoSection.OpenWindow(main.IndexId);
			Shown<HeroInfoSection>("HeroInfo").OnButtonConsumeHeroGetClick();
			HeroConsumeSection consume = Shown<HeroConsumeSection>("HeroConsume");
			consume.consumeItemroot.GetComponentsInChildren<HeroConsumeItem>().Single(i => i.pMainHeroEntity.ServerIndexId == meal.IndexId).SendMessage("OnClick");
			// Exactly one active entry in the consumed list must show the picked trainee.
			Assert.Equal(meal.IndexId, consume.HeroBeConsumedList.Single(i => i.gameObject.activeSelf).pMainHeroEntity.ServerIndexId);
			consume.OnButtonConsumeGetClick();
			// The trainee is gone once the client no longer resolves its index. The server save
			// must also lose the same HeroState object.
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(meal.IndexId) == null));
			Assert.DoesNotContain(meal, game.Save.Heroes);
			// The server's copy of the main hero must have gained skill exp, and the client's copy
			// must show the same value.
			Assert.True(main.SkillExp > skillExp);
			Assert.Equal(main.SkillExp, ArmyJobSetup.Heroes.GetHeroInfoByID(main.IndexId).SkillExp);
			Assert.DoesNotContain(consume.consumeItemroot.GetComponentsInChildren<HeroConsumeItem>(), i => i.pMainHeroEntity.ServerIndexId == meal.IndexId);
			Screens.PopAll(game, 10);
			thrown.None();

			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 300);
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REROLL_TALENT", main.IndexId, 0);
			// The server records the offered talent per hero index; that value is what the confirm
			// must apply.
			Assert.True(game.RunUntil(() => GameServer.ExtraOf(game.Save).OfferedTalents.ContainsKey(main.IndexId)));
			int offered = GameServer.ExtraOf(game.Save).OfferedTalents[main.IndexId];
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_CONFIRM_REROLL_TALENT", main.IndexId, 1);
			// After the confirm, the client and the server's HeroState must both carry the offered
			// talent.
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(main.IndexId).TalentId == offered));
			Assert.Equal(offered, main.TalentId);
		}

		/// <summary>A hero at its star's top level, with the gold, honor and mission flames its entry names, starred up from its info.</summary>
		[Fact]
		public void HeroAtItsTopLevelIsStarredUp()
		{
			// The first hero data with a NextId above 0, that is, one that has a next star to go
			// to.
			HeroData first = GameData.Instance.HeroData.GetHeroData().First(h => h.NextId > 0);
			ArmyJobSetup.MakeRoom(game);
			HeroState hero = null;
			// The hero is given the Exp of level-table entry NeedLvl - 1, and the wait expects the
			// client to show level NeedLvl. For example, NeedLvl 10 reads entry 9.
			int index = game.Save.NextHeroIndexId;
			// A hero that fought to its star's top level, and missions passed for the flames.
			ArmyJobSetup.ServerSetsHeroes(game, s => s.Heroes.Add(hero = new HeroState { IndexId = s.NextHeroIndexId++, HeroId = first.Id, Exp = GameData.Instance.HeroLevelsData.GetHeroLevelsData((int)first.NeedLvl - 1).Exp }),
				() => ArmyJobSetup.Heroes.GetHeroInfoByID(index)?.Lvl == first.NeedLvl);
			// The first mission of the first layout group that has any, used to meet the
			// mission-star requirement.
			var mission = GameServer.MissionLayouts.groupDatas.SelectMany(g => g.missionDatas).First();
			// Server-side edits are made under the save's lock, as the revive test's edit is.
			lock (game.Save)
			{
				// The mission's stars are set to exactly the count the hero data requires, then
				// the passed-missions message is pushed to the client.
				game.Servers.Game.SocialOf(game.UserId).MissionStars[mission.ID] = (int)first.DungeonStar;
				game.Servers.Game.SendToUser(game.UserId, game.Servers.Game.BuildPassedMissions(game.Save));
			}
			MissionSharedData missions = DataCenter.Instance.GetData<MissionSharedData>(MissionSharedData.SHARED_DATA).Data;
			Assert.True(game.RunUntil(() => missions.GetStarCount(mission.ID) == first.DungeonStar));
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gold, (int)first.NeedGold);
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Honor, (int)first.NeedHonor);
			// Gold after the grant; the star-up must take exactly NeedGold from it.
			int gold = game.Save.Gold;

			using Thrown thrown = new Thrown();
			HeroInfoSection.OpenWindow(hero.IndexId);
			HeroInfoSection info = Shown<HeroInfoSection>("HeroInfo");
			// Asserted before the click, so an unmet requirement fails here rather than as a
			// timeout further on.
			Assert.True(info.UpgradeButtonCollider.enabled);
			info.OnButtonUpgradeHeroStarGetClick();
			// The upgrade display is searched including inactive children, and its upgrade button
			// sends the request.
			info.GetComponentInChildren<HeroUpgradeDisplay>(true).OnButtonUpgradeGetClick();
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(hero.IndexId).HeroID == first.NextId));
			Assert.Equal(first.NextId, hero.HeroId);
			Assert.Equal(gold - (int)first.NeedGold, game.Save.Gold);
			// The star label must come to show the Star of the next hero entry.
			Assert.True(game.RunUntil(() => info.HeroStar.text == GameData.Instance.HeroData.GetHeroData(first.NextId).Star.ToString()));
			Screens.PopAll(game, 10);
			thrown.None();
		}

		/// <summary>The window of the scene on top once shown.</summary>
		private T Shown<T>(string pScene) where T : WindowSceneController
		{
			// Depth 0 is the top dialog. It must carry the scene's name and have finished its show
			// animation, and its controller is then cast to T.
			Assert.True(game.RunUntil(() => WindowManager.Instance.GetDialogAtDepth(0) is DialogInfo top && top.name == pScene && top.state == DialogInfo.DialogState.ShowAnimationFinished));
			return (T)WindowManager.Instance.GetDialogAtDepth(0).dialogSceneController;
		}

		/// <summary>The cost prompt's confirm button.</summary>
		private void Confirm()
		{
			// Waits until a cost prompt exists in the scene, then presses its confirm button.
			Assert.True(game.RunUntil(() => UnityEngine.Object.FindObjectOfType<CostPromptPopup>() != null));
			UnityEngine.Object.FindObjectOfType<CostPromptPopup>().OnConfirmButton();
		}

		[Fact]
		public void HeroSetToDefendTheHeroBase()
		{
			BuildingState heroBase = ArmyJobSetup.Building(game, BuildingDataBag.BuildingType.HeroBase);
			HeroState hero = ArmyJobSetup.HireFighter(game);
			ArmyJobSetup.SetAtHeroBase(game, heroBase, hero);
			// The hero base's Storage holds the index of the hero set there.
			Assert.Equal(hero.IndexId, heroBase.Storage);
		}

		[Fact]
		public void GarrisonedHeroIsBoundToTheTower()
		{
			// The first watch tower in the server save.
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
			// The tower's slots are the items named HeroBindingItem, and exactly three are
			// expected.
			HeroConsumeItem[] slots = window.GetComponentsInChildren<HeroConsumeItem>(true).Where(i => i.name.StartsWith("HeroBindingItem")).ToArray();
			Assert.Equal(3, slots.Length);
			// The tap goes to the listed hero, the item that is not a slot and is bound to this
			// hero.
			window.GetComponentsInChildren<HeroConsumeItem>(true).Single(i => !slots.Contains(i) && i.pMainHeroEntity.ServerIndexId == hero.IndexId).SendMessage("OnClick");
			// The first bound entry must hold the hero's index as a byte. The server's garrison
			// list must be exactly that one hero.
			Assert.True(game.RunUntil(() => shown.GetBuildingBindHeroInfoByID(tower.IndexId).HeroIndexId.Take(1).Contains((byte)hero.IndexId)));
			Assert.Equal(new[] { hero.IndexId }, GameServer.ExtraOf(game.Save).Garrisons[tower.IndexId]);
			// The first slot must become active and show the hero.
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
				// On the server the hero stays dead until an hour past now.
				hero.DeathEndTime = GameServer.Now() + 3600;
			}
			// The client's copy is set by hand as well, so both sides see the hero as dead.
			ArmyJobSetup.Heroes.GetHeroInfoByID(hero.IndexId).DeathEndTime = 3600;
			ArmyJobSetup.Grant(game, GameServer.MoneyType.Gems, 10);
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_REVIVE_HERO", hero.IndexId);
			// The revive succeeds when the client's DeathEndTime reaches 0 or below and the
			// server's is 0.
			Assert.True(game.RunUntil(() => ArmyJobSetup.Heroes.GetHeroInfoByID(hero.IndexId).DeathEndTime <= 0));
			Assert.Equal(0, hero.DeathEndTime);
		}
	}
}
