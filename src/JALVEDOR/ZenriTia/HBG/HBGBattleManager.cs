/*
 * Runs a defensive battle in which the server supplies attacking bosses and soldiers and the
 * player's own base defends. There are two modes: TurfTactics plays a range of waves, and the
 * other mode plays a single boss fight. The constructor registers network handlers and
 * notification listeners for the chosen mode, and Dispose removes the same set. Start sets State
 * to Initializing, and every later change of State goes through OnStateChange, which sends server
 * requests and starts coroutines that set the next State. Server status responses decide whether
 * another wave follows or the battle ends. Rewards and play time build up in resultData, which is
 * sent to the UI in ShowResult.
 */
using UnityEngine;

using JALVEDOR.NC;
using JALVEDOR.ZenriTia.Network;
using JALVEDOR.Network;
using JALVEDOR.Timers;
using JALVEDOR.Util;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Buildings;
using JALVEDOR.ZenriTia.Battle;
using System.Collections.Generic;
using JALVEDOR.NC.Context;
using JALVEDOR.GameContext;

namespace JALVEDOR.ZenriTia.HBG
{
	/// <summary>
	/// Lifetime is: construct with a mode, call Start with a camera controller, then Dispose once
	/// the result has been shown.
	/// </summary>
	public class HBGBattleManager : BattleManager
	{
		/// <summary>
		/// A normal run passes through these states in the listed order, with PrepareBattle to
		/// PrepareNextWave repeating once per wave. Null is only the starting value, so that the
		/// first assignment of Initializing counts as a change.
		/// </summary>
		public enum InternalState
		{
			Initializing,
			PrepareBattle,
			Battling,
			RequestFinish,
			PrepareNextWave,
			Finished,
			ShowResult,
			Null
		}

		/// <summary>
		/// Each frame this is multiplied by the target's pixel offset from screen centre. For
		/// example, a target 200 px right of centre gives a simulated swipe of 20 px.
		/// </summary>
		private static readonly float AUTOMATIC_PANNING_AMOUNT_FACTOR = 0.1f;	// size of the swipe.
		/// <summary>
		/// Spread in tiles of individual spawn points around the chosen spot or strip.
		/// </summary>
		private static readonly int BOSS_RANDOM_POSITION_SHIFT = 3;
		/// <summary>
		/// Distance in tiles kept from the grid edges when picking spawn coordinates.
		/// </summary>
		private static readonly int BOSS_RANDOM_POSITION_BORDER = 5;

		/// <summary>
		/// Level or tier this battle was created for; used for tier data, the UI and records.
		/// </summary>
		private int levelID;
		/// <summary>
		/// First and last wave IDs (inclusive). In TurfTactics they come from DefensiveBattleData;
		/// otherwise both equal levelID, so a single won fight ends the battle.
		/// </summary>
		private int startAttackID;
		private int endAttackID;
		/// <summary>
		/// Advances by one after each won wave, and is sent in every info and start request.
		/// </summary>
		private int currentAttackID;
		private bool isWin;
		/// <summary>
		/// Set by the loading-screen notification; WaitForInitialized waits for it before the
		/// battle starts.
		/// </summary>
		private bool isLoadingScreenHidden;
		/// <summary>
		/// Seconds timestamp taken on entering PrepareBattle and Battling, used to give the UI a
		/// countdown end time.
		/// </summary>
		private int battleTimestamp;

		/// <summary>
		/// Wave time limit of 180 seconds. When it elapses the battle moves to RequestFinish.
		/// </summary>
		private JALVEDOR.Timers.Timer battleTimer;
		private JalvedorRandom random;

		private DefensiveBattleDataBag battleData;
		/// <summary>
		/// Accumulates play time and rewards over all waves and is sent whole with SHOW_RESULT.
		/// </summary>
		private HBGContextNotification.ResultData resultData;
		/// <summary>
		/// Filled by the spawn callbacks in CreateAttacker so that ClearAttackers can remove
		/// exactly the units spawned for the current wave.
		/// </summary>
		private List<AbstractBattleMobileUnit> attackerUnits;
		/// <summary>
		/// Filled by server responses. WaitForInitialized treats an empty list as meaning the info
		/// has not arrived yet.
		/// </summary>
		private List<HBGConsts.BossInfo> attackBossInfo;
		private List<HBGConsts.SoldierInfo> attackSoldierInfo;

		private WorldCameraController cameraController;
		/// <summary>
		/// World point that CameraUpdate pans toward while MoveCameraCoroutine is running.
		/// </summary>
		private Vector3 cameraTargetWorldPos = Vector3.zero;

		/// <summary>
		/// NONE means the constructor returned before any registration.
		/// </summary>
		private HBGMode curMode = HBGMode.NONE;

		private InternalState state = InternalState.Null;
		public InternalState State
		{
			get	{ return state; }
			// OnStateChange runs only for a real change, so setting the same state twice does
			// nothing. The field is updated first, so code running inside OnStateChange already
			// sees the new state.
			set
			{
				if (state != value)
				{
					InternalState oldState = state;
					state = value;

					OnStateChange(oldState, value);
				}
			}
		}

