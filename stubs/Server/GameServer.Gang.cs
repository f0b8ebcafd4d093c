// Stand-in for the game's game server: gangs (consortia) kept in memory — search/rank (2241), create (2204,
// CreateMoney gold from Gang.xml), apply and approve (2228, 2290/2292), info (2206, 2202), members (2208), edit
// (2210), kick/leave (2214), jobs (2219), leader hand-over (2221), donations (2212), flags (2223/2225) and
// level/flag upgrades (2230), with the 2257 broadcasts the client's GangManager and ChatManager read.
using System;
using System.Collections.Generic;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;

namespace StandInServer
{
	/// <summary>One gang. Lock the server's social lock while changing it.</summary>
	public sealed class Gang
	{
		public int Id;
		public string Name;
		public string Proclaim;
		public long LeaderId;
		public int HeadId;
		public int LimitBattlePower;
		/// <summary>Level of Gang.xml (from 1); the messages carry Level - 1, as the client adds 1 back (GangFlagInfoSection).</summary>
		public int Level = 1;
		public int Wealth;
		/// <summary>Member id → job (0 member, 1 leader, 2 vice leader, 3 soldier, 4 elite).</summary>
		public readonly Dictionary<long, int> Members = new Dictionary<long, int>();
		public readonly List<long> Applicants = new List<long>();
		/// <summary>Flag (gang magic) ids at their current level, and the flag the gang bought and its uses.</summary>
		public readonly List<int> FlagLevels = new List<int>();
		public int ActiveFlagId;
		public int ActiveFlagNum;

		public List<long> MemberIds()
		{
			return new List<long>(Members.Keys);
		}
	}

	public sealed partial class GameServer
	{
		/// <summary>GangSharedData.GangJob values.</summary>
		public const int JobMember = 0, JobLeader = 1, JobViceLeader = 2;
		/// <summary>2257 Type values as GangManager/ChatManager read them.</summary>
		private const byte BroJoined = 0, BroLeft = 1, BroDonated = 2, BroEdited = 3, BroNewLeader = 4, BroLevelUp = 5, BroFlagUp = 6, BroJob = 9;
		private const int GangPageSize = 10;

		private readonly Dictionary<int, Gang> gangs = new Dictionary<int, Gang>();
		private int nextGangId = 1;

		private void RegisterGangs()
		{
			RegisterPlayerRequest<MSG_REQUEST_RANKCONSORTIA>(OnGangRank);
			RegisterPlayerRequest<MSG_REQUEST_CREATECONSORTIA>(OnCreateGang);
			RegisterPlayerRequest<MSG_REQUEST_JOINCONSORTIA2>(OnJoinGang);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIAAUTHUSER>(OnGangApplicants);
			RegisterPlayerRequest<MSG_REQUEST_DEALCONSORTIAAUTHUSER>(OnDealApplicant);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIAPROCLAIM>(OnGangProclaim);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIAMEMBER>(OnGangMembers);
			RegisterPlayerRequest<MSG_REQUEST_EDITCONSORTIA>(OnEditGang);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIADELMEMBER>(OnDeleteMember);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIASETJOB>(OnSetJob);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIAGIVEN>(OnGiveLead);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIAPRESENT>(OnDonate);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIABUYBUFFERINFO>(OnFlagInfo);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIABUYBUFFER>(OnBuyFlag);
			RegisterPlayerRequest<MSG_REQUEST_CONSORTIAUPGRADE>(OnGangUpgrade);
		}

		public Gang FindGang(int pGangId)
		{
			lock (socialLock)
			{
				Gang gang;
				gangs.TryGetValue(pGangId, out gang);
				return gang;
			}
		}

		public Gang GangOf(PlayerSave pSave)
		{
			Gang gang = FindGang(pSave.GangId);
			return gang != null && gang.Members.ContainsKey(pSave.UserId) ? gang : null;
		}

		private static GangDataBag GangTables()
		{
			return SharedGameData().GangData;
		}

