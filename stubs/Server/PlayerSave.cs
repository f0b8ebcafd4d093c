// Stand-in for the game's servers: each player's state (the per-user save) kept in memory by the stand-in game
// server, and the starting base a new player gets.
using System;
using System.Collections.Generic;

namespace StandInServer
{
	/// <summary>One building of a player's base. Positions are the centre cell the client sends and expects.</summary>
	public sealed class BuildingState
	{
		public int IndexId;
		public int BuildingId;
		public int Level;
		public int PosX;
		public int PosY;
		/// <summary>Unix seconds when the running build/upgrade ends; 0 when none runs.</summary>
		public long UpgradeEndTime;
		/// <summary>Stored resource (mines/vaults); for a hero base the hero's IndexId.</summary>
		public int Storage;
	}

	/// <summary>Soldiers of one type and how many.</summary>
	public sealed class SoldierCount
	{
		public int SoldierId;
		public int Num;
	}

	/// <summary>Soldiers queued for training in an army camp.</summary>
	public sealed class TrainingEntry
	{
		public int SoldierId;
		public int Num;
		/// <summary>Unix seconds when the first soldier of this entry is done.</summary>
		public long EndTime;
	}

	public sealed class HeroState
	{
		public int IndexId;
		public int HeroId;
		public int Exp;
		public int SkillExp;
		public int TalentId;
		/// <summary>Unix seconds when a dead hero is back; 0 when alive.</summary>
		public long DeathEndTime;
	}

	public sealed class AchievementState
	{
		public int TaskId;
		public int Num;
		public int LevelId;
		public int CompleteFlag;
		public int GainFlag;
	}

	/// <summary>A mail carrying goods (1118).</summary>
	public sealed class GiftMail
	{
		public int AutoId;
		public int Type;
		public long DateTime;
		public string Content;
		public int Money;
		public int Credit;
		public int HonorPoint;
		public int HeroChip;
		public int Crystal;
	}

	/// <summary>
	/// Everything the stand-in game server knows about one player. Lock the save (lock (save)) while reading
	/// or changing it; connections run on their own threads.
	/// </summary>
	public sealed class PlayerSave
	{
		public long UserId;
		public string Name;
		public byte Head;
		public byte Level = 1;
		public uint Exp;
		public int Gold;
		public int Mana;
		public int Gems;
		public int Honor;
		public int Shards;
		public int GuildWealth;
		public uint Might;
		public int Workers;
		/// <summary>Unix seconds when the protection ends.</summary>
		public long ProtectEndTime;
		public bool Banned;
		public int Guide;
		public long CreatedTime;
		/// <summary>Set when the client reported 1016 (initialisation over) on its last login.</summary>
		public bool ClientInitOver;

		public readonly List<BuildingState> Buildings = new List<BuildingState>();
		public int NextBuildingIndexId = 1;
		/// <summary>Finished soldiers per army camp IndexId.</summary>
		public readonly Dictionary<int, List<SoldierCount>> CampSoldiers = new Dictionary<int, List<SoldierCount>>();
		/// <summary>Training queue per army camp IndexId.</summary>
		public readonly Dictionary<int, List<TrainingEntry>> CampTraining = new Dictionary<int, List<TrainingEntry>>();
		/// <summary>Soldier id → upgraded level (absent = level 1).</summary>
		public readonly Dictionary<int, int> SoldierLevels = new Dictionary<int, int>();
		/// <summary>Soldier id under upgrade and when it ends (0 when none).</summary>
		public int UpgradingSoldierId;
		public long SoldierUpgradeEndTime;

		public readonly List<HeroState> Heroes = new List<HeroState>();
		public int NextHeroIndexId = 1;
		/// <summary>Magic id → level.</summary>
		public readonly Dictionary<int, int> MagicLevels = new Dictionary<int, int>();
		/// <summary>Magic ids in the slots, in slot order.</summary>
		public readonly List<int> MagicSlots = new List<int>();
		public int UpgradingMagicId = -1;
		public long MagicUpgradeEndTime;

		public readonly List<AchievementState> Achievements = new List<AchievementState>();
		public readonly List<long> Friends = new List<long>();
		public readonly List<GiftMail> GiftMails = new List<GiftMail>();
		public int NextMailId = 1;
		/// <summary>Guild (consortia) id; 0 when the player is in none.</summary>
		public int GangId;

		/// <summary>Free arena challenges left today.</summary>
		public int RacingNum = 5;
		public long RacingRewardTime;
		public long RacingRefreshTime;

		public BuildingState FindBuilding(int pIndexId)
		{
			foreach (BuildingState building in Buildings)
			{
				if (building.IndexId == pIndexId)
				{
					return building;
				}
			}
			return null;
		}

