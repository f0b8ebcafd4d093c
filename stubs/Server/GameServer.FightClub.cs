// Stand-in for the game's game server: the fight club (hero arena). 1700 saves the defense (a hero slot is one
// byte lane * 3 + depth, FightClubBattleManager.EncodePosition); 1703 gets the arena rank, reward, defense,
// five opponents above the player with their defenses, and the last reports; 1704 → 1705 (+1713) starts a
// challenge; 1711 ends it (winner takes the loser's rank, ArenaRoads.xml honor, reports, 1006, 1703);
// 1706 → 1707 daily rank reward (RacingReward.xml); 1712 → 1713 buys tries back (FightClubData's fee).
using System;
using System.Collections.Generic;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.FightClub;
using JALVEDOR.ZenriTia.SharedData;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>Free challenges a day (FightClubData assumes 5).</summary>
		private const int RacingTriesPerDay = 5;
		private const int RacingReportsKept = 3;

		/// <summary>A challenge the client started (1705) and has not ended (1711).</summary>
		private sealed class RacingChallenge
		{
			public long ObjUserId;
			public uint ReportId;
		}

		private readonly List<long> arenaOrder = new List<long>();
		private readonly Dictionary<long, RacingChallenge> racingChallenges = new Dictionary<long, RacingChallenge>();
		private readonly Dictionary<long, long> racingRewardDue = new Dictionary<long, long>();

		private void RegisterFightClub()
		{
			RegisterPlayerRequest<MSG_REQUEST_UPDATERACINGHERO>(OnUpdateRacingHeroes);
			RegisterPlayerRequest<MSG_REQUEST_RACINGBATTLE>(OnRacingBattle);
			RegisterPlayerRequest<MSG_REQUEST_RACINGBATTLEEND>(OnRacingBattleEnd);
			RegisterPlayerRequest<MSG_REQUEST_RACINGAWARD>(OnRacingAward);
			RegisterPlayerRequest<MSG_REQUEST_ADDRACINGNUM>(OnAddRacingNum);
		}

		/// <summary>The arena ladder, best first: players keep the place they won; newcomers join at the bottom.</summary>
		public List<long> ArenaOrder()
		{
			lock (arenaOrder)
			{
				foreach (PlayerSave save in players.All())
				{
					if (!arenaOrder.Contains(save.UserId))
					{
						arenaOrder.Add(save.UserId);
					}
				}
				return new List<long>(arenaOrder);
			}
		}

		public int ArenaRank(long pUserId)
		{
			return ArenaOrder().IndexOf(pUserId) + 1;
		}

		/// <summary>A hero's skill level: the HeroSkillLevels entries its skill experience has reached, from 1.</summary>
		private static int HeroSkillLevel(HeroState pHero)
		{
			System.Xml.XmlNodeList levels = HeroSkillLevels.DocumentElement.SelectNodes("List");
			int level = 1;
			for (int i = 1; i < levels.Count; i++)
			{
				int exp;
				if (int.TryParse(((System.Xml.XmlElement)levels[i - 1]).GetAttribute("Exp"), out exp) && pHero.SkillExp >= exp)
				{
					level = i + 1;
				}
			}
			return level;
		}

		/// <summary>
		/// A player's arena defense: the one saved with 1700, else the strongest fighting heroes (up to 6),
		/// one per lane from the front.
		/// </summary>
		private List<MSG_RacingHeroInfo> DefenseOf(PlayerSave pSave)
		{
			SocialState state = SocialOf(pSave.UserId);
			lock (state)
			{
				if (state.RacingHeroes.Count > 0)
				{
					return new List<MSG_RacingHeroInfo>(state.RacingHeroes);
				}
			}
			List<MSG_RacingHeroInfo> defense = new List<MSG_RacingHeroInfo>();
			if (!System.Threading.Monitor.TryEnter(pSave, 100))
			{
				return defense;
			}
			try
			{
				List<HeroState> heroes = pSave.Heroes.FindAll(h => Heroes.GetHeroData(h.HeroId) != null && Heroes.GetHeroData(h.HeroId).UnFight != 1);
				heroes.Sort((a, b) => HeroLevel(b).CompareTo(HeroLevel(a)));
				for (int i = 0; i < heroes.Count && defense.Count < FightClubConsts.HERO_LIMIT_PER_SIDE; i++)
				{
					MSG_RacingHeroInfo hero = new MSG_RacingHeroInfo();
					hero.HeroId = (short)heroes[i].HeroId;
					hero.Level = (byte)HeroLevel(heroes[i]);
					hero.SkillLevel = (byte)HeroSkillLevel(heroes[i]);
					hero.TalentId = (byte)heroes[i].TalentId;
					int lane = i % FightClubConsts.DEPLOYMENT_POSITION_COUNT;
					int depth = i / FightClubConsts.DEPLOYMENT_POSITION_COUNT;
					hero.Pos = FightClubBattleManager.EncodePosition((FightClubConsts.DeploymentPosition)lane, (FightClubConsts.SubPosition)depth);
					defense.Add(hero);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(pSave);
			}
			return defense;
		}

		/// <summary>Free tries come back to 5 at the day's change (RacingRefreshTime = the next change).</summary>
		private static void RefreshRacingTries(PlayerSave pSave, long pNow)
		{
			if (pNow >= pSave.RacingRefreshTime)
			{
				pSave.RacingNum = Math.Max(pSave.RacingNum, RacingTriesPerDay);
				pSave.RacingRefreshTime = pNow - pNow % 86400 + 86400;
			}
		}

		/// <summary>Unix second the next rank reward can be taken (the first is due at once).</summary>
		private long RacingRewardDue(long pUserId)
		{
			lock (racingRewardDue)
			{
				long due;
				return racingRewardDue.TryGetValue(pUserId, out due) ? due : 0;
			}
		}

		/// <summary>
		/// Completes 1703 (called at the end of BuildRacingInfo): arena rank and its reward, the saved defense,
		/// up to five opponents ranked just above (below, for the leader) with a defense, and the last reports.
		/// </summary>
		private void FillRacingInfo(PlayerSave pSave, MSG_RESP_RACINGINFO pMessage)
		{
			long now = Now();
			RefreshRacingTries(pSave, now);
			List<long> order = ArenaOrder();
			int rank = order.IndexOf(pSave.UserId) + 1;
			pMessage.RankId = (uint)rank;
			pMessage.RacingNum = (byte)pSave.RacingNum;
			pMessage.RacingRefreshTime = (uint)PlayerSave.SecondsLeft(pSave.RacingRefreshTime, now);
			pMessage.RacingRewardTime = (uint)PlayerSave.SecondsLeft(RacingRewardDue(pSave.UserId), now);
			RacingRewardData reward = SharedGameData().RacingRewardData.GetRacingRewardDataByType(0);
			pMessage.RewardValue = reward != null ? reward.GetRacingAwardValue(rank) : 0;

			SocialState state = SocialOf(pSave.UserId);
			lock (state)
			{
				pMessage.HeroLen = (byte)Math.Min(state.RacingHeroes.Count, pMessage.HeroData.Length);
				for (int i = 0; i < pMessage.HeroLen; i++)
				{
					pMessage.HeroData[i] = state.RacingHeroes[i];
				}
			}

			List<long> candidates = new List<long>();
			for (int i = rank - 2; i >= 0; i--) candidates.Add(order[i]);
			for (int i = rank; i < order.Count; i++) candidates.Add(order[i]);
			int enemies = 0;
			foreach (long userId in candidates)
			{
				if (enemies >= pMessage.EnemyData.Length)
				{
					break;
				}
				PlayerSave other = players.Find(userId);
				List<MSG_RacingHeroInfo> heroes = other != null ? DefenseOf(other) : null;
				if (heroes == null || heroes.Count == 0)
				{
					continue;
				}
				MSG_RacingEnemyInfo enemy = pMessage.EnemyData[enemies];
				enemy.UserId = other.UserId;
				enemy.RankId = (uint)(order.IndexOf(other.UserId) + 1);
				enemy.BattlePower = other.Might;
				enemy.BuildingLevel = (byte)TownHallLevel(other);
				enemy.HeadHeroid = heroes[0].HeroId;
				enemy.HeroLen = (byte)heroes.Count;
				for (int h = 0; h < heroes.Count; h++)
				{
					enemy.HeroData[h] = heroes[h];
				}
				Array.Clear(enemy.Name, 0, enemy.Name.Length);
				WireText.Write(enemy.Name, other.Name);
				pMessage.EnemyData[enemies++] = enemy;
			}
			pMessage.EnemyLen = (byte)enemies;

			lock (state)
			{
				int reports = Math.Min(state.RacingReports.Count, pMessage.ReportData.Length);
				for (int i = 0; i < reports; i++)
				{
					BattleReport report = state.RacingReports[state.RacingReports.Count - 1 - i];
					pMessage.ReportData[i].ReportId = report.ReportId;
					pMessage.ReportData[i].Type = report.Type;
					pMessage.ReportData[i].Time = (uint)Math.Max(0L, now - report.Time);
					pMessage.ReportData[i].ReportDate = (int)report.Time;
					pMessage.ReportData[i].RankChange = report.Stars;
					WireText.Write(pMessage.ReportData[i].Name, report.AttackerId == pSave.UserId ? report.DefenderName : report.AttackerName);
				}
				pMessage.ReportLen = (byte)reports;
			}
		}

		/// <summary>1700: the defense; only heroes the player owns, at most 6, slots inside the 3 × 3 grid.</summary>
		private void OnUpdateRacingHeroes(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_UPDATERACINGHERO pRequest)
		{
			int slots = FightClubConsts.DEPLOYMENT_POSITION_COUNT * FightClubConsts.SUB_POSITION_COUNT;
			List<MSG_RacingHeroInfo> defense = new List<MSG_RacingHeroInfo>();
			int count = Math.Min(pRequest.DataLen, pRequest.Data.Length);
			for (int i = 0; i < count; i++)
			{
				MSG_RacingHeroInfo hero = pRequest.Data[i];
				if (hero.Pos >= slots || !pSave.Heroes.Exists(h => h.HeroId == hero.HeroId)
					|| defense.Exists(d => d.Pos == hero.Pos || d.HeroId == hero.HeroId))
				{
					Refuse(pSave, "arena hero " + hero.HeroId + " at " + hero.Pos);
					continue;
				}
				defense.Add(hero);
			}
			SocialState state = SocialOf(pSave.UserId);
			lock (state)
			{
				state.RacingHeroes.Clear();
				state.RacingHeroes.AddRange(defense);
			}
		}

		/// <summary>
		/// 1704: a challenge of another arena player with a defense. ErrorCode 1 a challenge already runs or no
		/// such opponent, 2 the player has no heroes, 3 no tries left. A started challenge uses a try (1713).
		/// </summary>
		private void OnRacingBattle(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RACINGBATTLE pRequest)
		{
			long now = Now();
			RefreshRacingTries(pSave, now);
			MSG_RESP_RACINGBATTLE answer = MsgFactory.Create<MSG_RESP_RACINGBATTLE>();
			answer.UserId = pSave.UserId;
			answer.ObjUserId = pRequest.ObjUserId;
			PlayerSave opponent = pRequest.ObjUserId != pSave.UserId ? players.Find(pRequest.ObjUserId) : null;
			bool running;
			lock (racingChallenges)
			{
				running = racingChallenges.ContainsKey(pSave.UserId);
			}
			if (running || opponent == null || DefenseOf(opponent).Count == 0)
			{
				answer.ErrorCode = 1;
			}
			else if (pSave.Heroes.Count == 0)
			{
				answer.ErrorCode = 2;
			}
			else if (pSave.RacingNum <= 0)
			{
				answer.ErrorCode = 3;
			}
			else
			{
				RacingChallenge challenge = new RacingChallenge();
				challenge.ObjUserId = opponent.UserId;
				lock (socialLock)
				{
					challenge.ReportId = nextReportId++;
				}
				lock (racingChallenges)
				{
					racingChallenges[pSave.UserId] = challenge;
				}
				pSave.RacingNum--;
				answer.ReportId = challenge.ReportId;
				answer.ReportTime = (uint)now;
			}
			pConnection.Send(answer);
			if (answer.ErrorCode == 0)
			{
				pConnection.Send(BuildRacingTries(pSave));
			}
		}

		private static MSG_RESP_ADDRACINGNUM BuildRacingTries(PlayerSave pSave)
		{
			MSG_RESP_ADDRACINGNUM message = MsgFactory.Create<MSG_RESP_ADDRACINGNUM>();
			message.RacingNum = pSave.RacingNum;
			message.RacingRefreshTime = (uint)PlayerSave.SecondsLeft(pSave.RacingRefreshTime, Now());
			return message;
		}

		/// <summary>
		/// 1711: the challenge's result. A winner ranked below the loser takes the loser's place (the loser and
		/// those between move down one); honor + Winhonor or − Losehonor (ArenaRoads.xml); a report for both
		/// sides (RankChange carried in the report's Stars); 1006 and a fresh 1703.
		/// </summary>
		private void OnRacingBattleEnd(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RACINGBATTLEEND pRequest)
		{
			RacingChallenge challenge;
			lock (racingChallenges)
			{
				if (!racingChallenges.TryGetValue(pSave.UserId, out challenge) || challenge.ReportId != pRequest.ReportId)
				{
					Refuse(pSave, "arena result " + pRequest.ReportId);
					return;
				}
				racingChallenges.Remove(pSave.UserId);
			}
			bool won = pRequest.WinFlag != 0;
			int rankChange = 0;
			lock (arenaOrder)
			{
				int own = arenaOrder.IndexOf(pSave.UserId);
				int other = arenaOrder.IndexOf(challenge.ObjUserId);
				if (won && own > other && other >= 0)
				{
					arenaOrder.RemoveAt(own);
					arenaOrder.Insert(other, pSave.UserId);
					rankChange = own - other;
				}
			}
			ArenaRoadDataBag roads = SharedGameData().ArenaRoadData;
			int honor = won ? roads.Winhonor : -Math.Min(roads.Losehonor, pSave.Honor);
			AddMoney(pConnection, pSave, MoneyHonor, honor);
			if (won)
			{
				AddCounter(pSave.UserId, CounterBattlesWon, 1);
			}

			BattleReport report = new BattleReport();
			report.ReportId = challenge.ReportId;
			report.AttackerId = pSave.UserId;
			report.DefenderId = challenge.ObjUserId;
			report.AttackerName = pSave.Name;
			report.DefenderName = NameOf(challenge.ObjUserId);
			report.Time = Now();
			report.Honor = honor;
			AddRacingReport(pSave.UserId, report, won ? 0 : 1, rankChange);
			AddRacingReport(challenge.ObjUserId, report, won ? 1 : 0, rankChange);
			pConnection.Send(BuildRacingInfo(pSave));
		}

		/// <summary>Files an arena report for one side: Type 0 that side won, 1 it lost.</summary>
		private void AddRacingReport(long pUserId, BattleReport pReport, int pType, int pRankChange)
		{
			BattleReport copy = pReport.MemberwiseCloneReport();
			copy.Type = pType;
			copy.Stars = pRankChange;
			SocialState state = SocialOf(pUserId);
			lock (state)
			{
				state.RacingReports.Add(copy);
				if (state.RacingReports.Count > RacingReportsKept)
				{
					state.RacingReports.RemoveAt(0);
				}
			}
		}

		/// <summary>1706: the daily rank reward (RacingReward.xml type 0 for the rank) in honor, once a day; 1006 + 1707.</summary>
		private void OnRacingAward(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RACINGAWARD pRequest)
		{
			long now = Now();
			if (RacingRewardDue(pSave.UserId) <= now)
			{
				RacingRewardData reward = SharedGameData().RacingRewardData.GetRacingRewardDataByType(0);
				AddMoney(pConnection, pSave, MoneyHonor, reward != null ? reward.GetRacingAwardValue(ArenaRank(pSave.UserId)) : 0);
				lock (racingRewardDue)
				{
					racingRewardDue[pSave.UserId] = now + 86400;
				}
			}
			else
			{
				Refuse(pSave, "arena reward before its time");
			}
			MSG_RESP_RACINGAWARD answer = MsgFactory.Create<MSG_RESP_RACINGAWARD>();
			answer.RacingRewardTime = (uint)PlayerSave.SecondsLeft(RacingRewardDue(pSave.UserId), now);
			pConnection.Send(answer);
		}

		/// <summary>1712: tries back to 5 for the client's fee (FightClubData.BuyBattleChancesFee gems); 1006 + 1713.</summary>
		private void OnAddRacingNum(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ADDRACINGNUM pRequest)
		{
			RefreshRacingTries(pSave, Now());
			FightClubData fee = new FightClubData();
			fee.SetBattleChances(pSave.RacingNum);
			if (fee.CanBuyBattleChances > 0 && PayGems(pConnection, pSave, fee.BuyBattleChancesFee))
			{
				pSave.RacingNum = RacingTriesPerDay;
			}
			else
			{
				Refuse(pSave, "arena tries");
			}
			pConnection.Send(BuildRacingTries(pSave));
		}
	}
}
