// Stand-in for the game's game server: the base pushes after the player-info request (1005) and the other
// start-up answers, each built from the player's save.
using System;
using System.Collections.Generic;
using System.Text;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		private const int BuildingsPerMessage = 60;
		private const int SoldierTypesPerMessage = 100;
		private const int HeroesPerMessage = 60;

		/// <summary>
		/// The pushes the client waits for after 1005, in the order its handlers need: buildings first (the army
		/// camps must exist before their soldiers), camps, training queues, soldier levels (which lets the base
		/// finish loading), role info, then heroes, magic, achievements, the daily login streak, friends and guild.
		/// </summary>
		public void SendBase(MessageConnection pConnection, PlayerSave pSave)
		{
			foreach (MSG_RESP_BUILDINFO buildings in BuildBuildingInfo(pSave))
			{
				pConnection.Send(buildings);
			}
			foreach (BuildingState camp in pSave.BuildingsOfType(StartingBase.ArmyCamp))
			{
				pConnection.Send(BuildSoldierInfo(pSave, camp));
			}
			foreach (BuildingState camp in pSave.BuildingsOfType(StartingBase.ArmyCamp))
			{
				pConnection.Send(BuildTrainingInfo(pSave, camp));
			}
			pConnection.Send(BuildSoldierLevels(pSave));
			pConnection.Send(BuildRoleInfo(pSave));
			SendModesOnLogin(pConnection, pSave);
			foreach (MSG_RESP_HEROINFO heroes in BuildHeroInfo(pSave))
			{
				pConnection.Send(heroes);
			}
			pConnection.Send(BuildMagicInfo(pSave));
			pConnection.Send(BuildAchievementInfo(pSave));
			pConnection.Send(BuildDailyLogin(pSave));
			pConnection.Send(BuildFriendList(pSave));
			pConnection.Send(BuildGangInfo(pSave));
		}

		/// <summary>1303, as many messages as 60-building packs need; the last one has EndFlag 1.</summary>
		public List<MSG_RESP_BUILDINFO> BuildBuildingInfo(PlayerSave pSave)
		{
			long now = Now();
			List<MSG_RESP_BUILDINFO> messages = new List<MSG_RESP_BUILDINFO>();
			int index = 0;
			do
			{
				MSG_RESP_BUILDINFO message = MsgFactory.Create<MSG_RESP_BUILDINFO>();
				message.UserId = pSave.UserId;
				int count = Math.Min(BuildingsPerMessage, pSave.Buildings.Count - index);
				for (int i = 0; i < count; i++)
				{
					BuildingState building = pSave.Buildings[index + i];
					message.Data[i].BuildingId = building.BuildingId;
					message.Data[i].LevelId = building.Level;
					message.Data[i].IndexId = building.IndexId;
					message.Data[i].SpareTime = PlayerSave.SecondsLeft(building.UpgradeEndTime, now);
					message.Data[i].Storage = IsVault(building) ? VaultStored(pSave, building) : building.Storage;
					message.Data[i].PosX = (ushort)building.PosX;
					message.Data[i].PosY = (ushort)building.PosY;
				}
				message.DataLen = (short)count;
				index += count;
				message.EndFlag = (short)(index >= pSave.Buildings.Count ? 1 : 0);
				messages.Add(message);
			}
			while (index < pSave.Buildings.Count);
			return messages;
		}

		private static bool IsVault(BuildingState pBuilding)
		{
			return pBuilding.BuildingId == StartingBase.GoldVault || pBuilding.BuildingId == StartingBase.ManaVault;
		}

		/// <summary>A vault's Storage: its share of the player's gold or mana, in proportion to its Resources_Stored.</summary>
		private static int VaultStored(PlayerSave pSave, BuildingState pVault)
		{
			StorageBuildingLevelData levelData = pVault.Level < 0 ? null : Buildings.GetBuildingLevelData(pVault.BuildingId, pVault.Level) as StorageBuildingLevelData;
			int capacity = VaultCapacity(pSave, pVault.BuildingId);
			long money = Money(pSave, pVault.BuildingId == StartingBase.GoldVault ? MoneyType.Gold : MoneyType.Mana);
			return levelData == null || capacity == 0 ? 0 : (int)(Math.Min(money, capacity) * levelData.StorageAmount / capacity);
		}

		/// <summary>1401 (Type 0): the finished soldiers of one army camp.</summary>
		public MSG_RESP_SOLDIERINFO BuildSoldierInfo(PlayerSave pSave, BuildingState pCamp)
		{
			MSG_RESP_SOLDIERINFO message = MsgFactory.Create<MSG_RESP_SOLDIERINFO>();
			message.BuildingIndexId = (ushort)pCamp.IndexId;
			message.Type = (sbyte)MSG_RESP_SOLDIERINFO.MessageType.Regular;
			message.EndPackFlag = (sbyte)MSG_RESP_SOLDIERINFO.PackingInfo.LastPack;
			message.UserId = pSave.UserId;
			List<SoldierCount> soldiers;
			int count = 0;
			if (pSave.CampSoldiers.TryGetValue(pCamp.IndexId, out soldiers))
			{
				foreach (SoldierCount soldier in soldiers)
				{
					if (soldier.Num <= 0 || count >= SoldierTypesPerMessage)
					{
						continue;
					}
					message.Data[count].Id = (ushort)soldier.SoldierId;
					message.Data[count].Num = (ushort)soldier.Num;
					count++;
				}
			}
			message.DataLen = count;
			return message;
		}

		/// <summary>1409: the training queue of one army camp; NeedTime is the seconds left of each entry.</summary>
		public MSG_RESP_BUILDSOLDIERINFO BuildTrainingInfo(PlayerSave pSave, BuildingState pCamp)
		{
			long now = Now();
			MSG_RESP_BUILDSOLDIERINFO message = MsgFactory.Create<MSG_RESP_BUILDSOLDIERINFO>();
			message.BuildingIndexId = pCamp.IndexId;
			List<TrainingEntry> queue;
			int count = 0;
			if (pSave.CampTraining.TryGetValue(pCamp.IndexId, out queue))
			{
				foreach (TrainingEntry entry in queue)
				{
					if (count >= message.Data.Length)
					{
						break;
					}
					message.Data[count].Id = entry.SoldierId;
					message.Data[count].Num = entry.Num;
					message.Data[count].NeedTime = PlayerSave.SecondsLeft(entry.EndTime, now);
					count++;
				}
			}
			message.DataLen = count;
			return message;
		}

		/// <summary>1410: soldier levels and the running soldier upgrade (id -1 when none).</summary>
		public MSG_RESP_SOLDIERLEVEL BuildSoldierLevels(PlayerSave pSave)
		{
			long now = Now();
			MSG_RESP_SOLDIERLEVEL message = MsgFactory.Create<MSG_RESP_SOLDIERLEVEL>();
			message.UserId = pSave.UserId;
			message.ObjUserId = pSave.UserId;
			bool upgrading = pSave.UpgradingSoldierId > 0 && pSave.SoldierUpgradeEndTime > now;
			message.UpgradeSoldierId = (short)(upgrading ? pSave.UpgradingSoldierId : -1);
			message.UpgradeEndTime = upgrading ? (uint)pSave.SoldierUpgradeEndTime : 0;
			message.NeedTime = upgrading ? (uint)PlayerSave.SecondsLeft(pSave.SoldierUpgradeEndTime, now) : 0;
			int count = 0;
			foreach (KeyValuePair<int, int> level in pSave.SoldierLevels)
			{
				if (count >= SoldierTypesPerMessage)
				{
					break;
				}
				message.Data[count].SoldierId = (ushort)level.Key;
				message.Data[count].Level = (byte)level.Value;
				count++;
			}
			message.DataLen = (ushort)count;
			return message;
		}

		/// <summary>507: name, currencies, workers, protection (seconds left) and the server time.</summary>
		public MSG_DBSERVER_ROLEINFO BuildRoleInfo(PlayerSave pSave)
		{
			long now = Now();
			MSG_DBSERVER_ROLEINFO message = MsgFactory.Create<MSG_DBSERVER_ROLEINFO>();
			message.UserId = pSave.UserId;
			message.ObjUserId = pSave.UserId;
			WireText.Write(message.Name, pSave.Name);
			message.Credit = pSave.Gems;
			message.Money = pSave.Gold;
			message.HonorPoint = pSave.Honor;
			message.Crystal = pSave.Mana;
			message.HeroChip = pSave.Shards;
			message.ConsortiaWealth = pSave.GuildWealth;
			message.BattlePower = pSave.Might;
			message.Exp = pSave.Exp;
			message.Level = pSave.Level;
			message.Head = pSave.Head;
			message.BuildingQueue = (byte)pSave.Workers;
			message.ProtectEndTime = (uint)PlayerSave.SecondsLeft(pSave.ProtectEndTime, now);
			message.BanFlag = (byte)(pSave.Banned ? 1 : 0);
			message.Guide = pSave.Guide;
			message.RacingNum = (byte)pSave.RacingNum;
			message.ChargeHeroNum = (byte)ExtraOf(pSave).BoughtHeroSlots;
			message.HonorHeroNum = ExtraOf(pSave).HonorHireDay == now / 86400 ? ExtraOf(pSave).HonorHires : 0;
			message.ServerTime = now;
			FillModeRoleInfo(pSave, message);
			FillGangFlagRoleInfo(pSave, message);
			return message;
		}

		/// <summary>1501 in packs of 60 heroes (at least one message, so an empty roster is reported too).</summary>
		public List<MSG_RESP_HEROINFO> BuildHeroInfo(PlayerSave pSave)
		{
			long now = Now();
			List<MSG_RESP_HEROINFO> messages = new List<MSG_RESP_HEROINFO>();
			int index = 0;
			short pack = 0;
			do
			{
				MSG_RESP_HEROINFO message = MsgFactory.Create<MSG_RESP_HEROINFO>();
				message.UserId = pSave.UserId;
				message.ObjUserId = pSave.UserId;
				int count = Math.Min(HeroesPerMessage, pSave.Heroes.Count - index);
				for (int i = 0; i < count; i++)
				{
					HeroState hero = pSave.Heroes[index + i];
					message.Data[i].HeroId = (ushort)hero.HeroId;
					message.Data[i].IndexId = hero.IndexId;
					message.Data[i].Exp = (uint)hero.Exp;
					message.Data[i].SkillExp = (uint)hero.SkillExp;
					message.Data[i].TalentId = (ushort)hero.TalentId;
					message.Data[i].DeathEndTime = (uint)PlayerSave.SecondsLeft(hero.DeathEndTime, now);
				}
				message.DataLen = (short)count;
				message.PackNum = pack++;
				index += count;
				messages.Add(message);
			}
			while (index < pSave.Heroes.Count);
			return messages;
		}

		/// <summary>1604: the levels of the spells open to the player, slots and the running upgrade (id -1 when none).</summary>
		public MSG_RESP_MAGICINFO BuildMagicInfo(PlayerSave pSave)
		{
			long now = Now();
			MSG_RESP_MAGICINFO message = MsgFactory.Create<MSG_RESP_MAGICINFO>();
			message.UserId = pSave.UserId;
			bool upgrading = pSave.UpgradingMagicId >= 0 && pSave.MagicUpgradeEndTime > now;
			message.UpgradeMagicId = upgrading ? pSave.UpgradingMagicId : -1;
			message.UpgradeEndTime = upgrading ? (uint)pSave.MagicUpgradeEndTime : 0;
			message.NeedTime = upgrading ? PlayerSave.SecondsLeft(pSave.MagicUpgradeEndTime, now) : 0;
			int slots = Math.Min(pSave.MagicSlots.Count, message.CompleteMagic.Length);
			for (int i = 0; i < slots; i++)
			{
				message.CompleteMagic[i] = pSave.MagicSlots[i];
			}
			message.CompleteMagicLen = slots;
			int count = 0;
			// Every spell the player has: upgraded ones, and those the Relic Hall opened at level 0.
			foreach (int magicId in Magic.GetAvaliableList(int.MaxValue))
			{
				int level = MagicLevel(pSave, Magic.GetMagicData(magicId));
				if (level < 0 || count >= message.Data.Length)
				{
					continue;
				}
				message.Data[count].MagicId = magicId;
				message.Data[count].LevelId = level;
				count++;
			}
			message.DataLen = count;
			return message;
		}

		/// <summary>1901: the player's achievement tasks.</summary>
		public MSG_RESP_ACHIEVEMENTINFO BuildAchievementInfo(PlayerSave pSave)
		{
			RefreshAchievements(pSave);
			MSG_RESP_ACHIEVEMENTINFO message = MsgFactory.Create<MSG_RESP_ACHIEVEMENTINFO>();
			message.UserId = pSave.UserId;
			int count = Math.Min(pSave.Achievements.Count, message.Data.Length);
			for (int i = 0; i < count; i++)
			{
				AchievementState task = pSave.Achievements[i];
				message.Data[i].TaskId = task.TaskId;
				message.Data[i].Num = (uint)task.Num;
				message.Data[i].LevelId = (byte)task.LevelId;
				message.Data[i].CompleteFlag = (byte)task.CompleteFlag;
				message.Data[i].GainFlag = (byte)task.GainFlag;
			}
			message.DataLen = count;
			return message;
		}

		/// <summary>1205: the player's friends, with names and might from their saves.</summary>
		public MSG_RESP_FRIENDLIST BuildFriendList(PlayerSave pSave)
		{
			MSG_RESP_FRIENDLIST message = MsgFactory.Create<MSG_RESP_FRIENDLIST>();
			message.UserId = pSave.UserId;
			int count = 0;
			foreach (long friendId in pSave.Friends)
			{
				if (count >= message.Data.Length)
				{
					break;
				}
				PlayerSave friend = players.Find(friendId);
				message.Data[count].UserId = friendId;
				message.Data[count].ConsortiaId = -1;
				if (friend != null)
				{
					WireText.Write(message.Data[count].Name, friend.Name);
					message.Data[count].BattlePower = (int)friend.Might;
				}
				count++;
			}
			message.DataLen = (byte)count;
			return message;
		}

		/// <summary>2207: the player's guild; ConsortiaId 0 when the player is in none.</summary>
		public MSG_RESP_CONSORTIAMYSELF BuildGangInfo(PlayerSave pSave)
		{
			return BuildGangInfoFull(pSave);
		}

		/// <summary>1118: the goods mails, three per message (at least one message, so an empty box is reported).</summary>
		public void SendGoodsMails(MessageConnection pConnection, PlayerSave pSave)
		{
			int index = 0;
			do
			{
				MSG_RESP_GOODSEMAILINFO message = MsgFactory.Create<MSG_RESP_GOODSEMAILINFO>();
				message.EmailCount = (ushort)pSave.GiftMails.Count;
				int count = Math.Min(message.Data.Length, pSave.GiftMails.Count - index);
				for (int i = 0; i < count; i++)
				{
					GiftMail mail = pSave.GiftMails[index + i];
					WireText.Write(message.Data[i].Content, mail.Content);
					message.Data[i].DateTime = (uint)mail.DateTime;
					message.Data[i].AutoId = mail.AutoId;
					message.Data[i].Money = mail.Money;
					message.Data[i].Credit = mail.Credit;
					message.Data[i].HonorPoint = mail.HonorPoint;
					message.Data[i].HeroChip = mail.HeroChip;
					message.Data[i].Crystal = mail.Crystal;
					message.Data[i].Type = (sbyte)mail.Type;
				}
				message.DataLen = (byte)count;
				index += count;
				pConnection.Send(message);
			}
			while (index < pSave.GiftMails.Count);
		}

		/// <summary>
		/// 1703: the player's arena rank (order of the players known to the server), free challenges, the seconds
		/// to the next daily reward, and up to five other players as opponents.
		/// </summary>
		public MSG_RESP_RACINGINFO BuildRacingInfo(PlayerSave pSave)
		{
			long now = Now();
			MSG_RESP_RACINGINFO message = MsgFactory.Create<MSG_RESP_RACINGINFO>();
			message.UserId = pSave.UserId;
			message.RacingNum = (byte)pSave.RacingNum;
			message.RacingRewardTime = (uint)(86400 - now % 86400);
			message.RacingRefreshTime = (uint)PlayerSave.SecondsLeft(pSave.RacingRefreshTime, now);
			List<PlayerSave> ranking = players.All();
			message.RankId = (uint)(ranking.FindIndex(p => p.UserId == pSave.UserId) + 1);
			int enemies = 0;
			for (int rank = 0; rank < ranking.Count && enemies < message.EnemyData.Length; rank++)
			{
				PlayerSave other = ranking[rank];
				if (other.UserId == pSave.UserId)
				{
					continue;
				}
				message.EnemyData[enemies].UserId = other.UserId;
				message.EnemyData[enemies].RankId = (uint)(rank + 1);
				message.EnemyData[enemies].BattlePower = other.Might;
				message.EnemyData[enemies].BuildingLevel = (byte)TownHallLevel(other);
				WireText.Write(message.EnemyData[enemies].Name, other.Name);
				enemies++;
			}
			message.EnemyLen = (byte)enemies;
			FillRacingInfo(pSave, message);
			return message;
		}

		/// <summary>Level of another player's town hall (0 if that save is busy or has none).</summary>
		private static int TownHallLevel(PlayerSave pSave)
		{
			// Another connection may hold that save; a short wait avoids two saves locking each other.
			if (!System.Threading.Monitor.TryEnter(pSave, 100))
			{
				return 0;
			}
			try
			{
				foreach (BuildingState building in pSave.BuildingsOfType(StartingBase.TownHall))
				{
					return building.Level;
				}
				return 0;
			}
			finally
			{
				System.Threading.Monitor.Exit(pSave);
			}
		}
	}
}