		/// <summary>Every building of the given id (e.g. 3 = army camps).</summary>
		public List<BuildingState> BuildingsOfType(int pBuildingId)
		{
			return Buildings.FindAll(b => b.BuildingId == pBuildingId);
		}

		public BuildingState AddBuilding(int pBuildingId, int pLevel, int pPosX, int pPosY)
		{
			BuildingState building = new BuildingState();
			building.IndexId = NextBuildingIndexId++;
			building.BuildingId = pBuildingId;
			building.Level = pLevel;
			building.PosX = pPosX;
			building.PosY = pPosY;
			Buildings.Add(building);
			if (pBuildingId == StartingBase.ArmyCamp)
			{
				CampSoldiers[building.IndexId] = new List<SoldierCount>();
				CampTraining[building.IndexId] = new List<TrainingEntry>();
			}
			return building;
		}

		/// <summary>Seconds left until pEndTime (0 when past or unset).</summary>
		public static int SecondsLeft(long pEndTime, long pNow)
		{
			return pEndTime > pNow ? (int)(pEndTime - pNow) : 0;
		}
	}

	/// <summary>
	/// The starting base of a new player: building ids of the client's building data (BuildingDataBag.BuildingType,
	/// Assets/Resources/GameData/Buildings.xml), inside the 84×84 grid and far enough apart for any footprint up to 7
	/// cells. Buildings.xml has Lattice2 0, so a position is the building's top-left cell; the counts stay within the
	/// level-1 town hall's Number_Of_Buildings (one each, 9 of the 25 walls).
	/// </summary>
	public static class StartingBase
	{
		public const int TownHall = 1;
		public const int ArmyCamp = 3;
		public const int GoldMine = 4;
		public const int ManaMine = 5;
		public const int GoldVault = 6;
		public const int ManaVault = 7;
		public const int WatchTower = 8;
		public const int Wall = 13;

		public const int GridSize = 84;

		public static void Build(PlayerSave pSave)
		{
			pSave.AddBuilding(TownHall, 1, 42, 42);
			pSave.AddBuilding(GoldMine, 1, 33, 34);
			pSave.AddBuilding(ManaMine, 1, 51, 34);
			pSave.AddBuilding(GoldVault, 1, 33, 50);
			pSave.AddBuilding(ManaVault, 1, 51, 50);
			pSave.AddBuilding(ArmyCamp, 1, 42, 58);
			pSave.AddBuilding(WatchTower, 1, 26, 42);
			// A short wall line north of the mines, one cell per segment.
			for (int x = 38; x <= 46; x++)
			{
				pSave.AddBuilding(Wall, 1, x, 26);
			}
		}
	}

	/// <summary>All players' saves, by user id. Thread-safe.</summary>
	public sealed class PlayerStore
	{
		private readonly Dictionary<long, PlayerSave> saves = new Dictionary<long, PlayerSave>();
		private readonly StandInServerOptions options;

		public PlayerStore(StandInServerOptions pOptions)
		{
			options = pOptions;
		}

		public PlayerSave Find(long pUserId)
		{
			lock (saves)
			{
				PlayerSave save;
				saves.TryGetValue(pUserId, out save);
				return save;
			}
		}

		/// <summary>The user's save; a new player gets the starting base and currencies.</summary>
		public PlayerSave GetOrCreate(long pUserId)
		{
			lock (saves)
			{
				PlayerSave save;
				if (!saves.TryGetValue(pUserId, out save))
				{
					save = NewPlayer(pUserId);
					saves[pUserId] = save;
				}
				return save;
			}
		}

		/// <summary>Every save, in the order the players were created.</summary>
		public List<PlayerSave> All()
		{
			lock (saves)
			{
				List<PlayerSave> all = new List<PlayerSave>(saves.Values);
				all.Sort((a, b) => a.CreatedTime != b.CreatedTime ? a.CreatedTime.CompareTo(b.CreatedTime) : a.UserId.CompareTo(b.UserId));
				return all;
			}
		}

		private PlayerSave NewPlayer(long pUserId)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			PlayerSave save = new PlayerSave();
			save.UserId = pUserId;
			save.Name = options.NewPlayerName ?? ("Player" + pUserId);
			save.Gold = options.StartGold;
			save.Mana = options.StartMana;
			save.Gems = options.StartGems;
			save.Workers = options.StartWorkers;
			save.ProtectEndTime = now + options.StartProtectionSeconds;
			save.CreatedTime = now;
			save.RacingRefreshTime = now;
			StartingBase.Build(save);
			// The first soldier type is trained from the start.
			save.SoldierLevels[1] = 1;
			return save;
		}
	}
}