		private static int MaxMembers(Gang pGang)
		{
			GangDataBag.GangLevelData level = GangTables().LevelsData.GetLevelDataByLevel(pGang.Level);
			return level != null ? level.LeaguerNum : 0;
		}

		private long GangPower(Gang pGang)
		{
			long power = 0;
			foreach (long member in pGang.MemberIds())
			{
				PlayerSave save = players.Find(member);
				power += save != null ? save.Might : 0;
			}
			return power;
		}

		/// <summary>Gangs by battle power (Type 0) or wealth (Type 1), best first.</summary>
		private List<Gang> RankedGangs(int pType)
		{
			List<Gang> list;
			lock (socialLock)
			{
				list = new List<Gang>(gangs.Values);
			}
			Dictionary<int, long> power = new Dictionary<int, long>();
			foreach (Gang gang in list)
			{
				power[gang.Id] = GangPower(gang);
			}
			list.Sort((a, b) =>
			{
				long x = pType == 0 ? power[a.Id] : a.Wealth;
				long y = pType == 0 ? power[b.Id] : b.Wealth;
				return x != y ? y.CompareTo(x) : a.Id.CompareTo(b.Id);
			});
			return list;
		}

		private void OnGangRank(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_RANKCONSORTIA pRequest)
		{
			List<Gang> ranked = RankedGangs(pRequest.Type);
			string search = WireText.Read(pRequest.SearchName);
			List<int> ranks = new List<int>();
			List<Gang> shown = new List<Gang>();
			for (int i = 0; i < ranked.Count; i++)
			{
				if (search.Length == 0 || ranked[i].Name.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					shown.Add(ranked[i]);
					ranks.Add(i + 1);
				}
			}
			int page = Math.Max(0, pRequest.PageId);
			MSG_RESP_RANKCONSORTIA message = MsgFactory.Create<MSG_RESP_RANKCONSORTIA>();
			message.UserId = pSave.UserId;
			message.Type = pRequest.Type;
			message.PageId = page;
			message.ConsortiaCount = shown.Count;
			int count = 0;
			for (int i = page * GangPageSize; i < shown.Count && count < message.Data.Length; i++, count++)
			{
				Gang gang = shown[i];
				WireText.Write(message.Data[count].ConsortiaName, gang.Name);
				WireText.Write(message.Data[count].Name, NameOf(gang.LeaderId));
				message.Data[count].ConsortiaId = gang.Id;
				message.Data[count].ConsortiaRankId = ranks[i];
				message.Data[count].Wealth = (uint)gang.Wealth;
				message.Data[count].BattlePower = (int)GangPower(gang);
				message.Data[count].LimitBattlePower = gang.LimitBattlePower;
				message.Data[count].Level = (byte)(gang.Level - 1);
				message.Data[count].Member = (byte)gang.Members.Count;
				message.Data[count].MaxMember = (byte)MaxMembers(gang);
				message.Data[count].HeadId = (byte)gang.HeadId;
			}
			message.DataLen = count;
			pConnection.Send(message);
		}

