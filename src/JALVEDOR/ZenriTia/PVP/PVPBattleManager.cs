/*
 * Runs one player-versus-player attack on another user's base, from picking an opponent to the
 * final result and replay. The opponent's base arrives as several server message types that must
 * be applied in order: hero info comes before buildings, because a hero base looks up its hero,
 * and buildings (with their end flag) plus soldier levels come before soldiers. Messages that
 * arrive too early are buffered in lists and replayed once their preconditions hold. The
 * opponent's role info starts a coroutine that waits for loading and the scene, then starts the
 * battle, the per-frame update and a 30-second preparation timer. During the fight, kills, spawns,
 * magic and loot are reported to the server as they happen. The first finish request sends the
 * finish message two frames later, and the server's reply builds the result, stores and uploads
 * the replay, and notifies listeners after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using JALVEDOR;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.Util;
using JALVEDOR.Timers;
using JALVEDOR.Network;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.Authentication;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Hero;
using JALVEDOR.ZenriTia.Shopping;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.GameContext;
using static JALVEDOR.NC.Manager.PVPBattleNotification;

namespace JALVEDOR.ZenriTia.PVP
{
	/// <summary>
	/// The constructor body uses battleController right after the base call, so it must already
	/// exist by then; Init below is what creates it.
	/// </summary>
	public class PVPBattleManager : BattleManager
	{
		/// <summary>
		/// Passing this to PrepareForPVPBattle asks for any opponent. Any other id counts as a
		/// chosen opponent, which sets the win honor to zero and changes the loss penalty.
		/// </summary>
		public const int RANDOM_OPPONENT_ID = -1;
		/// <summary>
		/// arenaRanking holds this value until the ranking response arrives. While it does,
		/// GetPotentialHonorForLosing returns zero.
		/// </summary>
		public const int INVALID_RANKING = 0;

		/// <summary>
		/// Moves Initialized -&gt; Preparing (base set up) -&gt; Battling (timer or first touch)
		/// -&gt; Finished (server finish reply). Only OnGroundTouched reads it, to end preparation
		/// early.
		/// </summary>
		private InternalState state;
		/// <summary>
		/// Seconds timestamp taken when the battle starts. Both start-time values sent to listeners
		/// are offsets from it.
		/// </summary>
		private int battleBeginTimestamp;
		private Timer battlePreparationTimer;
		/// <summary>
		/// Opponent id from the battle-player response. Every defender message is filtered against
		/// it, so defender data is ignored unless its UserId matches.
		/// </summary>
		private long ObjUserId;
		/// <summary>
		/// Maps soldier type id to the level stored by the server. ProcessSoldierInfo adds one
		/// before spawning.
		/// </summary>
		private Dictionary<int, int> soldierLevelMap;
		/// <summary>
		/// Defender heroes keyed by their server index id. A hero base building's Storage field is
		/// the key used to look up its hero.
		/// </summary>
		private Dictionary<int, MSG_RESP_HEROINFO_TEMP> heroIndexMap;
		private bool wasSpecificOpponentChoosen;
		private int arenaRanking;
		/// <summary>
		/// Handed to the BattleController in Init so the fight is recorded. Its ReplayData is
		/// completed and uploaded when the finish reply arrives.
		/// </summary>
		protected BattleRecorder battleRecorder;
		private uint battleReportId;
		/// <summary>
		/// These three flags gate the buffered replay. Buildings need hero info, and soldiers need
		/// both the building end flag and the soldier levels.
		/// </summary>
		private bool wasAllHeroInfoReceived;
		private bool wasAllBuildingInfoReceived;
		private bool wasAllSoldierLevelInfoReceived;
		/// <summary>
		/// Set by the first finish request, so later triggers do nothing.
		/// </summary>
		private bool finishRequested;
		/// <summary>
		/// Building messages received before hero info, kept in arrival order.
		/// </summary>
		private List<MSG_RESP_BUILDINFO> unprocessedBuildingInfo;
		/// <summary>
		/// Soldier messages received before both the building end flag and the soldier levels, kept
		/// in arrival order.
		/// </summary>
		private List<MSG_RESP_SOLDIERINFO> unprocessedSoldierInfo;

		/// <summary>
		/// The replay is written here only when the debug replay setting asks for it.
		/// </summary>
		public static readonly string PVP_REPLAY_FILENAME = Path.Combine(Application.temporaryCachePath, "last_pvp_battle_replay.dat");

		public PVPBattleManager (GameObject pParent) : base (pParent, true)
		{
			// WaitForBattleBaseSetup will not start the battle until outside code sets this to
			// true.
			IsSceneLoaded = false;
			
			wasAllHeroInfoReceived = false;
			wasAllBuildingInfoReceived = false;
			wasAllSoldierLevelInfoReceived = false;
			unprocessedBuildingInfo = new List<MSG_RESP_BUILDINFO> ();
			unprocessedSoldierInfo = new List<MSG_RESP_SOLDIERINFO> ();
			
			// Add listeners.
			NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError> ("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			NotificationCenter.Instance.AddListener<int> ("HERO_REVIVED_BY_MAGIC", OnHeroRevivedByMagic);
			// Register with Network messages.
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BATTLEPLAYER> (OnMessageReceived_MSG_RESP_BATTLEPLAYER, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_RACINGINFO> (OnMessageReceived_MSG_RESP_RACINGINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO> (OnMessageReceived_MSG_RESP_HEROINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO> (OnMessageReceived_MSG_RESP_BUILDINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL> (OnMessageReceived_MSG_RESP_SOLDIERLEVEL, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO> (OnMessageReceived_MSG_RESP_SOLDIERINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO> (OnMessageReceived_MSG_DBSERVER_ROLEINFO, ZenriTiaServerConnection.StateGame);
			ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE> (OnMessageReceived_MSG_RESP_FINISHBATTLE, ZenriTiaServerConnection.StateGame);

			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH", OnPVPBattleFinishRequest);
			//
			InputController = new BattleGroundInputController (battleController.GroundGrid);
			InputController.GroundTouchedEvent += OnGroundTouched;
			
			AttackingArmyManager = new PlayerAttackingArmyManager (battleController);
			AttackingArmyManager.Initialize ();

			battleController.MobileUnitManager.AttackingSoldierKilled += AttackingSoldierKilledEventHandler;
			battleController.MobileUnitManager.DefendingSoldierKilled += DefendingSoldierKilledEventHandler;
			battleController.MobileUnitManager.AttackingHeroKilled += AttackingHeroKilledEventHandler;
			battleController.MobileUnitManager.DefendingHeroKilled += DefendingHeroKilledEventHandler;
			battleController.MobileUnitManager.HeroSpawned += LayHeroEventHandler;
			battleController.MobileUnitManager.AllAttackingArmyKilled += AllDeployedAttackingArmyKilled;

			battleController.MagicManager.MagicDeployed += LayMagicEventHandler;

			battleController.BuildingManager.BuildingDestroyed += BuildingDestroyedEventHandler;
			battleController.BuildingManager.AllBuildingsDestroyed += AllBuildingsDestroyedEventHandler;
			battleController.BuildingManager.ResourcesWereStolen += ResourceStolenEventHandler;
			
			// The timer is stopped right after it is created, so the 30-second countdown only
			// begins in WaitForBattleBaseSetup.
			battlePreparationTimer = new Timer (30f);
			battlePreparationTimer.Stop();
			battlePreparationTimer.Elapsed += OnPreparationHasFinished;
			
			soldierLevelMap = new Dictionary<int, int>();
			heroIndexMap = new Dictionary<int, MSG_RESP_HEROINFO_TEMP>();
			
			state = InternalState.Initialized;
			wasSpecificOpponentChoosen = false;
			
			// The ranking is requested up front because GetPotentialHonorForLosing needs it once
			// the opponent's role info arrives.
			QueryForArenaRanking();
			arenaRanking = INVALID_RANKING;
		}

		/// <summary>
		/// Raised with the opponent's id when that opponent's role info arrives.
		/// </summary>
		public event Action<long> PVPInitialized;

		public BattleGroundInputController InputController { get; private set; }
		public PlayerAttackingArmyManager AttackingArmyManager { get; private set; }

		public bool IsSceneLoaded { get; set; }

		/// <summary>
		/// The recorder is created before the controller, so the controller is built with it and
		/// records into it.
		/// </summary>
		protected override void Init(GameObject pParent)
		{
			battleRecorder = new BattleRecorder ();
			battleController = new BattleController (pParent, battleRecorder, null); 
			battleController.ConstructInitialize ();
			InitCheckBattleTime ();
		}

		/// <summary>
		/// A disconnect only ends the battle locally. No finish request is sent to the server.
		/// </summary>
		private void OnGameDisconnect(ZenriTiaNetworkConstants.ZenriTiaNetworkError pErrorInfo)
		{
			battleController.FinishBattle();
		}

		/// <summary>
		/// Undoes everything the constructor set up, in matching groups. The maps are set to null
		/// afterwards, so calling handlers that use them after Dispose would throw.
		/// </summary>
		public override void Dispose()
		{
			// Remove listeners.
			NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError> ("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			NotificationCenter.Instance.RemoveListener<int> ("HERO_REVIVED_BY_MAGIC", OnHeroRevivedByMagic);
			// Unregister with Network messages.
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BATTLEPLAYER> (OnMessageReceived_MSG_RESP_BATTLEPLAYER);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_RACINGINFO> (OnMessageReceived_MSG_RESP_RACINGINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_HEROINFO> (OnMessageReceived_MSG_RESP_HEROINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BUILDINFO> (OnMessageReceived_MSG_RESP_BUILDINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERLEVEL> (OnMessageReceived_MSG_RESP_SOLDIERLEVEL);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_SOLDIERINFO> (OnMessageReceived_MSG_RESP_SOLDIERINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_DBSERVER_ROLEINFO> (OnMessageReceived_MSG_DBSERVER_ROLEINFO);
			ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_FINISHBATTLE> (OnMessageReceived_MSG_RESP_FINISHBATTLE);
			
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH", OnPVPBattleFinishRequest);
			
			InputController.GroundTouchedEvent -= OnGroundTouched;
			InputController.Dispose();

			battleController.MobileUnitManager.AttackingSoldierKilled -= AttackingSoldierKilledEventHandler;
			battleController.MobileUnitManager.DefendingSoldierKilled -= DefendingSoldierKilledEventHandler;
			battleController.MobileUnitManager.AttackingHeroKilled -= AttackingHeroKilledEventHandler;
			battleController.MobileUnitManager.DefendingHeroKilled -= DefendingHeroKilledEventHandler;
			battleController.MobileUnitManager.HeroSpawned -= LayHeroEventHandler;
			battleController.MobileUnitManager.AllAttackingArmyKilled -= AllDeployedAttackingArmyKilled;
			
			battleController.MagicManager.MagicDeployed -= LayMagicEventHandler;
			
			battleController.BuildingManager.BuildingDestroyed -= BuildingDestroyedEventHandler;
			battleController.BuildingManager.AllBuildingsDestroyed -= AllBuildingsDestroyedEventHandler;
			battleController.BuildingManager.ResourcesWereStolen -= ResourceStolenEventHandler;
			battleController.BuildingManager.ShowDefendArea (false);

			battlePreparationTimer.Elapsed -= OnPreparationHasFinished;
			battlePreparationTimer.Dispose();
			
			soldierLevelMap.Clear ();
			soldierLevelMap = null;
			heroIndexMap.Clear ();
			heroIndexMap = null;
			
			AttackingArmyManager.Dispose ();
			
			// The battle may have started, and WaitForBattleBaseSetup subscribes this update, so
			// it is removed here before the base cleanup.
			MonoBehaviourUtility.Instance.OnUpdateEvent -= UpdateBattleController;
			base.Dispose ();
		}

		/// <summary>
		/// Asks for the current user's own arena ranking. The reply is stored by
		/// OnMessageReceived_MSG_RESP_RACINGINFO.
		/// </summary>
		private void QueryForArenaRanking()
		{
			var queryArenaRanking = MsgFactory.Create<MSG_REQUEST_RACINGINFO> ();
			queryArenaRanking.UserId = AuthManager.Instance.UserID;
			ZenriTiaServerConnection.Instance.SendMessage (queryArenaRanking);
		}

		public void UpdateGroundCollider(GroundCollider pGroundCollider)
		{
			InputController.UpdateGroundCollider(pGroundCollider);
		}

		#region input_handling
		
		// event handler
		private void OnGroundTouched(Point2D pPoint)
		{
			// The first touch during preparation ends it early, so the begin-battle request goes
			// out before the army manager handles that same touch.
			if (state == InternalState.Preparing) {
				OnPreparationHasFinished (battlePreparationTimer);
			}
			AttackingArmyManager.GroundGridTouchedEventHandler (pPoint);
		}
		
		#endregion

		#region network_handling
		
		/// <summary>
		/// Asks the server for a battle against the given user or a random one. For example, -1
		/// gives wasSpecificOpponentChoosen false. The reply is handled by
		/// OnMessageReceived_MSG_RESP_BATTLEPLAYER.
		/// </summary>
		public void PrepareForPVPBattle(long pObjUserId)
		{
			// sent battle request to the server
			var battlePlayerRequest = MsgFactory.Create<MSG_REQUEST_BATTLEPLAYER> ();
			battlePlayerRequest.UserId = AuthManager.Instance.UserID;
			battlePlayerRequest.ObjUserId = pObjUserId;
			ZenriTiaServerConnection.Instance.SendMessage (battlePlayerRequest);
			wasSpecificOpponentChoosen = (pObjUserId != RANDOM_OPPONENT_ID);
		}
		
		/// <summary>
		/// Reached either from the timer or from an early touch. Stopping the timer keeps it from
		/// firing again after a touch has already started the battle.
		/// </summary>
		private void OnPreparationHasFinished(Timer pTimer)
		{
			pTimer.Stop();

			state = InternalState.Battling;
			var beginBattleRequest = MsgFactory.Create<MSG_REQUEST_BEGINBATTLE> ();
			ZenriTiaServerConnection.Instance.SendMessage (beginBattleRequest);
			battleController.BuildingManager.ShowDefendArea (false);
			// The value sent is the begin timestamp plus 240 seconds. For example, a begin time of
			// 1000 sends 1240.
			NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", battleBeginTimestamp + 240);
		}

		private void OnPVPInitialized(long pObjUserId)
		{
			if (PVPInitialized != null)
			{
				PVPInitialized(pObjUserId);
			}
		}
		
		/// <summary>
		/// Building destruction, the loss of all attackers and the finish notification can all end
		/// up here, but only the first call does anything.
		/// </summary>
		private void OnPVPBattleFinishRequest()
		{
			if (finishRequested)
			{
				return;
			}
			finishRequested = true;

			InputController.OnBattleOver();
			
			// the finish message is sent two frames later, so that calls still pending
			// in this frame are processed before the battle is stopped
			
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH", OnPVPBattleFinishRequest);
			// The listener is removed first so the notification cannot start a second coroutine.
			MonoBehaviourUtility.Instance.StartCoroutine (DelayedFinishBattleMessageSender ());
		}

		/// <summary>
		/// Waits for the end of two frames before sending the finish request, as the comment above
		/// explains.
		/// </summary>
		private IEnumerator DelayedFinishBattleMessageSender()
		{
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			MSG_REQUEST_FINISHBATTLE requestMsg = MsgFactory.Create<MSG_REQUEST_FINISHBATTLE>();
			ZenriTiaServerConnection.Instance.SendMessage(requestMsg);
		}
		
		private void AllBuildingsDestroyedEventHandler()
		{
			OnPVPBattleFinishRequest();
		}
		
		/// <summary>
		/// A finish is requested only when HasAttackers reports false. Otherwise the player still
		/// has attackers and the battle goes on.
		/// </summary>
		private void AllDeployedAttackingArmyKilled()
		{
			if (!AttackingArmyManager.HasAttackers()) {
				OnPVPBattleFinishRequest ();
			}
		}
		
		/// <summary>
		/// Defender loss reports use Type 0 for soldiers, 1 for heroes and 2 for buildings. For a
		/// building, Id carries its maximum health converted to int.
		/// </summary>
		private void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
		{
			MSG_REQUEST_DEFENDERBATTLELOSING schedule = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
			schedule.Type = 2;
			schedule.BuildingIndexId = pBuildingEntity.IndexId;
			schedule.Id = Convert.ToInt32(pBuildingEntity.MaxHealth);
			ZenriTiaServerConnection.Instance.SendMessage(schedule);
		}

		private void DefendingSoldierKilledEventHandler (int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			MSG_REQUEST_DEFENDERBATTLELOSING schedule = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
			schedule.Type = 0;
			schedule.Id = pSoldierId;
			schedule.BuildingIndexId = pArmyCampBaseId;
			ZenriTiaServerConnection.Instance.SendMessage(schedule);
		}

		/// <summary>
		/// The army camp is notified before the attacker loss report (Type 0) is sent, with the
		/// camp id as TargetId.
		/// </summary>
		private void AttackingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", pArmyCampBaseId, pSoldierId);

			MSG_REQUEST_ATTACKERBATTLELOSING schedule = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
			schedule.Type = 0;
			schedule.Id = pSoldierId;
			schedule.TargetId = pArmyCampBaseId;
			ZenriTiaServerConnection.Instance.SendMessage(schedule);
		}
		
		private void DefendingHeroKilledEventHandler(int pUniqueId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
		{
			MSG_REQUEST_DEFENDERBATTLELOSING schedule = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
			schedule.Type = 1;
			schedule.Id = pUniqueId;
			ZenriTiaServerConnection.Instance.SendMessage(schedule);
		}
		
		/// <summary>
		/// Attacker hero losses use Type 1 and carry only the hero's unique id.
		/// </summary>
		private void AttackingHeroKilledEventHandler(int pUniqueId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
		{
			NotificationCenter.Instance.Notify<int>("HERO_KILLED", pUniqueId);
			
			MSG_REQUEST_ATTACKERBATTLELOSING schedule = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
			schedule.Type = 1;
			schedule.Id = pUniqueId;
			ZenriTiaServerConnection.Instance.SendMessage(schedule);
		}
		
		/// <summary>
		/// Reports a spawned hero to the server by its unique id, which matches the hero index id.
		/// </summary>
		private void LayHeroEventHandler(int pUniqueId, int pHeroId, int pHeroLevel, int pSkillLevel, int pBaseId)
		{
			MSG_REQUEST_BATTLELAYHERO schedule = MsgFactory.Create<MSG_REQUEST_BATTLELAYHERO>();
			schedule.HeroIndexId = pUniqueId;
			ZenriTiaServerConnection.Instance.SendMessage(schedule);
		}
		
		/// <summary>
		/// Magic is reported as an attacker loss. Gang magic uses Type 3 and sends the id of the
		/// flag found by magic id and level; other magic uses Type 2 with the magic id itself.
		/// </summary>
		protected void LayMagicEventHandler (int pMagicId, int pLevel, int pTargetId)
		{
			NotificationCenter.Instance.Notify<int> ("JALVEDOR.NC.Manager.Magic.MAGIC_DEPLOYED_MAGIC", pMagicId);
			
			MSG_REQUEST_ATTACKERBATTLELOSING schedule = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
			
			bool isGangMagic = GameData.Instance.MagicData.GetMagicData (pMagicId).IsGangMagic;
			schedule.Type = isGangMagic ? 3 : 2;
			schedule.Id = isGangMagic ? GameData.Instance.GangData.FlagsData.GetFlagDataByMagicIDandLevel(pMagicId, pLevel).ID : pMagicId;
			schedule.TargetId = pTargetId;
			ZenriTiaServerConnection.Instance.SendMessage(schedule);
		}
		
		/// <summary>
		/// Gold entries and then crystal entries are packed one after another into a single Data
		/// array. For example, 2 gold and 1 crystal building give indices 0 and 1 for gold, index 2
		/// for crystal, and DataLen 3.
		/// </summary>
		private void ResourceStolenEventHandler(Dictionary<int, int> goldStolem, Dictionary<int, int>crystalStolen)
		{
			MSG_REQUEST_GETBATTLERESOURCE goldMulti = MsgFactory.Create<MSG_REQUEST_GETBATTLERESOURCE>();
			int i = 0;
			foreach (KeyValuePair<int, int> de in goldStolem)
			{
				goldMulti.Data[i].BuildingIndexId = de.Key;
				goldMulti.Data[i].Value = de.Value;
				i++;
			}
			foreach (KeyValuePair<int, int> de in crystalStolen)
			{
				goldMulti.Data[i].BuildingIndexId = de.Key;
				goldMulti.Data[i].Value = de.Value;
				i++;
			}
			goldMulti.DataLen = i;
			ZenriTiaServerConnection.Instance.SendMessage(goldMulti);
		}
		#endregion
		#region network_response
		/// <summary>
		/// On success, stores the opponent and report ids used later for filtering and replay
		/// upload. On failure, message id 68 is always sent; error codes 1, 2 and 3 choose a title
		/// id, and any other code leaves it at 0.
		/// </summary>
		private void OnMessageReceived_MSG_RESP_BATTLEPLAYER(IMessage pMessage)
		{
			MSG_RESP_BATTLEPLAYER response = NetMsg.Cast<MSG_RESP_BATTLEPLAYER>(pMessage);
			if (response.ErrorCode == 0)
			{
				ObjUserId = response.ObjUserId;
				battleReportId = response.ReportId;
			}
			else
			{
				int errorMessageId = 68;
				int errorTitleId = 0;
				if(response.ErrorCode == 1){
					errorTitleId = 1511;
				} else if(response.ErrorCode == 2){
					errorTitleId = 1510;
				} else if(response.ErrorCode == 3){
					errorTitleId = 1514;
				}
				NotificationCenter.Instance.Notify<int, int> ("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_ATTACK_FAIL", errorMessageId, errorTitleId);
			}
		}
		
		private void OnMessageReceived_MSG_RESP_HEROINFO(IMessage pMessage)
		{
			MSG_RESP_HEROINFO response = NetMsg.Cast<MSG_RESP_HEROINFO>(pMessage);
			// The map is cleared first, so each hero message replaces the previous set rather than
			// adding to it.
			heroIndexMap.Clear ();
			if (response.UserId == ObjUserId)
			{
				for (int dataIndex = 0; dataIndex < response.DataLen; ++dataIndex)
				{
					MSG_RESP_HEROINFO_TEMP item = response.Data[dataIndex];
					bool doesHeroTypeExist = HeroManager.Instance.DoesHeroTypeExist((int)item.HeroId);
					if (doesHeroTypeExist == true)
					{
						// Only known hero types are kept. If an index id appears twice, the first
						// entry wins.
						if (!heroIndexMap.ContainsKey((int)item.IndexId))
						{
							heroIndexMap.Add((int)item.IndexId, item);
						}
					}
				}
			}
			// The flag is set even when UserId does not match, so buffered building messages are
			// still replayed.
			wasAllHeroInfoReceived = true;
			CheckAndHandleUnprocessedBuildingInfo (); 
		}
		
		/// <summary>
		/// Replays buffered building messages in arrival order, sets the end flag if one of them
		/// carried it, then tries to release soldiers.
		/// </summary>
		private void CheckAndHandleUnprocessedBuildingInfo()
		{
			if (wasAllHeroInfoReceived)
			{
				for (int i = 0; i < unprocessedBuildingInfo.Count; ++i)
				{
					MSG_RESP_BUILDINFO info = unprocessedBuildingInfo[i];
					ProcessBuildingInfo(info);
					if (info.EndFlag == 1)
					{
						wasAllBuildingInfoReceived = true;
					}
				}
				unprocessedBuildingInfo.Clear();
				CheckAndHandleUnprocessedSoldierInfo();
			}
		}
		
		private void OnMessageReceived_MSG_RESP_BUILDINFO(IMessage pMessage)
		{
			MSG_RESP_BUILDINFO response = NetMsg.Cast<MSG_RESP_BUILDINFO>(pMessage);
			
			// Buildings are held back until hero info is in, because hero bases look up their
			// defender in heroIndexMap.
			if (wasAllHeroInfoReceived)
			{
				ProcessBuildingInfo(response);
				// EndFlag is checked here for messages handled directly. A final message that was
				// buffered sets wasAllBuildingInfoReceived when it is replayed.
				if (response.EndFlag == 1)
				{
					wasAllBuildingInfoReceived = true;
					CheckAndHandleUnprocessedSoldierInfo();
				}
			}
			else
			{
				unprocessedBuildingInfo.Add (response);
			}
		}
		
		/// <summary>
		/// Places every building of the opponent's message. Each hero base also gets its defender
		/// hero, if the map has an entry for the hero index stored in the building's Storage.
		/// </summary>
		private void ProcessBuildingInfo(MSG_RESP_BUILDINFO pMsg)
		{
			if (pMsg.UserId == ObjUserId)
			{
				for (int dataIndex = 0; dataIndex < pMsg.DataLen; ++dataIndex)
				{
					MSG_RESP_BUILDINFO_TEMP item = pMsg.Data[dataIndex];
					
					battleController.BuildingManager.AddBuilding(item.BuildingId, item.LevelId, item.IndexId, item.Storage, item.PosX, item.PosY, false);
					
					// Add the defender hero at the hero base.
					if (BuildingDataBag.GetBuildingType((int)item.BuildingId) == BuildingDataBag.BuildingType.HeroBase)
					{
						int heroIndex = item.Storage;
						if (heroIndexMap.ContainsKey(heroIndex))
						{
							MSG_RESP_HEROINFO_TEMP heroInfo = heroIndexMap[heroIndex];
							
							HeroData heroData = GameData.Instance.HeroData.GetHeroData((int)heroInfo.HeroId);
							int heroLevel = HeroManager.Instance.GetHeroLevel(heroInfo.HeroId, (int)heroInfo.Exp);
							
							// The level is always replaced by the GetSkillLevel result below. Only
							// the quality fallback, Green when hero data is missing, actually
							// affects the outcome.
							int skillLevel = 1; // Set a valid default in case thing go wrong.
							// Properly set skill level if you can.
							HeroQuality heroQuality = HeroQuality.Green; // Set a valid default in case thing go wrong.
							
							if (heroData != null)
							{
								heroQuality = heroData.Quality;
							}
							skillLevel = HeroSkillLevelsDataBag.GetSkillLevel((int)heroInfo.SkillExp, heroQuality);
							
							// Add the hero.
							battleController.MobileUnitManager.AddDefenderHero (item.IndexId, // BaseIndexId = hero base index id
							                                                    heroInfo.HeroId,
							                                                    heroInfo.IndexId, // UniqueId = ServerId
							                                                    heroLevel,
							                                                    skillLevel,
							                                                    heroInfo.TalentId,
							                                                    false,
							                                                    null // No air defense. This is for base defenders.
							);
						}
					}
				}
				
				// Show defend area after it was updated.
				battleController.BuildingManager.ShowDefendArea(true);
			}
		}
		
		private void OnMessageReceived_MSG_RESP_SOLDIERLEVEL(IMessage pMessage)
		{
			MSG_RESP_SOLDIERLEVEL response = NetMsg.Cast<MSG_RESP_SOLDIERLEVEL>(pMessage);
			
			// The map is cleared first, so a later level message replaces the earlier one. For
			// duplicate soldier ids, the first level is kept.
			soldierLevelMap.Clear ();
			
			if (response.UserId == ObjUserId)
			{
				for (int dataIndex = 0; dataIndex < response.DataLen; ++dataIndex)
				{
					MSG_RESP_SOLDIERLEVEL_TEMP info = response.Data[dataIndex];
					int soldierId = (int)info.SoldierId;
					if (!soldierLevelMap.ContainsKey(soldierId))
					{
						soldierLevelMap.Add (soldierId, (int)info.Level);
					}
				}
			}
			// Set even when UserId does not match, so buffered soldiers are still released.
			wasAllSoldierLevelInfoReceived = true;
			CheckAndHandleUnprocessedSoldierInfo (); 
		}
		
		/// <summary>
		/// Releases buffered soldier messages in arrival order once both prerequisites hold.
		/// Otherwise they stay buffered.
		/// </summary>
		private void CheckAndHandleUnprocessedSoldierInfo()
		{
			if (wasAllSoldierLevelInfoReceived && wasAllBuildingInfoReceived)
			{
				for (int i = 0; i < unprocessedSoldierInfo.Count; ++i)
				{
					MSG_RESP_SOLDIERINFO info = unprocessedSoldierInfo[i];
					ProcessSoldierInfo(info);
				}
				unprocessedSoldierInfo.Clear();
			}
		}
		
		private void OnMessageReceived_MSG_RESP_SOLDIERINFO(IMessage pMessage)
		{
			MSG_RESP_SOLDIERINFO response = NetMsg.Cast<MSG_RESP_SOLDIERINFO>(pMessage);
			
			if (wasAllSoldierLevelInfoReceived && wasAllBuildingInfoReceived)
			{
				ProcessSoldierInfo(response);
			}
			else
			{
				unprocessedSoldierInfo.Add (response);
			}
		}
		
		/// <summary>
		/// The spawn level is the stored level plus one. For example, stored 2 spawns at level 3,
		/// and a missing entry spawns at level 1. Num copies are added, each at the message's
		/// building.
		/// </summary>
		private void ProcessSoldierInfo(MSG_RESP_SOLDIERINFO pMsgSoldierInfo)
		{
			if (pMsgSoldierInfo.UserId == ObjUserId)
			{
				for (int dataIndex = 0; dataIndex < pMsgSoldierInfo.DataLen; ++dataIndex)
				{
					MSG_RESP_SOLDIERINFO_TEMP item = pMsgSoldierInfo.Data[dataIndex];
					
					int level = 1;
					if (soldierLevelMap.ContainsKey((int)item.Id))
					{
						level = soldierLevelMap[(int)item.Id] + 1;
					}
					
					for (int i = 0; i < item.Num; ++i)
					{
						battleController.MobileUnitManager.AddDefenderSoldier (item.Id, pMsgSoldierInfo.BuildingIndexId, level, false, null);
					}
				}
			}
		}
		
		private void OnMessageReceived_MSG_RESP_RACINGINFO (IMessage pMessage)
		{
			MSG_RESP_RACINGINFO response = NetMsg.Cast<MSG_RESP_RACINGINFO> (pMessage);
			// No user check is made: whatever rank arrives becomes the one used for the loss
			// honor.
			arenaRanking = (int)response.RankId;
		}
		
		/// <summary>
		/// Only the opponent's role info counts. It completes setup and starts the wait for loading
		/// and the scene.
		/// </summary>
		private void OnMessageReceived_MSG_DBSERVER_ROLEINFO(IMessage pMessage)
		{
			MSG_DBSERVER_ROLEINFO response = NetMsg.Cast<MSG_DBSERVER_ROLEINFO>(pMessage);
			if (response.UserId == ObjUserId)
			{
				OnPVPInitialized(ObjUserId);
				// Scales the integer percentage by 0.0001. For example, 2500 becomes a loot scale
				// of 0.25.
				float stolenProtectedWallBonusScale = ((float)response.BattleResPer) * 0.0001f;
				battleController.BuildingManager.SetResourceBaseLootScale (stolenProtectedWallBonusScale);
				
				int potentialHonorForWin = GetPotentialHonorForWinning (response);
				battleController.SetUIHonorForWinning (potentialHonorForWin);
				
				int potentialHonorForLoss = GetPotentialHonorForLosing (response);
				battleController.SetUIHonorForLosing (potentialHonorForLoss);

				// The name bytes are decoded as UTF-8 up to the length GetCStringSize returns.
				string objUserName = Encoding.UTF8.GetString(response.Name, 0, Text.GetCStringSize(response.Name));

				LoadingManager.Instance.SetAllInfoReceived();
				MonoBehaviourUtility.Instance.StartCoroutine(WaitForBattleBaseSetup (ObjUserId, objUserName, response.BattlePower));
			}
		}

		/// <summary>
		/// Win honor applies only against a random opponent; a chosen one gives 0. It is five times
		/// the power ratio, truncated and capped at 20. For example, 1200/1000 gives 6, and
		/// 5000/1000 gives 25, capped to 20.
		/// </summary>
		private int GetPotentialHonorForWinning (MSG_DBSERVER_ROLEINFO pOpponent)
		{
			int result = 0;
			if ( !wasSpecificOpponentChoosen )
			{
				DataContainer<PlayerData> pd = DataCenter.Instance.GetData<PlayerData> ("JALVEDOR.SharedData.PlayerData"); 
				int myPower = (int)pd.Data.Might;
				float winning = (float)pOpponent.BattlePower / myPower;
				int pointReward = (int)(winning * 5);
				int limitedReward = Math.Min (20, pointReward);
				result = limitedReward;
			}
			return result;
		}

		/// <summary>
		/// The loss honor is negative: the penalty rate times the arena reward for the stored
		/// ranking, truncated. For example, when stronger against a random opponent with a reward
		/// of 300, the result is 0.2 * 300, giving -60.
		/// </summary>
		private int GetPotentialHonorForLosing (MSG_DBSERVER_ROLEINFO pOpponent)
		{
			DataContainer<PlayerData> pd = DataCenter.Instance.GetData<PlayerData> ("JALVEDOR.SharedData.PlayerData"); 
			int myPower = (int)pd.Data.Might;
			
			float penalty = 0;
			// Counts as winning only when own power is strictly greater. Equal power takes the
			// weaker branches.
			bool isWinningPvpBattle = myPower > pOpponent.BattlePower;
			if (isWinningPvpBattle  && wasSpecificOpponentChoosen)
			{
				penalty = 0.1f;
			}
			else if (isWinningPvpBattle && !wasSpecificOpponentChoosen) 
			{
				penalty = 0.2f;
			} 
			else if (!isWinningPvpBattle && wasSpecificOpponentChoosen) 
			{
				penalty = 0.05f;
			}
			else
			{
				penalty = 0.1f;
			}
			
			RacingRewardData data = GameData.Instance.RacingRewardData.GetRacingRewardDataByType (0);
			int arenaReward = 0;
			// With no ranking yet, or no reward data for type 0, the base points stay 0 and the
			// honor is 0.
			if ((arenaRanking != INVALID_RANKING) && (data != null)) 
			{
				arenaReward = data.GetRacingAwardValue (arenaRanking);
			}
			int basePoints = arenaReward;
			int honor = -(int)(penalty * basePoints);
			return honor;
		}
		
		/// <summary>
		/// Waits for loading first and then for the scene, checking once per frame. The battle
		/// power arrives here as pObjReputation.
		/// </summary>
		private IEnumerator WaitForBattleBaseSetup (long pObjUserId, string pObjUserName, uint pObjReputation)
		{
			while ( !(LoadingManager.Instance.IsLoadingDone () ))
			{
				yield return null;
			}
			while ( !(IsSceneLoaded) ) { yield return null; }
			battleController.BuildingManager.StaticBatchBuildings();
			battleController.StartBattle ();
			// The per-frame update starts only once StartBattle has run, and Dispose removes it.
			MonoBehaviourUtility.Instance.OnUpdateEvent += UpdateBattleController;
			battleBeginTimestamp = Time.GetCurrentTimeStampSec ();
			battlePreparationTimer.Start ();
			state = InternalState.Preparing;
			PlayerManager.Instance.RemoveProtectionClientSide ();
			
			var parameters = new PvpBattleHasOpenedParams ();
			// The opening time is the begin timestamp plus 30, which matches the preparation
			// timer's 30 seconds.
			parameters.battleStartTime = battleBeginTimestamp + 30;
			parameters.opponentId = pObjUserId;
			parameters.opponentName = pObjUserName;
			parameters.wasSpecificOpponentChosen = wasSpecificOpponentChoosen;
			parameters.opponentReputation = pObjReputation;
			NotificationCenter.Instance.Notify<PvpBattleHasOpenedParams> ("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", parameters);
		}
		
		#endregion
		
		/// <summary>
		/// Called every frame from the utility's update event to advance the battle and the battle
		/// coroutine processor.
		/// </summary>
		protected void UpdateBattleController ()
		{
			battleController.Update ();
			BattleUtils.CoroutineProcessor.Update ();
		}
		
		#region battle_end
		private void OnMessageReceived_MSG_RESP_FINISHBATTLE (IMessage pMessage)
		{
			// Builds the result from the server's reply and stops the battle before the replay
			// data is completed. The replay is saved to a file only when the debug setting asks
			// for it, and it is always uploaded under the report id.
			state = InternalState.Finished;
			MSG_RESP_FINISHBATTLE response = NetMsg.Cast<MSG_RESP_FINISHBATTLE> (pMessage);
			BattleResultData result = new BattleResultData ();
			result.FinishFlag = (BattleResultData.Finishing)response.FinishFlag;
			result.DeadHeroCount = response.LayHeroLen;
			result.EarnedCrystal = response.Crystal;
			result.EarnedMoney = (int)response.Money;
			result.StarsEarned = response.WinFlag;
			result.EarnedShards = response.HeroChip;
			result.EarnedHeroExperience = (int)response.HeroExp;
			result.EarnedHonorPoints = (int)response.AttackerWinPoint;
			result.ParseContents (response.Content);
			battleController.FinishBattle ();
			
			var replayData = battleRecorder.ReplayData;
			replayData.SetBattleResults (result);
			replayData.UserData.SetData (AuthManager.Instance.UserID, ObjUserId);
			
			ReplaySettingsData replaySettings = DataCenter.Instance.GetData<ReplaySettingsData> (ReplaySettingsData.DEBUG_REPLAY).Data;
			if (replaySettings.ShouldSavePvPReplayFile) {
				replayData.SerializeToFile (PVP_REPLAY_FILENAME);
			}
			ReplayUtils.UploadReplay (battleReportId, replayData); 

			// Listeners learn the result only after the end-of-battle delay, not as soon as the
			// reply arrives.
			MonoBehaviourUtility.Instance.StartCoroutine (DelayedBattleFinishedNotification (END_BATTLE_NOTIFICATION_DELAY, result));
		}

		private IEnumerator DelayedBattleFinishedNotification(float pDelayTime, BattleResultData pResult)
		{
			yield return new WaitForSeconds(pDelayTime);
			NotificationCenter.Instance.Notify<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", pResult);
		}

		/// <summary>
		/// Passes a revive triggered by magic on as a general hero-revived notification with the
		/// same server index.
		/// </summary>
		private void OnHeroRevivedByMagic(int pHeroServerIndex)
		{
			NotificationCenter.Instance.Notify<int> ("HERO_REVIVED", pHeroServerIndex);
		}
		#endregion
		/// <summary>
		/// Steps of a single battle. Nothing here moves the state backwards.
		/// </summary>
		private enum InternalState
		{
			Initialized,
			Preparing,
			Battling,
			Finished
		}
	}
}
