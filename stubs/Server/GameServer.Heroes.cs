// Stand-in for the game's game server: the hero requests (1502–1521, 1335): hiring with gems or honor, shards
// for a hero, hero bag slots, consuming heroes for skill experience, star up, talent re-roll, hero base defence,
// garrison in towers and revive. Prices come from the client's screens' rules and from Heroes.xml,
// HeroHonorLottery.xml, ExchangeChip.xml, HeroLevels.xml, HeroSkillLevels.xml, TalentIndexing.xml, Buildings.xml.
using System;
using System.Collections.Generic;
using System.Xml;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>Gems per hero hired with gems (HeroHireSection: 150 each, 450 for three).</summary>
		private const int GemsPerHeroHire = 150;
		/// <summary>Gems for one more hero slot (HeroBagSection).</summary>
		private const int GemsPerHeroSlot = 50;
		/// <summary>Gems for a talent re-roll (HeroReRollDisplay.HERO_REROLL_COST).</summary>
		private const int GemsPerTalentReroll = 300;
		/// <summary>Gems to revive a dead hero (CostPromptPopup.OpenReviveWindow).</summary>
		private const int GemsPerRevive = 10;
		/// <summary>Heroes a tower can garrison (MSG_BUILDINGBINDHERO.HeroIndexId holds 3).</summary>
		private const int HeroesPerGarrison = 3;

		private void RegisterHeroHandlers()
		{
			RegisterPlayerRequest<MSG_REQUEST_CREATEHERO>(OnCreateHero);
			RegisterPlayerRequest<MSG_REQUEST_EXCHANGEHEROCHIP>(OnExchangeHeroChip);
			RegisterPlayerRequest<MSG_REQUEST_ADDHEROGRID>(OnAddHeroGrid);
			RegisterPlayerRequest<MSG_REQUEST_UPGRADEHERO>(OnUpgradeHero);
			RegisterPlayerRequest<MSG_REQUEST_UPGRADEHEROSTAR>(OnUpgradeHeroStar);
			RegisterPlayerRequest<MSG_REQUEST_REFRESHHEROTALENT2>(OnRefreshHeroTalent);
			RegisterPlayerRequest<MSG_REQUEST_SETHEROBASE>(OnSetHeroBase);
			RegisterPlayerRequest<MSG_REQUEST_BUILDINGBINDHERO>(OnBuildingBindHero);
			RegisterPlayerRequest<MSG_REQUEST_RELIVEHERO>(OnReliveHero);
			RegisterPlayerRequest<MSG_REQUEST_HEROINFO>(OnHeroInfo);
		}

		private static HeroState FindHero(PlayerSave pSave, int pIndexId)
		{
			return pSave.Heroes.Find(h => h.IndexId == pIndexId);
		}

		private static MSG_RESP_HEROINFO_TEMP HeroRecord(HeroState pHero, long pNow)
		{
			MSG_RESP_HEROINFO_TEMP record = new MSG_RESP_HEROINFO_TEMP();
			record.HeroId = (ushort)pHero.HeroId;
			record.IndexId = pHero.IndexId;
			record.Exp = (uint)pHero.Exp;
			record.SkillExp = (uint)pHero.SkillExp;
			record.TalentId = (ushort)pHero.TalentId;
			record.DeathEndTime = (uint)PlayerSave.SecondsLeft(pHero.DeathEndTime, pNow);
			return record;
		}

		/// <summary>The hero's level from its experience (HeroLevels.xml), capped by its MaxLvl, as HeroManager.GetHeroLevel.</summary>
		private static int HeroLevel(HeroState pHero)
		{
			HeroData data = Heroes.GetHeroData(pHero.HeroId);
			int level = 1;
			for (int i = 1; i < HeroLevels.GetHeroLevelsCount(); i++)
			{
				if (pHero.Exp >= HeroLevels.GetHeroLevelsData(i).Exp)
				{
					level++;
				}
			}
			return data != null ? Math.Min(data.MaxLvl, level) : level;
		}

		/// <summary>
		/// Skill experience a consumed hero gives: the BindExp of its skill level (the HeroSkillLevels entries
		/// whose Exp its SkillExp has reached) times its hero level, as UIUtil.GetBindingExp.
		/// </summary>
		private static int BindingExp(HeroState pHero)
		{
			XmlNodeList levels = HeroSkillLevels.DocumentElement.SelectNodes("List");
			int index = 0;
			for (int i = 1; i < levels.Count; i++)
			{
				int exp;
				if (int.TryParse(((XmlElement)levels[i - 1]).GetAttribute("Exp"), out exp) && pHero.SkillExp >= exp)
				{
					index = i;
				}
			}
			int bindExp = 0;
			if (levels.Count > 0)
			{
				int.TryParse(((XmlElement)levels[index]).GetAttribute("BindExp"), out bindExp);
			}
			return bindExp * Math.Max(1, HeroLevel(pHero));
		}

		/// <summary>A random talent id of TalentIndexing.xml (what the client resolves through its talent table).</summary>
		private static int RandomTalent()
		{
			XmlNodeList talents = TalentIndexing.DocumentElement.SelectNodes("List");
			if (talents.Count == 0)
			{
				return 0;
			}
			int pick;
			lock (random)
			{
				pick = random.Next(talents.Count);
			}
			int id;
			int.TryParse(((XmlElement)talents[pick]).GetAttribute("Id"), out id);
			return id;
		}

		/// <summary>Hero slots: the finished Hero Altar's Hero_Max_Number plus the slots bought with gems.</summary>
		private static int HeroSlots(PlayerSave pSave)
		{
			int slots = 0;
			foreach (BuildingState altar in pSave.BuildingsOfType((int)BuildingDataBag.BuildingType.HeroAltar))
			{
				if (altar.Level < 0)
				{
					continue;
				}
				HeroAltarBuildingLevelData data = Buildings.GetBuildingLevelData(altar.BuildingId, altar.Level) as HeroAltarBuildingLevelData;
				if (data != null)
				{
					slots = Math.Max(slots, data.HeroMaxNumber);
				}
			}
			return slots + ExtraOf(pSave).BoughtHeroSlots;
		}

		private static HeroState AddHero(PlayerSave pSave, int pHeroId, int pTalentId)
		{
			HeroState hero = new HeroState();
			hero.IndexId = pSave.NextHeroIndexId++;
			hero.HeroId = pHeroId;
			hero.TalentId = pTalentId;
			pSave.Heroes.Add(hero);
			return hero;
		}

		/// <summary>Takes the hero out of hero bases and garrisons (it was consumed).</summary>
		private static void RemoveHero(PlayerSave pSave, HeroState pHero)
		{
			pSave.Heroes.Remove(pHero);
			foreach (BuildingState building in pSave.BuildingsOfType((int)BuildingDataBag.BuildingType.HeroBase))
			{
				if (building.Storage == pHero.IndexId)
				{
					building.Storage = 0;
				}
			}
			foreach (List<int> garrison in ExtraOf(pSave).Garrisons.Values)
			{
				garrison.Remove(pHero.IndexId);
			}
			ExtraOf(pSave).OfferedTalents.Remove(pHero.IndexId);
		}

		/// <summary>
		/// 1502 {Type 0 gems, 1 honor; Num} → 1006 + 1503 {Type, the new heroes}: random first-star heroes of
		/// Heroes.xml with a random talent, when the bag has room. Gems: 150 each; honor: HeroHonorLottery's
		/// price for the honor hires made today, one hero per request.
		/// </summary>
		private void OnCreateHero(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CREATEHERO pRequest)
		{
			long now = Now();
			bool honor = pRequest.Type == (int)MSG_REQUEST_CREATEHERO.CreateType.COMMON_EXPENSIVE;
			int num = honor ? 1 : Math.Max(1, Math.Min((int)pRequest.Num, 5));
			if (pSave.Heroes.Count + num > HeroSlots(pSave))
			{
				Refuse(pSave, "hire of " + num + " heroes (bag full)");
				return;
			}
			List<HeroData> pool = new List<HeroData>();
			foreach (HeroData data in Heroes.GetHeroData())
			{
				if (data.Star == 1)
				{
					pool.Add(data);
				}
			}
			if (pool.Count == 0)
			{
				Refuse(pSave, "hire (no heroes in the data)");
				return;
			}
			BaseExtra extra = ExtraOf(pSave);
			if (extra.HonorHireDay != now / 86400)
			{
				extra.HonorHireDay = now / 86400;
				extra.HonorHires = 0;
			}
			bool paid = honor
				? Pay(pConnection, pSave, MoneyType.Honor, HonorLottery.GetHireHonorCost(extra.HonorHires), false)
				: PayGems(pConnection, pSave, GemsPerHeroHire * num);
			if (!paid)
			{
				Refuse(pSave, "hire of " + num + " heroes (cannot pay)");
				return;
			}
			if (honor)
			{
				extra.HonorHires++;
			}
			MSG_RESP_CREATEHERO answer = MsgFactory.Create<MSG_RESP_CREATEHERO>();
			answer.Type = (byte)pRequest.Type;
			for (int i = 0; i < num; i++)
			{
				int pick;
				lock (random)
				{
					pick = random.Next(pool.Count);
				}
				answer.Data[i] = HeroRecord(AddHero(pSave, pool[pick].Id, RandomTalent()), now);
			}
			answer.DataLen = num;
			pConnection.Send(answer);
			AddCounter(pSave.UserId, CounterHeroesHired, num);
		}

		/// <summary>1510 {HeroId} → 1006 (shards) + 1511: the hero for its ExchangeChip.xml HeroChipNum shards.</summary>
		private void OnExchangeHeroChip(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_EXCHANGEHEROCHIP pRequest)
		{
			ExchangeChipData exchange = ExchangeChips.GetExchangeChipDataByID(pRequest.HeroId);
			if (exchange == null || !Heroes.HeroExists(pRequest.HeroId) || pSave.Heroes.Count >= HeroSlots(pSave))
			{
				Refuse(pSave, "shard exchange for hero " + pRequest.HeroId);
				return;
			}
			if (!Pay(pConnection, pSave, MoneyType.Shards, exchange.HeroChipNum, false))
			{
				Refuse(pSave, "shard exchange for hero " + pRequest.HeroId + " (" + exchange.HeroChipNum + " shards)");
				return;
			}
			HeroState hero = AddHero(pSave, pRequest.HeroId, RandomTalent());
			MSG_RESP_EXCHANGEHEROCHIP answer = MsgFactory.Create<MSG_RESP_EXCHANGEHEROCHIP>();
			answer.HeroIndexId = hero.IndexId;
			answer.HeroId = hero.HeroId;
			answer.TalentId = hero.TalentId;
			pConnection.Send(answer);
		}

		/// <summary>1512 → 1006 + 1513 {ChargeHeroNum}: one more hero slot for 50 gems, up to Heroes.xml MaxChargeHeroNum.</summary>
		private void OnAddHeroGrid(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ADDHEROGRID pRequest)
		{
			BaseExtra extra = ExtraOf(pSave);
			if (extra.BoughtHeroSlots >= Heroes.MaxChargeHeroNum)
			{
				Refuse(pSave, "another hero slot (already " + extra.BoughtHeroSlots + ")");
				return;
			}
			if (!PayGems(pConnection, pSave, GemsPerHeroSlot))
			{
				Refuse(pSave, "another hero slot (" + GemsPerHeroSlot + " gems)");
				return;
			}
			extra.BoughtHeroSlots++;
			MSG_RESP_ADDHEROGRID answer = MsgFactory.Create<MSG_RESP_ADDHEROGRID>();
			answer.ChargeHeroNum = (byte)extra.BoughtHeroSlots;
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1506 {HeroIndexId, DelHeroLen, DelHeroIndexId} → 1507: the listed heroes are consumed; the main hero
		/// gains their binding experience as skill experience, doubled for heroes of its own Mark.
		/// </summary>
		private void OnUpgradeHero(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_UPGRADEHERO pRequest)
		{
			HeroState main = FindHero(pSave, pRequest.HeroIndexId);
			int count = (int)Math.Min(pRequest.DelHeroLen, (uint)pRequest.DelHeroIndexId.Length);
			List<HeroState> meal = new List<HeroState>();
			for (int i = 0; i < count; i++)
			{
				HeroState consumed = FindHero(pSave, pRequest.DelHeroIndexId[i]);
				if (consumed == null || consumed == main || meal.Contains(consumed))
				{
					meal = null;
					break;
				}
				meal.Add(consumed);
			}
			if (main == null || meal == null || meal.Count == 0)
			{
				Refuse(pSave, "consumption into hero " + pRequest.HeroIndexId);
				return;
			}
			HeroData mainData = Heroes.GetHeroData(main.HeroId);
			MSG_RESP_UPGRADEHERO answer = MsgFactory.Create<MSG_RESP_UPGRADEHERO>();
			foreach (HeroState consumed in meal)
			{
				HeroData data = Heroes.GetHeroData(consumed.HeroId);
				int gain = BindingExp(consumed);
				if (mainData != null && data != null && data.Mark == mainData.Mark)
				{
					gain *= 2;
				}
				main.SkillExp += gain;
				answer.DelHeroIndexId[answer.DelHeroLen++] = consumed.IndexId;
				RemoveHero(pSave, consumed);
			}
			answer.Data = HeroRecord(main, Now());
			pConnection.Send(answer);
		}

		/// <summary>1508 → 1006 + 1509: the hero becomes its NextId, at its own entry's NeedLvl, NeedGold and NeedHonor (the upgrade screens read them there).</summary>
		private void OnUpgradeHeroStar(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_UPGRADEHEROSTAR pRequest)
		{
			HeroState hero = FindHero(pSave, pRequest.HeroIndexId);
			HeroData data = hero != null ? Heroes.GetHeroData(hero.HeroId) : null;
			HeroData next = data != null && data.NextId > 0 ? Heroes.GetHeroData(data.NextId) : null;
			if (next == null || HeroLevel(hero) < data.NeedLvl)
			{
				Refuse(pSave, "star up of hero " + pRequest.HeroIndexId);
				return;
			}
			if (pSave.Gold < data.NeedGold || pSave.Honor < data.NeedHonor)
			{
				Refuse(pSave, "star up of hero " + pRequest.HeroIndexId + " (cannot pay)");
				return;
			}
			Pay(pConnection, pSave, MoneyType.Gold, data.NeedGold, false);
			Pay(pConnection, pSave, MoneyType.Honor, data.NeedHonor, false);
			hero.HeroId = next.Id;
			MSG_RESP_UPGRADEHEROSTAR answer = MsgFactory.Create<MSG_RESP_UPGRADEHEROSTAR>();
			answer.HeroIndexId = hero.IndexId;
			answer.HeroId = hero.HeroId;
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1520 {Type 0 re-roll, 1 confirm} → 1521 {Type, HeroIndexId, TalentId}: a re-roll costs 300 gems and
		/// offers a random talent; confirming makes the offered talent the hero's.
		/// </summary>
		private void OnRefreshHeroTalent(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_REFRESHHEROTALENT2 pRequest)
		{
			HeroState hero = FindHero(pSave, pRequest.HeroIndexId);
			BaseExtra extra = ExtraOf(pSave);
			int talent;
			if (hero == null || (pRequest.Type == 1 && !extra.OfferedTalents.TryGetValue(hero.IndexId, out talent)))
			{
				Refuse(pSave, "talent change of hero " + pRequest.HeroIndexId);
				return;
			}
			if (pRequest.Type == 1)
			{
				hero.TalentId = extra.OfferedTalents[hero.IndexId];
				extra.OfferedTalents.Remove(hero.IndexId);
				talent = hero.TalentId;
			}
			else
			{
				if (!PayGems(pConnection, pSave, GemsPerTalentReroll))
				{
					Refuse(pSave, "talent re-roll (" + GemsPerTalentReroll + " gems)");
					return;
				}
				talent = RandomTalent();
				extra.OfferedTalents[hero.IndexId] = talent;
			}
			MSG_RESP_REFRESHHEROTALENT2 answer = MsgFactory.Create<MSG_RESP_REFRESHHEROTALENT2>();
			answer.Type = pRequest.Type;
			answer.HeroIndexId = hero.IndexId;
			answer.TalentId = (byte)talent;
			pConnection.Send(answer);
		}

		/// <summary>1504 {BuildingIndexId, HeroIndexId or -1} → 1505: the hero defends that Hero Base (its Storage), leaving any other.</summary>
		private void OnSetHeroBase(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_SETHEROBASE pRequest)
		{
			BuildingState heroBase = pSave.FindBuilding(pRequest.BuildingIndexId);
			HeroState hero = pRequest.HeroIndexId > 0 ? FindHero(pSave, pRequest.HeroIndexId) : null;
			if (heroBase == null || heroBase.BuildingId != (int)BuildingDataBag.BuildingType.HeroBase || (pRequest.HeroIndexId > 0 && hero == null))
			{
				Refuse(pSave, "hero " + pRequest.HeroIndexId + " for hero base " + pRequest.BuildingIndexId);
				return;
			}
			if (hero != null)
			{
				foreach (BuildingState other in pSave.BuildingsOfType(heroBase.BuildingId))
				{
					if (other.Storage == hero.IndexId)
					{
						other.Storage = 0;
					}
				}
			}
			heroBase.Storage = hero != null ? hero.IndexId : 0;
			MSG_RESP_SETHEROBASE answer = MsgFactory.Create<MSG_RESP_SETHEROBASE>();
			answer.BuildingIndexId = heroBase.IndexId;
			answer.HeroIndexId = pRequest.HeroIndexId;
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1335 {BuildingIndexId, HeroLen, HeroIndexId[3]} → 1336: the tower's garrison becomes the listed heroes;
		/// towers those heroes left are reported in the same answer with their new lists.
		/// </summary>
		private void OnBuildingBindHero(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_BUILDINGBINDHERO pRequest)
		{
			BuildingState tower = pSave.FindBuilding(pRequest.Data.BuildingIndexId);
			List<int> heroes = new List<int>();
			int count = Math.Min((int)pRequest.Data.HeroLen, HeroesPerGarrison);
			for (int i = 0; i < count; i++)
			{
				int indexId = pRequest.Data.HeroIndexId[i];
				if (FindHero(pSave, indexId) == null || heroes.Contains(indexId))
				{
					heroes = null;
					break;
				}
				heroes.Add(indexId);
			}
			if (tower == null || !IsTower(tower.BuildingId) || heroes == null)
			{
				Refuse(pSave, "garrison of tower " + pRequest.Data.BuildingIndexId);
				return;
			}
			Dictionary<int, List<int>> garrisons = ExtraOf(pSave).Garrisons;
			List<int> changed = new List<int>();
			foreach (KeyValuePair<int, List<int>> garrison in garrisons)
			{
				if (garrison.Key != tower.IndexId && garrison.Value.RemoveAll(h => heroes.Contains(h)) > 0)
				{
					changed.Add(garrison.Key);
				}
			}
			garrisons[tower.IndexId] = heroes;
			changed.Add(tower.IndexId);

			MSG_RESP_BUILDINGBINDHERO answer = MsgFactory.Create<MSG_RESP_BUILDINGBINDHERO>();
			answer.UserId = pSave.UserId;
			answer.ObjUserId = pSave.UserId;
			foreach (int towerId in changed)
			{
				if (answer.DataLen >= answer.Data.Length)
				{
					break;
				}
				List<int> garrison = garrisons[towerId];
				MSG_BUILDINGBINDHERO record = answer.Data[answer.DataLen];
				record.BuildingIndexId = (ushort)towerId;
				record.HeroLen = (byte)garrison.Count;
				for (int i = 0; i < garrison.Count && i < record.HeroIndexId.Length; i++)
				{
					record.HeroIndexId[i] = (byte)garrison[i];
				}
				answer.Data[answer.DataLen++] = record;
			}
			pConnection.Send(answer);
		}

		/// <summary>1518 → 1006 + 1519: a dead hero is back for 10 gems.</summary>
		private void OnReliveHero(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RELIVEHERO pRequest)
		{
			long now = Now();
			HeroState hero = FindHero(pSave, pRequest.HeroIndexId);
			if (hero == null || hero.DeathEndTime <= now)
			{
				Refuse(pSave, "revive of hero " + pRequest.HeroIndexId + " (not dead)");
				return;
			}
			if (!PayGems(pConnection, pSave, GemsPerRevive))
			{
				Refuse(pSave, "revive of hero " + pRequest.HeroIndexId + " (" + GemsPerRevive + " gems)");
				return;
			}
			hero.DeathEndTime = 0;
			MSG_RESP_RELIVEHERO answer = MsgFactory.Create<MSG_RESP_RELIVEHERO>();
			answer.HeroIndexId = hero.IndexId;
			pConnection.Send(answer);
		}

		/// <summary>1500 → 1501 (the client has no caller today; answered all the same).</summary>
		private void OnHeroInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_HEROINFO pRequest)
		{
			foreach (MSG_RESP_HEROINFO heroes in BuildHeroInfo(pSave))
			{
				pConnection.Send(heroes);
			}
		}
	}
}