		/// <summary>2205 ErrorCode as GangManager reads it: 0 created, 1 empty name, 3 name taken, 4 not enough gold, 5 already in a gang.</summary>
		private void OnCreateGang(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CREATECONSORTIA pRequest)
		{
			string name = WireText.Read(pRequest.Name);
			int cost = GangTables().CreateMoney;
			MSG_RESP_CREATECONSORTIA answer = MsgFactory.Create<MSG_RESP_CREATECONSORTIA>();
			answer.UserId = pSave.UserId;
			Gang gang = null;
			lock (socialLock)
			{
				if (GangOf(pSave) != null)
				{
					answer.ErrorCode = 5;
				}
				else if (name.Trim().Length == 0)
				{
					answer.ErrorCode = 1;
				}
				else if (new List<Gang>(gangs.Values).Exists(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase)))
				{
					answer.ErrorCode = 3;
				}
				else if (pSave.Gold < cost)
				{
					answer.ErrorCode = 4;
				}
				else
				{
					gang = new Gang();
					gang.Id = nextGangId++;
					gang.Name = name;
					gang.Proclaim = WireText.Read(pRequest.Proclaim);
					gang.LeaderId = pSave.UserId;
					gang.HeadId = pRequest.HeadId;
					gang.LimitBattlePower = pRequest.LimitBattlePower;
					gang.Members[pSave.UserId] = JobLeader;
					gangs[gang.Id] = gang;
				}
			}
			if (gang != null)
			{
				pSave.GangId = gang.Id;
				SocialOf(pSave.UserId).GangJob = JobLeader;
				AddMoney(pConnection, pSave, MoneyGold, -cost);
				answer.ConsortiaId = gang.Id;
				WireText.Write(answer.Name, gang.Name);
				WireText.Write(answer.Proclaim, gang.Proclaim);
				answer.LimitBattlePower = gang.LimitBattlePower;
				answer.HeadId = (byte)gang.HeadId;
				List<Gang> ranked = RankedGangs(0);
				answer.BattlePowerRankId = ranked.IndexOf(gang) + 1;
				answer.WealthRankId = RankedGangs(1).IndexOf(gang) + 1;
			}
			pConnection.Send(answer);
		}

		/// <summary>2229 ErrorCode: 0 applied, 1 already in a gang, 2 no such gang, 3 might under the limit, 4 gang full.</summary>
		private void OnJoinGang(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_JOINCONSORTIA2 pRequest)
		{
			MSG_RESP_JOINCONSORTIA2 answer = MsgFactory.Create<MSG_RESP_JOINCONSORTIA2>();
			answer.UserId = pSave.UserId;
			Gang gang = FindGang(pRequest.ConsortiaId);
			lock (socialLock)
			{
				if (GangOf(pSave) != null) answer.ErrorCode = 1;
				else if (gang == null) answer.ErrorCode = 2;
				else if (pSave.Might < gang.LimitBattlePower) answer.ErrorCode = 3;
				else if (gang.Members.Count >= MaxMembers(gang)) answer.ErrorCode = 4;
				else if (!gang.Applicants.Contains(pSave.UserId)) gang.Applicants.Add(pSave.UserId);
			}
			pConnection.Send(answer);
		}

		private bool IsOfficer(Gang pGang, long pUserId)
		{
			int job;
			return pGang != null && pGang.Members.TryGetValue(pUserId, out job) && (job == JobLeader || job == JobViceLeader);
		}

		private void OnGangApplicants(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIAAUTHUSER pRequest)
		{
			Gang gang = GangOf(pSave);
			List<long> applicants;
			lock (socialLock)
			{
				applicants = gang != null ? new List<long>(gang.Applicants) : new List<long>();
			}
			int page = Math.Max(0, pRequest.PageId);
			MSG_RESP_CONSORTIAAUTHUSER message = MsgFactory.Create<MSG_RESP_CONSORTIAAUTHUSER>();
			message.UserId = pSave.UserId;
			message.PageId = page;
			message.UserCount = applicants.Count;
			int count = 0;
			for (int i = page * GangPageSize; i < applicants.Count && count < message.Data.Length; i++, count++)
			{
				PlayerSave other = players.Find(applicants[i]);
				message.Data[count].UserId = applicants[i];
				WireText.Write(message.Data[count].Name, other != null ? other.Name : string.Empty);
				message.Data[count].BattlePower = other != null ? other.Might : 0;
			}
			message.DataLen = count;
			pConnection.Send(message);
		}

