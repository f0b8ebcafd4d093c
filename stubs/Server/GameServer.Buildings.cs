// Stand-in for the game's game server: the building requests of the player's base (1300–1338): place, upgrade,
// cancel, speed up, move, sell, remove obstacles, tower swap, collect, gems for resources/builders/shield, walls
// and traps. Costs, times, production and storage come from the client's Buildings.xml and Shop.xml.
using System;
using System.Collections.Generic;
using System.Xml;
using JALVEDOR.Network;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>Most builders a player can have (CostPromptPopup.OpenAddBuildersWindow stops at 5).</summary>
		private const int MaxWorkers = 5;

		private void RegisterBuildingHandlers()
		{
			RegisterPlayerRequest<MSG_REQUEST_CREATEBUILD>(OnCreateBuild);
			RegisterPlayerRequest<MSG_REQUEST_CANCELBUILD>(OnCancelBuild);
			RegisterPlayerRequest<MSG_REQUEST_SPEEDBUILDING>(OnSpeedBuilding);
			RegisterPlayerRequest<MSG_REQUEST_MOVEBUILD>(OnMoveBuild);
			RegisterPlayerRequest<MSG_REQUEST_DELETEBUILDING>(OnDeleteBuilding);
			RegisterPlayerRequest<MSG_REQUEST_CHANGEBUILDING>(OnChangeBuilding);
			RegisterPlayerRequest<MSG_REQUEST_GAINRESBUILDING>(OnGainResources);
			RegisterPlayerRequest<MSG_REQUEST_FILLSTORAGECREDIT>(OnFillStorage);
			RegisterPlayerRequest<MSG_REQUEST_ADDBUILDINGQUEUE>(OnAddBuilder);
			RegisterPlayerRequest<MSG_REQUEST_BUILDINGSHOPING>(OnBuyProtection);
			RegisterPlayerRequest<MSG_REQUEST_UPGRADEWALL>(OnUpgradeWalls);
			RegisterPlayerRequest<MSG_REQUEST_RESET_TRAP>(OnResetTrap);
		}

		/// <summary>Builders busy with a running build or upgrade.</summary>
		private static int BusyWorkers(PlayerSave pSave, long pNow)
		{
			int busy = 0;
			foreach (BuildingState building in pSave.Buildings)
			{
				if (building.UpgradeEndTime > pNow)
				{
					busy++;
				}
			}
			return busy + ExtraOf(pSave).Removals.Count;
		}

		private static bool IsTower(int pBuildingId)
		{
			BuildingDataBag.BuildingType type = BuildingDataBag.GetBuildingType(pBuildingId);
			return type == BuildingDataBag.BuildingType.WatchTower || type == BuildingDataBag.BuildingType.ArcherTower
				|| type == BuildingDataBag.BuildingType.MagicTower || type == BuildingDataBag.BuildingType.CannonTower;
		}

		/// <summary>How many of pBuildingId the player's town hall level allows (its Number_Of_Buildings).</summary>
		private static int AllowedCount(PlayerSave pSave, int pBuildingId)
		{
			foreach (BuildingState hall in pSave.BuildingsOfType(StartingBase.TownHall))
			{
				int level = Math.Max(0, Math.Min(hall.Level, Buildings.GetBuildingLevelCount(hall.BuildingId) - 1));
				TownHallBuildingLevelData data = Buildings.GetBuildingLevelData(hall.BuildingId, level) as TownHallBuildingLevelData;
				return data != null ? data.GetBuildingQuantity(pBuildingId) : int.MaxValue;
			}
			return int.MaxValue;
		}

		/// <summary>1300 → 1301 (+1006), and 1304 at once when an upgrade takes no time (else from the timer).</summary>
		private void OnCreateBuild(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CREATEBUILD pRequest)
		{
			long now = Now();
			BuildingDataBag bag = Buildings;
			if (!bag.HasBuildingDataForId(pRequest.BuildingId))
			{
				Refuse(pSave, "build of unknown building " + pRequest.BuildingId);
				return;
			}
			bool isNew = pRequest.IndexId == -1;
			BuildingState building = isNew ? null : pSave.FindBuilding(pRequest.IndexId);
			if (!isNew && (building == null || building.BuildingId != pRequest.BuildingId || building.UpgradeEndTime > now))
			{
				Refuse(pSave, "upgrade of building " + pRequest.IndexId);
				return;
			}
			int targetLevel = isNew ? 0 : building.Level + 1;
			if (targetLevel >= bag.GetBuildingLevelCount(pRequest.BuildingId))
			{
				Refuse(pSave, "upgrade of building " + pRequest.IndexId + " past its last level");
				return;
			}
			if (isNew && pSave.BuildingsOfType(pRequest.BuildingId).Count >= AllowedCount(pSave, pRequest.BuildingId))
			{
				Refuse(pSave, "one more building " + pRequest.BuildingId + " than the town hall allows");
				return;
			}
			GeneralBuildingLevelData levelData = bag.GetBuildingLevelData(pRequest.BuildingId, targetLevel);
			int needTime = Math.Max(0, (int)levelData.UpgradeTime);
			if (needTime > 0 && BusyWorkers(pSave, now) >= pSave.Workers)
			{
				Refuse(pSave, "build without a free builder");
				return;
			}
			if (!Pay(pConnection, pSave, levelData.UpgradeCost, pRequest.QueueCreditFlag != 0))
			{
				Refuse(pSave, "build of " + pRequest.BuildingId + " (cannot pay " + levelData.UpgradeCost.Amount + ")");
				return;
			}

			if (isNew)
			{
				building = pSave.AddBuilding(pRequest.BuildingId, needTime > 0 ? -1 : 0, pRequest.PosX, pRequest.PosY);
				if (BuildingDataBag.IsTrap(pRequest.BuildingId))
				{
					building.Storage = 1;
				}
			}
			else
			{
				SettleMine(pSave, building, now);
			}
			building.UpgradeEndTime = needTime > 0 ? now + needTime : 0;

			MSG_RESP_CREATEBUILD answer = MsgFactory.Create<MSG_RESP_CREATEBUILD>();
			answer.BuildingId = building.BuildingId;
			answer.LevelId = building.Level;
			answer.IndexId = building.IndexId;
			answer.NeedTime = needTime;
			answer.PosX = (ushort)building.PosX;
			answer.PosY = (ushort)building.PosY;
			pConnection.Send(answer);
			if (!isNew && needTime == 0)
			{
				FinishBuilding(pSave, building, now);
			}
			else if (needTime == 0)
			{
				PushSpellsOfRelicHall(pSave, building);
			}
		}

		/// <summary>The build or upgrade is done: one level up, 1304 to the player (and the progress it made).</summary>
		private void FinishBuilding(PlayerSave pSave, BuildingState pBuilding, long pNow)
		{
			pBuilding.Level++;
			pBuilding.UpgradeEndTime = 0;
			if (IsMine(pBuilding))
			{
				ExtraOf(pSave).MineTime[pBuilding.IndexId] = pNow;
			}
			MSG_RESP_BUILDCOMPLETE complete = MsgFactory.Create<MSG_RESP_BUILDCOMPLETE>();
			complete.IndexId = pBuilding.IndexId;
			SendToUser(pSave.UserId, complete);
			PushSpellsOfRelicHall(pSave, pBuilding);
			PushProgress(pSave);
		}

		/// <summary>A Relic Hall's new level opens spells: 1604 again, so the magic screen knows them in this session.</summary>
		private void PushSpellsOfRelicHall(PlayerSave pSave, BuildingState pBuilding)
		{
			if (pBuilding.BuildingId == (int)BuildingDataBag.BuildingType.RelicHall)
			{
				SendToUser(pSave.UserId, BuildMagicInfo(pSave));
			}
		}

		private void CompleteDueBuildings(PlayerSave pSave, long pNow)
		{
			foreach (BuildingState building in pSave.Buildings.ToArray())
			{
				if (building.UpgradeEndTime > 0 && building.UpgradeEndTime <= pNow)
				{
					FinishBuilding(pSave, building, pNow);
				}
			}
			BaseExtra extra = ExtraOf(pSave);
			foreach (KeyValuePair<int, long> removal in new List<KeyValuePair<int, long>>(extra.Removals))
			{
				if (removal.Value <= pNow)
				{
					extra.Removals.Remove(removal.Key);
					BuildingState obstacle = pSave.FindBuilding(removal.Key);
					if (obstacle != null)
					{
						FinishRemoval(pSave, obstacle);
					}
				}
			}
		}

		/// <summary>1305 → 1306: the running build/upgrade stops and its cost is refunded; a first build is removed.</summary>
		private void OnCancelBuild(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CANCELBUILD pRequest)
		{
			long now = Now();
			MSG_RESP_CANCELBUILD answer = MsgFactory.Create<MSG_RESP_CANCELBUILD>();
			answer.IndexId = pRequest.IndexId;
			BuildingState building = pSave.FindBuilding(pRequest.IndexId);
			if (building == null || building.UpgradeEndTime <= now)
			{
				answer.ErrorCode = 1;
				pConnection.Send(answer);
				return;
			}
			GeneralBuildingLevelData levelData = Buildings.GetBuildingLevelData(building.BuildingId, building.Level + 1);
			building.UpgradeEndTime = 0;
			if (levelData.UpgradeCost.Currency != BuildingUpgradeCost.CurrencyType.None && levelData.UpgradeCost.Amount > 0)
			{
				MoneyType type = MoneyOf(levelData.UpgradeCost.Currency);
				AddMoney(pSave, type, (int)levelData.UpgradeCost.Amount);
				SendMoney(pConnection, pSave, type);
			}
			if (building.Level < 0)
			{
				RemoveBuilding(pSave, building);
			}
			answer.ErrorCode = 0;
			pConnection.Send(answer);
		}

		/// <summary>1311 → 1006 (gems for the time left, UIUtil.ConvertBuildingTimeToGems) and 1304.</summary>
		private void OnSpeedBuilding(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_SPEEDBUILDING pRequest)
		{
			long now = Now();
			BuildingState building = pSave.FindBuilding(pRequest.IndexId);
			if (building == null || building.UpgradeEndTime <= now)
			{
				Refuse(pSave, "speed-up of building " + pRequest.IndexId + " (nothing running)");
				return;
			}
			int gems = UIUtil.ConvertBuildingTimeToGems(PlayerSave.SecondsLeft(building.UpgradeEndTime, now));
			if (!PayGems(pConnection, pSave, gems))
			{
				Refuse(pSave, "speed-up of building " + pRequest.IndexId + " (" + gems + " gems)");
				return;
			}
			FinishBuilding(pSave, building, now);
		}

		/// <summary>1313 → 1314, when the building exists and the centre lies inside the grid.</summary>
		private void OnMoveBuild(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_MOVEBUILD pRequest)
		{
			BuildingState building = pSave.FindBuilding(pRequest.IndexId);
			if (building == null || pRequest.PosX >= StartingBase.GridSize || pRequest.PosY >= StartingBase.GridSize)
			{
				Refuse(pSave, "move of building " + pRequest.IndexId);
				return;
			}
			building.PosX = pRequest.PosX;
			building.PosY = pRequest.PosY;
			MSG_RESP_MOVEBUILD answer = MsgFactory.Create<MSG_RESP_MOVEBUILD>();
			answer.IndexId = building.IndexId;
			answer.PosX = (ushort)building.PosX;
			answer.PosY = (ushort)building.PosY;
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1325: an obstacle (debris) costs its level data's price and takes its time: 1326 {NeedTime}, later
		/// 1327 {Credit = gems found, drawn from its Gem_Probability} (+1006); with no time 1327 at once. Any
		/// other building is sold: 1326 {NeedTime 0}.
		/// </summary>
		private void OnDeleteBuilding(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_DELETEBUILDING pRequest)
		{
			long now = Now();
			BuildingState building = pSave.FindBuilding(pRequest.IndexId);
			if (building == null || ExtraOf(pSave).Removals.ContainsKey(pRequest.IndexId))
			{
				Refuse(pSave, "removal of building " + pRequest.IndexId);
				return;
			}
			MSG_RESP_DELETEBUILDING answer = MsgFactory.Create<MSG_RESP_DELETEBUILDING>();
			answer.IndexId = building.IndexId;
			if (BuildingDataBag.GetBuildingType(building.BuildingId) != BuildingDataBag.BuildingType.Debris)
			{
				RemoveBuilding(pSave, building);
				answer.NeedTime = 0;
				pConnection.Send(answer);
				return;
			}
			GeneralBuildingLevelData levelData = Buildings.GetBuildingLevelData(building.BuildingId, Math.Max(0, building.Level));
			int needTime = Math.Max(0, (int)levelData.UpgradeTime);
			if (needTime > 0 && BusyWorkers(pSave, now) >= pSave.Workers)
			{
				Refuse(pSave, "obstacle removal without a free builder");
				return;
			}
			if (!Pay(pConnection, pSave, levelData.UpgradeCost, pRequest.QueueCreditFlag != 0))
			{
				Refuse(pSave, "obstacle removal (cannot pay " + levelData.UpgradeCost.Amount + ")");
				return;
			}
			if (needTime == 0)
			{
				FinishRemoval(pSave, building);
				return;
			}
			ExtraOf(pSave).Removals[building.IndexId] = now + needTime;
			answer.NeedTime = needTime;
			pConnection.Send(answer);
		}

		/// <summary>The obstacle is gone: gems drawn from its Gem_Probability table, 1327 (+1006).</summary>
		private void FinishRemoval(PlayerSave pSave, BuildingState pObstacle)
		{
			int credit = 0;
			DebrisBuildingLevelData levelData = Buildings.GetBuildingLevelData(pObstacle.BuildingId, Math.Max(0, pObstacle.Level)) as DebrisBuildingLevelData;
			if (levelData != null && levelData.GemProbabilities != null)
			{
				double draw;
				lock (random)
				{
					draw = random.NextDouble();
				}
				double total = 0;
				foreach (GemProbability chance in levelData.GemProbabilities)
				{
					total += chance.Probability > 1 ? chance.Probability / 100.0 : chance.Probability;
					if (draw < total)
					{
						credit = chance.Amount;
						break;
					}
				}
			}
			RemoveBuilding(pSave, pObstacle);
			MSG_RESP_DELBUILDCOMPLETE complete = MsgFactory.Create<MSG_RESP_DELBUILDCOMPLETE>();
			complete.IndexId = pObstacle.IndexId;
			complete.Credit = credit;
			SendToUser(pSave.UserId, complete);
			if (credit > 0)
			{
				pSave.Gems += credit;
				PushMoney(pSave, MoneyType.Gems);
			}
		}

		private static void RemoveBuilding(PlayerSave pSave, BuildingState pBuilding)
		{
			pSave.Buildings.Remove(pBuilding);
			pSave.CampSoldiers.Remove(pBuilding.IndexId);
			pSave.CampTraining.Remove(pBuilding.IndexId);
			BaseExtra extra = ExtraOf(pSave);
			extra.MineStored.Remove(pBuilding.IndexId);
			extra.MineTime.Remove(pBuilding.IndexId);
			extra.Removals.Remove(pBuilding.IndexId);
		}

		/// <summary>
		/// 1321 → 1322: a tower becomes another tower type at its level (a watch tower's at level 0, as
		/// TowerTypeSwapSection shows it), for that type's level price; gold it lacks is
		/// paid in gems (TowerTypeSwapItem sends the request once its gem prompt is confirmed; the request has no flag).
		/// </summary>
		private void OnChangeBuilding(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CHANGEBUILDING pRequest)
		{
			BuildingState building = pSave.FindBuilding(pRequest.InstanceIndexId);
			int level = building != null && building.BuildingId == StartingBase.WatchTower ? 0 : building?.Level ?? -1;
			if (building == null || !IsTower(building.BuildingId) || !IsTower(pRequest.BuildingTypeId)
				|| building.BuildingId == pRequest.BuildingTypeId || building.UpgradeEndTime > Now()
				|| building.Level < 0 || level >= Buildings.GetBuildingLevelCount(pRequest.BuildingTypeId))
			{
				Refuse(pSave, "tower swap of " + pRequest.InstanceIndexId + " to " + pRequest.BuildingTypeId);
				return;
			}
			GeneralBuildingLevelData levelData = Buildings.GetBuildingLevelData(pRequest.BuildingTypeId, level);
			if (!Pay(pConnection, pSave, levelData.UpgradeCost, true))
			{
				Refuse(pSave, "tower swap (cannot pay " + levelData.UpgradeCost.Amount + ")");
				return;
			}
			building.BuildingId = pRequest.BuildingTypeId;
			building.Level = level;
			MSG_RESP_CHANGEBUILDING answer = MsgFactory.Create<MSG_RESP_CHANGEBUILDING>();
			answer.InstanceIndexId = building.IndexId;
			answer.BuildingTypeId = building.BuildingId;
			answer.LevelId = building.Level;
			pConnection.Send(answer);
		}

		private static bool IsMine(BuildingState pBuilding)
		{
			return pBuilding.BuildingId == StartingBase.GoldMine || pBuilding.BuildingId == StartingBase.ManaMine;
		}

		/// <summary>
		/// Brings a mine's store up to now: Resource_Productivity per hour (the client's 0.000278 per second)
		/// for the seconds since the last update, capped by its Resources_Stored. No production while it is
		/// being built or upgraded.
		/// </summary>
		private static void SettleMine(PlayerSave pSave, BuildingState pMine, long pNow)
		{
			if (!IsMine(pMine))
			{
				return;
			}
			BaseExtra extra = ExtraOf(pSave);
			long last;
			if (!extra.MineTime.TryGetValue(pMine.IndexId, out last))
			{
				extra.MineTime[pMine.IndexId] = pNow;
				extra.MineStored[pMine.IndexId] = pMine.Storage;
				return;
			}
			double stored;
			extra.MineStored.TryGetValue(pMine.IndexId, out stored);
			if (pMine.Level >= 0 && pMine.UpgradeEndTime <= pNow && pNow > last)
			{
				MineBuildingLevelData levelData = Buildings.GetBuildingLevelData(pMine.BuildingId, pMine.Level) as MineBuildingLevelData;
				if (levelData != null)
				{
					stored = Math.Min(levelData.StorageAmount, stored + levelData.Productivity * 0.000278 * (pNow - last));
				}
			}
			extra.MineTime[pMine.IndexId] = pNow;
			extra.MineStored[pMine.IndexId] = stored;
			pMine.Storage = (int)stored;
		}

		/// <summary>What the player's finished vaults of pVaultId hold together (their Resources_Stored).</summary>
		private static int VaultCapacity(PlayerSave pSave, int pVaultId)
		{
			int capacity = 0;
			foreach (BuildingState vault in pSave.BuildingsOfType(pVaultId))
			{
				int level = vault.Level;
				if (level < 0)
				{
					continue;
				}
				StorageBuildingLevelData levelData = Buildings.GetBuildingLevelData(pVaultId, level) as StorageBuildingLevelData;
				if (levelData != null)
				{
					capacity += levelData.StorageAmount;
				}
			}
			return capacity;
		}

		/// <summary>1319 → 1320 {Storage left, AddValue} and 1006: the mine's store goes into the vaults as far as they hold.</summary>
		private void OnGainResources(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_GAINRESBUILDING pRequest)
		{
			long now = Now();
			BuildingState mine = pSave.FindBuilding(pRequest.IndexId);
			if (mine == null || !IsMine(mine))
			{
				Refuse(pSave, "collection from " + pRequest.IndexId);
				return;
			}
			SettleMine(pSave, mine, now);
			bool gold = mine.BuildingId == StartingBase.GoldMine;
			MoneyType type = gold ? MoneyType.Gold : MoneyType.Mana;
			int room = Math.Max(0, VaultCapacity(pSave, gold ? StartingBase.GoldVault : StartingBase.ManaVault) - (int)Money(pSave, type));
			BaseExtra extra = ExtraOf(pSave);
			double stored = extra.MineStored[mine.IndexId];
			int add = Math.Min((int)stored, room);
			stored -= add;
			extra.MineStored[mine.IndexId] = stored;
			mine.Storage = (int)stored;
			AddMoney(pSave, type, add);

			MSG_RESP_GAINRESBUILDING answer = MsgFactory.Create<MSG_RESP_GAINRESBUILDING>();
			answer.IndexId = mine.IndexId;
			answer.Storage = mine.Storage;
			answer.AddValue = add;
			pConnection.Send(answer);
			SendMoney(pConnection, pSave, type);
		}

		/// <summary>1323 {Type 0 gold, 1 mana; Value} → 1006 ×2: gems at UIUtil.ConvertResourceToGems, up to the vaults' room.</summary>
		private void OnFillStorage(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_FILLSTORAGECREDIT pRequest)
		{
			bool gold = pRequest.Type == 0;
			MoneyType type = gold ? MoneyType.Gold : MoneyType.Mana;
			int room = Math.Max(0, VaultCapacity(pSave, gold ? StartingBase.GoldVault : StartingBase.ManaVault) - (int)Money(pSave, type));
			int amount = Math.Min(pRequest.Value, room);
			if (amount <= 0)
			{
				Refuse(pSave, "resource purchase (no room in the vaults)");
				return;
			}
			int gems = UIUtil.ConvertResourceToGems(amount, gold ? BuildingUpgradeCost.CurrencyType.Gold : BuildingUpgradeCost.CurrencyType.Crystal);
			if (!PayGems(pConnection, pSave, gems))
			{
				Refuse(pSave, "resource purchase (" + gems + " gems)");
				return;
			}
			AddMoney(pSave, type, amount);
			SendMoney(pConnection, pSave, type);
		}

		/// <summary>1328 → 1006 + 1329 {QueueCount}: a builder for 500 gems, doubling for each one past two.</summary>
		private void OnAddBuilder(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ADDBUILDINGQUEUE pRequest)
		{
			if (pSave.Workers >= MaxWorkers)
			{
				Refuse(pSave, "another builder (already " + pSave.Workers + ")");
				return;
			}
			int gems = (int)(500 * Math.Pow(2, pSave.Workers - 2));
			if (!PayGems(pConnection, pSave, gems))
			{
				Refuse(pSave, "another builder (" + gems + " gems)");
				return;
			}
			pSave.Workers++;
			MSG_RESP_ADDBUILDINGQUEUE answer = MsgFactory.Create<MSG_RESP_ADDBUILDINGQUEUE>();
			answer.QueueCount = pSave.Workers;
			pConnection.Send(answer);
		}

		/// <summary>1331 {Type 0, Id} → 1006 + 1332 {ProtectTime = seconds left}: the shield of Shop.xml list 5 (Buy_Protect="gems,seconds").</summary>
		private void OnBuyProtection(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_BUILDINGSHOPING pRequest)
		{
			long now = Now();
			XmlElement item = Shop.SelectSingleNode("/Shop/List[@Type='5']/list[@Id='" + pRequest.Id + "']") as XmlElement;
			string[] price = item != null ? item.GetAttribute("Buy_Protect").Split(',') : new string[0];
			int gems;
			int seconds;
			if (price.Length != 2 || !int.TryParse(price[0], out gems) || !int.TryParse(price[1], out seconds))
			{
				Refuse(pSave, "shield " + pRequest.Id + " (not in the shop)");
				return;
			}
			if (!PayGems(pConnection, pSave, gems))
			{
				Refuse(pSave, "shield " + pRequest.Id + " (" + gems + " gems)");
				return;
			}
			pSave.ProtectEndTime = Math.Max(pSave.ProtectEndTime, now) + seconds;
			MSG_RESP_BUILDINGSHOPING answer = MsgFactory.Create<MSG_RESP_BUILDINGSHOPING>();
			answer.Type = pRequest.Type;
			answer.Id = pRequest.Id;
			answer.ProtectTime = PlayerSave.SecondsLeft(pSave.ProtectEndTime, now);
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1333 → 1334: every listed wall one level up at once, for the sum of their next levels' prices; gold it lacks is
		/// paid in gems (the row's level-up button sends the request once its gem prompt is confirmed; no flag on the wire).
		/// </summary>
		private void OnUpgradeWalls(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_UPGRADEWALL pRequest)
		{
			List<BuildingState> walls = new List<BuildingState>();
			Dictionary<BuildingUpgradeCost.CurrencyType, int> cost = new Dictionary<BuildingUpgradeCost.CurrencyType, int>();
			int count = Math.Min(pRequest.DataLen, pRequest.Data.Length);
			for (int i = 0; i < count; i++)
			{
				BuildingState wall = pSave.FindBuilding(pRequest.Data[i]);
				if (wall == null || wall.BuildingId != StartingBase.Wall || wall.Level < 0 || wall.UpgradeEndTime > 0
					|| wall.Level + 1 >= Buildings.GetBuildingLevelCount(wall.BuildingId) || walls.Contains(wall))
				{
					continue;
				}
				BuildingUpgradeCost price = Buildings.GetBuildingLevelData(wall.BuildingId, wall.Level + 1).UpgradeCost;
				int sum;
				cost.TryGetValue(price.Currency, out sum);
				cost[price.Currency] = sum + (int)price.Amount;
				walls.Add(wall);
			}
			foreach (KeyValuePair<BuildingUpgradeCost.CurrencyType, int> price in cost)
			{
				if (price.Key != BuildingUpgradeCost.CurrencyType.None && !Pay(pConnection, pSave, MoneyOf(price.Key), price.Value, true))
				{
					Refuse(pSave, "wall row upgrade (cannot pay " + price.Value + ")");
					return;
				}
			}
			MSG_RESP_UPGRADEWALL answer = MsgFactory.Create<MSG_RESP_UPGRADEWALL>();
			foreach (BuildingState wall in walls)
			{
				wall.Level++;
				answer.Data[answer.DataLen++] = (ushort)wall.IndexId;
			}
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1337 → 1338 {Result 0, or 1 = ERROR_CODE_BALANCE}: re-arming costs what the trap's re-arm button shows
		/// (UIUtil.GetBuildingUpgradeCost(trap, level), its current level's entry), gold it lacks paid in gems (the
		/// button sends the request once its gem prompt is confirmed); Storage 1 = armed.
		/// </summary>
		private void OnResetTrap(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RESET_TRAP pRequest)
		{
			BuildingState trap = pSave.FindBuilding(pRequest.idPlayerBldg);
			MSG_RESP_RESET_TRAP answer = MsgFactory.Create<MSG_RESP_RESET_TRAP>();
			answer.idPlayerBldg = pRequest.idPlayerBldg;
			if (trap == null || !BuildingDataBag.IsTrap(trap.BuildingId))
			{
				Refuse(pSave, "re-arm of " + pRequest.idPlayerBldg + " (no trap)");
				return;
			}
			GeneralBuildingLevelData levelData = Buildings.GetBuildingLevelData(trap.BuildingId, Math.Max(0, trap.Level));
			if (trap.Storage == 0 && !Pay(pConnection, pSave, levelData.UpgradeCost, true))
			{
				answer.Result = (int)ERROR_CODE_BUILDING_OP_RESULT.ERROR_CODE_BALANCE;
				pConnection.Send(answer);
				return;
			}
			trap.Storage = 1;
			answer.Result = (int)ERROR_CODE_BUILDING_OP_RESULT.ERROR_BUILDING_OP_RESULT_SUCCESS;
			pConnection.Send(answer);
		}
	}
}
