// Stand-in for the game's game server: player-versus-player battles (1017 → 1018 and the opponent's base pushes;
// 2009, 2007, 2008, 2000/2001, 2011 while it runs; 1019 → 1020 with loot and honor computed from the reported
// battle and the data), the visit of another base (1015), and the battle reports (1102 → 1103, 1105 → 1106,
// 1112 new-report notice).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	public sealed partial class GameServer
	{
		/// <summary>MSG_RESP_BATTLEPLAYER.ErrorCode: 1 no opponent, 2 the opponent is protected, 3 no army.</summary>
		private const int PvpNoOpponent = 1, PvpProtected = 2;
		/// <summary>Loot scale sent as BattleResPer (10000 = the full loot the client computes from the buildings).</summary>
		private const ushort FullLootScale = 10000;
		private const int ReportsPerPage = 6;
		private const int ReportsKept = 30;
		private const int MaxWinHonor = 20;

		private void RegisterModes()
		{
		}

		private void RegisterPvp()
		{
			RegisterPlayerRequest<MSG_REQUEST_BATTLEPLAYER>(OnBattlePlayer);
			RegisterPlayerRequest<MSG_REQUEST_CHOOSEPLAYER>(OnChoosePlayer);
			RegisterPlayerRequest<MSG_REQUEST_BEGINBATTLE>((pConnection, pSave, pRequest) =>
			{
				BattleInProgress battle = SocialOf(pSave.UserId).Battle;
				if (battle != null)
				{
					battle.Begun = true;
					// Attacking ends the attacker's own protection.
					pSave.ProtectEndTime = 0;
				}
			});
			RegisterPlayerRequest<MSG_REQUEST_BATTLELAYHERO>((pConnection, pSave, pRequest) =>
			{
				BattleInProgress battle = SocialOf(pSave.UserId).Battle;
				if (battle != null && !battle.LaidHeroes.Contains(pRequest.HeroIndexId))
				{
					battle.LaidHeroes.Add(pRequest.HeroIndexId);
				}
			});
			RegisterPlayerRequest<MSG_REQUEST_GETBATTLERESOURCE>(OnBattleResource);
			RegisterPlayerRequest<MSG_REQUEST_ATTACKERBATTLELOSING>(OnAttackerLosing);
			RegisterPlayerRequest<MSG_REQUEST_DEFENDERBATTLELOSING>(OnDefenderLosing);
			RegisterPlayerRequest<MSG_REQUEST_CHECKBATTLETIME>((pConnection, pSave, pRequest) =>
			{
				BattleInProgress battle = SocialOf(pSave.UserId).Battle;
				if (battle != null)
				{
					battle.PassTime = pRequest.PassTime;
				}
			});
			RegisterPlayerRequest<MSG_REQUEST_FINISHBATTLE>(OnFinishBattle);
			RegisterPlayerRequest<MSG_REQUEST_EMAILINFO>(OnReportList);
			RegisterPlayerRequest<MSG_REQUEST_READEMAIL>(OnReadReport);
		}

		/// <summary>
		/// The base pushes of another player, with UserId = that player: 1303 buildings, 1401 camps, 1410 levels,
		/// 1501 heroes, then 507 (which the client waits for last).
		/// </summary>
		private void SendOtherBase(MessageConnection pConnection, PlayerSave pOther, ushort pLootScale)
		{
			if (!Monitor.TryEnter(pOther, 1000))
			{
				return;
			}
			try
			{
				foreach (MSG_RESP_BUILDINFO buildings in BuildBuildingInfo(pOther))
				{
					pConnection.Send(buildings);
				}
				foreach (MSG_RESP_HEROINFO heroes in BuildHeroInfo(pOther))
				{
					pConnection.Send(heroes);
				}
				foreach (BuildingState camp in pOther.BuildingsOfType(StartingBase.ArmyCamp))
				{
					pConnection.Send(BuildSoldierInfo(pOther, camp));
				}
				pConnection.Send(BuildSoldierLevels(pOther));
				MSG_DBSERVER_ROLEINFO role = BuildRoleInfo(pOther);
				role.BattleResPer = pLootScale;
				pConnection.Send(role);
			}
			finally
			{
				Monitor.Exit(pOther);
			}
		}

		/// <summary>1017: ObjUserId -1 (or 0) picks a random unprotected player the server holds; a given id is attacked if not protected.</summary>
		private void OnBattlePlayer(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_BATTLEPLAYER pRequest)
		{
			long now = Now();
			MSG_RESP_BATTLEPLAYER answer = MsgFactory.Create<MSG_RESP_BATTLEPLAYER>();
			answer.UserId = pSave.UserId;
			PlayerSave opponent = null;
			bool chosen = pRequest.ObjUserId > 0;
			if (chosen)
			{
				opponent = players.Find(pRequest.ObjUserId);
				if (opponent == null || opponent.UserId == pSave.UserId)
				{
					answer.ErrorCode = PvpNoOpponent;
				}
				else if (opponent.ProtectEndTime > now)
				{
					answer.ErrorCode = PvpProtected;
				}
			}
			else
			{
				List<PlayerSave> candidates = players.All().FindAll(p => p.UserId != pSave.UserId && p.ProtectEndTime <= now);
				BattleInProgress last = SocialOf(pSave.UserId).Battle;
				// "Next" should not show the same base again when there is another.
				if (candidates.Count > 1 && last != null)
				{
					candidates.RemoveAll(p => p.UserId == last.OpponentId);
				}
				if (candidates.Count == 0)
				{
					answer.ErrorCode = PvpNoOpponent;
				}
				else
				{
					opponent = candidates[Random.Shared.Next(candidates.Count)];
				}
			}
			if (answer.ErrorCode != 0)
			{
				pConnection.Send(answer);
				return;
			}
			BattleInProgress battle = new BattleInProgress();
			battle.Mode = BattleInProgress.ModePvp;
			battle.OpponentId = opponent.UserId;
			battle.Chosen = chosen;
			lock (socialLock)
			{
				battle.ReportId = nextReportId++;
			}
			SocialOf(pSave.UserId).Battle = battle;
			answer.ObjUserId = opponent.UserId;
			answer.ReportId = battle.ReportId;
			Gang gang = FindGang(opponent.GangId);
			if (gang != null)
			{
				WireText.Write(answer.ConsortiaName, gang.Name);
				answer.ConsortiaHeadId = (byte)gang.HeadId;
			}
			pConnection.Send(answer);
			SendOtherBase(pConnection, opponent, FullLootScale);
		}

		/// <summary>1015: the base of another player to look at.</summary>
		private void OnChoosePlayer(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CHOOSEPLAYER pRequest)
		{
			PlayerSave other = players.Find(pRequest.UserId);
			if (other != null)
			{
				SendOtherBase(pConnection, other, FullLootScale);
			}
		}

		/// <summary>2008: loot per building as the client counts it (what each building gave since its last 2008).</summary>
		private void OnBattleResource(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_GETBATTLERESOURCE pRequest)
		{
			BattleInProgress battle = SocialOf(pSave.UserId).Battle;
			PlayerSave opponent = battle != null ? players.Find(battle.OpponentId) : null;
			if (opponent == null)
			{
				return;
			}
			int count = Math.Min(pRequest.DataLen, pRequest.Data.Length);
			for (int i = 0; i < count; i++)
			{
				BuildingState building = opponent.FindBuilding(pRequest.Data[i].BuildingIndexId);
				if (building == null || pRequest.Data[i].Value <= 0)
				{
					continue;
				}
				bool mana = building.BuildingId == StartingBase.ManaMine || building.BuildingId == StartingBase.ManaVault;
				Dictionary<int, int> taken = mana ? battle.ManaByBuilding : battle.GoldByBuilding;
				int before;
				taken.TryGetValue(building.IndexId, out before);
				int now = before + pRequest.Data[i].Value;
				taken[building.IndexId] = now;
				if (mana) battle.LootMana += now - before;
				else battle.LootGold += now - before;
			}
		}

		/// <summary>2000 Type 0 soldier (Id, camp TargetId), 1 hero (Id = hero IndexId), 2 magic, 3 gang magic.</summary>
		private void OnAttackerLosing(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ATTACKERBATTLELOSING pRequest)
		{
			BattleInProgress battle = SocialOf(pSave.UserId).Battle;
			if (battle == null)
			{
				return;
			}
			if (pRequest.Type == 0)
			{
				int lost;
				battle.AttackerSoldiersLost.TryGetValue(pRequest.Id, out lost);
				battle.AttackerSoldiersLost[pRequest.Id] = lost + 1;
				List<SoldierCount> camp;
				if (pSave.CampSoldiers.TryGetValue(pRequest.TargetId, out camp))
				{
					SoldierCount soldiers = camp.Find(s => s.SoldierId == pRequest.Id && s.Num > 0);
					if (soldiers != null)
					{
						soldiers.Num--;
					}
				}
			}
			else if (pRequest.Type == 1)
			{
				battle.AttackerHeroesLost.Add(pRequest.Id);
			}
			else
			{
				battle.MagicUsed.Add(pRequest.Id);
			}
		}

		/// <summary>2001 Type 0 soldier, 1 hero, 2 building destroyed (BuildingIndexId).</summary>
		private void OnDefenderLosing(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_DEFENDERBATTLELOSING pRequest)
		{
			BattleInProgress battle = SocialOf(pSave.UserId).Battle;
			if (battle == null)
			{
				return;
			}
			if (pRequest.Type == 0)
			{
				int lost;
				battle.DefenderSoldiersLost.TryGetValue(pRequest.Id, out lost);
				battle.DefenderSoldiersLost[pRequest.Id] = lost + 1;
			}
			else if (pRequest.Type == 1)
			{
				battle.DefenderHeroesLost.Add(pRequest.Id);
			}
			else if (pRequest.Type == 2)
			{
				battle.BuildingsDestroyed.Add(pRequest.BuildingIndexId);
			}
		}

		/// <summary>Stars: one for half the buildings (walls aside), one for the town hall, one for all of them.</summary>
		public static int Stars(PlayerSave pDefender, ICollection<int> pDestroyed)
		{
			return Stars(pDefender.Buildings.Select(b => new KeyValuePair<int, int>(b.BuildingId, b.IndexId)), pDestroyed);
		}

		/// <summary>Stars over buildings given as (building id, index id).</summary>
		private static int Stars(IEnumerable<KeyValuePair<int, int>> pBuildings, ICollection<int> pDestroyed)
		{
			int total = 0, down = 0;
			bool townHall = false;
			foreach (KeyValuePair<int, int> building in pBuildings)
			{
				if (building.Key == StartingBase.Wall)
				{
					continue;
				}
				total++;
				if (pDestroyed.Contains(building.Value))
				{
					down++;
					townHall |= building.Key == StartingBase.TownHall;
				}
			}
			int stars = 0;
			if (total > 0 && down * 2 >= total) stars++;
			if (townHall) stars++;
			if (total > 0 && down == total) stars++;
			return stars;
		}

		/// <summary>
		/// Honor for a PvP result, the client's own estimate (PVPBattleManager): a win against a random opponent
		/// gives opponent might / own might × 5 (at most 20); a loss costs 5–20 % of the arena reward of the
		/// attacker's arena rank (RacingReward.xml).
		/// </summary>
		public static int PvpHonor(bool pWon, bool pChosen, uint pOwnMight, uint pOpponentMight, int pArenaRank)
		{
			if (pWon)
			{
				return pChosen || pOwnMight == 0 ? 0 : Math.Min(MaxWinHonor, (int)((float)pOpponentMight / pOwnMight * 5));
			}
			bool stronger = pOwnMight > pOpponentMight;
			float penalty = stronger ? (pChosen ? 0.1f : 0.2f) : (pChosen ? 0.05f : 0.1f);
			RacingRewardData data = SharedGameData().RacingRewardData.GetRacingRewardDataByType(0);
			int arenaReward = data != null && pArenaRank > 0 ? data.GetRacingAwardValue(pArenaRank) : 0;
			return -(int)(penalty * arenaReward);
		}

		/// <summary>The result text BattleResultData.ParseContents reads: "defender losses;attacker losses;magic".</summary>
		public static string ResultContent(BattleInProgress pBattle)
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<int, int> lost in pBattle.DefenderSoldiersLost) text.Append(lost.Key).Append(',').Append(lost.Value).Append('#');
			text.Append(';');
			foreach (KeyValuePair<int, int> lost in pBattle.AttackerSoldiersLost) text.Append(lost.Key).Append(',').Append(lost.Value).Append('#');
			text.Append(';');
			foreach (int magic in pBattle.MagicUsed) text.Append(magic).Append('#');
			return text.ToString();
		}

		/// <summary>
		/// 1019: the loot the client reported, capped by what the defender holds, moves from the defender to the
		/// attacker; stars from the destroyed buildings; honor as the client estimates it. 1020 + 1006 to the
		/// attacker, a report (and 1112 when online) to both.
		/// </summary>
		private void OnFinishBattle(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_FINISHBATTLE pRequest)
		{
			SocialState state = SocialOf(pSave.UserId);
			BattleInProgress battle = state.Battle;
			if (battle == null || FinishModeBattle(pConnection, pSave, battle))
			{
				return;
			}
			state.Battle = null;
			PlayerSave defender = players.Find(battle.OpponentId);
			int stars = 0, gold = 0, mana = 0;
			if (defender != null && Monitor.TryEnter(defender, 1000))
			{
				try
				{
					stars = Stars(defender, battle.BuildingsDestroyed);
					gold = Math.Min(battle.LootGold, defender.Gold);
					mana = Math.Min(battle.LootMana, defender.Mana);
					defender.Gold -= gold;
					defender.Mana -= mana;
				}
				finally
				{
					Monitor.Exit(defender);
				}
			}
			List<PlayerSave> arena = players.All();
			int rank = arena.FindIndex(p => p.UserId == pSave.UserId) + 1;
			int honor = PvpHonor(stars > 0, battle.Chosen, pSave.Might, defender != null ? defender.Might : 0, rank);
			honor = Math.Max(honor, -pSave.Honor);
			AddMoney(pConnection, pSave, MoneyGold, gold);
			AddMoney(pConnection, pSave, MoneyMana, mana);
			AddMoney(pConnection, pSave, MoneyHonor, honor);
			if (stars > 0)
			{
				AddCounter(pSave.UserId, CounterBattlesWon, 1);
			}
			AddCounter(pSave.UserId, CounterGoldLooted, gold);

			MSG_RESP_FINISHBATTLE answer = MsgFactory.Create<MSG_RESP_FINISHBATTLE>();
			answer.WinFlag = (byte)stars;
			answer.ReportId = battle.ReportId;
			answer.Money = gold;
			answer.Crystal = mana;
			answer.AttackerWinPoint = honor;
			string content = ResultContent(battle);
			WriteContent(answer.Content, content);
			int laid = Math.Min(battle.LaidHeroes.Count, answer.LayHeroIndexId.Length);
			for (int i = 0; i < laid; i++)
			{
				answer.LayHeroIndexId[i] = (byte)battle.LaidHeroes[i];
			}
			answer.LayHeroLen = (sbyte)battle.AttackerHeroesLost.Count;
			pConnection.Send(answer);

			if (defender != null)
			{
				BattleReport report = new BattleReport();
				report.ReportId = battle.ReportId;
				report.AttackerId = pSave.UserId;
				report.DefenderId = defender.UserId;
				report.AttackerName = pSave.Name;
				report.DefenderName = defender.Name;
				report.Time = Now();
				report.Gold = gold;
				report.Mana = mana;
				report.Honor = honor;
				report.Stars = stars;
				report.Content = content;
				AddReport(pSave.UserId, report, true);
				AddReport(defender.UserId, report, false);
			}
		}

		private static void WriteContent(sbyte[] pBuffer, string pText)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(pText);
			int length = Math.Min(bytes.Length, pBuffer.Length - 1);
			for (int i = 0; i < length; i++)
			{
				pBuffer[i] = (sbyte)bytes[i];
			}
		}

		/// <summary>Files a copy of the report for one side and tells that player (1112) when connected.</summary>
		private void AddReport(long pUserId, BattleReport pReport, bool pRead)
		{
			SocialState state = SocialOf(pUserId);
			int unread;
			lock (state)
			{
				BattleReport copy = (BattleReport)pReport.MemberwiseCloneReport();
				lock (socialLock)
				{
					copy.AutoId = nextReportAutoId++;
				}
				copy.Read = pRead;
				state.Reports.Add(copy);
				if (state.Reports.Count > ReportsKept)
				{
					state.Reports.RemoveAt(0);
				}
				unread = state.Reports.FindAll(r => !r.Read).Count;
			}
			MSG_RESP_NEWEMAILNOTICE notice = MsgFactory.Create<MSG_RESP_NEWEMAILNOTICE>();
			notice.NewEmailCount = unread;
			SendToUser(pUserId, notice);
		}

		/// <summary>1103: a page of six reports, newest first.</summary>
		private void OnReportList(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_EMAILINFO pRequest)
		{
			SocialState state = SocialOf(pSave.UserId);
			List<BattleReport> reports;
			lock (state)
			{
				reports = new List<BattleReport>(state.Reports);
			}
			reports.Reverse();
			int page = Math.Max(0, pRequest.PageId);
			MSG_RESP_EMAILINFO message = MsgFactory.Create<MSG_RESP_EMAILINFO>();
			message.PageId = (byte)page;
			message.EmailCount = (ushort)reports.Count;
			int count = 0;
			for (int i = page * ReportsPerPage; i < reports.Count && count < message.Data.Length; i++, count++)
			{
				BattleReport report = reports[i];
				bool attacker = report.AttackerId == pSave.UserId;
				WireText.Write(message.Data[count].Title, attacker ? report.DefenderName : report.AttackerName);
				WireText.Write(message.Data[count].Name, attacker ? report.DefenderName : report.AttackerName);
				message.Data[count].DateTime = report.Time;
				message.Data[count].SrcUserId = attacker ? report.DefenderId : report.AttackerId;
				message.Data[count].AutoId = report.AutoId;
				message.Data[count].Money = report.Gold;
				message.Data[count].Crystal = report.Mana;
				message.Data[count].HonorPoint = attacker ? report.Honor : -report.Honor;
				message.Data[count].ReportId = report.ReportId;
				message.Data[count].Type = (byte)(attacker ? 1 : 0);
				message.Data[count].ReadFlag = (byte)(report.Read ? 1 : 0);
				message.Data[count].WinFlag = (byte)report.Stars;
			}
			message.DataLen = (byte)count;
			pConnection.Send(message);
		}

		/// <summary>1106: the report's result text; the report is read from then on.</summary>
		private void OnReadReport(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_READEMAIL pRequest)
		{
			SocialState state = SocialOf(pSave.UserId);
			BattleReport report;
			lock (state)
			{
				report = state.Reports.Find(r => r.AutoId == pRequest.AutoId);
				if (report != null)
				{
					report.Read = true;
				}
			}
			MSG_RESP_READEMAIL answer = MsgFactory.Create<MSG_RESP_READEMAIL>();
			answer.AutoId = pRequest.AutoId;
			if (report != null)
			{
				WireText.Write(answer.Content, report.Content, Encoding.ASCII);
			}
			pConnection.Send(answer);
		}
	}

	internal static class BattleReportCopy
	{
		public static BattleReport MemberwiseCloneReport(this BattleReport pReport)
		{
			BattleReport copy = new BattleReport();
			copy.ReportId = pReport.ReportId;
			copy.AttackerId = pReport.AttackerId;
			copy.DefenderId = pReport.DefenderId;
			copy.AttackerName = pReport.AttackerName;
			copy.DefenderName = pReport.DefenderName;
			copy.Time = pReport.Time;
			copy.Gold = pReport.Gold;
			copy.Mana = pReport.Mana;
			copy.Honor = pReport.Honor;
			copy.Stars = pReport.Stars;
			copy.Content = pReport.Content;
			copy.Type = pReport.Type;
			return copy;
		}
	}
}