		/// <summary>2292 Agree 1 takes the applicant in (2207 to them, 2257 Type 0 to all), 0 turns them down; 2293 ErrorCode 0, 1 not allowed/full.</summary>
		private void OnDealApplicant(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_DEALCONSORTIAAUTHUSER pRequest)
		{
			Gang gang = GangOf(pSave);
			MSG_RESP_DEALCONSORTIAAUTHUSER answer = MsgFactory.Create<MSG_RESP_DEALCONSORTIAAUTHUSER>();
			answer.UserId = pSave.UserId;
			answer.Agree = pRequest.Agree;
			PlayerSave applicant = players.Find(pRequest.ObjUserId);
			bool joined = false;
			lock (socialLock)
			{
				if (!IsOfficer(gang, pSave.UserId) || !gang.Applicants.Remove(pRequest.ObjUserId) || applicant == null)
				{
					answer.ErrorCode = 1;
				}
				else if (pRequest.Agree == 1)
				{
					if (gang.Members.Count >= MaxMembers(gang) || FindGangOfUser(applicant.UserId) != null)
					{
						answer.ErrorCode = 1;
					}
					else
					{
						gang.Members[applicant.UserId] = JobMember;
						joined = true;
					}
				}
			}
			pConnection.Send(answer);
			if (joined)
			{
				applicant.GangId = gang.Id;
				SocialOf(applicant.UserId).GangJob = JobMember;
				SendToUser(applicant.UserId, BuildGangInfo(applicant));
				Broadcast(gang, BroJoined, applicant.UserId, 0);
			}
		}

		private Gang FindGangOfUser(long pUserId)
		{
			foreach (Gang gang in gangs.Values)
			{
				if (gang.Members.ContainsKey(pUserId))
				{
					return gang;
				}
			}
			return null;
		}

		/// <summary>2257 to every member of the gang.</summary>
		private void Broadcast(Gang pGang, byte pType, long pUserId, int pThrowWealth)
		{
			int job;
			pGang.Members.TryGetValue(pUserId, out job);
			foreach (long member in pGang.MemberIds())
			{
				MSG_RESP_CONSORTIACHATBRO message = MsgFactory.Create<MSG_RESP_CONSORTIACHATBRO>();
				message.ConsortiaId = pGang.Id;
				message.UserId = pUserId;
				message.ConsortiaLeaderId = pGang.LeaderId;
				WireText.Write(message.Name, NameOf(pUserId));
				WireText.Write(message.ConsortiaLeader, NameOf(pGang.LeaderId));
				WireText.Write(message.Proclaim, pGang.Proclaim);
				message.ThrowWealth = pThrowWealth;
				message.Wealth = pGang.Wealth;
				message.LimitBattlePower = (uint)pGang.LimitBattlePower;
				message.Type = pType;
				message.HeadId = (byte)pGang.HeadId;
				message.Level = (byte)(pGang.Level - 1);
				message.BufferId = (short)(pGang.FlagLevels.Count > 0 ? pGang.FlagLevels[pGang.FlagLevels.Count - 1] : 0);
				message.Job = (byte)job;
				SendToUser(member, message);
			}
		}

		/// <summary>2207 with the gang filled in (replaces the bare answer of GameServer.PlayerInfo for members).</summary>
		public MSG_RESP_CONSORTIAMYSELF BuildGangInfoFull(PlayerSave pSave)
		{
			MSG_RESP_CONSORTIAMYSELF message = MsgFactory.Create<MSG_RESP_CONSORTIAMYSELF>();
			message.UserId = pSave.UserId;
			Gang gang = GangOf(pSave);
			if (gang == null)
			{
				return message;
			}
			lock (socialLock)
			{
				message.ConsortiaId = gang.Id;
				message.ConsortiaUserId = gang.LeaderId;
				message.BattlePower = GangPower(gang);
				WireText.Write(message.Name, gang.Name);
				WireText.Write(message.Proclaim, gang.Proclaim);
				WireText.Write(message.ConsortiaLead, NameOf(gang.LeaderId));
				message.SortId = RankedGangs(1).FindIndex(g => g.Id == gang.Id) + 1;
				message.BattlePowerSortId = RankedGangs(0).FindIndex(g => g.Id == gang.Id) + 1;
				message.Wealth = gang.Wealth;
				message.LimitBattlePower = gang.LimitBattlePower;
				message.MemberCount = (short)gang.Members.Count;
				message.MaxMemberCount = (short)MaxMembers(gang);
				message.HeadId = (byte)gang.HeadId;
				message.Level = (byte)(gang.Level - 1);
				int job;
				gang.Members.TryGetValue(pSave.UserId, out job);
				message.Job = (byte)job;
				int flags = Math.Min(gang.FlagLevels.Count, message.BufferInfo.Length);
				for (int i = 0; i < flags; i++)
				{
					message.BufferInfo[i] = (byte)gang.FlagLevels[i];
				}
				message.BufferLen = (byte)flags;
			}
			return message;
		}

