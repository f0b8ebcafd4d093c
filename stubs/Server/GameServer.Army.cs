// Stand-in for the game's game server: the army requests (1403–1417): training soldiers in an army camp's queue,
// cancelling, speeding up and deleting them, and upgrading a soldier type at the Training Center. Costs, times,
// housing space and camp capacity come from the client's Soldiers.xml and Buildings.xml.
using System;
using System.Collections.Generic;
using JALVEDOR.Network;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		private void RegisterArmyHandlers()
		{
			RegisterPlayerRequest<MSG_REQUEST_CREATESOLDIER>(OnCreateSoldier);
			RegisterPlayerRequest<MSG_REQUEST_CANCELSOLDIER>(OnCancelSoldier);
			RegisterPlayerRequest<MSG_REQUEST_SPEEDSOLDIER>(OnSpeedSoldiers);
			RegisterPlayerRequest<MSG_REQUEST_DELETESOLDIER>(OnDeleteSoldier);
			RegisterPlayerRequest<MSG_REQUEST_UPGRADESOLDIER>(OnUpgradeSoldier);
			RegisterPlayerRequest<MSG_REQUEST_SPEEDUPGRADESOLDIER>(OnSpeedUpgradeSoldier);
		}

		/// <summary>
		/// The soldier type's level index, or -1 while it is locked. A type without a stored level is open at
		/// level 0 once its dependency type has reached the level it asks for (as TrainingCenterManager unlocks it).
		/// </summary>
		private static int SoldierLevel(PlayerSave pSave, int pSoldierId)
		{
			int level;
			if (pSave.SoldierLevels.TryGetValue(pSoldierId, out level))
			{
				return level;
			}
			SoldierData data = Soldiers.GetSoldierData(pSoldierId);
			if (data == null)
			{
				return -1;
			}
			if (data.SoldierDependency == null || data.SoldierDependency.SoldierId <= 0)
			{
				return 0;
			}
			int dependency = SoldierLevel(pSave, data.SoldierDependency.SoldierId);
			return dependency >= 0 && dependency >= data.SoldierDependency.SoldierLevel - 1 ? 0 : -1;
		}

		private static SoldierLevelData SoldierLevelData(PlayerSave pSave, int pSoldierId)
		{
			return Soldiers.GetSoldierLevelData(pSoldierId, Math.Max(0, SoldierLevel(pSave, pSoldierId)));
		}

		/// <summary>The housing space of the camp's finished soldiers (pQueued false) or of its queue (true).</summary>
		private static int CampSpaceUsed(PlayerSave pSave, int pCampIndexId, bool pQueued)
		{
			int used = 0;
			List<SoldierCount> soldiers;
			if (!pQueued && pSave.CampSoldiers.TryGetValue(pCampIndexId, out soldiers))
			{
				foreach (SoldierCount soldier in soldiers)
				{
					used += soldier.Num * SoldierSpace(soldier.SoldierId);
				}
			}
			List<TrainingEntry> queue;
			if (pQueued && pSave.CampTraining.TryGetValue(pCampIndexId, out queue))
			{
				foreach (TrainingEntry entry in queue)
				{
					used += entry.Num * SoldierSpace(entry.SoldierId);
				}
			}
			return used;
		}

		private static int SoldierSpace(int pSoldierId)
		{
			SoldierData data = Soldiers.GetSoldierData(pSoldierId);
			return data != null ? data.Space : 1;
		}

		/// <summary>The camp's SoldiersTotalNumber at its level.</summary>
		private static int CampCapacity(PlayerSave pSave, int pCampIndexId)
		{
			BuildingState camp = pSave.FindBuilding(pCampIndexId);
			BarrackBuildingLevelData campData = camp != null && camp.Level >= 0 ? Buildings.GetBuildingLevelData(camp.BuildingId, camp.Level) as BarrackBuildingLevelData : null;
			return campData != null ? campData.SoldiersTotalNumber : 0;
		}

		private static BuildingState FindCamp(PlayerSave pSave, int pIndexId)
		{
			BuildingState camp = pSave.FindBuilding(pIndexId);
			if (camp == null || camp.BuildingId != StartingBase.ArmyCamp || camp.Level < 0)
			{
				return null;
			}
			if (!pSave.CampSoldiers.ContainsKey(pIndexId))
			{
				pSave.CampSoldiers[pIndexId] = new List<SoldierCount>();
			}
			if (!pSave.CampTraining.ContainsKey(pIndexId))
			{
				pSave.CampTraining[pIndexId] = new List<TrainingEntry>();
			}
			return camp;
		}

		/// <summary>
		/// 1403 → 1006 + 1404 {NeedTime = BuildTime × Num}: mana (BuildCrystal each, topped up with gems when
		/// CreditFlag is 1), room in the camp's queue (SoldiersTotalNumber against Space, as AvailableUnitItem checks
		/// it). The queue's head runs; 1407 comes from the timer for each soldier that fits beside the finished ones.
		/// </summary>
		private void OnCreateSoldier(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CREATESOLDIER pRequest)
		{
			long now = Now();
			BuildingState camp = FindCamp(pSave, pRequest.BuildingIndexId);
			SoldierData data = Soldiers.GetSoldierData(pRequest.SoldierId);
			int num = Math.Max(1, (int)pRequest.SoldierNum);
			if (camp == null || data == null || SoldierLevel(pSave, pRequest.SoldierId) < 0)
			{
				Refuse(pSave, "training of soldier " + pRequest.SoldierId + " in " + pRequest.BuildingIndexId);
				return;
			}
			if (CampSpaceUsed(pSave, camp.IndexId, true) + num * data.Space > CampCapacity(pSave, camp.IndexId))
			{
				Refuse(pSave, "training of soldier " + pRequest.SoldierId + " (camp full)");
				return;
			}
			SoldierLevelData levelData = SoldierLevelData(pSave, pRequest.SoldierId);
			if (!Pay(pConnection, pSave, MoneyType.Mana, levelData.BuildCrystal * num, pRequest.CreditFlag != 0))
			{
				Refuse(pSave, "training of soldier " + pRequest.SoldierId + " (cannot pay)");
				return;
			}
			List<TrainingEntry> queue = pSave.CampTraining[camp.IndexId];
			TrainingEntry entry = queue.Find(e => e.SoldierId == pRequest.SoldierId);
			if (entry == null)
			{
				entry = new TrainingEntry();
				entry.SoldierId = pRequest.SoldierId;
				queue.Add(entry);
			}
			entry.Num += num;
			if (queue[0] == entry && entry.EndTime <= 0)
			{
				entry.EndTime = now + levelData.BuildTime;
			}
			MSG_RESP_CREATESOLDIER answer = MsgFactory.Create<MSG_RESP_CREATESOLDIER>();
			answer.BuildingIndexId = camp.IndexId;
			answer.SoldierId = pRequest.SoldierId;
			answer.NeedTime = levelData.BuildTime * num;
			answer.SoldierNum = (sbyte)num;
			pConnection.Send(answer);
		}

		/// <summary>1405 → 1006 + 1406: one soldier of the type leaves the queue, its mana comes back.</summary>
		private void OnCancelSoldier(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CANCELSOLDIER pRequest)
		{
			long now = Now();
			BuildingState camp = FindCamp(pSave, pRequest.BuildingIndexId);
			List<TrainingEntry> queue = camp != null ? pSave.CampTraining[camp.IndexId] : null;
			TrainingEntry entry = queue != null ? queue.Find(e => e.SoldierId == pRequest.SoldierId) : null;
			if (entry == null)
			{
				Refuse(pSave, "cancel of soldier " + pRequest.SoldierId + " (not queued)");
				return;
			}
			SoldierLevelData levelData = SoldierLevelData(pSave, pRequest.SoldierId);
			entry.Num--;
			if (entry.Num <= 0)
			{
				bool wasRunning = queue[0] == entry;
				queue.Remove(entry);
				if (wasRunning)
				{
					StartNextSoldier(pSave, queue, now);
				}
			}
			AddMoney(pSave, MoneyType.Mana, levelData.BuildCrystal);
			SendMoney(pConnection, pSave, MoneyType.Mana);
			MSG_RESP_CANCELSOLDIER answer = MsgFactory.Create<MSG_RESP_CANCELSOLDIER>();
			answer.BuildingIndexId = camp.IndexId;
			answer.SoldierId = pRequest.SoldierId;
			answer.NeedTime = QueueSecondsLeft(pSave, queue, now);
			pConnection.Send(answer);
		}

		private static void StartNextSoldier(PlayerSave pSave, List<TrainingEntry> pQueue, long pNow)
		{
			if (pQueue.Count > 0)
			{
				pQueue[0].EndTime = pNow + SoldierLevelData(pSave, pQueue[0].SoldierId).BuildTime;
			}
		}

		/// <summary>Seconds until the whole queue is trained.</summary>
		private static int QueueSecondsLeft(PlayerSave pSave, List<TrainingEntry> pQueue, long pNow)
		{
			int seconds = 0;
			for (int i = 0; i < pQueue.Count; i++)
			{
				int unit = SoldierLevelData(pSave, pQueue[i].SoldierId).BuildTime;
				seconds += i == 0 ? PlayerSave.SecondsLeft(pQueue[i].EndTime, pNow) + unit * (pQueue[i].Num - 1) : unit * pQueue[i].Num;
			}
			return seconds;
		}

		private static void AddFinishedSoldiers(PlayerSave pSave, int pCampIndexId, int pSoldierId, int pNum)
		{
			List<SoldierCount> soldiers = pSave.CampSoldiers[pCampIndexId];
			SoldierCount count = soldiers.Find(s => s.SoldierId == pSoldierId);
			if (count == null)
			{
				count = new SoldierCount();
				count.SoldierId = pSoldierId;
				soldiers.Add(count);
			}
			count.Num += pNum;
		}

		/// <summary>
		/// Timer: each soldier whose time is up joins the camp, 1407 to the player, the next one starts. One that does
		/// not fit beside the finished soldiers waits, ready, for room (HireUnitSection's GetCanFitNext).
		/// </summary>
		private void CompleteDueTraining(PlayerSave pSave, long pNow)
		{
			if (pSave.UpgradingSoldierId > 0 && pSave.SoldierUpgradeEndTime > 0 && pSave.SoldierUpgradeEndTime <= pNow)
			{
				FinishSoldierUpgrade(pSave);
			}
			foreach (KeyValuePair<int, List<TrainingEntry>> camp in pSave.CampTraining)
			{
				List<TrainingEntry> queue = camp.Value;
				while (queue.Count > 0 && queue[0].EndTime > 0 && queue[0].EndTime <= pNow)
				{
					TrainingEntry head = queue[0];
					if (CampSpaceUsed(pSave, camp.Key, false) + SoldierSpace(head.SoldierId) > CampCapacity(pSave, camp.Key))
					{
						head.EndTime = pNow;
						break;
					}
					AddFinishedSoldiers(pSave, camp.Key, head.SoldierId, 1);
					head.Num--;
					long finished = head.EndTime;
					if (head.Num <= 0)
					{
						queue.RemoveAt(0);
						StartNextSoldier(pSave, queue, finished);
					}
					else
					{
						head.EndTime = finished + SoldierLevelData(pSave, head.SoldierId).BuildTime;
					}
					MSG_RESP_SOLDIERCOMPLETE complete = MsgFactory.Create<MSG_RESP_SOLDIERCOMPLETE>();
					complete.BuildingIndexId = camp.Key;
					complete.SoldierId = head.SoldierId;
					SendToUser(pSave.UserId, complete);
				}
			}
		}

		/// <summary>1414 → 1006 + 1401 {Type 1 SpeedUp, the queued soldiers}: gems at UIUtil.ConvertSoldierTimeToGems of the queue's time.</summary>
		private void OnSpeedSoldiers(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_SPEEDSOLDIER pRequest)
		{
			long now = Now();
			BuildingState camp = FindCamp(pSave, pRequest.BuildingIndexId);
			List<TrainingEntry> queue = camp != null ? pSave.CampTraining[camp.IndexId] : null;
			if (queue == null || queue.Count == 0)
			{
				Refuse(pSave, "training speed-up of " + pRequest.BuildingIndexId + " (empty queue)");
				return;
			}
			int gems = UIUtil.ConvertSoldierTimeToGems(QueueSecondsLeft(pSave, queue, now));
			if (!PayGems(pConnection, pSave, gems))
			{
				Refuse(pSave, "training speed-up (" + gems + " gems)");
				return;
			}
			MSG_RESP_SOLDIERINFO answer = MsgFactory.Create<MSG_RESP_SOLDIERINFO>();
			answer.BuildingIndexId = (ushort)camp.IndexId;
			answer.Type = (sbyte)MSG_RESP_SOLDIERINFO.MessageType.SpeedUp;
			answer.EndPackFlag = (sbyte)MSG_RESP_SOLDIERINFO.PackingInfo.LastPack;
			answer.UserId = pSave.UserId;
			int count = 0;
			foreach (TrainingEntry entry in queue)
			{
				AddFinishedSoldiers(pSave, camp.IndexId, entry.SoldierId, entry.Num);
				if (count < answer.Data.Length)
				{
					answer.Data[count].Id = (ushort)entry.SoldierId;
					answer.Data[count].Num = (ushort)entry.Num;
					count++;
				}
			}
			answer.DataLen = count;
			queue.Clear();
			pConnection.Send(answer);
		}

		/// <summary>1416 → 1417: one finished soldier of the type is sent away.</summary>
		private void OnDeleteSoldier(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_DELETESOLDIER pRequest)
		{
			BuildingState camp = FindCamp(pSave, pRequest.BuildingIndexId);
			SoldierCount count = camp != null ? pSave.CampSoldiers[camp.IndexId].Find(s => s.SoldierId == pRequest.SoldierId) : null;
			if (count == null || count.Num <= 0)
			{
				Refuse(pSave, "deletion of soldier " + pRequest.SoldierId + " (none in the camp)");
				return;
			}
			count.Num--;
			MSG_RESP_DELETESOLDIER answer = MsgFactory.Create<MSG_RESP_DELETESOLDIER>();
			answer.BuildingIndexId = camp.IndexId;
			answer.SoldierId = pRequest.SoldierId;
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1411 → 1006 + 1412 {NeedTime}: one upgrade at a time, with a finished Training Center; the current
		/// level's UpgradeMoney in gold and its UpgradeTime (what UnitInfoSection shows and checks), the gold
		/// missing topped up with gems (the request is sent once the screen's gem prompt is confirmed). 1413
		/// comes from the timer.
		/// </summary>
		private void OnUpgradeSoldier(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_UPGRADESOLDIER pRequest)
		{
			long now = Now();
			SoldierData data = Soldiers.GetSoldierData(pRequest.SoldierId);
			int level = SoldierLevel(pSave, pRequest.SoldierId);
			bool hasCenter = pSave.BuildingsOfType((int)BuildingDataBag.BuildingType.TrainingCenter).Exists(b => b.Level >= 0);
			if (data == null || level < 0 || level + 1 >= data.LevelData.Length || !hasCenter
				|| (pSave.UpgradingSoldierId > 0 && pSave.SoldierUpgradeEndTime > now))
			{
				Refuse(pSave, "upgrade of soldier " + pRequest.SoldierId);
				return;
			}
			SoldierLevelData current = data.LevelData[level];
			if (!Pay(pConnection, pSave, MoneyType.Gold, current.UpgradeMoney, true))
			{
				Refuse(pSave, "upgrade of soldier " + pRequest.SoldierId + " (cannot pay " + current.UpgradeMoney + ")");
				return;
			}
			pSave.SoldierLevels[pRequest.SoldierId] = level;
			pSave.UpgradingSoldierId = pRequest.SoldierId;
			pSave.SoldierUpgradeEndTime = now + Math.Max(0, current.UpgradeTime);
			MSG_RESP_UPGRADESOLDIER answer = MsgFactory.Create<MSG_RESP_UPGRADESOLDIER>();
			answer.SoldierId = pRequest.SoldierId;
			answer.NeedTime = Math.Max(0, current.UpgradeTime);
			pConnection.Send(answer);
			if (current.UpgradeTime <= 0)
			{
				FinishSoldierUpgrade(pSave);
			}
		}

		private void FinishSoldierUpgrade(PlayerSave pSave)
		{
			int soldierId = pSave.UpgradingSoldierId;
			pSave.SoldierLevels[soldierId] = SoldierLevel(pSave, soldierId) + 1;
			pSave.UpgradingSoldierId = 0;
			pSave.SoldierUpgradeEndTime = 0;
			MSG_RESP_UPGRADESOLDIERCOMPLETE complete = MsgFactory.Create<MSG_RESP_UPGRADESOLDIERCOMPLETE>();
			complete.SoldierId = soldierId;
			SendToUser(pSave.UserId, complete);
		}

		/// <summary>1415 → 1006 (gems for the time left, UIUtil.ConvertBuildingTimeToGems) + 1413.</summary>
		private void OnSpeedUpgradeSoldier(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_SPEEDUPGRADESOLDIER pRequest)
		{
			long now = Now();
			if (pSave.UpgradingSoldierId <= 0 || pSave.SoldierUpgradeEndTime <= now)
			{
				Refuse(pSave, "soldier upgrade speed-up (nothing running)");
				return;
			}
			int gems = UIUtil.ConvertBuildingTimeToGems(PlayerSave.SecondsLeft(pSave.SoldierUpgradeEndTime, now));
			if (!PayGems(pConnection, pSave, gems))
			{
				Refuse(pSave, "soldier upgrade speed-up (" + gems + " gems)");
				return;
			}
			FinishSoldierUpgrade(pSave);
		}
	}
}
