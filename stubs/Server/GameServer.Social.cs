// Stand-in for the game's game server: the state the social and battle-mode handlers share (per-player extras,
// world chat log, gangs, battle reports), the money-update push, the game data tables, and the role,
// guide and reputation-title requests (1000/1001, 1021, 1026/1027).
using System;
using System.Collections.Generic;
using System.Text;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	/// <summary>What the social and battle-mode handlers keep for one player beyond <see cref="PlayerSave"/>.</summary>
	public sealed class SocialState
	{
		/// <summary>Id of the last world chat line this player was sent.</summary>
		public int LastWorldChatId;
		/// <summary>Achievement counters by the data's SkillID (1 gold looted, 2 heroes hired, 3 battles won ...).</summary>
		public readonly Dictionary<int, long> Counters = new Dictionary<int, long>();
		/// <summary>Reputation title reached (the title's Might threshold) and whether its reward was taken.</summary>
		public int TitleMight;
		public bool TitleRewardGained = true;
		/// <summary>Job in the gang (GangSharedData.GangJob: 0 member, 1 leader, 2 vice leader, 3 soldier, 4 elite).</summary>
		public int GangJob;
		/// <summary>Hero chips and gems given to the gang.</summary>
		public int GangChipDonation;
		public int GangCreditDonation;
		/// <summary>Flag (gang magic) id → uses the player bought.</summary>
		public readonly Dictionary<int, int> GangFlags = new Dictionary<int, int>();
		/// <summary>Battle reports (attacks on this player and by this player), newest last.</summary>
		public readonly List<BattleReport> Reports = new List<BattleReport>();
		/// <summary>The battle the player runs (PvP, mission, HBG); null when none.</summary>
		public BattleInProgress Battle;
		/// <summary>Mission stage id → best stars.</summary>
		public readonly Dictionary<int, int> MissionStars = new Dictionary<int, int>();
		public int MissionTries = 5;
		public long MissionRefreshTime;
		/// <summary>HBG: tries left, best wave per level, the boss level reached, the pending reward card.</summary>
		public int MonsterAttackNum = 3;
		public int BigBadBossNum = 3;
		public readonly Dictionary<int, int> MonsterAttackBest = new Dictionary<int, int>();
		public int BigBadBossLevel;
		/// <summary>Daily login: consecutive days and the day (Unix day number) of the last claim.</summary>
		public int LoginDays;
		public long LastLoginClaimDay = -1;
		/// <summary>Arena (fight club) heroes and the last arena reports.</summary>
		public readonly List<MSG_RacingHeroInfo> RacingHeroes = new List<MSG_RacingHeroInfo>();
		public readonly List<BattleReport> RacingReports = new List<BattleReport>();
	}

	/// <summary>A battle report (1103 entry / 1106 body).</summary>
	public sealed class BattleReport
	{
		public int AutoId;
		public uint ReportId;
		public long AttackerId;
		public long DefenderId;
		public string AttackerName;
		public string DefenderName;
		public long Time;
		public int Gold;
		public int Mana;
		public int Honor;
		public int Stars;
		public string Content;
		public bool Read;
		public int Type;
	}

	/// <summary>A battle reported by the client while it runs (2009 … 1019).</summary>
	public sealed class BattleInProgress
	{
		public int Mode;
		public long OpponentId;
		public uint ReportId;
		public bool Chosen;
		public bool Begun;
		public int MissionId;
		public int LootGold;
		public int LootMana;
		public readonly List<int> LaidHeroes = new List<int>();
		public readonly Dictionary<int, int> DefenderSoldiersLost = new Dictionary<int, int>();
		public readonly Dictionary<int, int> AttackerSoldiersLost = new Dictionary<int, int>();
		public readonly List<int> AttackerHeroesLost = new List<int>();
		public readonly List<int> DefenderHeroesLost = new List<int>();
		public readonly List<int> MagicUsed = new List<int>();
		public readonly HashSet<int> BuildingsDestroyed = new HashSet<int>();
		public int PassTime;

		public const int ModePvp = 0;
		public const int ModeMission = 1;
		public const int ModeMonsterAttack = 2;
		public const int ModeBigBadBoss = 3;
	}

	public sealed partial class GameServer
	{
		/// <summary>1006 btMoneyType values.</summary>
		public const byte MoneyGold = 0, MoneyHonor = 1, MoneyMana = 2, MoneyGems = 3, MoneyMight = 4, MoneyShards = 5, MoneyGuildWealth = 6;

		private const int NameMaxChars = 16;

		private readonly object socialLock = new object();
		private readonly Dictionary<long, SocialState> socialStates = new Dictionary<long, SocialState>();
		private static readonly object gameDataLock = new object();
		private uint nextReportId = 1;
		private int nextReportAutoId = 1;

		/// <summary>Registers every social and battle-mode request (called once from the constructor).</summary>
		private void RegisterSocialAndModes()
		{
			RegisterPlayerRequest<MSG_REQUEST_CREATEROLE>(OnCreateRole);
			RegisterPlayerRequest<MSG_REQUEST_UPDATEGUIDE>((pConnection, pSave, pRequest) => pSave.Guide = pRequest.Guide);
			RegisterPlayerRequest<MSG_REQUEST_GAINREPUTATIONREWARD>(OnReputationReward);
			RegisterChat();
			RegisterMailAndAchievements();
			RegisterGangs();
			RegisterPvp();
			RegisterModes();
		}

		/// <summary>The player's extra state, created on first use.</summary>
		public SocialState SocialOf(long pUserId)
		{
			lock (socialLock)
			{
				SocialState state;
				if (!socialStates.TryGetValue(pUserId, out state))
				{
					state = new SocialState();
					socialStates[pUserId] = state;
				}
				return state;
			}
		}

		/// <summary>The client's game data tables, loaded once from Assets/Resources/GameData.</summary>
		public static GameData SharedGameData()
		{
			lock (gameDataLock)
			{
				if (!GameData.Instance.IsLoaded)
				{
					GameData.Instance.LoadAsynchronous();
				}
				return GameData.Instance;
			}
		}

		/// <summary>1006 with the player's new total of pMoneyType.</summary>
		public void NotifyMoney(MessageConnection pConnection, PlayerSave pSave, byte pMoneyType)
		{
			MSG_RESP_UPDATE_MONEY message = MsgFactory.Create<MSG_RESP_UPDATE_MONEY>();
			message.btMoneyType = pMoneyType;
			message.dwMoney = (uint)Math.Max(0L, MoneyOf(pSave, pMoneyType));
			pConnection.Send(message);
		}

		public static long MoneyOf(PlayerSave pSave, byte pMoneyType)
		{
			switch (pMoneyType)
			{
				case MoneyGold: return pSave.Gold;
				case MoneyHonor: return pSave.Honor;
				case MoneyMana: return pSave.Mana;
				case MoneyGems: return pSave.Gems;
				case MoneyMight: return pSave.Might;
				case MoneyShards: return pSave.Shards;
				default: return pSave.GuildWealth;
			}
		}

		/// <summary>Adds pAmount (may be negative) of a currency and pushes the new total when it changed.</summary>
		public void AddMoney(MessageConnection pConnection, PlayerSave pSave, byte pMoneyType, int pAmount)
		{
			if (pAmount == 0)
			{
				return;
			}
			switch (pMoneyType)
			{
				case MoneyGold: pSave.Gold = Math.Max(0, pSave.Gold + pAmount); break;
				case MoneyHonor: pSave.Honor = Math.Max(0, pSave.Honor + pAmount); break;
				case MoneyMana: pSave.Mana = Math.Max(0, pSave.Mana + pAmount); break;
				case MoneyGems: pSave.Gems = Math.Max(0, pSave.Gems + pAmount); break;
				case MoneyMight: pSave.Might = (uint)Math.Max(0L, pSave.Might + (long)pAmount); break;
				case MoneyShards: pSave.Shards = Math.Max(0, pSave.Shards + pAmount); break;
				default: pSave.GuildWealth = Math.Max(0, pSave.GuildWealth + pAmount); break;
			}
			if (pConnection != null)
			{
				NotifyMoney(pConnection, pSave, pMoneyType);
			}
		}

		/// <summary>Level of the player's highest building of pBuildingId (0 when none).</summary>
		public static int HighestLevel(PlayerSave pSave, int pBuildingId)
		{
			int level = 0;
			foreach (BuildingState building in pSave.Buildings)
			{
				if (building.BuildingId == pBuildingId && building.Level > level)
				{
					level = building.Level;
				}
			}
			return level;
		}

		/// <summary>
		/// The client's name rules (RoleSection.OnConfirmName): 1 to 16 characters, a letter first, then letters
		/// or digits only.
		/// </summary>
		public static bool IsAllowedName(string pName)
		{
			if (string.IsNullOrEmpty(pName) || pName.Length > NameMaxChars || !char.IsLetter(pName[0]))
			{
				return false;
			}
			foreach (char c in pName)
			{
				if (!char.IsLetter(c) && !char.IsNumber(c))
				{
					return false;
				}
			}
			return true;
		}

		private void OnCreateRole(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CREATEROLE pRequest)
		{
			string name = WireText.Read(pRequest.Name);
			MSG_RESP_CREATEROLE answer = MsgFactory.Create<MSG_RESP_CREATEROLE>();
			answer.UserId = pSave.UserId;
			answer.Head = pRequest.Head;
			answer.Gender = pRequest.Gender;
			if (!IsAllowedName(name))
			{
				answer.ErrorCode = (byte)MSG_RESP_CREATEROLE.Result.DISALLOWEDWORD;
			}
			else if (players.All().Exists(p => p.UserId != pSave.UserId && string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)))
			{
				answer.ErrorCode = (byte)MSG_RESP_CREATEROLE.Result.NAMEREPEAT;
			}
			else
			{
				answer.ErrorCode = (byte)MSG_RESP_CREATEROLE.Result.SUCCESS;
				pSave.Name = name;
				pSave.Head = pRequest.Head;
			}
			WireText.Write(answer.Name, answer.ErrorCode == 0 ? name : pSave.Name);
			pConnection.Send(answer);
		}

		/// <summary>
		/// 1026 RequestType 0 status, 1 level up to the next title the might allows, 2 take the title's reward
		/// (Cash → gems, Honor, Shard from ReputationRank.xml); answers 1027 {Status, CurrentLevel = title's Might}.
		/// </summary>
		private void OnReputationReward(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_GAINREPUTATIONREWARD pRequest)
		{
			SocialState state = SocialOf(pSave.UserId);
			ReputationRankDataBag titles = SharedGameData().ReputationRankData;
			ReputationRankData current = titles.GetReputationRankDataByValue((uint)state.TitleMight);
			ReputationRankData next = titles.GetNextReputation((uint)state.TitleMight);
			if (pRequest.RequestType == 1 && next != null && next.Might <= pSave.Might)
			{
				state.TitleMight = next.Might;
				state.TitleRewardGained = false;
				current = next;
			}
			else if (pRequest.RequestType == 2 && !state.TitleRewardGained && current != null)
			{
				state.TitleRewardGained = true;
				AddMoney(pConnection, pSave, MoneyGems, current.Cash);
				AddMoney(pConnection, pSave, MoneyHonor, current.Honor);
				AddMoney(pConnection, pSave, MoneyShards, current.Shard);
			}
			next = titles.GetNextReputation((uint)state.TitleMight);
			bool canLevelUp = next != null && next.Might <= pSave.Might;
			bool hasReward = !state.TitleRewardGained;
			MSG_RESP_GAINREPUTATIONREWARD answer = MsgFactory.Create<MSG_RESP_GAINREPUTATIONREWARD>();
			answer.Status = (byte)((hasReward ? 1 : 0) + (canLevelUp ? 2 : 0));
			answer.CurrentLevel = (uint)state.TitleMight;
			pConnection.Send(answer);
		}

		/// <summary>Name of another player (read without its lock: a string reference is read whole).</summary>
		public string NameOf(long pUserId)
		{
			PlayerSave save = players.Find(pUserId);
			return save != null ? save.Name : string.Empty;
		}
	}
}