		private void OnGangProclaim(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIAPROCLAIM pRequest)
		{
			Gang gang = FindGang(pRequest.ConsortiaId) ?? GangOf(pSave);
			MSG_RESP_CONSORTIAPROCLAIM answer = MsgFactory.Create<MSG_RESP_CONSORTIAPROCLAIM>();
			answer.UserId = pSave.UserId;
			if (gang != null)
			{
				answer.ConsortiaId = gang.Id;
				answer.ConsortiaLeadUserId = gang.LeaderId;
				WireText.Write(answer.ConsortiaLeadName, NameOf(gang.LeaderId));
				WireText.Write(answer.Proclaim, gang.Proclaim);
			}
			pConnection.Send(answer);
		}

		/// <summary>2209: one page of members by might (Type 0) or by donation (Type 1).</summary>
		private void OnGangMembers(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIAMEMBER pRequest)
		{
			Gang gang = FindGang(pRequest.ConsortiaId);
			List<KeyValuePair<long, int>> members;
			lock (socialLock)
			{
				members = gang != null ? new List<KeyValuePair<long, int>>(gang.Members) : new List<KeyValuePair<long, int>>();
			}
			members.Sort((a, b) =>
			{
				long x = pRequest.Type == 0 ? MightOf(a.Key) : SocialOf(a.Key).GangChipDonation;
				long y = pRequest.Type == 0 ? MightOf(b.Key) : SocialOf(b.Key).GangChipDonation;
				return x != y ? y.CompareTo(x) : a.Key.CompareTo(b.Key);
			});
			int page = Math.Max(0, pRequest.PageId);
			// Its constructor is private (only the client's reader makes it); reflection fills the slots the same way.
			MSG_RESP_CONSORTIAMEMBER message = (MSG_RESP_CONSORTIAMEMBER)Activator.CreateInstance(typeof(MSG_RESP_CONSORTIAMEMBER), true);
			message.UserId = pSave.UserId;
			message.ConsortiaId = pRequest.ConsortiaId;
			message.PageId = page;
			message.Type = pRequest.Type;
			message.MemberCount = members.Count;
			int count = 0;
			for (int i = page * GangPageSize; i < members.Count && count < message.Data.Length; i++, count++)
			{
				long id = members[i].Key;
				SocialState state = SocialOf(id);
				WireText.Write(message.Data[count].Name, NameOf(id));
				message.Data[count].UserId = id;
				message.Data[count].BattlePower = (int)MightOf(id);
				message.Data[count].ThrowHeroChip = state.GangChipDonation;
				message.Data[count].ThrowCredit = state.GangCreditDonation;
				message.Data[count].SortGameServerId = (byte)(i + 1);
				message.Data[count].GameServerId = (byte)(IsOnline(id) ? 1 : 255);
				message.Data[count].Job = (byte)members[i].Value;
			}
			message.DataLen = count;
			pConnection.Send(message);
		}

		private long MightOf(long pUserId)
		{
			PlayerSave save = players.Find(pUserId);
			return save != null ? save.Might : 0;
		}

