// Stand-in for the game's game server: campaign missions (1800 → 1804 buildings, 1805 soldiers, 1806 heroes,
// 1808 tries, 1801; the mission battle's 1019 → 1020 with stars and the mission's rewards; 1803 stars on login;
// 1807 → 1808 extra tries for gems), the tries counters shared by the battle modes, and the one registration
// call for missions, fight club and HBG.
using System;
using System.Collections.Generic;
using System.Linq;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Datas;
using JALVEDOR.ZenriTia.Tools;
using JALVEDOR.ZenriTia.Tools.MissionEditor;

namespace StandInServer
{
	/// <summary>Attempts of a battle mode: used ones come back all at once CD seconds after the first use.</summary>
	public sealed class ModeTries
	{
		public int Used;
		/// <summary>Unix second of the first use since the last refresh.</summary>
		public long Since;

		/// <summary>Gives the attempts back when CD seconds have passed since the first use.</summary>
		public void Refresh(long pNow, int pCooldown)
		{
			if (Used > 0 && pNow - Since >= pCooldown)
			{
				Used = 0;
			}
		}

		public void Use(long pNow)
		{
			if (Used == 0)
			{
				Since = pNow;
			}
			Used++;
		}

		/// <summary>Seconds until the attempts come back (0 when none is used).</summary>
		public int SecondsLeft(long pNow, int pCooldown)
		{
			return Used > 0 ? (int)Math.Max(0L, Since + pCooldown - pNow) : 0;
		}
	}

	public sealed partial class GameServer
	{
		private static readonly object missionDataLock = new object();
		private static DungenData missionLayouts;
		private readonly Dictionary<long, ModeTries> missionTries = new Dictionary<long, ModeTries>();

		/// <summary>Registers the missions, fight club and HBG requests (called once from the constructor).</summary>
		private void RegisterBattleModes()
		{
			RegisterPlayerRequest<MSG_REQUEST_MISSIONSTAGE_INFO>(OnMissionStageInfo);
			RegisterPlayerRequest<MSG_REQUEST_ADD_MISSIONSTAGE_NUM>(OnAddMissionTries);
			RegisterFightClub();
			RegisterHbg();
		}

		/// <summary>
		/// The missions with their placed buildings, read from Dungeons.xml by the client's own mission editor
		/// parser (the runtime DungenDataBag skips the buildings).
		/// </summary>
		public static DungenData MissionLayouts
		{
			get
			{
				lock (missionDataLock)
				{
					if (missionLayouts == null)
					{
						missionLayouts = new MissionEditorDataParser(new UnityEngine.TextAsset(GameData.ReadText("Dungeons"))).ParseDungenData();
					}
					return missionLayouts;
				}
			}
		}

		public static MissionData FindMission(int pMissionId)
		{
			foreach (MissionGroupData group in MissionLayouts.groupDatas)
			{
				MissionData mission = group.missionDatas.Find(m => m.ID == pMissionId);
				if (mission != null)
				{
					return mission;
				}
			}
			return null;
		}

		private ModeTries MissionTriesOf(long pUserId)
		{
			lock (missionTries)
			{
				ModeTries tries;
				if (!missionTries.TryGetValue(pUserId, out tries))
				{
					tries = new ModeTries();
					missionTries[pUserId] = tries;
				}
				tries.Refresh(Now(), MissionLayouts.CD);
				return tries;
			}
		}

		/// <summary>Free mission tries left (DungenNum of Dungeons.xml minus those used).</summary>
		public int MissionTriesLeft(long pUserId)
		{
			return Math.Max(0, MissionLayouts.DungenNum - MissionTriesOf(pUserId).Used);
		}

