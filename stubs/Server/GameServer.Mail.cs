// Stand-in for the game's game server: goods mail claims (1107 → 1108 + 1006), achievements (progress computed
// from the player's state, 1900 → 1901, 1902 → 1904 + 1006) and the daily login reward (1913 on login, 1912 → 1913 + 1006),
// with rewards from the client's data tables (Achievements.xml, DailyLogin.xml).
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>Achievement counters (the data's SkillID).</summary>
		public const int CounterGoldLooted = 1, CounterHeroesHired = 2, CounterBattlesWon = 3;
		/// <summary>MSG_RESP_CLAIMEMAILGOODS.ErrorCode: 0 claimed, 1 no such mail.</summary>
		private const int ClaimOk = 0, ClaimUnknown = 1;

		private void RegisterMailAndAchievements()
		{
			RegisterPlayerRequest<MSG_REQUEST_CLAIMEMAILGOODS>(OnClaimMailGoods);
			RegisterPlayerRequest<MSG_REQUEST_GAINACHIEVEMENTAWARD>(OnGainAchievementAward);
			RegisterPlayerRequest<MSG_REQUEST_GAINDAILYAWARD>(OnGainDailyAward);
		}

		/// <summary>Puts a goods mail in a player's box (battle rewards, gang gifts ...).</summary>
		public GiftMail AddGiftMail(PlayerSave pSave, string pContent, int pType, int pGold, int pGems, int pHonor, int pShards, int pMana)
		{
			GiftMail mail = new GiftMail();
			mail.AutoId = pSave.NextMailId++;
			mail.Type = pType;
			mail.DateTime = Now();
			mail.Content = pContent;
			mail.Money = pGold;
			mail.Credit = pGems;
			mail.HonorPoint = pHonor;
			mail.HeroChip = pShards;
			mail.Crystal = pMana;
			pSave.GiftMails.Add(mail);
			return mail;
		}

		private void OnClaimMailGoods(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CLAIMEMAILGOODS pRequest)
		{
			MSG_RESP_CLAIMEMAILGOODS answer = MsgFactory.Create<MSG_RESP_CLAIMEMAILGOODS>();
			answer.AutoId = pRequest.AutoId;
			GiftMail mail = pSave.GiftMails.Find(m => m.AutoId == pRequest.AutoId);
			if (mail == null)
			{
				answer.ErrorCode = ClaimUnknown;
				pConnection.Send(answer);
				return;
			}
			pSave.GiftMails.Remove(mail);
			AddMoney(pConnection, pSave, MoneyGold, mail.Money);
			AddMoney(pConnection, pSave, MoneyGems, mail.Credit);
			AddMoney(pConnection, pSave, MoneyHonor, mail.HonorPoint);
			AddMoney(pConnection, pSave, MoneyShards, mail.HeroChip);
			AddMoney(pConnection, pSave, MoneyMana, mail.Crystal);
			answer.ErrorCode = ClaimOk;
			pConnection.Send(answer);
		}

		/// <summary>Adds to one of the player's achievement counters and pushes the progress it changed.</summary>
		public void AddCounter(long pUserId, int pCounter, long pAmount)
		{
			SocialState state = SocialOf(pUserId);
			lock (state)
			{
				long value;
				state.Counters.TryGetValue(pCounter, out value);
				state.Counters[pCounter] = value + pAmount;
			}
			PlayerSave save = players.Find(pUserId);
			if (save != null)
			{
				lock (save)
				{
					PushProgress(save);
				}
			}
		}

		/// <summary>
		/// Brings the achievements up to date and sends 1904 for each one whose progress, level or flags changed
		/// (AchievementManager and GiftBoxManager listen to it).
		/// </summary>
		public void PushProgress(PlayerSave pSave)
		{
			Func<AchievementState, (int, int, int, int)> progress = pTask => (pTask.Num, pTask.LevelId, pTask.CompleteFlag, pTask.GainFlag);
			Dictionary<int, (int, int, int, int)> before = pSave.Achievements.ToDictionary(pTask => pTask.TaskId, progress);
			RefreshAchievements(pSave);
			foreach (AchievementState task in pSave.Achievements)
			{
				(int, int, int, int) was;
				if (!before.TryGetValue(task.TaskId, out was) || was != progress(task))
				{
					SendToUser(pSave.UserId, BuildAchievementUpdate(task));
				}
			}
		}

		private static MSG_RESP_UPDATEACHIEVEMENT BuildAchievementUpdate(AchievementState pTask)
		{
			MSG_RESP_UPDATEACHIEVEMENT message = MsgFactory.Create<MSG_RESP_UPDATEACHIEVEMENT>();
			message.Data.TaskId = pTask.TaskId;
			message.Data.Num = (uint)pTask.Num;
			message.Data.LevelId = (byte)pTask.LevelId;
			message.Data.CompleteFlag = (byte)pTask.CompleteFlag;
			message.Data.GainFlag = (byte)pTask.GainFlag;
			return message;
		}

		/// <summary>Progress toward one achievement: the building's level for building tasks, the counter for value tasks.</summary>
		private long Progress(PlayerSave pSave, BaseAchievementData pData, int pLevel)
		{
			AchievementDataBag bag = SharedGameData().AchievementData;
			if (pData.Type == BaseAchievementData.AchievementType.BUILDING)
			{
				return HighestLevel(pSave, bag.GetBuildingAchievementLevelData(pData, pLevel).BuildId);
			}
			int skill = bag.GetValueAchievementLevelData(pData, pLevel).SkillId;
			if (skill == CounterHeroesHired)
			{
				return Math.Max(pSave.Heroes.Count, CounterOf(pSave.UserId, skill));
			}
			return CounterOf(pSave.UserId, skill);
		}

		private long CounterOf(long pUserId, int pCounter)
		{
			SocialState state = SocialOf(pUserId);
			lock (state)
			{
				long value;
				state.Counters.TryGetValue(pCounter, out value);
				return value;
			}
		}

		private static int Goal(BaseAchievementData pData, int pLevel)
		{
			AchievementDataBag bag = SharedGameData().AchievementData;
			return pData.Type == BaseAchievementData.AchievementType.BUILDING
				? bag.GetBuildingAchievementLevelData(pData, pLevel).BuildLevel
				: bag.GetValueAchievementLevelData(pData, pLevel).AchievedValue;
		}

		private static int LevelCount(BaseAchievementData pData)
		{
			AchievementDataBag bag = SharedGameData().AchievementData;
			return pData.Type == BaseAchievementData.AchievementType.BUILDING
				? bag.GetBuildingAchievementLevelDataList(pData).Count
				: bag.GetValueAchievementLevelDataList(pData).Count;
		}

		/// <summary>
		/// Brings every achievement of the data up to date: the current level (1-based), its progress, complete
		/// when the goal is reached, gained once the last level's reward was taken.
		/// </summary>
		public void RefreshAchievements(PlayerSave pSave)
		{
			foreach (KeyValuePair<int, BaseAchievementData> entry in SharedGameData().AchievementData.GetAchievementDataMap())
			{
				if (LevelCount(entry.Value) == 0)
				{
					continue;
				}
				AchievementState task = pSave.Achievements.Find(a => a.TaskId == entry.Key);
				if (task == null)
				{
					task = new AchievementState();
					task.TaskId = entry.Key;
					task.LevelId = 1;
					pSave.Achievements.Add(task);
				}
				long progress = Progress(pSave, entry.Value, task.LevelId);
				task.Num = (int)Math.Min(int.MaxValue, progress);
				task.CompleteFlag = progress >= Goal(entry.Value, task.LevelId) ? 1 : 0;
			}
		}

		/// <summary>
		/// 1902: takes the reward of a completed level (RewardCash → gems, RewardHonor, RewardShard), moves to the
		/// next level, and answers 1904 with the task and 1006 with the new total.
		/// </summary>
		private void OnGainAchievementAward(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_GAINACHIEVEMENTAWARD pRequest)
		{
			RefreshAchievements(pSave);
			AchievementState task = pSave.Achievements.Find(a => a.TaskId == pRequest.TaskId);
			if (task == null)
			{
				return;
			}
			BaseAchievementData data = SharedGameData().AchievementData.GetAchievementData(task.TaskId);
			if (task.CompleteFlag == 1 && task.GainFlag == 0)
			{
				GeneralAchievementLevelData level = data.Type == BaseAchievementData.AchievementType.BUILDING
					? (GeneralAchievementLevelData)SharedGameData().AchievementData.GetBuildingAchievementLevelData(data, task.LevelId)
					: SharedGameData().AchievementData.GetValueAchievementLevelData(data, task.LevelId);
				switch (level.Reward.Currency)
				{
					case AchievementReward.CurrencyType.Cash: AddMoney(pConnection, pSave, MoneyGems, level.Reward.Amount); break;
					case AchievementReward.CurrencyType.Honor: AddMoney(pConnection, pSave, MoneyHonor, level.Reward.Amount); break;
					case AchievementReward.CurrencyType.Shard: AddMoney(pConnection, pSave, MoneyShards, level.Reward.Amount); break;
				}
				if (task.LevelId < LevelCount(data))
				{
					task.LevelId++;
					long progress = Progress(pSave, data, task.LevelId);
					task.Num = (int)Math.Min(int.MaxValue, progress);
					task.CompleteFlag = progress >= Goal(data, task.LevelId) ? 1 : 0;
				}
				else
				{
					task.GainFlag = 1;
				}
			}
			pConnection.Send(BuildAchievementUpdate(task));
		}

		/// <summary>
		/// 1913 on login: the days claimed in a row before today (0 when the streak broke or the table ran out) and
		/// LoginGainAward 0 while today's reward waits, else today's streak and 1.
		/// </summary>
		public MSG_RESP_GAINDAILYAWARD BuildDailyLogin(PlayerSave pSave)
		{
			SocialState state = SocialOf(pSave.UserId);
			long today = Now() / 86400;
			MSG_RESP_GAINDAILYAWARD message = MsgFactory.Create<MSG_RESP_GAINDAILYAWARD>();
			bool taken = state.LastLoginClaimDay == today;
			bool going = state.LastLoginClaimDay == today - 1 && state.LoginDays < SharedGameData().DailyLoginData.GetDataList().Count;
			message.ContinueLoginDay = (byte)(taken || going ? state.LoginDays : 0);
			message.LoginGainAward = (byte)(taken ? 1 : 0);
			return message;
		}

		/// <summary>
		/// 1912: once a day; consecutive days count up (a missed day starts again at 1, past the table's end it
		/// wraps). The day's DailyLogin.xml row pays gold, mana (Juice), honor (StreetCredit), gems (Cash) and
		/// shards (BossShard). 1913 carries the days and LoginGainAward 1 (taken today).
		/// </summary>
		private void OnGainDailyAward(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_GAINDAILYAWARD pRequest)
		{
			SocialState state = SocialOf(pSave.UserId);
			long today = Now() / 86400;
			MSG_RESP_GAINDAILYAWARD answer = MsgFactory.Create<MSG_RESP_GAINDAILYAWARD>();
			if (state.LastLoginClaimDay != today)
			{
				List<DailyLoginData> days = SharedGameData().DailyLoginData.GetDataList();
				state.LoginDays = state.LastLoginClaimDay == today - 1 ? state.LoginDays + 1 : 1;
				if (days.Count > 0 && state.LoginDays > days.Count)
				{
					state.LoginDays = 1;
				}
				state.LastLoginClaimDay = today;
				DailyLoginData reward = days.Find(d => d.ID == state.LoginDays);
				if (reward != null)
				{
					AddMoney(pConnection, pSave, MoneyGold, reward.Gold);
					AddMoney(pConnection, pSave, MoneyMana, reward.Juice);
					AddMoney(pConnection, pSave, MoneyHonor, reward.StreetCredit);
					AddMoney(pConnection, pSave, MoneyGems, reward.Cash);
					AddMoney(pConnection, pSave, MoneyShards, reward.BossShard);
					answer.HeroId = reward.HeroID;
				}
			}
			answer.ContinueLoginDay = (byte)state.LoginDays;
			answer.LoginGainAward = 1;
			pConnection.Send(answer);
		}
	}
}