		/// <summary>2211 ErrorCode 0 edited (2257 Type 3 to all), 1 not an officer.</summary>
		private void OnEditGang(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_EDITCONSORTIA pRequest)
		{
			Gang gang = GangOf(pSave);
			MSG_RESP_EDITCONSORTIA answer = MsgFactory.Create<MSG_RESP_EDITCONSORTIA>();
			if (!IsOfficer(gang, pSave.UserId))
			{
				answer.ErrorCode = 1;
				pConnection.Send(answer);
				return;
			}
			lock (socialLock)
			{
				gang.Proclaim = WireText.Read(pRequest.Proclaim);
				gang.LimitBattlePower = (int)pRequest.LimitBattlePower;
				gang.HeadId = pRequest.HeadId;
			}
			pConnection.Send(answer);
			Broadcast(gang, BroEdited, pSave.UserId, 0);
		}

		/// <summary>
		/// 2214: leaving (DelUserId = self; a leader hands the lead to the next member, the last one closes the gang)
		/// or kicking (officers only). 2215 ErrorCode 0 done, 2 refused; 2257 Type 1 to the gang (and the one who left).
		/// </summary>
		private void OnDeleteMember(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIADELMEMBER pRequest)
		{
			Gang gang = GangOf(pSave);
			MSG_RESP_CONSORTIADELMEMBER answer = MsgFactory.Create<MSG_RESP_CONSORTIADELMEMBER>();
			answer.UserId = pSave.UserId;
			bool self = pRequest.DelUserId == pSave.UserId;
			if (gang == null || !gang.Members.ContainsKey(pRequest.DelUserId) || (!self && !IsOfficer(gang, pSave.UserId))
				|| (!self && pRequest.DelUserId == gang.LeaderId))
			{
				answer.ErrorCode = 2;
				pConnection.Send(answer);
				return;
			}
			Broadcast(gang, BroLeft, pRequest.DelUserId, 0);
			bool newLeader = false;
			lock (socialLock)
			{
				gang.Members.Remove(pRequest.DelUserId);
				if (gang.Members.Count == 0)
				{
					gangs.Remove(gang.Id);
				}
				else if (pRequest.DelUserId == gang.LeaderId)
				{
					foreach (long member in gang.MemberIds())
					{
						gang.LeaderId = member;
						gang.Members[member] = JobLeader;
						newLeader = true;
						break;
					}
				}
			}
			PlayerSave gone = players.Find(pRequest.DelUserId);
			if (gone != null)
			{
				gone.GangId = 0;
			}
			pConnection.Send(answer);
			if (newLeader)
			{
				Broadcast(gang, BroNewLeader, gang.LeaderId, 0);
			}
		}

		/// <summary>2220: the leader sets another member's job; 2257 Type 9 to the gang.</summary>
		private void OnSetJob(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIASETJOB pRequest)
		{
			Gang gang = GangOf(pSave);
			MSG_RESP_CONSORTIASETJOB answer = MsgFactory.Create<MSG_RESP_CONSORTIASETJOB>();
			answer.UserId = pSave.UserId;
			answer.ObjUserId = pRequest.ObjUserId;
			answer.Job = pRequest.Job;
			answer.Type = pRequest.Type;
			if (gang == null || gang.LeaderId != pSave.UserId || !gang.Members.ContainsKey(pRequest.ObjUserId)
				|| pRequest.ObjUserId == pSave.UserId || pRequest.Job == JobLeader)
			{
				answer.ErrorCode = 1;
				pConnection.Send(answer);
				return;
			}
			lock (socialLock)
			{
				gang.Members[pRequest.ObjUserId] = pRequest.Job;
			}
			pConnection.Send(answer);
			Broadcast(gang, BroJob, pRequest.ObjUserId, 0);
		}

		/// <summary>2221: the leader hands the lead over; 2257 Type 4 names the new leader.</summary>
		private void OnGiveLead(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIAGIVEN pRequest)
		{
			Gang gang = GangOf(pSave);
			if (gang == null || gang.LeaderId != pSave.UserId || !gang.Members.ContainsKey(pRequest.ObjUserId) || pRequest.ObjUserId == pSave.UserId)
			{
				return;
			}
			lock (socialLock)
			{
				gang.Members[pSave.UserId] = JobMember;
				gang.Members[pRequest.ObjUserId] = JobLeader;
				gang.LeaderId = pRequest.ObjUserId;
			}
			Broadcast(gang, BroNewLeader, pRequest.ObjUserId, 0);
		}

