using System;
using System.Linq;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.UI;
using StandInServer;
using Xunit;

namespace Tests.EndToEnd
{
	/// <summary>What the army, hero and magic jobs need first: currency the server grants, and buildings placed through the build job.</summary>
	internal static class ArmyJobSetup
	{
		/// <summary>The server adds pAmount of pType to the save and sends 1006, as a reward would; runs until the client holds it.
		/// Grant only what the job spends: gold beyond the vaults' room leaves none for collecting or buying.</summary>
		public static void Grant(StartedGame pGame, GameServer.MoneyType pType, int pAmount)
		{
			pGame.ServerSetsMoney(pType, pSave => GameServer.AddMoney(pSave, pType, pAmount));
		}

		public static PlayerHeroData Heroes
		{
			get { return DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST").Data; }
		}

		/// <summary>
		/// A new hero hired with gems at the Hero Altar: the hire window's one-hero button (HeroHireSection), its reveal on the
		/// middle item with its effects, then the skip button; a slot bought first when the bag is full.
		/// </summary>
		public static HeroState HireHero(StartedGame pGame)
		{
			Building(pGame, BuildingDataBag.BuildingType.HeroAltar);
			Grant(pGame, GameServer.MoneyType.Gems, 200);
			MakeRoom(pGame);
			int next = pGame.Save.NextHeroIndexId;
			HeroHireSection window = Screens.Open<HeroHireSection>(pGame, () => HeroHireSection.OpenWindow(Heroes.GetCurrentUsableHeroSlotCount()));
			window.OnButtonHireOneHeroGetClick();
			Assert.True(pGame.RunUntil(() => Heroes.GetHeroInfoByID(next) != null && window.centerHireHeroItem.gameObject.activeSelf));
			window.StopUIFXs();
			Screens.Close(pGame);
			return pGame.Save.Heroes.Single(h => h.IndexId == next);
		}

		/// <summary>A fighting hero (the trainee doesn't fight) hired through the hire window.</summary>
		public static HeroState HireFighter(StartedGame pGame)
		{
			HeroState hero = HireHero(pGame);
			for (int i = 0; i < 8 && GameData.Instance.HeroData.GetHeroData(hero.HeroId).UnFight == 1; i++)
			{
				hero = HireHero(pGame);
			}
			return hero;
		}

		/// <summary>pHero set to defend the hero base pHeroBase; runs until it stands there (its art loads after the answer).</summary>
		public static void SetAtHeroBase(StartedGame pGame, BuildingState pHeroBase, HeroState pHero)
		{
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_SET_BASE", pHeroBase.IndexId, pHero.IndexId);
			string art = GameData.Instance.HeroData.GetHeroData(pHero.HeroId).AssetName + "_base_prefab";
			Assert.True(pGame.RunUntil(() => Heroes.GetHeroInfoByID(pHero.IndexId).HeroSiteID == pHeroBase.IndexId
				&& UnityEngine.Object.FindObjectsOfType<PathFollower>().Any(p => p.name.StartsWith(art))));
		}

		/// <summary>
		/// The server changes the save's heroes (a battle's experience, a reward's hero) and sends its hero list (1501);
		/// runs until pShown holds on the client.
		/// </summary>
		public static void ServerSetsHeroes(StartedGame pGame, Action<PlayerSave> pChange, Func<bool> pShown)
		{
			lock (pGame.Save)
			{
				pChange(pGame.Save);
				pGame.Servers.Game.BuildHeroInfo(pGame.Save).ForEach(m => pGame.Servers.Game.SendToUser(pGame.UserId, m));
			}
			Assert.True(pGame.RunUntil(pShown));
		}

		/// <summary>A hero slot bought with gems (the bag's add-slot button) when the bag is full.</summary>
		public static void MakeRoom(StartedGame pGame)
		{
			if (Heroes.GetHeroCount() >= Heroes.GetCurrentUsableHeroSlotCount())
			{
				int bought = StartedGame.Player.ChargeHeroNumber;
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.HeroManager.HERO_REQUEST_ADD_NEW_HERO_GRID");
				Assert.True(pGame.RunUntil(() => StartedGame.Player.ChargeHeroNumber > bought));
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
			// A free strip along the south edge of the grid, a place per building type.
			int index = GhostThenConfirm(pGame, () => NotificationCenter.Instance.Notify<int, Point2D>(BuildingManagerNotification.DO_CREATE_GHOST_BUILDING_WITH_POSITION, (int)pType, new Point2D(4 + (int)pType % 16 * 5, 74)));
			found = pGame.Save.FindBuilding(index);
			pGame.RunUntil(() => false, 0.5);
			return found;
		}

		/// <summary>
		/// The screen's ghost (pCreateGhost; null when the placement before chained the next ghost) then its confirm button;
		/// runs until the building is on the grid and in the save, and gives the index the server gave it.
		/// </summary>
		public static int GhostThenConfirm(StartedGame pGame, Action pCreateGhost)
		{
			int index = pGame.Save.NextBuildingIndexId;
			bool ghost = false;
			NotifyDelegate<BuildingManagerNotification.GhostBuildingInfo> onGhost = pInfo => ghost = pInfo.isValidPosition;
			NotificationCenter.Instance.AddListener(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, onGhost);
			pCreateGhost?.Invoke();
			bool shown = pCreateGhost == null || pGame.RunUntil(() => ghost);
			NotificationCenter.Instance.RemoveListener(BuildingManagerNotification.GHOST_BUILDING_INSTANTIATED, onGhost);
			Assert.True(shown);
			UnityEngine.Object.FindObjectOfType<JALVEDOR.ZenriTia.UI.TargetFollowingBuildButtons>().OnConfirm();
			Assert.True(pGame.RunUntil(() => OnGrid(index) != null && Saved(pGame, index) != null));
			return index;
		}

		/// <summary>A building the server grows in the base (an obstacle, a gift): added to the save and pushed in a 1303 of its own; runs until it is shown.</summary>
		public static int Spawn(StartedGame pGame, int pBuildingId)
		{
			Point2D at = GridUtil.GetPlaceablePoint(GameContextManager.Instance.GetCurrentContext<GameSceneContext>().GroundGrid, new Point2D(10, 70), new Point2D(2, 2), 2);
			MSG_RESP_BUILDINFO message = MsgFactory.Create<MSG_RESP_BUILDINFO>();
			lock (pGame.Save)
			{
				BuildingState spawned = pGame.Save.AddBuilding(pBuildingId, 0, at.x, at.y);
				message.UserId = pGame.UserId;
				message.DataLen = 1;
				message.EndFlag = 1;
				message.Data[0].BuildingId = spawned.BuildingId;
				message.Data[0].IndexId = spawned.IndexId;
				message.Data[0].PosX = (ushort)at.x;
				message.Data[0].PosY = (ushort)at.y;
			}
			pGame.Servers.Game.SendToUser(pGame.UserId, message);
			Assert.True(pGame.RunUntil(() => OnGrid(message.Data[0].IndexId)?.Graphics != null));
			return message.Data[0].IndexId;
		}

		/// <summary>The building of the index in the save, or null.</summary>
		public static BuildingState Saved(StartedGame pGame, int pIndexId)
		{
			lock (pGame.Save)
			{
				return pGame.Save.FindBuilding(pIndexId);
			}
		}

		/// <summary>The building of the index on the base's grid, or null.</summary>
		public static PlayerBuildingEntity OnGrid(int pIndexId)
		{
			return GameContextManager.Instance.GetCurrentContext<GameSceneContext>().GroundGrid.EntityList.OfType<PlayerBuildingEntity>().FirstOrDefault(b => b.IndexId == pIndexId);
		}
	}
}
