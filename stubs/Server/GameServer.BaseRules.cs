// Stand-in for the game's game server: the rules shared by the base handlers (buildings, army, heroes, magic):
// the game data tables the client loads, paying and 1006 money updates, and the server-owned timer that
// finishes builds, training and upgrades and pushes their completion messages.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml;
using JALVEDOR.Network;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Managers;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>1006 btMoneyType values (PlayerManager.MoneyType).</summary>
		public enum MoneyType : byte
		{
			Gold = 0,
			Honor = 1,
			Mana = 2,
			Gems = 3,
			Might = 4,
			Shards = 5,
			GuildWealth = 6,
		}

		/// <summary>State of the base rules that the save does not carry (mine clocks, demolitions).</summary>
		public sealed class BaseExtra
		{
			/// <summary>Mine IndexId → unproduced fraction and the Unix second it was last brought up to date.</summary>
			public readonly Dictionary<int, double> MineStored = new Dictionary<int, double>();
			public readonly Dictionary<int, long> MineTime = new Dictionary<int, long>();
			/// <summary>Obstacle IndexId → Unix second its removal ends.</summary>
			public readonly Dictionary<int, long> Removals = new Dictionary<int, long>();
			/// <summary>Hero slots bought with gems.</summary>
			public int BoughtHeroSlots;
			/// <summary>Heroes hired with honor today, and the day (Unix days) the count belongs to.</summary>
			public int HonorHires;
			public long HonorHireDay;
			/// <summary>Hero IndexId → talent offered by a re-roll and not yet confirmed.</summary>
			public readonly Dictionary<int, int> OfferedTalents = new Dictionary<int, int>();
			/// <summary>Tower IndexId → garrisoned hero IndexIds.</summary>
			public readonly Dictionary<int, List<int>> Garrisons = new Dictionary<int, List<int>>();
		}

		private static readonly ConditionalWeakTable<PlayerSave, BaseExtra> extras = new ConditionalWeakTable<PlayerSave, BaseExtra>();
		private static readonly object dataLock = new object();
		private static BuildingDataBag buildingData;
		private static SoldierDataBag soldierData;
		private static MagicDataBag magicData;
		private static HeroDataBag heroData;
		private static XmlDocument shopData;
		private static HeroLevelsDataBag heroLevels;
		private static HeroHonorLotteryDataBag honorLottery;
		private static ExchangeChipDataBag exchangeChips;
		private static XmlDocument heroSkillLevels;
		private static XmlDocument talentIndexing;
		private Timer baseTimer;
		private static readonly Random random = new Random();

		/// <summary>Registers the base handlers and starts the completion timer (one call from the constructor).</summary>
		private void InitBaseHandlers()
		{
			RegisterBuildingHandlers();
			RegisterArmyHandlers();
			RegisterMagicHandlers();
			RegisterHeroHandlers();
			baseTimer = new Timer(OnBaseTimer, null, 1000, 1000);
		}

		public static BaseExtra ExtraOf(PlayerSave pSave)
		{
			return extras.GetValue(pSave, s => new BaseExtra());
		}

		/// <summary>The client's building table (Resources/GameData/Buildings.xml), read once.</summary>
		public static BuildingDataBag Buildings
		{
			get { LoadData(); return buildingData; }
		}

		public static SoldierDataBag Soldiers
		{
			get { LoadData(); return soldierData; }
		}

		public static MagicDataBag Magic
		{
			get { LoadData(); return magicData; }
		}

		public static HeroDataBag Heroes
		{
			get { LoadData(); return heroData; }
		}

		public static HeroLevelsDataBag HeroLevels
		{
			get { LoadData(); return heroLevels; }
		}

		public static HeroHonorLotteryDataBag HonorLottery
		{
			get { LoadData(); return honorLottery; }
		}

		public static ExchangeChipDataBag ExchangeChips
		{
			get { LoadData(); return exchangeChips; }
		}

		/// <summary>HeroSkillLevels.xml (skill level thresholds and BindExp).</summary>
		public static XmlDocument HeroSkillLevels
		{
			get { LoadData(); return heroSkillLevels; }
		}

		/// <summary>TalentIndexing.xml: the talent ids the server hands out (Id → the client's talent SkillId).</summary>
		public static XmlDocument TalentIndexing
		{
			get { LoadData(); return talentIndexing; }
		}

		public static XmlDocument Shop
		{
			get { LoadData(); return shopData; }
		}

		private static void LoadData()
		{
			lock (dataLock)
			{
				if (buildingData != null)
				{
					return;
				}
				BuildingDataBag buildings = new BuildingDataBag();
				buildings.LoadFromXML(GameData.ReadText("Buildings"));
				soldierData = new SoldierDataBag();
				soldierData.LoadFromXML(GameData.ReadText("Soldiers"));
				magicData = new MagicDataBag();
				magicData.LoadFromXML(GameData.ReadText("Magic"));
				heroData = new HeroDataBag();
				heroData.LoadFromXML(GameData.ReadText("Heroes"));
				shopData = new XmlDocument();
				shopData.LoadXml(GameData.ReadText("Shop"));
				heroLevels = new HeroLevelsDataBag();
				heroLevels.LoadFromXML(GameData.ReadText("HeroLevels"));
				honorLottery = new HeroHonorLotteryDataBag();
				honorLottery.LoadFromXML(GameData.ReadText("HeroHonorLottery"));
				exchangeChips = new ExchangeChipDataBag();
				exchangeChips.LoadFromXML(GameData.ReadText("ExchangeChip"));
				heroSkillLevels = new XmlDocument();
				heroSkillLevels.LoadXml(GameData.ReadText("HeroSkillLevels"));
				talentIndexing = new XmlDocument();
				talentIndexing.LoadXml(GameData.ReadText("TalentIndexing"));
				buildingData = buildings;
			}
		}

		/// <summary>Sends 1006 with the new total of one currency.</summary>
		public static void SendMoney(MessageConnection pConnection, PlayerSave pSave, MoneyType pType)
		{
			MSG_RESP_UPDATE_MONEY message = MsgFactory.Create<MSG_RESP_UPDATE_MONEY>();
			message.btMoneyType = (byte)pType;
			message.dwMoney = (uint)Math.Max(0L, Money(pSave, pType));
			pConnection.Send(message);
		}

		private void PushMoney(PlayerSave pSave, MoneyType pType)
		{
			foreach (MessageConnection connection in ConnectionsOf(pSave.UserId))
			{
				SendMoney(connection, pSave, pType);
			}
		}

		public static long Money(PlayerSave pSave, MoneyType pType)
		{
			switch (pType)
			{
				case MoneyType.Gold: return pSave.Gold;
				case MoneyType.Honor: return pSave.Honor;
				case MoneyType.Mana: return pSave.Mana;
				case MoneyType.Gems: return pSave.Gems;
				case MoneyType.Might: return pSave.Might;
				case MoneyType.Shards: return pSave.Shards;
				default: return pSave.GuildWealth;
			}
		}

		public static void AddMoney(PlayerSave pSave, MoneyType pType, int pAmount)
		{
			switch (pType)
			{
				case MoneyType.Gold: pSave.Gold += pAmount; break;
				case MoneyType.Honor: pSave.Honor += pAmount; break;
				case MoneyType.Mana: pSave.Mana += pAmount; break;
				case MoneyType.Gems: pSave.Gems += pAmount; break;
				case MoneyType.Might: pSave.Might = (uint)Math.Max(0L, pSave.Might + (long)pAmount); break;
				case MoneyType.Shards: pSave.Shards += pAmount; break;
				default: pSave.GuildWealth += pAmount; break;
			}
		}

		/// <summary>The 1006 type of a building cost's currency (Point is paid in gems).</summary>
		public static MoneyType MoneyOf(BuildingUpgradeCost.CurrencyType pCurrency)
		{
			switch (pCurrency)
			{
				case BuildingUpgradeCost.CurrencyType.Gold: return MoneyType.Gold;
				case BuildingUpgradeCost.CurrencyType.Crystal: return MoneyType.Mana;
				default: return MoneyType.Gems;
			}
		}

		/// <summary>
		/// Takes pAmount of pType; with pTopUpWithGems, what is missing of gold or mana is paid in gems at the
		/// client's rate (UIUtil.ConvertResourceToGems). Sends 1006 for every currency that changed. False (and
		/// nothing taken) when the player cannot pay.
		/// </summary>
		public static bool Pay(MessageConnection pConnection, PlayerSave pSave, MoneyType pType, int pAmount, bool pTopUpWithGems)
		{
			if (pAmount <= 0)
			{
				return true;
			}
			long have = Money(pSave, pType);
			if (have >= pAmount)
			{
				AddMoney(pSave, pType, -pAmount);
				SendMoney(pConnection, pSave, pType);
				return true;
			}
			if (!pTopUpWithGems || (pType != MoneyType.Gold && pType != MoneyType.Mana))
			{
				return false;
			}
			int missing = pAmount - (int)have;
			int gems = UIUtil.ConvertResourceToGems(missing, pType == MoneyType.Gold ? BuildingUpgradeCost.CurrencyType.Gold : BuildingUpgradeCost.CurrencyType.Crystal);
			if (pSave.Gems < gems)
			{
				return false;
			}
			AddMoney(pSave, pType, -(int)have);
			pSave.Gems -= gems;
			SendMoney(pConnection, pSave, pType);
			SendMoney(pConnection, pSave, MoneyType.Gems);
			return true;
		}

		/// <summary>Pays a building-style cost (currency and amount from the level data).</summary>
		public static bool Pay(MessageConnection pConnection, PlayerSave pSave, BuildingUpgradeCost pCost, bool pTopUpWithGems)
		{
			if (pCost.Currency == BuildingUpgradeCost.CurrencyType.None)
			{
				return true;
			}
			return Pay(pConnection, pSave, MoneyOf(pCost.Currency), (int)pCost.Amount, pTopUpWithGems);
		}

		/// <summary>Takes gems only; false when the player has too few.</summary>
		public static bool PayGems(MessageConnection pConnection, PlayerSave pSave, int pGems)
		{
			if (pGems <= 0)
			{
				return true;
			}
			if (pSave.Gems < pGems)
			{
				return false;
			}
			pSave.Gems -= pGems;
			SendMoney(pConnection, pSave, MoneyType.Gems);
			return true;
		}

		private void Refuse(PlayerSave pSave, string pWhat)
		{
			Log("user " + pSave.UserId + ": refused " + pWhat);
		}

		/// <summary>Once a second: finishes whatever is due in every save and pushes the completions.</summary>
		private void OnBaseTimer(object pState)
		{
			long now = Now();
			foreach (PlayerSave save in players.All())
			{
				if (!Monitor.TryEnter(save, 50))
				{
					continue;
				}
				try
				{
					CompleteDueBuildings(save, now);
					foreach (BuildingState building in save.Buildings)
					{
						SettleMine(save, building, now);
					}
					CompleteDueTraining(save, now);
					CompleteDueMagic(save, now);
				}
				catch (Exception e)
				{
					Log("base timer failed for user " + save.UserId + ": " + e);
				}
				finally
				{
					Monitor.Exit(save);
				}
			}
		}
	}
}