		/// <summary>
		/// 2212 Type 1 gives hero shards (what GangDonation sends), Type 0 gems: the gang's wealth and the giver's own guild wealth (what
		/// personal flag purchases spend) grow by the amount; 1006 and 2257 Type 2.
		/// </summary>
		private void OnDonate(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIAPRESENT pRequest)
		{
			Gang gang = GangOf(pSave);
			byte currency = pRequest.Type == 1 ? MoneyShards : MoneyGems;
			if (gang == null || pRequest.Value <= 0 || MoneyOf(pSave, currency) < pRequest.Value)
			{
				return;
			}
			AddMoney(pConnection, pSave, currency, -pRequest.Value);
			AddMoney(pConnection, pSave, MoneyGuildWealth, pRequest.Value);
			SocialState state = SocialOf(pSave.UserId);
			lock (socialLock)
			{
				gang.Wealth += pRequest.Value;
				if (pRequest.Type == 1) state.GangChipDonation += pRequest.Value;
				else state.GangCreditDonation += pRequest.Value;
			}
			Broadcast(gang, BroDonated, pSave.UserId, pRequest.Value);
		}

		private void OnFlagInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIABUYBUFFERINFO pRequest)
		{
			Gang gang = GangOf(pSave);
			MSG_RESP_CONSORTIABUYBUFFERINFO answer = MsgFactory.Create<MSG_RESP_CONSORTIABUYBUFFERINFO>();
			answer.UserId = pSave.UserId;
			if (gang != null)
			{
				answer.BufferId = gang.ActiveFlagId;
				answer.Num = gang.ActiveFlagNum;
			}
			pConnection.Send(answer);
		}

		/// <summary>
		/// 2225 Type 0: an officer activates the flag for the gang with the gang's wealth (CostMoney, which the study row
		/// sends as Num), one use more; Type 1: a member buys Num uses for themselves with their guild wealth
		/// (Buy_PersonalMoney each). 2226 ErrorCode 1 when short or not allowed.
		/// </summary>
		private void OnBuyFlag(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIABUYBUFFER pRequest)
		{
			Gang gang = GangOf(pSave);
			GangDataBag.GangFlagLevelData flag = GangTables().FlagsData.GetFlagDataByID(pRequest.BufferId);
			MSG_RESP_CONSORTIABUYBUFFER answer = MsgFactory.Create<MSG_RESP_CONSORTIABUYBUFFER>();
			answer.UserId = pSave.UserId;
			answer.Type = pRequest.Type;
			answer.BufferId = pRequest.BufferId;
			int num = pRequest.Type == 0 ? 1 : Math.Max(1, pRequest.Num);
			answer.ErrorCode = 1;
			if (gang != null && flag != null)
			{
				lock (socialLock)
				{
					if (pRequest.Type == 0 && IsOfficer(gang, pSave.UserId) && gang.Wealth >= flag.CostMoney)
					{
						gang.Wealth -= flag.CostMoney;
						gang.ActiveFlagId = flag.ID;
						gang.ActiveFlagNum += num;
						answer.ErrorCode = 0;
					}
					else if (pRequest.Type == 1 && pSave.GuildWealth >= flag.Buy_PersonalMoney * num)
					{
						SocialState state = SocialOf(pSave.UserId);
						int owned;
						state.GangFlags.TryGetValue(flag.ID, out owned);
						state.GangFlags[flag.ID] = owned + num;
						answer.BufferNum = num;
						answer.ErrorCode = 0;
					}
				}
				if (answer.ErrorCode == 0 && pRequest.Type == 1)
				{
					AddMoney(pConnection, pSave, MoneyGuildWealth, -flag.Buy_PersonalMoney * num);
				}
				answer.ConsortiaBufferNum = gang.ActiveFlagNum;
			}
			pConnection.Send(answer);
		}

		/// <summary>
		/// 2230 Type 0 raises the gang's level (UpgradeMoney of the current level from the gang's wealth, 2257 Type 5);
		/// Type 1 studies a flag: BufferId is the flag's current level (GangFlagInfoSection), paid with its
		/// UpgradeMoney; the next level's FrontID is the gang level it needs (2257 Type 6).
		/// </summary>
		private void OnGangUpgrade(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_CONSORTIAUPGRADE pRequest)
		{
			Gang gang = GangOf(pSave);
			if (!IsOfficer(gang, pSave.UserId))
			{
				return;
			}
			if (pRequest.Type == 0)
			{
				GangDataBag.GangLevelData current = GangTables().LevelsData.GetLevelDataByLevel(gang.Level);
				GangDataBag.GangLevelData next = GangTables().LevelsData.GetLevelDataByLevel(gang.Level + 1);
				lock (socialLock)
				{
					if (next == null || gang.Wealth < current.UpgradeMoney)
					{
						return;
					}
					gang.Wealth -= current.UpgradeMoney;
					gang.Level++;
				}
				Broadcast(gang, BroLevelUp, pSave.UserId, 0);
			}
			else
			{
				GangDataBag.GangFlagLevelData flag = GangTables().FlagsData.GetFlagDataByID(pRequest.BufferId);
				GangDataBag.GangFlagLevelData next = flag != null ? GangTables().FlagsData.GetFlagDataByMagicIDandLevel(flag.MagicID, flag.Level + 1) : null;
				lock (socialLock)
				{
					if (next == null || gang.Wealth < flag.UpgradeMoney || gang.Level < next.FrontID || CurrentFlagId(gang, flag.MagicID) != flag.ID)
					{
						return;
					}
					gang.Wealth -= flag.UpgradeMoney;
					gang.FlagLevels.Remove(flag.ID);
					gang.FlagLevels.Add(next.ID);
				}
				Broadcast(gang, BroFlagUp, pSave.UserId, 0);
			}
		}

		/// <summary>
		/// The flag uses the player bought for themselves, a slot per flag kind (the client keys them by the flag's kind):
		/// the kind's last bought row id and its uses.
		/// </summary>
		private void FillGangFlagRoleInfo(PlayerSave pSave, MSG_DBSERVER_ROLEINFO pMessage)
		{
			List<int> kinds = new List<int>();
			lock (socialLock)
			{
				foreach (KeyValuePair<int, int> bought in SocialOf(pSave.UserId).GangFlags)
				{
					int kind = kinds.IndexOf(GangTables().FlagsData.GetFlagDataByID(bought.Key).MagicID);
					if (kind < 0 && kinds.Count < pMessage.ConsortiaBufId.Length)
					{
						kind = kinds.Count;
						kinds.Add(GangTables().FlagsData.GetFlagDataByID(bought.Key).MagicID);
					}
					if (kind >= 0)
					{
						pMessage.ConsortiaBufId[kind] = (byte)Math.Max(pMessage.ConsortiaBufId[kind], bought.Key);
						pMessage.ConsortiaBufNum[kind] = (byte)Math.Min(byte.MaxValue, pMessage.ConsortiaBufNum[kind] + bought.Value);
					}
				}
			}
		}

		/// <summary>The row id of the flag's level the gang has reached (level 1 until studied).</summary>
		private int CurrentFlagId(Gang pGang, int pMagicId)
		{
			foreach (int id in pGang.FlagLevels)
			{
				if (GangTables().FlagsData.GetFlagDataByID(id).MagicID == pMagicId)
				{
					return id;
				}
			}
			GangDataBag.GangFlagLevelData first = GangTables().FlagsData.GetFlagDataByMagicIDandLevel(pMagicId, 1);
			return first != null ? first.ID : 0;
		}
	}
}