		/// <summary>
		/// A mission is open when every mission its LimitID names has at least one star (LimitID1 is an
		/// alternative list: any one of its missions is enough).
		/// </summary>
		public static bool IsMissionOpen(MissionData pMission, IDictionary<int, int> pStars)
		{
			foreach (int id in ParseIds(pMission.LimitID))
			{
				int stars;
				if (!pStars.TryGetValue(id, out stars) || stars <= 0)
				{
					return false;
				}
			}
			List<int> any = ParseIds(pMission.LimitID1);
			return any.Count == 0 || any.Exists(id => pStars.ContainsKey(id) && pStars[id] > 0);
		}

		private static List<int> ParseIds(string pList)
		{
			List<int> ids = new List<int>();
			foreach (string part in (pList ?? string.Empty).Split(new char[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int id;
				if (int.TryParse(part.Trim(), out id))
				{
					ids.Add(id);
				}
			}
			return ids;
		}

		/// <summary>The wire index of a mission building: its place among the mission's children, from 1.</summary>
		private static int MissionIndexId(BuildingData pBuilding)
		{
			return pBuilding.IndexId + 1;
		}

		/// <summary>
		/// 1800: a try is used and the mission base goes out: 1804 buildings (a hero base's Storage is its
		/// hero's index), 1805 camp soldiers, 1806 heroes, 1808 tries left, then 1801 which starts the client's
		/// setup. A closed mission or no tries left is refused with 1808 alone.
		/// </summary>
		private void OnMissionStageInfo(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_MISSIONSTAGE_INFO pRequest)
		{
			SocialState state = SocialOf(pSave.UserId);
			// Mission 0 is the tutorial battle (Dungeons.xml lists none): fought against the first mission's base, free,
			// and it counts for no mission (FinishMission finds none: no stars, no pay).
			bool tutorial = pRequest.MissionStageId == 0;
			MissionData mission = tutorial ? MissionLayouts.groupDatas[0].missionDatas[0] : FindMission(pRequest.MissionStageId);
			ModeTries tries = MissionTriesOf(pSave.UserId);
			if (mission == null || !tutorial && (!IsMissionOpen(mission, state.MissionStars) || MissionTriesLeft(pSave.UserId) <= 0))
			{
				Refuse(pSave, "mission " + pRequest.MissionStageId);
				pConnection.Send(BuildMissionTries(pSave.UserId));
				return;
			}
			if (!tutorial)
			{
				tries.Use(Now());
			}

			BattleInProgress battle = new BattleInProgress();
			battle.Mode = BattleInProgress.ModeMission;
			battle.MissionId = pRequest.MissionStageId;
			state.Battle = battle;

			MSG_RESP_MISSIONSTAGE_BUILDING buildings = (MSG_RESP_MISSIONSTAGE_BUILDING)Activator.CreateInstance(typeof(MSG_RESP_MISSIONSTAGE_BUILDING), true);
			MSG_RESP_MISSIONSTAGE_SOLDIER soldiers = MsgFactory.Create<MSG_RESP_MISSIONSTAGE_SOLDIER>();
			MSG_RESP_MISSIONSTAGE_HERO heroes = MsgFactory.Create<MSG_RESP_MISSIONSTAGE_HERO>();
			int heroIndex = 0;
			foreach (BuildingData building in mission.buildingDatas)
			{
				if (buildings.DataLen >= buildings.Data.Length)
				{
					break;
				}
				int index = buildings.DataLen++;
				buildings.Data[index].BuildingId = (byte)building.BuildingId;
				buildings.Data[index].Level = (byte)building.Level;
				buildings.Data[index].IndexId = (ushort)MissionIndexId(building);
				buildings.Data[index].PosX = building.PosX;
				buildings.Data[index].PosY = building.PosY;
				buildings.Data[index].Storage = building.Storage;
				if (building.SoldierDatas != null)
				{
					foreach (JALVEDOR.ZenriTia.Data.SoldierData soldier in building.SoldierDatas)
					{
						if (soldiers.DataLen >= soldiers.Data.Length || soldier.Amount <= 0)
						{
							continue;
						}
						int s = soldiers.DataLen++;
						soldiers.Data[s].BuildingIndexId = (ushort)MissionIndexId(building);
						soldiers.Data[s].SoldierId = (short)soldier.Id;
						soldiers.Data[s].Level = (byte)Math.Max(1, soldier.Level);
						soldiers.Data[s].Num = (ushort)soldier.Amount;
					}
				}
				if (building.HeroData != null && heroes.DataLen < heroes.Data.Length && Heroes.GetHeroData(building.HeroData.Id) != null)
				{
					heroIndex++;
					buildings.Data[index].Storage = heroIndex;
					int h = (int)heroes.DataLen++;
					heroes.Data[h].BuildingIndexId = (ushort)MissionIndexId(building);
					heroes.Data[h].HeroId = (short)building.HeroData.Id;
					// The guarding hero is as strong as the building it guards.
					heroes.Data[h].Level = (byte)Math.Max(1, building.Level);
					heroes.Data[h].HeroIndexId = (byte)heroIndex;
					heroes.Data[h].SkillLevel = 0;
				}
			}
			buildings.EndFlag = 1;
			soldiers.EndFlag = 1;
			pConnection.Send(buildings);
			pConnection.Send(soldiers);
			pConnection.Send(heroes);
			pConnection.Send(BuildMissionTries(pSave.UserId));
			MSG_RESP_MISSIONSTAGE_INFO info = MsgFactory.Create<MSG_RESP_MISSIONSTAGE_INFO>();
			info.MissionStageId = pRequest.MissionStageId;
			pConnection.Send(info);
		}

		/// <summary>1808: free tries left and the seconds until the used ones come back.</summary>
		private MSG_RESP_ADD_MISSIONSTAGE_NUM BuildMissionTries(long pUserId)
		{
			MSG_RESP_ADD_MISSIONSTAGE_NUM message = MsgFactory.Create<MSG_RESP_ADD_MISSIONSTAGE_NUM>();
			message.MissionStageNum = MissionTriesLeft(pUserId);
			message.MissionStageRefreshTime = (uint)MissionTriesOf(pUserId).SecondsLeft(Now(), MissionLayouts.CD);
			return message;
		}

		/// <summary>1807: the used tries come back for Dungeons.xml's Cash gems (what CostPromptPopup asks); 1006 + 1808.</summary>
		private void OnAddMissionTries(MessageConnection pConnection, PlayerSave pSave, MSG_REQUEST_ADD_MISSIONSTAGE_NUM pRequest)
		{
			ModeTries tries = MissionTriesOf(pSave.UserId);
			if (tries.Used > 0 && PayGems(pConnection, pSave, MissionLayouts.Cash))
			{
				tries.Used = 0;
			}
			else
			{
				Refuse(pSave, "extra mission tries");
			}
			pConnection.Send(BuildMissionTries(pSave.UserId));
		}

		/// <summary>1803: the best stars of every mission the player has passed.</summary>
		public MSG_RESP_PASS_MISSIONSTAGE BuildPassedMissions(PlayerSave pSave)
		{
			MSG_RESP_PASS_MISSIONSTAGE message = MsgFactory.Create<MSG_RESP_PASS_MISSIONSTAGE>();
			message.UserId = pSave.UserId;
			SocialState state = SocialOf(pSave.UserId);
			lock (state)
			{
				foreach (KeyValuePair<int, int> passed in state.MissionStars)
				{
					if (message.DataLen >= message.Data.Length)
					{
						break;
					}
					message.Data[message.DataLen].MissionStageId = (ushort)passed.Key;
					message.Data[message.DataLen].Rating = (byte)passed.Value;
					message.DataLen++;
				}
			}
			return message;
		}

		/// <summary>Stars over a mission base, by the rule of a player's base (Stars).</summary>
		public static int MissionStars(MissionData pMission, ICollection<int> pDestroyed)
		{
			return Stars(pMission.buildingDatas.Select(b => new KeyValuePair<int, int>(b.BuildingId, MissionIndexId(b))), pDestroyed);
		}

		/// <summary>
		/// 1019 of a mission: stars from the destroyed buildings; a won mission pays its Gold and Crystal times
		/// stars/3, its Honor, and HeroChip shards with ProbabilityChip chance (Dungeons.xml). 1020 + 1006.
		/// </summary>
		private void FinishMission(MessageConnection pConnection, PlayerSave pSave, BattleInProgress pBattle)
		{
			SocialState state = SocialOf(pSave.UserId);
			state.Battle = null;
			MissionData mission = FindMission(pBattle.MissionId);
			int stars = mission != null ? MissionStars(mission, pBattle.BuildingsDestroyed) : 0;
			int gold = 0, mana = 0, honor = 0, shards = 0;
			if (stars > 0)
			{
				gold = mission.Gold * stars / 3;
				mana = mission.Crystal * stars / 3;
				honor = mission.Honor;
				if (mission.HeroChip > 0 && Random.Shared.NextDouble() < mission.ProbabilityChip)
				{
					shards = mission.HeroChip;
				}
				lock (state)
				{
					int best;
					state.MissionStars.TryGetValue(mission.ID, out best);
					state.MissionStars[mission.ID] = Math.Max(best, stars);
				}
				AddCounter(pSave.UserId, CounterBattlesWon, 1);
			}
			AddMoney(pConnection, pSave, MoneyGold, gold);
			AddMoney(pConnection, pSave, MoneyMana, mana);
			AddMoney(pConnection, pSave, MoneyHonor, honor);
			AddMoney(pConnection, pSave, MoneyShards, shards);

			MSG_RESP_FINISHBATTLE answer = MsgFactory.Create<MSG_RESP_FINISHBATTLE>();
			answer.WinFlag = (byte)stars;
			answer.Money = gold;
			answer.Crystal = mana;
			answer.AttackerWinPoint = honor;
			answer.HeroChip = shards;
			WriteContent(answer.Content, ResultContent(pBattle));
			int laid = Math.Min(pBattle.LaidHeroes.Count, answer.LayHeroIndexId.Length);
			for (int i = 0; i < laid; i++)
			{
				answer.LayHeroIndexId[i] = (byte)pBattle.LaidHeroes[i];
			}
			answer.LayHeroLen = (sbyte)pBattle.AttackerHeroesLost.Count;
			pConnection.Send(answer);
			pConnection.Send(BuildPassedMissions(pSave));
		}

		/// <summary>
		/// 1019 of a battle that is not PvP (missions, HBG waves and bosses); false for a PvP battle, which the
		/// PvP handler finishes.
		/// </summary>
		private bool FinishModeBattle(MessageConnection pConnection, PlayerSave pSave, BattleInProgress pBattle)
		{
			switch (pBattle.Mode)
			{
				case BattleInProgress.ModeMission:
					FinishMission(pConnection, pSave, pBattle);
					return true;
				case BattleInProgress.ModeMonsterAttack:
				case BattleInProgress.ModeBigBadBoss:
					FinishHbgWave(pConnection, pSave, pBattle);
					return true;
				default:
					return false;
			}
		}

		/// <summary>The battle-mode fields of 507: mission tries, HBG tries and progress.</summary>
		private void FillModeRoleInfo(PlayerSave pSave, MSG_DBSERVER_ROLEINFO pMessage)
		{
			long now = Now();
			pMessage.MissionStageNum = (byte)MissionTriesLeft(pSave.UserId);
			pMessage.MissionStageRefreshTime = (uint)MissionTriesOf(pSave.UserId).SecondsLeft(now, MissionLayouts.CD);
			FillHbgRoleInfo(pSave, pMessage);
		}

		/// <summary>The battle-mode pushes after the base on login: 1803 passed missions.</summary>
		private void SendModesOnLogin(MessageConnection pConnection, PlayerSave pSave)
		{
			pConnection.Send(BuildPassedMissions(pSave));
		}
	}
}
