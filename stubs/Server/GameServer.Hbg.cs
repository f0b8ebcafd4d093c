// Stand-in for the game's game server: HBG ("Here Be Gangsters"). Turf Tactics: 1830 → 1831 tries, 1832 wave
// soldiers, 1833 wave heroes (start: RequestType 2), the wave's 1019 → 1834 status, 1835 → 1836 reward card;
// Big Bad Bosses: 1850 → 1851 tries and level, 1852 boss heroes (start: type 1), 1019 → 1853, 1854 → 1855;
// 1838 → 1839 wave ranking, 1841 → 1842 best records. Tiers come from DefensiveBattle.xml / HeroInvade.xml,
// the waves are computed from the wave id and the soldier and hero tables.
using System;
using System.Collections.Generic;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>A wave lasts at most this long on the client (HBGBattleManager's battle timer).</summary>
		private const int HbgWaveSeconds = 180;
		/// <summary>1836/1855 reward ids as HBGBattleManager.AddReward reads them.</summary>
		private const ushort HbgRewardCash = 0, HbgRewardJuice = 1, HbgRewardGems = 3;
		private const int HbgRankSize = 10;

		/// <summary>What a player has done in HBG.</summary>
		public sealed class HbgProgress
		{
			public readonly ModeTries TurfTries = new ModeTries();
			public readonly ModeTries BossTries = new ModeTries();
			/// <summary>Highest wave id survived (1842 MonsterAttackID; the client derives the open tier from it).</summary>
			public int TopWave;
			/// <summary>Best seconds per (tier, wave): key tier * 1000 + wave id.</summary>
			public readonly Dictionary<int, uint> BestTimes = new Dictionary<int, uint>();
			/// <summary>Highest boss level beaten.</summary>
			public int BossLevel;
			/// <summary>The run in progress; null when none.</summary>
			public HbgRun Run;
		}

		/// <summary>One HBG run: a tier's waves or one boss fight.</summary>
		public sealed class HbgRun
		{
			public int Mode;
			public int Tier;
			public int Wave;
			public int EndWave;
			public int SoldiersSent;
			public int HeroesSent;
			public long WaveStart;
			public readonly List<uint> WaveTimes = new List<uint>();
			/// <summary>Reward of the last survived wave, paid when the client opens the card.</summary>
			public bool RewardPending;
		}

		private readonly Dictionary<long, HbgProgress> hbgProgress = new Dictionary<long, HbgProgress>();

		private void RegisterHbg()
		{
			RegisterPlayerRequest<MSG_REQUEST_MONSTER_ATTACK_INFO>(OnMonsterAttackInfo);
			RegisterPlayerRequest<MSG_REQUEST_MONSTER_ATTACK_REWARD>(OnMonsterAttackReward);
			RegisterPlayerRequest<MSG_REQUEST_BIG_BAD_BOSS_FIGHT>(OnBigBadBossFight);
			RegisterPlayerRequest<MSG_REQUEST_BIG_BAD_BOSS_REWARD>(OnBigBadBossReward);
			RegisterPlayerRequest<MSG_REQUEST_MONSTER_ATTACK_RANK>(OnMonsterAttackRank);
			RegisterPlayerRequest<MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD>(OnMonsterAttackBestRecord);
		}

		private static DefensiveBattleDataBag Waves
		{
			get { return SharedGameData().DefensiveBattleData; }
		}

		private static HeroInvadeDataBag Bosses
		{
			get { return SharedGameData().HeroInvadeData; }
		}

		public HbgProgress HbgOf(long pUserId)
		{
			lock (hbgProgress)
			{
				HbgProgress progress;
				if (!hbgProgress.TryGetValue(pUserId, out progress))
				{
					progress = new HbgProgress();
					hbgProgress[pUserId] = progress;
				}
				long now = Now();
				progress.TurfTries.Refresh(now, Waves.CD);
				progress.BossTries.Refresh(now, Bosses.CD);
				return progress;
			}
		}

		/// <summary>The tier a wave belongs to, the first tier whose BeginID..EndID holds it (0 when none).</summary>
		public static int TierOfWave(int pWave)
		{
			foreach (DefensiveBattleDataItem tier in Waves.GetTierDatas())
			{
				if (pWave >= tier.BeginID && pWave <= tier.EndID)
				{
					return tier.Level;
				}
			}
			return 0;
		}

		/// <summary>Heroes of the hero table in id order (the gangsters' bosses are drawn from them).</summary>
		private static List<HeroData> BossCandidates()
		{
			List<HeroData> heroes = new List<HeroData>(Heroes.GetHeroData());
			heroes.Sort((a, b) => a.Id.CompareTo(b.Id));
			return heroes;
		}

		/// <summary>
		/// A wave's attackers from its id: soldier type (wave-1) mod the soldier table, 4 + 2 × wave of them at
		/// level 1 + (wave-1)/4 (capped by the table); from wave 3 a second type, wave of them; and one gang boss
		/// hero of level = wave (capped by its MaxLvl).
		/// </summary>
		public static void BuildWave(int pWave, MSG_RESP_MONSTER_ATTACK_SOLDIER pSoldiers, MSG_RESP_MONSTER_ATTACK_HERO pHeroes)
		{
			JALVEDOR.ZenriTia.Data.SoldierData[] table = Soldiers.SoldierData;
			int types = pWave >= 3 ? 2 : 1;
			for (int t = 0; t < types && table.Length > 0; t++)
			{
				JALVEDOR.ZenriTia.Data.SoldierData soldier = table[(pWave - 1 + t) % table.Length];
				int maxLevel = soldier.LevelData != null && soldier.LevelData.Length > 0 ? soldier.LevelData.Length : 1;
				int s = pSoldiers.DataLen++;
				pSoldiers.Data[s].SoldierID = (byte)soldier.Id;
				pSoldiers.Data[s].Level = (byte)Math.Min(maxLevel, 1 + (pWave - 1) / 4);
				pSoldiers.Data[s].Num = (ushort)(t == 0 ? 4 + 2 * pWave : pWave);
			}
			pSoldiers.MsgNum = 1;
			List<HeroData> heroes = BossCandidates();
			if (heroes.Count > 0)
			{
				HeroData boss = heroes[(pWave - 1) % heroes.Count];
				pHeroes.Data[0].HeroID = (ushort)boss.Id;
				pHeroes.Data[0].Level = (byte)Math.Max(1, Math.Min(boss.MaxLvl > 0 ? boss.MaxLvl : pWave, pWave));
				pHeroes.Data[0].SkillLvl = (byte)(1 + pWave / 5);
				pHeroes.Data[0].HeroIndexId = 1;
				pHeroes.DataLen = 1;
			}
		}

		/// <summary>
		/// 1830: RequestType 0 opens a run at a tier's first wave (the tier must be open and a try left),
		/// 1 asks for the run's next wave, both answered 1831 + 1832 + 1833; 2 starts the wave (the first wave
		/// uses the try).
		/// </summary>
		private void OnMonsterAttackInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_MONSTER_ATTACK_INFO pRequest)
		{
			HbgProgress progress = HbgOf(pSave.UserId);
			long now = Now();
			int wave = pRequest.MonsterAttackID;
			if (pRequest.RequestType == 2)
			{
				HbgRun run = progress.Run;
				if (run == null || run.Mode != BattleInProgress.ModeMonsterAttack || run.Wave != wave)
				{
					Refuse(pSave, "start of wave " + wave);
					return;
				}
				if (run.WaveTimes.Count == 0)
				{
					progress.TurfTries.Use(now);
				}
				run.WaveStart = now;
				BattleInProgress battle = new BattleInProgress();
				battle.Mode = BattleInProgress.ModeMonsterAttack;
				SocialOf(pSave.UserId).Battle = battle;
				return;
			}
			if (pRequest.RequestType == 0)
			{
				int tier = TierOfWave(wave);
				DefensiveBattleDataItem tierData = tier > 0 ? Waves.GetTierData(tier) : null;
				if (tierData == null || wave != tierData.BeginID || tier > Waves.GetTopEnterTierLevel(progress.TopWave)
					|| progress.TurfTries.Used >= Waves.DungenNum)
				{
					Refuse(pSave, "HBG wave " + wave);
					pConnection.Send(BuildMonsterAttackInfo(progress, wave, pRequest.MonsterAttackType));
					return;
				}
				HbgRun run = new HbgRun();
				run.Mode = BattleInProgress.ModeMonsterAttack;
				run.Tier = tier;
				run.Wave = wave;
				run.EndWave = tierData.EndID;
				progress.Run = run;
			}
			else if (progress.Run == null || progress.Run.Mode != BattleInProgress.ModeMonsterAttack || progress.Run.Wave != wave)
			{
				Refuse(pSave, "HBG next wave " + wave);
				return;
			}
			MSG_RESP_MONSTER_ATTACK_SOLDIER soldiers = MsgFactory.Create<MSG_RESP_MONSTER_ATTACK_SOLDIER>();
			MSG_RESP_MONSTER_ATTACK_HERO heroes = MsgFactory.Create<MSG_RESP_MONSTER_ATTACK_HERO>();
			BuildWave(wave, soldiers, heroes);
			progress.Run.SoldiersSent = 0;
			for (int i = 0; i < soldiers.DataLen; i++)
			{
				progress.Run.SoldiersSent += soldiers.Data[i].Num;
			}
			progress.Run.HeroesSent = heroes.DataLen;
			pConnection.Send(BuildMonsterAttackInfo(progress, wave, pRequest.MonsterAttackType));
			pConnection.Send(soldiers);
			pConnection.Send(heroes);
		}

		/// <summary>1831: tries used (the client subtracts them from DungenNum) and the seconds until they come back.</summary>
		private static MSG_RESP_MONSTER_ATTACK_INFO BuildMonsterAttackInfo(HbgProgress pProgress, int pWave, byte pType)
		{
			MSG_RESP_MONSTER_ATTACK_INFO info = MsgFactory.Create<MSG_RESP_MONSTER_ATTACK_INFO>();
			info.MonsterAttackRefreshTime = (uint)pProgress.TurfTries.SecondsLeft(Now(), Waves.CD);
			info.MonsterAttackNum = (ushort)pProgress.TurfTries.Used;
			info.MonsterAttackID = (ushort)pWave;
			info.MonsterAttackType = pType;
			return info;
		}

		/// <summary>
		/// 1850: type 0 opens a boss fight at an open level (the level after the highest beaten, or lower) with a
		/// try left: 1851 + 1852; type 1 starts it and uses the try. Level L brings min(L, 3) bosses of the hero
		/// table at level 5 × L (capped by their MaxLvl).
		/// </summary>
		private void OnBigBadBossFight(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_BIG_BAD_BOSS_FIGHT pRequest)
		{
			HbgProgress progress = HbgOf(pSave.UserId);
			long now = Now();
			int level = pRequest.BigBadBossLevel;
			if (pRequest.BigBadBossType == 1)
			{
				HbgRun run = progress.Run;
				if (run == null || run.Mode != BattleInProgress.ModeBigBadBoss || run.Wave != level)
				{
					Refuse(pSave, "start of boss " + level);
					return;
				}
				progress.BossTries.Use(now);
				run.WaveStart = now;
				BattleInProgress battle = new BattleInProgress();
				battle.Mode = BattleInProgress.ModeBigBadBoss;
				SocialOf(pSave.UserId).Battle = battle;
				return;
			}
			if (Bosses.GetTierData(level) == null || level > Bosses.GetTopEnterTierLevel(progress.BossLevel)
				|| progress.BossTries.Used >= Bosses.DungenNum)
			{
				Refuse(pSave, "boss level " + level);
				pConnection.Send(BuildBossInfo(progress));
				return;
			}
			HbgRun boss = new HbgRun();
			boss.Mode = BattleInProgress.ModeBigBadBoss;
			boss.Tier = level;
			boss.Wave = level;
			boss.EndWave = level;
			progress.Run = boss;

			MSG_RESP_BIG_BAD_BOSS_HERO heroes = MsgFactory.Create<MSG_RESP_BIG_BAD_BOSS_HERO>();
			List<HeroData> candidates = BossCandidates();
			int count = Math.Min(Math.Min(level, 3), candidates.Count);
			for (int i = 0; i < count; i++)
			{
				HeroData hero = candidates[(level - 1 + i) % candidates.Count];
				heroes.Data[i].HeroID = (ushort)hero.Id;
				heroes.Data[i].Level = (byte)Math.Max(1, Math.Min(hero.MaxLvl > 0 ? hero.MaxLvl : 5 * level, 5 * level));
				heroes.Data[i].SkillLvl = (byte)level;
				heroes.Data[i].HeroIndexId = (byte)(i + 1);
			}
			heroes.DataLen = (byte)count;
			boss.HeroesSent = count;
			pConnection.Send(BuildBossInfo(progress));
			pConnection.Send(heroes);
		}

		/// <summary>1851: the highest boss level beaten, tries used and the seconds until they come back.</summary>
		private static MSG_RESP_BIG_BAD_BOSS_INFO BuildBossInfo(HbgProgress pProgress)
		{
			MSG_RESP_BIG_BAD_BOSS_INFO info = MsgFactory.Create<MSG_RESP_BIG_BAD_BOSS_INFO>();
			info.BigBadBossLevel = (ushort)pProgress.BossLevel;
			info.BigBadBossNum = (ushort)pProgress.BossTries.Used;
			info.BigBadBossRefreshTime = (uint)pProgress.BossTries.SecondsLeft(Now(), Bosses.CD);
			return info;
		}

		/// <summary>
		/// 1019 of an HBG wave or boss: survived when every attacker sent was reported killed (2001), in the
		/// seconds since the start. Turf Tactics answers 1834 (a survived last wave completes the tier and keeps
		/// its wave times when their sum beats the stored one), bosses 1853 (a won level is recorded).
		/// </summary>
		private void FinishHbgWave(MessageConnection pConnection, PlayerSave pSave, BattleInProgress pBattle)
		{
			SocialOf(pSave.UserId).Battle = null;
			HbgProgress progress = HbgOf(pSave.UserId);
			HbgRun run = progress.Run;
			if (run == null || run.Mode != pBattle.Mode)
			{
				return;
			}
			int killed = pBattle.DefenderHeroesLost.Count;
			foreach (int soldiers in pBattle.DefenderSoldiersLost.Values)
			{
				killed += soldiers;
			}
			bool survived = killed >= run.SoldiersSent + run.HeroesSent;
			uint seconds = (uint)Math.Max(1L, Math.Min(HbgWaveSeconds, Now() - run.WaveStart));
			run.RewardPending = survived;
			if (run.Mode == BattleInProgress.ModeBigBadBoss)
			{
				if (survived)
				{
					progress.BossLevel = Math.Max(progress.BossLevel, run.Wave);
					AddCounter(pSave.UserId, CounterBattlesWon, 1);
				}
				MSG_RESP_BIG_BAD_BOSS_STATUS status = MsgFactory.Create<MSG_RESP_BIG_BAD_BOSS_STATUS>();
				status.BigBadBossLevel = (ushort)run.Wave;
				status.BigBadBossStatus = (byte)(survived ? 1 : 0);
				status.BigBadBossReward = (byte)(survived ? 1 : 0);
				status.BigBadBossBattleTime = seconds;
				pConnection.Send(status);
				return;
			}
			int wave = run.Wave;
			if (survived)
			{
				run.WaveTimes.Add(seconds);
				progress.TopWave = Math.Max(progress.TopWave, wave);
				run.Wave++;
				if (wave >= run.EndWave)
				{
					KeepTierTimes(progress, run);
				}
			}
			MSG_RESP_MONSTER_ATTACK_STATUS answer = MsgFactory.Create<MSG_RESP_MONSTER_ATTACK_STATUS>();
			answer.MonsterAttackID = (ushort)wave;
			answer.Status = (byte)(survived ? 1 : 0);
			answer.Reward = (byte)(survived ? 1 : 0);
			answer.BattleTime = seconds;
			pConnection.Send(answer);
		}

		/// <summary>A completed tier keeps its wave times when their sum beats the tier's stored sum (or none is stored).</summary>
		private static void KeepTierTimes(HbgProgress pProgress, HbgRun pRun)
		{
			DefensiveBattleDataItem tier = Waves.GetTierData(pRun.Tier);
			uint stored = 0, now = 0;
			bool complete = true;
			for (int wave = tier.BeginID; wave <= tier.EndID; wave++)
			{
				uint best;
				complete &= pProgress.BestTimes.TryGetValue(pRun.Tier * 1000 + wave, out best);
				stored += best;
			}
			foreach (uint time in pRun.WaveTimes)
			{
				now += time;
			}
			if (complete && stored <= now)
			{
				return;
			}
			for (int i = 0; i < pRun.WaveTimes.Count; i++)
			{
				pProgress.BestTimes[pRun.Tier * 1000 + tier.BeginID + i] = pRun.WaveTimes[i];
			}
		}

		/// <summary>1835: the card of a survived wave pays cash (gold) and juice (mana), 100 and 50 × wave × tier; 1836 + 1006.</summary>
		private void OnMonsterAttackReward(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_MONSTER_ATTACK_REWARD pRequest)
		{
			HbgRun run = HbgOf(pSave.UserId).Run;
			if (run == null || run.Mode != BattleInProgress.ModeMonsterAttack || !run.RewardPending)
			{
				Refuse(pSave, "HBG wave reward");
				return;
			}
			run.RewardPending = false;
			int wave = run.Wave - 1;
			int gold = 100 * wave * run.Tier;
			int mana = 50 * wave * run.Tier;
			AddMoney(pConnection, pSave, MoneyGold, gold);
			AddMoney(pConnection, pSave, MoneyMana, mana);
			MSG_RESP_MONSTER_ATTACK_REWARD answer = MsgFactory.Create<MSG_RESP_MONSTER_ATTACK_REWARD>();
			answer.MonsterAttackID = (ushort)wave;
			answer.ID = HbgRewardCash;
			answer.Num = (uint)gold;
			answer.ID2 = HbgRewardJuice;
			answer.Num2 = (uint)mana;
			answer.CardID = pRequest.CardID;
			pConnection.Send(answer);
		}

		/// <summary>1854: a beaten boss level pays 5 × level gems; 1855 + 1006.</summary>
		private void OnBigBadBossReward(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_BIG_BAD_BOSS_REWARD pRequest)
		{
			HbgProgress progress = HbgOf(pSave.UserId);
			HbgRun run = progress.Run;
			if (run == null || run.Mode != BattleInProgress.ModeBigBadBoss || !run.RewardPending)
			{
				Refuse(pSave, "boss reward");
				return;
			}
			run.RewardPending = false;
			progress.Run = null;
			int gems = 5 * run.Wave;
			AddMoney(pConnection, pSave, MoneyGems, gems);
			MSG_RESP_BIG_BAD_BOSS_REWARD answer = MsgFactory.Create<MSG_RESP_BIG_BAD_BOSS_REWARD>();
			answer.BigBadBossLevelv = (ushort)run.Wave;
			answer.PrizesID = HbgRewardGems;
			answer.PrizesNum = (uint)gems;
			answer.CardID = pRequest.CardID;
			pConnection.Send(answer);
		}

		/// <summary>A player's best seconds of one wave over every tier that holds it (0 when none).</summary>
		private uint BestWaveTime(long pUserId, int pWave)
		{
			HbgProgress progress = HbgOf(pUserId);
			uint best = 0;
			foreach (KeyValuePair<int, uint> time in progress.BestTimes)
			{
				if (time.Key % 1000 == pWave && (best == 0 || time.Value < best))
				{
					best = time.Value;
				}
			}
			return best;
		}

		/// <summary>1838: the ten fastest players on a wave (RequestType 1 everyone, 0 the player and friends); 1839.</summary>
		private void OnMonsterAttackRank(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_MONSTER_ATTACK_RANK pRequest)
		{
			List<long> field = new List<long>();
			if (pRequest.RequestType == 0)
			{
				field.Add(pSave.UserId);
				field.AddRange(pSave.Friends);
			}
			else
			{
				players.All().ForEach(p => field.Add(p.UserId));
			}
			List<KeyValuePair<long, uint>> times = new List<KeyValuePair<long, uint>>();
			foreach (long userId in field)
			{
				uint best = BestWaveTime(userId, pRequest.MonsterAttackID);
				if (best > 0)
				{
					times.Add(new KeyValuePair<long, uint>(userId, best));
				}
			}
			times.Sort((a, b) => a.Value != b.Value ? a.Value.CompareTo(b.Value) : a.Key.CompareTo(b.Key));
			MSG_RESP_MONSTER_ATTACK_RANK answer = MsgFactory.Create<MSG_RESP_MONSTER_ATTACK_RANK>();
			answer.UserId = pSave.UserId;
			answer.MonsterAttackID = pRequest.MonsterAttackID;
			answer.RankType = pRequest.RequestType;
			answer.Data = new MSG_RESP_MONSTER_ATTACK_RANK_TEMP[HbgRankSize];
			int count = Math.Min(HbgRankSize, times.Count);
			for (int i = 0; i < HbgRankSize; i++)
			{
				answer.Data[i].Name = new byte[32];
				if (i < count)
				{
					answer.Data[i].UserId = times[i].Key;
					answer.Data[i].Value = times[i].Value;
					WireText.Write(answer.Data[i].Name, NameOf(times[i].Key));
				}
			}
			answer.DataLen = (byte)count;
			pConnection.Send(answer);
		}

		/// <summary>1841: the best seconds of every wave in tier order (as HBGManager indexes them) and the top wave; 1842.</summary>
		private void OnMonsterAttackBestRecord(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_MONSTER_ATTACK_BEST_RECORD pRequest)
		{
			long userId = pRequest.UserId > 0 ? pRequest.UserId : pSave.UserId;
			HbgProgress progress = HbgOf(userId);
			MSG_RESP_MONSTER_ATTACK_BEST_RECORD answer = MsgFactory.Create<MSG_RESP_MONSTER_ATTACK_BEST_RECORD>();
			answer.UserId = userId;
			answer.MonsterAttackID = (ushort)progress.TopWave;
			answer.Data = new MSG_RESP_MONSTER_ATTACK_BEST_RECORD_TEMP[100];
			int count = 0;
			foreach (DefensiveBattleDataItem tier in Waves.GetTierDatas())
			{
				for (int wave = tier.BeginID; wave <= tier.EndID && count < answer.Data.Length; wave++)
				{
					uint best;
					progress.BestTimes.TryGetValue(tier.Level * 1000 + wave, out best);
					answer.Data[count++].BestRecord = best;
				}
			}
			answer.DataLen = (byte)count;
			pConnection.Send(answer);
		}

		/// <summary>507's HBG fields: top wave, tries used and the Unix second their cooldown began, boss level.</summary>
		private void FillHbgRoleInfo(PlayerSave pSave, MSG_DBSERVER_ROLEINFO pMessage)
		{
			HbgProgress progress = HbgOf(pSave.UserId);
			pMessage.MonsterAttackID = (ushort)progress.TopWave;
			pMessage.MonsterAttackNum = (byte)progress.TurfTries.Used;
			pMessage.MonsterAttackRefreshTime = progress.TurfTries.Used > 0 ? (uint)progress.TurfTries.Since : 0;
			pMessage.BigBadBossLevel = (ushort)progress.BossLevel;
			pMessage.BigBadBossNum = (byte)progress.BossTries.Used;
			pMessage.BigBadBossRefreshTime = progress.BossTries.Used > 0 ? (uint)progress.BossTries.Since : 0;
		}
	}
}
