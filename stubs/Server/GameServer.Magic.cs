// Stand-in for the game's game server: the magic requests of the Relic Hall (1600–1607): buying consumables,
// upgrading a spell, speeding it up and the completion push 1602. Prices, times and the Relic Hall levels they
// need come from the client's Magic.xml and Buildings.xml. Levels on the wire are 0-based (MagicSharedData).
using System;
using JALVEDOR.Network;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		private void RegisterMagicHandlers()
		{
			RegisterPlayerRequest<MSG_REQUEST_BUYMAGICPROPS>(OnBuyMagic);
			RegisterPlayerRequest<MSG_REQUEST_UPGRADEMAGIC>(OnUpgradeMagic);
			RegisterPlayerRequest<MSG_REQUEST_SPEEDUPGRADEMAGIC>(OnSpeedUpgradeMagic);
		}

		/// <summary>The level of the player's finished Relic Hall, -1 when there is none.</summary>
		private static int RelicHallLevel(PlayerSave pSave)
		{
			int level = -1;
			foreach (BuildingState hall in pSave.BuildingsOfType((int)BuildingDataBag.BuildingType.RelicHall))
			{
				level = Math.Max(level, hall.UpgradeEndTime > 0 && hall.Level < 0 ? -1 : hall.Level);
			}
			return level;
		}

		/// <summary>The spell's 0-based level; a spell never upgraded is open at 0 once the Relic Hall reaches its BuildLevel, else -1.</summary>
		private static int MagicLevel(PlayerSave pSave, MagicData pData)
		{
			int level;
			if (pSave.MagicLevels.TryGetValue(pData.SkillID, out level))
			{
				return level;
			}
			int hall = RelicHallLevel(pSave);
			return hall >= 0 && pData.BuildLevel <= hall + 1 ? 0 : -1;
		}

		/// <summary>
		/// 1605 → 1006 + 1606: the spell at its level's Gold price into the next free slot (the hall's MaxBuyMagicKind).
		/// Here and in an upgrade, gold the player lacks is paid in gems: MagicItem and MagicInfo send the request once
		/// their gem prompt is confirmed, and the request has no flag for it.
		/// </summary>
		private void OnBuyMagic(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_BUYMAGICPROPS pRequest)
		{
			MagicData data = Magic.GetMagicData(pRequest.magicID);
			int level = data != null ? MagicLevel(pSave, data) : -1;
			int hall = RelicHallLevel(pSave);
			if (level < 0 || hall < 0)
			{
				Refuse(pSave, "purchase of magic " + pRequest.magicID + " (locked)");
				return;
			}
			MagicStoreBuildingLevelData hallData = Buildings.GetBuildingLevelData((int)BuildingDataBag.BuildingType.RelicHall, hall) as MagicStoreBuildingLevelData;
			int slots = Math.Min(10, hallData != null ? hallData.MaxBuyMagicKind : 0);
			if (pSave.MagicSlots.Count >= slots)
			{
				Refuse(pSave, "purchase of magic " + pRequest.magicID + " (every slot is full)");
				return;
			}
			MagicDataItem item = data.GetItemByLevel(level + 1);
			int price = item != null ? item.GetAttribute<int>(MagicDataItem.MagicAttribute.Gold) : 0;
			if (!Pay(pConnection, pSave, MoneyType.Gold, price, true))
			{
				Refuse(pSave, "purchase of magic " + pRequest.magicID + " (cannot pay " + price + ")");
				return;
			}
			pSave.MagicSlots.Add(pRequest.magicID);
			MSG_RESP_BUYMAGICPROPS answer = MsgFactory.Create<MSG_RESP_BUYMAGICPROPS>();
			answer.magicID = pRequest.magicID;
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1600 → 1006 + 1601 {needTime}: one upgrade at a time, for the current level's UpgradeGold and
		/// UpgradeTime, when a next level exists and the hall meets its UpgradeBuildLevel. 1602 from the timer.
		/// </summary>
		private void OnUpgradeMagic(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_UPGRADEMAGIC pRequest)
		{
			long now = Now();
			MagicData data = Magic.GetMagicData(pRequest.magicID);
			int level = data != null ? MagicLevel(pSave, data) : -1;
			MagicDataItem item = level >= 0 ? data.GetItemByLevel(level + 1) : null;
			if (item == null || data.GetItemByLevel(level + 2) == null
				|| item.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeBuildLevel) > RelicHallLevel(pSave) + 1
				|| (pSave.UpgradingMagicId >= 0 && pSave.MagicUpgradeEndTime > now))
			{
				Refuse(pSave, "upgrade of magic " + pRequest.magicID);
				return;
			}
			int price = item.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeGold);
			if (!Pay(pConnection, pSave, MoneyType.Gold, price, true))
			{
				Refuse(pSave, "upgrade of magic " + pRequest.magicID + " (cannot pay " + price + ")");
				return;
			}
			int needTime = Math.Max(0, item.GetAttribute<int>(MagicDataItem.MagicAttribute.UpgradeTime));
			pSave.MagicLevels[pRequest.magicID] = level;
			pSave.UpgradingMagicId = pRequest.magicID;
			pSave.MagicUpgradeEndTime = now + needTime;
			MSG_RESP_UPGRADEMAGIC answer = MsgFactory.Create<MSG_RESP_UPGRADEMAGIC>();
			answer.magicID = pRequest.magicID;
			answer.needTime = needTime;
			pConnection.Send(answer);
			if (needTime == 0)
			{
				FinishMagicUpgrade(pSave);
			}
		}

		/// <summary>The spell is one level up: 1602, then 1604 so the client holds the new level.</summary>
		private void FinishMagicUpgrade(PlayerSave pSave)
		{
			int magicId = pSave.UpgradingMagicId;
			int level;
			pSave.MagicLevels.TryGetValue(magicId, out level);
			pSave.MagicLevels[magicId] = level + 1;
			pSave.UpgradingMagicId = -1;
			pSave.MagicUpgradeEndTime = 0;
			MSG_RESP_UPGRADEMAGICCOMPLETE complete = MsgFactory.Create<MSG_RESP_UPGRADEMAGICCOMPLETE>();
			complete.magicID = magicId;
			SendToUser(pSave.UserId, complete);
			SendToUser(pSave.UserId, BuildMagicInfo(pSave));
		}

		private void CompleteDueMagic(PlayerSave pSave, long pNow)
		{
			if (pSave.UpgradingMagicId >= 0 && pSave.MagicUpgradeEndTime > 0 && pSave.MagicUpgradeEndTime <= pNow)
			{
				FinishMagicUpgrade(pSave);
			}
		}

		/// <summary>1607 → 1006 (gems for the time left, UIUtil.ConvertBuildingTimeToGems) + 1602 + 1604.</summary>
		private void OnSpeedUpgradeMagic(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_SPEEDUPGRADEMAGIC pRequest)
		{
			long now = Now();
			if (pSave.UpgradingMagicId < 0 || pSave.MagicUpgradeEndTime <= now)
			{
				Refuse(pSave, "magic upgrade speed-up (nothing running)");
				return;
			}
			int gems = UIUtil.ConvertBuildingTimeToGems(PlayerSave.SecondsLeft(pSave.MagicUpgradeEndTime, now));
			if (!PayGems(pConnection, pSave, gems))
			{
				Refuse(pSave, "magic upgrade speed-up (" + gems + " gems)");
				return;
			}
			FinishMagicUpgrade(pSave);
		}
	}
}