		/// <summary>
		/// The body subscribes to battleController events, so it relies on battleController already
		/// being set when the body runs.
		/// </summary>
		public HBGBattleManager(HBGMode pMode, int pLevelID, GameObject pObject)
			: base(pObject, true)
		{
			// With NONE the method returns before any registration, so the timer, lists and
			// resultData keep their default values.
			if (pMode == HBGMode.NONE)
			{
				return;
			}
			
			// instance variable init
			this.curMode = pMode;
			this.levelID = pLevelID;

			// TurfTactics reads its wave range from data. For example, a begin ID of 10 and an end
			// ID of 12 gives three waves.
			if (this.curMode == HBGMode.TurfTactics)
			{
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_SOLDIER>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_SOLDIER, ZenriTiaServerConnection.StateGame);
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_HERO>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_HERO, ZenriTiaServerConnection.StateGame);
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_STATUS>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_STATUS, ZenriTiaServerConnection.StateGame);
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_REWARD>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_REWARD, ZenriTiaServerConnection.StateGame);

				// Only this mode keeps battleData; ResultUpdate uses it for trophy lookup in
				// TurfTactics only.
				this.battleData = GameData.Instance.DefensiveBattleData;
				this.startAttackID = battleData.GetBeginWaveID(levelID);
				this.endAttackID = battleData.GetEndWaveID(levelID);
				this.currentAttackID = this.startAttackID;
			}
			else
			{
				// Any mode other than TurfTactics and NONE uses the boss-fight messages, and its
				// wave range collapses to levelID.
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_INFO>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_INFO, ZenriTiaServerConnection.StateGame);
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_HERO>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_HERO, ZenriTiaServerConnection.StateGame);
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_STATUS>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_STATUS, ZenriTiaServerConnection.StateGame);
				ZenriTiaServerConnection.Instance.RegisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_REWARD>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_REWARD, ZenriTiaServerConnection.StateGame);

				this.battleData = null;
				this.startAttackID = levelID;
				this.endAttackID = levelID;
				this.currentAttackID = levelID;
			}

			// event init
			battleController.BuildingManager.BuildingDestroyed += BuildingDestroyedEventHandler;
			battleController.BuildingManager.AllBuildingsDestroyed += AllBuildingsDestroyedEventHandler;

			battleController.MobileUnitManager.AttackingSoldierKilled += AttackingSoldierKilledEventHandler;
			battleController.MobileUnitManager.DefendingSoldierKilled += DefendingSoldierKilledEventHandler;
			battleController.MobileUnitManager.AttackingHeroKilled += AttackingHeroKilledEventHandler;
			battleController.MobileUnitManager.DefendingHeroKilled += DefendingHeroKilledEventHandler;
			battleController.MobileUnitManager.AllAttackingArmyKilled += AllAttackingArmyKilledEventHandler;

			// UI, loading, disconnect and trap notifications. Dispose removes them using the same
			// keys.
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Context.HBGContex.PRESS_END_BATTLE", PressEndNotificationHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.UI.LOADING_SCREEN_WILL_BE_HIDDEN", LoadingScreenHiddenNotificationHandler);
			NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", GameDisconnectNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.TrapManager.BATTLE_TRAP_TRIGGERED", TrapTriggeredNotificationHandler);

			// instance variable init
			battleTimer = new Timer(180f);
			battleTimer.Stop();
			battleTimer.Elapsed += BattleTimeUpEventHandler;

			this.isWin = false;
			this.isLoadingScreenHidden = false;
			this.attackBossInfo = new List<HBGConsts.BossInfo>();
			this.attackSoldierInfo = new List<HBGConsts.SoldierInfo>();
			// A trophy of -1 and an earnBossId of -1 mean none. The earn fields start at zero
			// because AddReward adds to them.
			this.resultData = default(HBGContextNotification.ResultData);
			this.resultData.curMode = this.curMode;
			this.resultData.isWin = false;
			this.resultData.newRecord = false;
			this.resultData.totalPlayTime = 0;
			this.resultData.trophy = -1;
			this.resultData.earnBossGems = 0;
			this.resultData.earnCash = 0;
			this.resultData.earnExp = 0;
			this.resultData.earnJuice = 0;
			this.resultData.earnStreetCredit = 0;
			this.resultData.earnGold = 0;
			this.resultData.earnBossId = -1;
			this.resultData.earnBoss = false;
			// Seeded from the frame start time, so spawn positions differ between runs.
			this.random = new JalvedorRandom((int)Time.GetTimeAtStartOfCurrentFrame());
			this.attackerUnits = new List<AbstractBattleMobileUnit>();
		}

		#region Base Members

		/// <summary>
		/// Clears static BattleUtils state before a fresh BattleController is built, so nothing
		/// carries over from a previous battle.
		/// </summary>
		override protected void Init(GameObject pParent)
		{
			BattleUtils.Reset();
			battleController = new BattleController(pParent, null, null);
			battleController.ConstructInitialize();
		}
		
		/// <summary>
		/// Mirrors the constructor. The mode branch must match the one taken at construction so
		/// that the same handlers are removed.
		/// </summary>
		override public void Dispose()
		{
			if (this.curMode == HBGMode.TurfTactics)
			{
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_SOLDIER>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_SOLDIER);
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_HERO>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_HERO);
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_STATUS>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_STATUS);
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_MONSTER_ATTACK_REWARD>(OnMessageReceived_MSG_RESP_MONSTER_ATTACK_REWARD);
			}
			else
			{
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_INFO>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_INFO);
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_HERO>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_HERO);
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_STATUS>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_STATUS);
				ZenriTiaServerConnection.Instance.UnregisterOnMessageReceivedDelegate<MSG_RESP_BIG_BAD_BOSS_REWARD>(OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_REWARD);
			}

			battleController.BuildingManager.BuildingDestroyed -= BuildingDestroyedEventHandler;
			battleController.BuildingManager.AllBuildingsDestroyed -= AllBuildingsDestroyedEventHandler;
			battleController.MobileUnitManager.AttackingSoldierKilled -= AttackingSoldierKilledEventHandler;
			battleController.MobileUnitManager.DefendingSoldierKilled -= DefendingSoldierKilledEventHandler;
			battleController.MobileUnitManager.AttackingHeroKilled -= AttackingHeroKilledEventHandler;
			battleController.MobileUnitManager.DefendingHeroKilled -= DefendingHeroKilledEventHandler;
			battleController.MobileUnitManager.AllAttackingArmyKilled -= AllAttackingArmyKilledEventHandler;

			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Context.HBGContex.PRESS_END_BATTLE", PressEndNotificationHandler);
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.UI.LOADING_SCREEN_WILL_BE_HIDDEN", LoadingScreenHiddenNotificationHandler);
			NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", GameDisconnectNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.TrapManager.BATTLE_TRAP_TRIGGERED", TrapTriggeredNotificationHandler); 

			// The Elapsed handler is removed before the timer is disposed, so a late tick cannot
			// change State during teardown.
			battleTimer.Elapsed -= BattleTimeUpEventHandler;
			battleTimer.Dispose();
			
			base.Dispose();

			// The lists are cleared after base.Dispose; the units in attackerUnits are not
			// disposed here.
			this.attackerUnits.Clear();
			this.attackBossInfo.Clear();
			this.attackSoldierInfo.Clear();
		}

		/// <summary>
		/// Only the target state is used. Each case starts work that later assigns the next state,
		/// either from a coroutine or from a network response.
		/// </summary>
		private void OnStateChange(InternalState pFromState, InternalState pToState)
		{
			switch(pToState)
			{
			case InternalState.Initializing:
				// The info request is sent before the base is built, so the server responses can
				// fill the attack lists while WaitForInitialized is waiting.
				RequestAttackInfo();
				CreatePlayerBase();
				MonoBehaviourUtility.Instance.StartCoroutine(WaitForInitialized());
				break;
			case InternalState.PrepareBattle:
				this.battleTimestamp = Time.GetCurrentTimeStampSec();
				// The end time is the timestamp plus 3, matching the 3-second wait in
				// WaitForPrepareBattle.
				NotificationCenter.Instance.Notify<int, int, int>("JALVEDOR.NC.Context.HBGContex.PREPARE_BATTLE", this.levelID, this.currentAttackID, this.battleTimestamp + 3);
				MonoBehaviourUtility.Instance.StartCoroutine(WaitForPrepareBattle());
				break;
			case InternalState.Battling:
				// The end time is the timestamp plus 180, matching the length of battleTimer.
				RequestStartAttack();
				this.battleTimer.Start();
				this.battleTimestamp = Time.GetCurrentTimeStampSec();
				NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Context.HBGContex.START_A_WAVE", this.battleTimestamp + 180);
				break;
			case InternalState.RequestFinish:
				// Stopping the timer keeps a later tick from firing once the finish sequence has
				// started.
				this.battleTimer.Stop();
				MonoBehaviourUtility.Instance.StartCoroutine(DelayForRequestFinish());
				break;
			case InternalState.PrepareNextWave:
				// Old attackers and info are cleared before the new request, so responses to the
				// request land in empty lists. The reverse order could wipe freshly received info.
				ClearAttackers();
				RequestAttackInfo();
				MonoBehaviourUtility.Instance.StartCoroutine(WaitForPrepareNextWave());
				break;
			case InternalState.Finished:
				MonoBehaviourUtility.Instance.StartCoroutine(WaitForFinished());
				break;
			case InternalState.ShowResult:
				// ResultUpdate must run first, because resultData is passed to the UI by value in
				// the notification.
				ResultUpdate();
				NotificationCenter.Instance.Notify<HBGContextNotification.ResultData>("JALVEDOR.NC.Context.HBGContex.SHOW_RESULT", this.resultData);
				break;
			}
		}
		#endregion

		public void Start(WorldCameraController pCamera)
		{
			this.cameraController = pCamera;
			this.State = InternalState.Initializing;
		}

		#region Initalializing

		/// <summary>
		/// Builds the defending side from shared player data: completed buildings, heroes that are
		/// posted and alive, trained soldiers in each army camp, and heroes garrisoned in
		/// buildings.
		/// </summary>
		private void CreatePlayerBase()
		{
			DataContainer<PlayerBuildingData> buildingDataContainer = DataCenter.Instance.GetData<PlayerBuildingData>("JALVEDOR.ZenriTia.SharedData.PlayerBuildingData.Data");
			PlayerBuildingData buildingData = buildingDataContainer.Data;
			foreach (KeyValuePair<int, PlayerBuildingData.BuildingEntity> data in buildingData.GetAllCompletedBuilding())
			{
				battleController.BuildingManager.AddBuilding(data.Value.BuildingType, data.Value.Level, data.Key, data.Value.Storage, (ushort)data.Value.PosX, (ushort)data.Value.PosY, true);
			}

			DataContainer<PlayerHeroData> heroDataContainer = DataCenter.Instance.GetData<PlayerHeroData>("JALVEDOR.ZenriTia.SharedData.PlayerHeroData.PLAYER_HERO_INFO_LIST");
			PlayerHeroData heroData = heroDataContainer.Data;
			foreach (KeyValuePair<int, HeroEntity> heroEntity in heroData.GetHeroMap())
			{
				HeroEntity curHero = heroEntity.Value;
				// Only heroes with a site ID above 0 whose DeathEndTime is not in the future join.
				// For example, a hero whose death ends in 30 seconds is left out.
				if (curHero.HeroSiteID > 0 && curHero.DeathEndTime <= Time.GetCurrentTimeStampSec())
				{
					battleController.MobileUnitManager.AddDefenderHero(curHero.HeroSiteID, curHero.HeroID, curHero.ServerIndexId, curHero.Lvl, curHero.CalculateSkillLevel(), curHero.TalentId, true, null);
				}
			}

			DataContainer<ICollection<int>> armyCampIDsEntityDataContainer = DataCenter.Instance.GetData<ICollection<int>>("JALVEDOR.ZenriTia.SharedData.BuildingManagerData.PLAYERS_ARMY_CAMP_IDS");
			ICollection<int> armyCampIDsEntity = armyCampIDsEntityDataContainer.Data;
			DataContainer<TrainingCenterSharedData> trainingCenterSharedDataDataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data");
			TrainingCenterSharedData trainingCenterSharedData = trainingCenterSharedDataDataContainer.Data;
			foreach(int id in armyCampIDsEntity)
			{
				DataContainer<ArmyCampSharedData> armyCampSharedDataContainer = DataCenter.Instance.GetData<ArmyCampSharedData>(ArmyCampSharedData.GetCompletedSoldierSharedDataId(id));
				
				foreach (ArmyCampSharedData.SoldierCompleted soldierCompleted in armyCampSharedDataContainer.Data.GetCompletedSoldiers())
				{
					int level = trainingCenterSharedData.GetLevelForSoldier(soldierCompleted.SoldierId) + 1;
					// Each unit of Quantity becomes a separate defender. For example, a Quantity
					// of 4 adds four soldiers tied to camp id.
					for (int i = 0; i < soldierCompleted.Quantity; i++)
					{
						battleController.MobileUnitManager.AddDefenderSoldier(soldierCompleted.SoldierId, id, level, true, null);
					}
				}
			}

			DataContainer<BuildingBindHeroesData> buildBindHeroDataContainer = DataCenter.Instance.GetData<BuildingBindHeroesData>("JALVEDOR.ZenriTia.SharedData.BuildingBindHerosData.Player.BUILDING_BIND_HERO");
			// Applied after all buildings exist, so the garrison data has buildings to attach
			// heroes to.
			battleController.BuildingManager.GarrisonTowerDataChangedEventHandler(buildBindHeroDataContainer.Data);
		}

		/// <summary>
		/// Fills every element of pPoints in place. It picks a random centre inside the border,
		/// chooses one of four edge strips, and scatters each point a few tiles along that strip.
		/// </summary>
		private void GetRandomPoint(ref Point2D[] pPoints)
		{
			Point2D size = battleController.GroundGrid.Size;
			int randomX = this.random.Range(BOSS_RANDOM_POSITION_BORDER, size.x - BOSS_RANDOM_POSITION_BORDER);
			int randomY = this.random.Range(BOSS_RANDOM_POSITION_BORDER, size.y - BOSS_RANDOM_POSITION_BORDER);
			// The drawn value is reduced modulo 4 to choose one of the four strips below.
			int randomDirection = this.random.Range(0, 7);
			switch (randomDirection % 4)
			{
			case 0:
				// LEFT_BOTTOM
				for (int i = 0; i < pPoints.Length; i++)
				{
					// x scatters about SHIFT tiles around randomX. y is taken close to the low
					// edge, between BORDER and BORDER plus SHIFT.
					pPoints[i].x = randomX + this.random.Range(-BOSS_RANDOM_POSITION_SHIFT, BOSS_RANDOM_POSITION_SHIFT);
					pPoints[i].y = this.random.Range(BOSS_RANDOM_POSITION_BORDER, BOSS_RANDOM_POSITION_BORDER + BOSS_RANDOM_POSITION_SHIFT);
				}
				break;
			case 1:
				// LEFT_TOP
				for (int i = 0; i < pPoints.Length; i++)
				{
					// Like case 0 with the axes swapped: x stays near the low edge and y scatters
					// around randomY.
					pPoints[i].x = this.random.Range(BOSS_RANDOM_POSITION_BORDER, BOSS_RANDOM_POSITION_BORDER + BOSS_RANDOM_POSITION_SHIFT);
					pPoints[i].y = randomY + this.random.Range(-BOSS_RANDOM_POSITION_SHIFT, BOSS_RANDOM_POSITION_SHIFT);
				}
				break;
			case 2:
				// RIGHT_TOP
				for (int i = 0; i < pPoints.Length; i++)
				{
					pPoints[i].x = randomX + this.random.Range(-BOSS_RANDOM_POSITION_SHIFT, BOSS_RANDOM_POSITION_SHIFT);
					// y is measured back from size.y. For a grid 40 tall it falls roughly between
					// 32 and 35.
					pPoints[i].y = size.y + this.random.Range(-BOSS_RANDOM_POSITION_SHIFT - BOSS_RANDOM_POSITION_BORDER, -BOSS_RANDOM_POSITION_BORDER);
				}
				break;
			case 3:
				// RIGHT_BOTTOM
				for (int i = 0; i < pPoints.Length; i++)
				{
					// Like case 2 with the axes swapped: x is kept near the far edge, below size.x
					// minus BORDER.
					pPoints[i].x = size.x + this.random.Range(-BOSS_RANDOM_POSITION_SHIFT - BOSS_RANDOM_POSITION_BORDER, -BOSS_RANDOM_POSITION_BORDER);
					pPoints[i].y = randomY + this.random.Range(-BOSS_RANDOM_POSITION_SHIFT, BOSS_RANDOM_POSITION_SHIFT);
				}
				break;
			}
		}

		/// <summary>
		/// Creates one spawn point per unit: all bosses plus the Num of every soldier entry. Bosses
		/// take the first points and soldiers follow in list order. For example, one boss and
		/// soldier entries with Num 3 and 2 give 6 points, with the boss at index 0 and the
		/// soldiers at 1 to 5.
		/// </summary>
		private void CreateAttacker()
		{
			int totalCount = this.attackBossInfo.Count;
			foreach (HBGConsts.SoldierInfo si in attackSoldierInfo) 
			{
				totalCount += si.Num;
			}
			Point2D[] position = new Point2D[totalCount];
			int index = 0;
			GetRandomPoint(ref position);
			foreach (HBGConsts.BossInfo bi in attackBossInfo) 
			{
				battleController.MobileUnitManager.AddAttackerHero(position[index], 
				                                                   bi.BossID, 
				                                                   bi.BossIndexId, 
				                                                   bi.Level, 
				                                                   bi.SkillLv, 
				                                                   bi.TalentID, false, 
				                                                   delegate (BattleHeroAttackerMobileUnit unit) {
					// The unit arrives through a callback, so attackerUnits is filled whenever
					// MobileUnitManager invokes it, not necessarily before this method returns.
					this.attackerUnits.Add(unit);
				});
				index++;
			}
			foreach (HBGConsts.SoldierInfo si in attackSoldierInfo) 
			{
				for (int i = 0; i < si.Num; ++i)
				{
				    battleController.MobileUnitManager.AddAttackerSoldier(position[index], si.SoldierID, si.Level, 0, false, 
			        delegate (BattleSoldierAttackerMobileUnit unit) 
			        {
						this.attackerUnits.Add(unit);
					});
					index++;
				}
			}

			// set as all info received for loading manager
			LoadingManager.Instance.SetAllInfoReceived();

			// move camera to the first attacker position
			MonoBehaviourUtility.Instance.StartCoroutine(MoveCameraCoroutine(position[0]));
		}
		#endregion

		#region States

		/// <summary>
		/// TurfTactics needs both the soldier and the boss list non-empty; the boss mode needs only
		/// bosses. After that it waits for loading to finish and for the loading screen to hide,
		/// then starts the battle.
		/// </summary>
		System.Collections.IEnumerator WaitForInitialized()
		{
			// waiting for received the monster attack info
            if (this.curMode == HBGMode.TurfTactics)
            {
                while (this.attackSoldierInfo.Count == 0
                        || this.attackBossInfo.Count == 0)
                {
                    yield return null;
                }
            }
            else
            {
                while (this.attackBossInfo.Count == 0)
                {
                    yield return null;
                }
            }

			// set as all info received for loading manager
			LoadingManager.Instance.SetAllInfoReceived();

			while (!LoadingManager.Instance.IsLoadingDone())
			{
				yield return null;
			}
            while (!this.isLoadingScreenHidden)
            {
                yield return null;
            }

			yield return new WaitForSeconds(0.2f);

			// Buildings were all added in CreatePlayerBase, so they can be batched once before the
			// battle starts.
			battleController.BuildingManager.StaticBatchBuildings();

			// start battle
			battleController.StartBattle();
			
			// add battle controller update method
			MonoBehaviourUtility.Instance.OnUpdateEvent += UpdateBattleController;

			NotificationCenter.Instance.Notify<HBGMode>("JALVEDOR.NC.Context.HBGContex.INITIALIZED_BATTLE", this.curMode);
			State = InternalState.PrepareBattle;
		}

		/// <summary>
		/// Waits through the 3-second countdown announced in OnStateChange, spawns the attackers,
		/// then waits for loading before entering Battling.
		/// </summary>
		System.Collections.IEnumerator WaitForPrepareBattle()
		{
			// waiting for couple of seconds to prepare battle
			yield return new WaitForSeconds(3f);

            // start handling touch
			cameraController.SetGestureHandlerActive(true);

			// create attacker
			CreateAttacker();
			while (!LoadingManager.Instance.IsLoadingDone())
			{
				yield return null;
			}

			// start battle
			State = InternalState.Battling;
		}

		/// <summary>
		/// Runs every frame while hooked. It steps the battle and then BattleUtils' coroutine
		/// processor.
		/// </summary>
		protected void UpdateBattleController()
		{
			battleController.Update();
            BattleUtils.CoroutineProcessor.Update();
		}

		/// <summary>
		/// Waits for two end-of-frame points before sending the finish request. The answer arrives
		/// later as a status message, whose handler picks the next state.
		/// </summary>
		System.Collections.IEnumerator DelayForRequestFinish()
		{
			// delay one frame to handle remaining events
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			// request finish subLevel
			RequestFinishBattle();
		}
		
		/// <summary>
		/// Reached after a status response or directly on disconnect. Only a win adds the 2-second
		/// pause before the controller is finished and the result is shown.
		/// </summary>
		System.Collections.IEnumerator WaitForFinished()
		{
			// waiting for battle to finished
			if (this.isWin)
			{
				yield return new WaitForSeconds(2f);
			}

			// finish battle
			battleController.FinishBattle();
			
			// remove battle controller update method
			MonoBehaviourUtility.Instance.OnUpdateEvent -= UpdateBattleController;

            // end handling touch
			cameraController.SetGestureHandlerActive(false);

			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.HBGContex.FINISHED_BATTLE");

			State = InternalState.ShowResult;
		}

		/// <summary>
		/// Deactivates, hides and disposes every attacker spawned this wave, clears attacker
		/// tombstones, and empties the info lists ready for the next wave's responses.
		/// </summary>
		private void ClearAttackers()
		{
			foreach (AbstractBattleMobileUnit unit in attackerUnits)
			{
				battleController.MobileUnitManager.DeactivateUnit(unit);
				unit.SceneObject.SetActive(false);
				unit.Dispose();
			}
			battleController.MobileUnitManager.ClearAttackerTombstones();

			this.attackerUnits.Clear();
			this.attackSoldierInfo.Clear();
			this.attackBossInfo.Clear();
		}

		/// <summary>
		/// After 2 seconds it goes back to PrepareBattle, whose coroutine calls CreateAttacker with
		/// whatever info has arrived by then.
		/// </summary>
		System.Collections.IEnumerator WaitForPrepareNextWave()
		{
			yield return new WaitForSeconds(2f);
			State = InternalState.PrepareBattle;
		}

		/// <summary>
		/// The reward ID selects which resultData field grows. Amounts add up across waves and
		/// responses, and IDs outside 0 to 6 are ignored.
		/// </summary>
		private void AddReward(int pRewardId, int pQuantity)
		{
			// different reward id has to updated with different bag
			switch(pRewardId)
			{
			case 0:
				// cash
				this.resultData.earnCash += pQuantity;
				break;
			case 1:
				// juice
				this.resultData.earnJuice += pQuantity;
				break;	
			case 2:
				// exp
				this.resultData.earnExp += pQuantity;
				break;	
			case 3:
				// gems
				this.resultData.earnBossGems += pQuantity;
				break;	
			case 4:
				// gold
				this.resultData.earnGold += pQuantity;
				break;	
			case 5:
				// street credit
				this.resultData.earnStreetCredit += pQuantity;
				break;	
			case 6:
				// For ID 6 the quantity holds a boss ID rather than an amount. For example, 0
				// gives earnBoss false and earnBossId -1, while 7 gives true and 7.
				this.resultData.earnBoss = pQuantity > 0 ? true : false;
				this.resultData.earnBossId = pQuantity > 0 ? pQuantity : -1;
				break;	
			}
		}

		/// <summary>
		/// Copies isWin into resultData and, in TurfTactics, works out the trophy and record flags.
		/// </summary>
		private void ResultUpdate()
		{
			this.resultData.isWin = this.isWin;

			if (this.curMode == HBGMode.TurfTactics)
			{
				if (this.isWin)
				{
					DefensiveBattleDataItem sd = battleData.GetTierData(this.levelID);
					// The trophy level comes from total play time and is shifted down to start at
					// 0. For example, a tier trophy level of 3 is stored as 2.
					this.resultData.trophy = sd.GetTrophyLevel((uint)this.resultData.totalPlayTime) - 1; // start from 0
					// A first completion of the tier always counts as a new record and asks the
					// server to mark the tier completed.
					if (!HBGManager.Instance.GetTierCompleted(this.curMode, this.levelID))
					{ 
						// new record!
						this.resultData.newRecord = true;
						// server request for the new record
						NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Context.HBGContex.REQUEST_COMPLETING_NEW_TIER", this.levelID);
					}
					else
					{
						// not new tier complete, check if get a new record
						int record = (int)HBGManager.Instance.GetTierRecord(this.levelID);
						// A lower time than the stored record counts as a new record. For example,
						// a stored 120 with a play time of 95 gives true.
						if (record > this.resultData.totalPlayTime)
						{
							// new recored
							this.resultData.newRecord = true;
						}
						else
						{
							this.resultData.newRecord = false;
						}
					}
				}
				else
				{
					this.resultData.newRecord = false;
					this.resultData.trophy = -1;	// no trophy
				}
			}
			else
			{
				// re-assign to sync with UI
				if (attackBossInfo.Count > 0)
				{
					// Overwrites any boss ID set by AddReward case 6 with the first boss received
					// for this fight.
					this.resultData.earnBossId = attackBossInfo[0].BossID;
				}
			}
		}
		#endregion

		#region Camera

		/// <summary>
		/// Converts the tile to a world point and pans toward it every frame for 0.3 seconds, then
		/// unhooks.
		/// </summary>
		System.Collections.IEnumerator MoveCameraCoroutine(Point2D pPosition)
		{
			this.cameraTargetWorldPos = GridUtil.TileCoordToWorldPoint(pPosition, battleController.GroundGrid, false, Vector3.zero);

			MonoBehaviourUtility.Instance.OnUpdateEvent += CameraUpdate;

			yield return new WaitForSeconds(0.3f);

			MonoBehaviourUtility.Instance.OnUpdateEvent -= CameraUpdate;
		}

		private void CameraUpdate()
		{
			// The offset from screen centre is scaled and applied as a swipe each frame, so steps
			// shrink as the target nears the centre. For example, on a 1080 px wide screen a
			// target at x 740 gives 200 px and a 20 px swipe.
			Vector3 screenPos = cameraController.camera.WorldToScreenPoint(this.cameraTargetWorldPos);
			Vector2 deltaPos = Vector2.zero;
			deltaPos.x = (screenPos.x - Screen.width / 2);
			deltaPos.y = (screenPos.y - Screen.height / 2);

			cameraController.SimulateSwipeGesture(deltaPos * AUTOMATIC_PANNING_AMOUNT_FACTOR);
		}
		#endregion

		#region Request

		private void RequestAttackInfo()
		{
			if (this.curMode == HBGMode.TurfTactics)
			{
				// RequestType is 0 for the first wave and 1 afterwards. For example, with start 10
				// and current 11 it sends 1. The wave ID is narrowed to ushort.
				MSG_REQUEST_MONSTER_ATTACK_INFO requestInfoMsg = MsgFactory.Create<MSG_REQUEST_MONSTER_ATTACK_INFO>();
				requestInfoMsg.MonsterAttackID = (ushort)this.currentAttackID;
				requestInfoMsg.MonsterAttackType = 0;	// 0: infer from server, 1: specified ( for event )
				requestInfoMsg.RequestType = (byte)(this.currentAttackID == startAttackID ? 0 : 1);	// request type: 0 - first request 1 - request a new wave
				ZenriTiaServerConnection.Instance.SendMessage(requestInfoMsg);
			}
			else
			{
				MSG_REQUEST_BIG_BAD_BOSS_FIGHT requestInfoMsg = MsgFactory.Create<MSG_REQUEST_BIG_BAD_BOSS_FIGHT>();
				requestInfoMsg.BigBadBossLevel = (ushort)this.currentAttackID;
				requestInfoMsg.BigBadBossType = 0;	// 0: infer from server, 1: specified ( for event )
				ZenriTiaServerConnection.Instance.SendMessage(requestInfoMsg);
			}
		}

		/// <summary>
		/// Sends the same message types as RequestAttackInfo, with RequestType 2 or BigBadBossType
		/// 1, to start the wave that was just spawned.
		/// </summary>
		private void RequestStartAttack()
		{
			if (this.curMode == HBGMode.TurfTactics)
			{
				MSG_REQUEST_MONSTER_ATTACK_INFO attackMsg = MsgFactory.Create<MSG_REQUEST_MONSTER_ATTACK_INFO>();
				attackMsg.MonsterAttackID = (ushort)this.currentAttackID;
				attackMsg.MonsterAttackType = 0;	// distiguish auto or event caller
				attackMsg.RequestType = 2;	// request type, start attack
				ZenriTiaServerConnection.Instance.SendMessage(attackMsg);
			}
			else
			{
				MSG_REQUEST_BIG_BAD_BOSS_FIGHT attackMsg = MsgFactory.Create<MSG_REQUEST_BIG_BAD_BOSS_FIGHT>();
				attackMsg.BigBadBossLevel = (ushort)this.currentAttackID;
				attackMsg.BigBadBossType = 1;	// start fight request
				ZenriTiaServerConnection.Instance.SendMessage(attackMsg);
			}
		}

		private void OnMessageReceived_MSG_RESP_MONSTER_ATTACK_SOLDIER(IMessage pMessage)
		{
			// Each entry is appended and pre-cached. The list is emptied only by ClearAttackers or
			// Dispose, so a repeated response adds duplicates.
			MSG_RESP_MONSTER_ATTACK_SOLDIER msg = NetMsg.Cast<MSG_RESP_MONSTER_ATTACK_SOLDIER>(pMessage);
			for (int i = 0; i < msg.DataLen; i++)
			{
				HBGConsts.SoldierInfo soldierInfo = new HBGConsts.SoldierInfo(msg.Data[i].SoldierID, msg.Data[i].Level, msg.Data[i].Num);
				this.attackSoldierInfo.Add(soldierInfo);
				battleController.MobileUnitManager.PreCacheAttackingSoldiers(msg.Data[i].SoldierID, msg.Data[i].Level, msg.Data[i].Num);
			}
		}

		private void OnMessageReceived_MSG_RESP_MONSTER_ATTACK_HERO(IMessage pMessage)
		{
			// Each boss entry is pre-cached as a count of 1.
			MSG_RESP_MONSTER_ATTACK_HERO msg = NetMsg.Cast<MSG_RESP_MONSTER_ATTACK_HERO>(pMessage);
			for (int i = 0; i < msg.DataLen; i++)
			{
				HBGConsts.BossInfo bossInfo = new HBGConsts.BossInfo(msg.Data[i].HeroID, msg.Data[i].TalentID, msg.Data[i].SkillLvl, msg.Data[i].Level, msg.Data[i].HeroIndexId);
				this.attackBossInfo.Add(bossInfo);
				battleController.MobileUnitManager.PreCacheAttackingHeros(msg.Data[i].HeroID, msg.Data[i].Level, 1);
			}
		}

		private void OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_INFO(IMessage pMessage)
		{
			MSG_RESP_BIG_BAD_BOSS_INFO msg = NetMsg.Cast<MSG_RESP_BIG_BAD_BOSS_INFO>(pMessage);
		}

		private void OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_HERO(IMessage pMessage)
		{
			// Same handling as the monster-attack hero response; these entries are all the boss
			// mode waits for.
			MSG_RESP_BIG_BAD_BOSS_HERO msg = NetMsg.Cast<MSG_RESP_BIG_BAD_BOSS_HERO>(pMessage);
			for (int i = 0; i < msg.DataLen; i++)
			{
				HBGConsts.BossInfo bossInfo = new HBGConsts.BossInfo(msg.Data[i].HeroID, msg.Data[i].TalentID, msg.Data[i].SkillLvl, msg.Data[i].Level, msg.Data[i].HeroIndexId);
				this.attackBossInfo.Add(bossInfo);
				battleController.MobileUnitManager.PreCacheAttackingHeros(msg.Data[i].HeroID, msg.Data[i].Level, 1);
			}
		}

		/// <summary>
		/// Reports a lost defender. Callers pass type 0 with the army camp ID and soldier ID, or
		/// type 1 with 0 and the hero's server index ID.
		/// </summary>
		private void RequestDefenderLosing(int pType, int pBuildingIndexId, int pId)
		{
			MSG_REQUEST_ATTACKERBATTLELOSING requestMsg = MsgFactory.Create<MSG_REQUEST_ATTACKERBATTLELOSING>();
			requestMsg.Type = pType;
			requestMsg.TargetId = pBuildingIndexId;
			requestMsg.Id = pId;
			ZenriTiaServerConnection.Instance.SendMessage(requestMsg);
		}

		/// <summary>
		/// Reports a lost attacker using the same type and ID convention as RequestDefenderLosing.
		/// </summary>
		private void RequestAttackerLosing(int pType, int pBuildingIndexId, int pId)
		{
			MSG_REQUEST_DEFENDERBATTLELOSING requestMsg = MsgFactory.Create<MSG_REQUEST_DEFENDERBATTLELOSING>();
			requestMsg.Type = pType;
			requestMsg.BuildingIndexId = pBuildingIndexId;
			requestMsg.Id = pId;
			ZenriTiaServerConnection.Instance.SendMessage(requestMsg);
		}

		private void RequestFinishBattle()
		{
			// The finish request carries no fields. The outcome comes back as a status message.
			MSG_REQUEST_FINISHBATTLE requestMsg = MsgFactory.Create<MSG_REQUEST_FINISHBATTLE>();
			ZenriTiaServerConnection.Instance.SendMessage(requestMsg);
		}

		// response function
		private void OnMessageReceived_MSG_RESP_MONSTER_ATTACK_STATUS(IMessage pMessage)
		{
			// Ends a wave. It optionally requests a reward, adds the wave time, and advances on a
			// win. For example, with start 10 and end 12, winning wave 12 makes the current ID 13,
			// which is past the end and so means victory. A Status other than 1 ends the battle as
			// a loss.
			MSG_RESP_MONSTER_ATTACK_STATUS msg = NetMsg.Cast<MSG_RESP_MONSTER_ATTACK_STATUS>(pMessage);

			// end a wave
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.HBGContex.END_A_WAVE");

			if (msg.Reward == 1)
			{
				// server has special reward, need to requst actively
				RequestAttackReward();
			}

			// Play time is summed over all waves; ResultUpdate uses the total for the trophy level
			// and the record check.
			this.resultData.totalPlayTime += (int)(msg.BattleTime);	// seconds, no need to record specific number because of record cannot be less than one second.
			if (msg.Status == 1)
			{
				this.currentAttackID++;
				if (this.currentAttackID <= this.endAttackID)
				{
					State = InternalState.PrepareNextWave;
					return;
				}
				else
				{
					this.isWin = true;
					State = InternalState.Finished;
					return;
				}
			}
			else
			{
				this.isWin = false;
				State = InternalState.Finished;
			}
		}

		private void OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_STATUS(IMessage pMessage)
		{
			// Same flow as the monster status handler. Since start and end both equal levelID, one
			// won fight moves the ID past the end and finishes with a win.
			MSG_RESP_BIG_BAD_BOSS_STATUS msg = NetMsg.Cast<MSG_RESP_BIG_BAD_BOSS_STATUS>(pMessage);

			// end a wave
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.HBGContex.END_A_WAVE");

			if (msg.BigBadBossReward == 1)
			{
				RequestAttackReward();
			}

			this.resultData.totalPlayTime += (int)(msg.BigBadBossBattleTime); // seconds
			if (msg.BigBadBossStatus == 1)
			{
				this.currentAttackID++;
				if (this.currentAttackID <= this.endAttackID)
				{
					State = InternalState.PrepareNextWave;
					return;
				}
				else
				{
					this.isWin = true;
					State = InternalState.Finished;
					return;
				}
			}
			else
			{
				this.isWin = false;
				State = InternalState.Finished;
			}
		}

		/// <summary>
		/// CardID is always 0 here. Callers invoke it when a status response reports a reward.
		/// </summary>
		public void RequestAttackReward()
		{
			// request a wave reward
			if (this.curMode == HBGMode.TurfTactics)
			{
				MSG_REQUEST_MONSTER_ATTACK_REWARD requestRewardMsg = MsgFactory.Create<MSG_REQUEST_MONSTER_ATTACK_REWARD>();
				requestRewardMsg.CardID = 0;
				ZenriTiaServerConnection.Instance.SendMessage(requestRewardMsg);
			}
			else
			{
				MSG_REQUEST_BIG_BAD_BOSS_REWARD requestRewardMsg = MsgFactory.Create<MSG_REQUEST_BIG_BAD_BOSS_REWARD>();
				requestRewardMsg.CardID = 0;
				ZenriTiaServerConnection.Instance.SendMessage(requestRewardMsg);
			}
		}

		private void OnMessageReceived_MSG_RESP_MONSTER_ATTACK_REWARD(IMessage pMessage)
		{
			// The reward box shows only the first reward, but both rewards with a positive count
			// are added to resultData.
			MSG_RESP_MONSTER_ATTACK_REWARD msg = NetMsg.Cast<MSG_RESP_MONSTER_ATTACK_REWARD>(pMessage);
			// notify HUD to show reward box
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Context.HBGContex.SHOW_REWARD_BOX", (int)msg.ID, (int)msg.Num);

			// rewards
			if (msg.Num > 0)
			{
				AddReward((int)msg.ID, (int)msg.Num);
			}
			if (msg.Num2 > 0)
			{
				AddReward((int)msg.ID2, (int)msg.Num2);
			}
		}

		private void OnMessageReceived_MSG_RESP_BIG_BAD_BOSS_REWARD(IMessage pMessage)
		{
			// The boss reward carries a single prize, added only when its count is positive.
			MSG_RESP_BIG_BAD_BOSS_REWARD msg = NetMsg.Cast<MSG_RESP_BIG_BAD_BOSS_REWARD>(pMessage);
			// rewards
			if (msg.PrizesNum > 0)
			{
				AddReward((int)msg.PrizesID, (int)msg.PrizesNum);
			}
		}

		#endregion

		#region EventHandlers

		protected void BuildingDestroyedEventHandler(BattleBuildingEntity pBuildingEntity)
		{
			// assume it didn't receive signal from server
			if (state != InternalState.Battling)
			{
				return;
			}
		}

		/// <summary>
		/// Kills are reported only during Battling. The army camp also gets a notification so the
		/// killed soldier can be removed from it.
		/// </summary>
		protected void DefendingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			// assume it didn't receive signal from server
			if (state != InternalState.Battling)
			{
				return;
			}

			RequestDefenderLosing(0, pArmyCampBaseId, pSoldierId);
			NotificationCenter.Instance.Notify<int, int>("JALVEDOR.NC.Manager.ArmyCamp.ARMY_CAMP_KILLED_SOLDIER", pArmyCampBaseId, pSoldierId);
		}

		/// <summary>
		/// Virtual so a subclass can change how attacker soldier losses are reported. Reports are
		/// sent only during Battling.
		/// </summary>
		protected virtual void AttackingSoldierKilledEventHandler(int pSoldierId, int pSoldierLevel, int pArmyCampBaseId)
		{
			// assume it didn't receive signal from server
			if (state != InternalState.Battling)
			{
				return;
			}
			RequestAttackerLosing(0, pArmyCampBaseId, pSoldierId);
		}

		/// <summary>
		/// A hero is reported with type 1 and its server index ID, and the UI is notified under
		/// HERO_KILLED.
		/// </summary>
		protected void DefendingHeroKilledEventHandler(int pServerIndexId,
		                                               int pHeroId, int pHeroLevel,
		                                               int pSkillLevel, int pBaseId)
		{
			// assume it didn't receive signal from server
			if (state != InternalState.Battling)
			{
				return;
			}
			
			RequestDefenderLosing(1, 0, pServerIndexId);
			NotificationCenter.Instance.Notify<int>("HERO_KILLED", pServerIndexId);
		}

		/// <summary>
		/// Virtual in the same way as the soldier handler. Reports are sent only during Battling.
		/// </summary>
		protected virtual void AttackingHeroKilledEventHandler(int pServerIndexId, int pHeroId, 
		                                                       int pHeroLevel, int pSkillLevel, int pBaseId)
		{
			// assume it didn't receive signal from server
			if (state != InternalState.Battling)
			{
				return;
			}
			RequestAttackerLosing(1, 0, pServerIndexId);
		}

		/// <summary>
		/// All attackers dead, all buildings destroyed, time up and the end button all lead to
		/// RequestFinish. The setter ignores repeats, so only the first trigger starts the finish
		/// request.
		/// </summary>
		private void AllAttackingArmyKilledEventHandler()
		{
			State = InternalState.RequestFinish;
		}

		private void AllBuildingsDestroyedEventHandler()
		{
			State = InternalState.RequestFinish;
		}

		void BattleTimeUpEventHandler(Timer pTimer)
		{
			State = InternalState.RequestFinish;
		}

		/// <summary>
		/// The end button goes through the same finish path as the other end triggers.
		/// </summary>
		void PressEndNotificationHandler()
		{
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.HBGBattle.PRESS_END_BUTTON", PressEndNotificationHandler);
			State = InternalState.RequestFinish;
		}

		void LoadingScreenHiddenNotificationHandler()
		{
			this.isLoadingScreenHidden = true;
		}

		/// <summary>
		/// A disconnect goes straight to Finished without a finish request, so isWin keeps whatever
		/// value it had at that point.
		/// </summary>
		void GameDisconnectNotificationHandler(ZenriTiaNetworkConstants.ZenriTiaNetworkError pError)
		{
			State = InternalState.Finished;
		}

		/// <summary>
		/// The trap's index ID is passed to TrapsManager so it can record that the trap fired in
		/// this battle.
		/// </summary>
		private void TrapTriggeredNotificationHandler(int pIndexID)
		{
			TrapsManager.Instance.SetPlayerTrapTriggeredInBattle(pIndexID);
		}

		#endregion
	}
}
