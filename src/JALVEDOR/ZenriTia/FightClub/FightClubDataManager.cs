/*
 * Keeps the arena's shared data models in step with the game server. It creates the
 * FightClubBattleHudData and FightClubData containers in DataCenter, and it registers handlers for
 * server responses and for notification-center events. A role-info message raises
 * REQUEST_RACING_INFO, which sends the info request. The info response then rebuilds the HUD
 * roster, rank, chances, enemies and reports, and notifies both containers. A battle request
 * stores the opponent id, and the battle response either shows an error text or raises ENTER with
 * that id and the report id. The PlayerData and hero containers are looked up once in the
 * constructor, so they must already exist in DataCenter when Create runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Authentication;
using System.Linq;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.Network;
	
namespace JALVEDOR.ZenriTia.FightClub {
	public class FightClubDataManager {
		/// <summary>
		/// Which side the player fought on, as the result window is told.
		/// </summary>
		public enum BATTLE_TYPE {
			ATTACK_OTHER,
			DEFENSE
		}

		/// <summary>
		/// Set only by Create, so Instance returns null until Create has been called.
		/// </summary>
		private static FightClubDataManager instance = null;
			
		/// <summary>
		/// The HUD model object that is held directly and also registered in
		/// fightClubBattleHudDataContainer. Mutations go through this reference and are published
		/// with that container's NotifyChange.
		/// </summary>
		private FightClubBattleHudData fightClubBattleHudData = null;
		private DataContainer<FightClubBattleHudData> fightClubBattleHudDataContainer = null;
		private DataContainer<PlayerHeroData> playerHeroDataContainer = null;
		private DataContainer<FightClubData> fightClubDataContainer = null;
		private DataContainer<PlayerData> playerDataContainer = null;
			
		/// <summary>
		/// Holds the opponent of the pending battle request. It is -1 when no request is pending,
		/// is set by OnRequestRacingBattle, and is read and reset to -1 only when a successful
		/// battle response arrives.
		/// </summary>
		private long OpponentId = -1;	
		
		private FightClubData fightClubData { get; set; }

		public static FightClubDataManager Instance {
			get {
				return instance;
			}
		}

		/// <summary>
		/// Only the first call constructs an instance. Later calls keep the existing instance, so
		/// the handlers and listeners are registered once.
		/// </summary>
		public static void Create() {
			if (instance == null) {
				instance = new FightClubDataManager();
			}
		}

		public FightClubDataManager () {
			
			ZenriTiaServerConnection connection = ZenriTiaServerConnection.Instance;	
			
			// All four server handlers are registered for ZenriTiaServerConnection.StateGame.
			connection.RegisterOnMessageReceivedDelegate<MSG_RESP_RACINGINFO>(OnMessageReceived_MSG_RESP_RACINGINFO, ZenriTiaServerConnection.StateGame);
			connection.RegisterOnMessageReceivedDelegate<MSG_RESP_ADDRACINGNUM>(OnMessageReceived_MSG_RESP_ADDRACINGNUM, ZenriTiaServerConnection.StateGame);
			connection.RegisterOnMessageReceivedDelegate<MSG_RESP_RACINGBATTLE>(OnMessageReceived_MSG_RESP_RACINGBATTLE, ZenriTiaServerConnection.StateGame);
			connection.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO>(OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
			
			// These UI notifications drive the HUD model: deploying, selecting and clearing items,
			// plus the three outgoing requests.
			JALVEDOR.NC.NotificationCenter.Instance.AddListener<int,FightClubConsts.DeploymentPosition>(JALVEDOR.NC.Context.FightClubContextNotification.DEPLOY_SUCCESS,		OnHeroDeploy);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener(						JALVEDOR.NC.Context.FightClubContextNotification.CLEAR_DEPLOYMENT,		OnClearDeployment);
            JALVEDOR.NC.NotificationCenter.Instance.AddListener<int,bool>(JALVEDOR.NC.Context.FightClubContextNotification.SELECT_ITEM,				OnSelectItem);
			JALVEDOR.NC.NotificationCenter.Instance.AddListener(						JALVEDOR.NC.Context.FightClubContextNotification.REQUEST_RACING_INFO,	OnRequestInfo);
			JALVEDOR.NC.NotificationCenter.Instance.AddListener<long>(JALVEDOR.NC.Context.FightClubContextNotification.REQUEST_RACING_BATTLE,	OnRequestRacingBattle);
			JALVEDOR.NC.NotificationCenter.Instance.AddListener(						JALVEDOR.NC.Context.FightClubContextNotification.REQUEST_RACING_ADD_BATTLE_NUM,	OnRequestAddRacingBattleNum);
			
			// Both models are created here and registered under fixed DataCenter keys, which other
			// classes use to look them up.
			fightClubBattleHudData = new FightClubBattleHudData();
			fightClubBattleHudDataContainer = DataCenter.Instance.CreateData<FightClubBattleHudData>("JALVEDOR.SharedData.FightClubBattleHudData", fightClubBattleHudData);
			
			fightClubData = new FightClubData();
			fightClubDataContainer = DataCenter.Instance.CreateData<FightClubData>("JALVEDOR.SharedData.FightClubData", fightClubData);
			
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			playerHeroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");

			// Must run after fightClubBattleHudData is created above, because it writes honor
			// values and road paths into it.
			InitRoadInformation();
		}

		/// <summary>
		/// Resets both models and notifies listeners. The message handlers and notification
		/// listeners stay registered.
		/// </summary>
		public void Clear() {
			fightClubBattleHudData.Clear();
			fightClubBattleHudDataContainer.NotifyChange();
			fightClubData.Clear();
			fightClubDataContainer.NotifyChange();
		}
		
		/// <summary>
		/// True from the moment OnRequestInfo sends a request until a RACINGINFO response is
		/// handled.
		/// </summary>
		public bool IsAwaitingData
		{
			get;
			private set;
		}
		
		/**MSG**/
		private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage) {
			// Routes the request through the notification center, so it takes the same
			// OnRequestInfo path as a UI-initiated request.
			JALVEDOR.NC.NotificationCenter.Instance.Notify(JALVEDOR.NC.Context.FightClubContextNotification.REQUEST_RACING_INFO);
		}
		
		private void OnMessageReceived_MSG_RESP_RACINGINFO(IMessage pMessage) {
			SopDebugLog.Log ("###############OnMessageReceived_MSG_RESP_RACINGINFO");
			MSG_RESP_RACINGINFO resp = NetMsg.Cast<MSG_RESP_RACINGINFO> (pMessage);
			IsAwaitingData = false;
			ParseFightClubData (resp);
		}
		
		private void OnMessageReceived_MSG_RESP_RACINGBATTLE(IMessage pMessage) {
			// The deployment is cleared before the error check, so it is reset whether the battle
			// was accepted or refused.
			ResetDepoy();
			SopDebugLog.Log ("###############OnMessageReceived_MSG_RESP_RACINGBATTLE");
			MSG_RESP_RACINGBATTLE resp = NetMsg.Cast<MSG_RESP_RACINGBATTLE> (pMessage);
			// Error codes 1, 2 and 3 map to texts. Any other nonzero code leaves info empty, so
			// nothing is shown.
			if(resp.ErrorCode != 0){
				string info = string.Empty;
				if(resp.ErrorCode == 1) {
					info = JALVEDOR.ZenriTia.UI.TextHelper.GetText(60318);//Prevent repeated requests battle
				}
				else if(resp.ErrorCode == 2) {
					info = JALVEDOR.ZenriTia.UI.TextHelper.GetText(60319);//Initial build
				}
				else if(resp.ErrorCode == 3) {
					info = JALVEDOR.ZenriTia.UI.TextHelper.GetText(34142);//Insufficient resources
				}
                if (!string.IsNullOrEmpty(info))
                {
                    OverScreenText.Push(info, OverScreenText.Intention.Error);
                }
			}else {
				// The enemy is searched in the list from the last info response. If it is not
				// found, the HUD name and rank change keep their old values, but ENTER is still
				// raised.
				RacingEnemyEntity enemy = fightClubData.GetEnemyEntity(resp.ObjUserId);
				if(enemy != null) {
					fightClubBattleHudData.SetEnemyName(enemy.Name);
					// The rank gain on a win is own rank minus enemy rank. For example, own rank
					// 50 against an enemy at rank 30 gives 20.
					fightClubBattleHudData.SetWinRankChange(fightClubData.RankingId - enemy.RankId);
					fightClubBattleHudDataContainer.NotifyChange();
				}
				// Passes the stored OpponentId rather than resp.ObjUserId, then clears it so a
				// later response cannot reuse it.
				JALVEDOR.NC.NotificationCenter.Instance.Notify<long, uint>(JALVEDOR.NC.Context.FightClubContextNotification.ENTER, OpponentId, resp.ReportId);
				OpponentId = -1;
			}
		}
		
		
		
		private void OnHeroDeploy(int pIndexId, FightClubConsts.DeploymentPosition pPosition) {
			SopDebugLog.Log ("###############OnHeroDeploy heroid:"+pIndexId);
			// The item is marked as deployed to battle. The deployment position is not passed on
			// to the HUD model.
			fightClubBattleHudData.DeployItemToBattle(pIndexId,true);
			fightClubBattleHudDataContainer.NotifyChange();		
		}
		
		
		
		private void OnSelectItem(int pHeroId, bool pSelected) {
			fightClubBattleHudData.SelectItem(pHeroId,pSelected);
			fightClubBattleHudDataContainer.NotifyChange();				
		}
		
		
		
		private void OnClearDeployment() {
			fightClubBattleHudData.ClearDeployment();
			// After everything is cleared, a fresh selection is made so that an item is still
			// selected.
			fightClubBattleHudData.SelectFirstAvailableItem();
			fightClubBattleHudDataContainer.NotifyChange();	
		}
		
		/// <summary>
		/// Copies the lose and win honor values and the waypoints of every road from the
		/// ArenaRoadData config into the HUD model.
		/// </summary>
		private void InitRoadInformation() {
			int honor = GameData.Instance.ArenaRoadData.Losehonor;
			fightClubBattleHudData.SetLoseHonor(honor);
			honor = GameData.Instance.ArenaRoadData.Winhonor;
			fightClubBattleHudData.SetWinHonor(honor);
            // The number of roads comes from the HUD model. Each road i is fetched from config and
            // all its path points are appended to road i in order.
            for (int i = 0; i < fightClubBattleHudData.GetRoadTypeCount(); i++)
            {
				ArenaRoadData road = GameData.Instance.ArenaRoadData.GetRoad(i);
				for(int j = 0; j < road.Path.Length; j++) {
					fightClubBattleHudData.AddRoadPosition(i,road.Path[j].X,road.Path[j].Y);
				}
			}
		}
		
		private void OnMessageReceived_MSG_RESP_ADDRACINGNUM(IMessage pMsg)
		{
			SopDebugLog.Log ("###############OnMessageReceived_MSG_RESP_ADDRACINGNUM");
			MSG_RESP_ADDRACINGNUM resp = NetMsg.Cast<MSG_RESP_ADDRACINGNUM> (pMsg);
			// This response carries only the remaining chances and the refresh time, so only those
			// two fields change.
			fightClubData.SetBattleChances(resp.RacingNum);
			fightClubData.SetRacingRefreshTime(resp.RacingRefreshTime);
			
			fightClubDataContainer.NotifyChange();
		}
			
		private string GetFormatTimeString(int pTime) {
			return UI.TextHelper.FormateTimeTrim(pTime,5);
		}
		
		private string GetTextString(int pNumber) {
			return UI.TextHelper.GetText(pNumber);
		}

		private void ParseFightClubData(MSG_RESP_RACINGINFO pMsg) {
			// The roster is rebuilt first so that the DeployItemToDefense calls below act on the
			// new entries.
			InitFightClubBattleHudHeroList(pMsg);
			fightClubData.SetRankingId(pMsg.RankId);//当前名次
			fightClubData.SetRewardValue(pMsg.RewardValue);//声望奖励
			// Honor is taken from the player's own data rather than from the response.
			fightClubData.SetHonorPoint(playerDataContainer.Data.Honor);//当前声望
			fightClubData.SetRacingRewardTime(pMsg.RacingRewardTime);
			fightClubData.SetBattleChances(pMsg.RacingNum);//挑战次数
			fightClubData.SetRacingRefreshTime(pMsg.RacingRefreshTime);//刷新换取次数剩余时间
			
			fightClubData.SetHasData();
			fightClubData.ClearFriendlyDefenseHeroes();
			// Each server-side defense hero is stored in FightClubData and marked as deployed to
			// defense in the HUD model.
			for(int heroIndex = 0; heroIndex < pMsg.HeroLen; heroIndex++) {
				fightClubData.AddFriendlyDefenseHero(pMsg.HeroData[heroIndex]);
				fightClubBattleHudData.DeployItemToDefense(pMsg.HeroData[heroIndex].HeroId,true);
			}
			 
			// The enemy list is rebuilt from scratch. Icons and quality come from the hero config
			// entry of each enemy's head hero.
			fightClubData.ClearRacingEnemyList();
			for(int playerIndex = 0; playerIndex < pMsg.EnemyLen; playerIndex++) {
				RacingEnemyEntity re = new RacingEnemyEntity();
				re.UserId = pMsg.EnemyData[playerIndex].UserId;
				HeroData heroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData((int)pMsg.EnemyData[playerIndex].HeadHeroid);
				re.IconA = heroData.IconA;
				re.IconS = heroData.IconS;
				re.Quality = (int)heroData.Quality;
				re.RankId = pMsg.EnemyData[playerIndex].RankId;
				re.BattlePower = pMsg.EnemyData[playerIndex].BattlePower;
				re.HeadHeroId = pMsg.EnemyData[playerIndex].HeadHeroid;
				re.HeroLen = pMsg.EnemyData[playerIndex].HeroLen;
				
				re.BuildingLevel = pMsg.EnemyData[playerIndex].BuildingLevel;
				re.HeroData = pMsg.EnemyData[playerIndex].HeroData;
				// Decodes the name bytes up to the size returned by Text.GetCStringSize as UTF-8.
				// If decoding throws, the error is swallowed and Name keeps its default value.
				try
				{
					re.Name = Encoding.UTF8.GetString(pMsg.EnemyData[playerIndex].Name, 0, Text.GetCStringSize(pMsg.EnemyData[playerIndex].Name));
				}
				catch
				{
				}
				fightClubData.UpdateEnemyHeroData(re);
			}
			
			fightClubData.ClearRacingReportList();
			string tStar = string.Empty;
			string tContent = string.Empty;
			
			// Iterates from the last report to the first, so reports are added in the reverse of
			// message order.
			for(int pIndex = pMsg.ReportLen - 1; pIndex >= 0; pIndex--) {
				RacingReportEntity report = new RacingReportEntity();
				
				report.ReportId = pMsg.ReportData[pIndex].ReportId;
				report.Time = pMsg.ReportData[pIndex].Time;
				try
				{
					report.Name = Encoding.UTF8.GetString(pMsg.ReportData[pIndex].Name, 0, Text.GetCStringSize(pMsg.ReportData[pIndex].Name));
				}
				catch
				{
				}
				report.RankChange = pMsg.ReportData[pIndex].RankChange;
				report.Type = pMsg.ReportData[pIndex].Type;
				
				tContent = string.Empty;
				tStar = report.Name;
				// A time of 0 is formatted as 1.
				string tTime = GetFormatTimeString(report.Time == 0 ? 1 : (int)(report.Time));
				
				// Type 0 is a win and any other type is a loss. A RankChange of 0 picks the text
				// without a rank count; otherwise the absolute value is shown, so -3 displays as
				// 3.
				if(pMsg.ReportData[pIndex].Type == 0) {
					//pk victory
					if(pMsg.ReportData[pIndex].RankChange == 0) {
						tContent = string.Format(GetTextString(60307),tTime,tStar);//"{0} won a battle again against {1}";
					}else {
						tContent = string.Format(GetTextString(60305),tTime,tStar,Mathf.Abs(pMsg.ReportData[pIndex].RankChange));//"{0} won a battle against {1} and increased their ranking by {2}";
					}
					
				}else {
					//pk fail
					if(pMsg.ReportData[pIndex].RankChange == 0) {
						tContent = string.Format(GetTextString(60306),tTime, tStar);//"{0} were defeated by {1}";
					}else {
						tContent = string.Format(GetTextString(60304),tTime, tStar, Mathf.Abs(pMsg.ReportData[pIndex].RankChange));//"{0} were defeated by {1}, losing {2} ranks";
						
					}
				}
				report.txtContent = tContent;
				fightClubData.UpdateRacingReportData(report);
			}
			
			// Both containers are notified only after every field and list has been rebuilt.
			fightClubDataContainer.NotifyChange();
			
			fightClubBattleHudDataContainer.NotifyChange();
		}
		
		/// <summary>
		/// Builds the HUD roster from the player's heroes. Only heroes with a config entry that are
		/// allowed to fight are included, and only one hero is kept per Mark. Each hero gets a
		/// PositionIndex from a level-then-quality ordering, and the server's saved defense
		/// placement is applied.
		/// </summary>
		private void InitFightClubBattleHudHeroList (MSG_RESP_RACINGINFO pMsg) {
			fightClubBattleHudData.ClearData();
			fightClubBattleHudData.SetPlayerName(PlayerManager.Instance.PlayerName);
			fightClubBattleHudData.SetPlayerProgress(1f);
			fightClubBattleHudData.SetHpEnemyProgress(1f);
			
			Dictionary<int, HeroEntity> pHeroLibrary = playerHeroDataContainer.Data.GetHeroMap();
			HeroData heroData = null;
			
			Dictionary<int,HeroEntity> repeatedList = new Dictionary<int,HeroEntity>();//<mark,HeroEntity>
			List<FightClubBattleHeroEntity> sortList = new List<FightClubBattleHeroEntity>();
			
			foreach(HeroEntity hEntity in pHeroLibrary.Values) {
				heroData = JALVEDOR.ZenriTia.Data.GameData.Instance.HeroData.GetHeroData(hEntity.HeroID);
				if(heroData == null) {
					continue;
				}
				
				if(heroData.UnFight == 1) {
					continue;
				}
				
				// For a second hero of the same Mark, the earlier one is kept if its level is at
				// least as high, so ties keep the first seen. Otherwise the earlier one is removed
				// from the HUD model and replaced.
				if(repeatedList.ContainsKey(heroData.Mark)) {//Heroes of the same kind
					HeroEntity repeatedHeroEntiry = repeatedList[heroData.Mark];
					if(repeatedHeroEntiry.Lvl >= hEntity.Lvl) {
						continue;
					}
					fightClubBattleHudData.RemoveMarkHeroData(repeatedHeroEntiry.ServerIndexId);
				}
				
				repeatedList[heroData.Mark] = hEntity;
				FightClubBattleHeroEntity fightClubBattleHero = new FightClubBattleHeroEntity();
			
				fightClubBattleHero.Id = hEntity.ServerIndexId;//IndexId
				fightClubBattleHero.Icon = heroData.IconS;
				fightClubBattleHero.Level = hEntity.Lvl;
				fightClubBattleHero.TalentId = hEntity.TalentId;
				fightClubBattleHero.HeroId = hEntity.HeroID;
				fightClubBattleHero.Selected = false;
				fightClubBattleHero.Name = heroData.Name;
				fightClubBattleHero.Star = heroData.Star;
				fightClubBattleHero.Quality = heroData.Quality;
				
				// Insertion sort, highest first. The new hero goes before the first entry with a
				// lower level, or with the same level and a quality no higher than its own.
				// Example: with levels [30, 20(q2)], a level-20 q3 hero is inserted at index 1.
				if(sortList.Count == 0) {
					sortList.Add(fightClubBattleHero);
				}else {
					bool insert = false;
					for(int j = 0; j < sortList.Count; j++) {
						if(fightClubBattleHero.Level > sortList[j].Level) {
							insert = true;
							sortList.Insert(j,fightClubBattleHero);
							break;
						}else {
							if(fightClubBattleHero.Level == sortList[j].Level && fightClubBattleHero.Quality >= sortList[j].Quality) {
								insert = true;
								sortList.Insert(j,fightClubBattleHero);
								break;
							}
						}
					}
					if(!insert) {
						sortList.Add(fightClubBattleHero);
					}
				}
				fightClubBattleHudData.UpdateMarkHeroData(fightClubBattleHero);
			}
			
			// sortList can still hold heroes that were later replaced by a same-Mark hero. An id
			// for which GetBattleHeroEntity returns null is skipped, but i still advances, so
			// indices can have gaps.
			for(int i = 0; i < sortList.Count; i++) {
				FightClubBattleHeroEntity hEntity = fightClubBattleHudData.GetBattleHeroEntity(sortList[i].Id);
				if(hEntity == null) {
					continue;
				}
				hEntity.PositionIndex = i;
				fightClubBattleHudData.UpdateMarkHeroData(hEntity);
			}
			
			sortList.Clear();
			
			int selectServerId = -1;
			int selectHid = -1;//Select by default
			int selectPos = -1;//Pre-arranged position
			
			// Each saved defense hero is matched by HeroID against the kept heroes, and its server
			// Pos is copied onto that roster entry. If no kept hero matches, selectHid stays -1
			// and the lookup finds nothing to update.
			for(int deployIndex = 0; deployIndex < pMsg.HeroLen; deployIndex++) {
				selectHid = -1;
				selectPos = pMsg.HeroData[deployIndex].Pos;
				foreach(HeroEntity heroEntity in repeatedList.Values) {
					if(heroEntity.HeroID == pMsg.HeroData[deployIndex].HeroId) {
						selectHid = heroEntity.ServerIndexId;
						break;
					}
				}
				FightClubBattleHeroEntity deployHeroData = fightClubBattleHudData.GetBattleHeroEntity(selectHid);
				if(deployHeroData != null) {
					deployHeroData.Position = selectPos;
					fightClubBattleHudDataContainer.Data.UpdateMarkHeroData(deployHeroData);
				}
				
				if(selectServerId == -1) {
					if(selectHid != -1) {
						selectServerId = selectHid;
					}
				}
			}
			
			fightClubBattleHudDataContainer.NotifyChange();
		}
		
		private void OnRequestInfo() {
			MSG_REQUEST_RACINGINFO msg = MsgFactory.Create<MSG_REQUEST_RACINGINFO>();
			msg.UserId = AuthManager.Instance.UserID;
			ZenriTiaServerConnection.Instance.SendMessage(msg);
			
			// The flag is set after the send. It is cleared when the RACINGINFO response arrives.
			IsAwaitingData = true;
		}
		
		private void OnRequestAddRacingBattleNum()
		{
			MSG_REQUEST_ADDRACINGNUM msg = MsgFactory.Create<MSG_REQUEST_ADDRACINGNUM> ();
			ZenriTiaServerConnection.Instance.SendMessage (msg);
		}
		
		private void OnRequestRacingBattle(long pOpponentID) {
			// Stored so that the battle response can report which opponent was fought.
			OpponentId = pOpponentID;
			MSG_REQUEST_RACINGBATTLE msg = MsgFactory.Create<MSG_REQUEST_RACINGBATTLE>();
			msg.UserId = AuthManager.Instance.UserID;
			msg.ObjUserId = pOpponentID;
			ZenriTiaServerConnection.Instance.SendMessage(msg);
		}
		
		private void ResetDepoy() {
			fightClubBattleHudDataContainer.Data.ClearDeployment();
			fightClubBattleHudDataContainer.NotifyChange();
		}
	}
}
