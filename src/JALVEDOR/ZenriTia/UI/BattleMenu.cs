/*
 * Drives the battle HUD for mission battles, PvP battles and replayed battle reports, all through
 * named notifications registered in Awake and removed in OnDestroy. An "opened" notification puts
 * the HUD into pre-battle mode, binds the shared army, battle and player data containers, and
 * redraws the deploy list, loot, penalty and progress each time that data changes. A "started"
 * notification switches to in-battle mode, resets the countdown that Update draws, and loads the
 * results effects scene additively. A "finished" notification, or an opened battle report, shows
 * results through the shared effects object, queueing them until that object reports itself
 * loaded. The exit and next-opponent buttons then leave through closeAction or by replacing the
 * PvP context.
 */
using UnityEngine;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.Battle;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.UI;
using System.Collections.Generic;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Tutorial;
using JALVEDOR.Generated.Source.ZenriTiaNetworkEnum;
using JALVEDOR.Generated.Source.MessageData;
using JALVEDOR.ZenriTia.PVP;

namespace JALVEDOR.ZenriTia.UI
{
	public class BattleMenu : MonoBehaviour
	{
		#region Fields

		public UIButton ButtonBattleNext;
		public GameObject HUDRoot;
		public GameObject BattleMainHUDRoot;
		public UILabel BattleButtonTitleLabel;
		public UILabel BattleTimeTitleLabel;
		public UILabel BattleTimeLabel;
		public UILabel EnemyNameLabel;
		
		public GameObject LootRoot;
		public UILabel MoneyLootLabel;
		public UILabel BoozeLootLabel;
		public UILabel CredLootLabel;
		
		public GameObject DefeatPenaltyRoot;
		public UILabel DefeatPenaltyCredAmountLabel;
		
		public GameObject NextEnemyRoot;
		public UILabel NextEnemyCostLabel;
		
		public GameObject BattleProgressRoot;
		public UILabel BattleProgressPercentLabel;
		public GameObject[] BattleProgressFlames;

		public UIScrollView DeployScrollPanel;
		public UIGrid DeployItemRoot;
		public GameObject DeployUnitPrefab;
		public DeployMagicItem[] MagicArray;

		public GameObject BattleFinishedHUDRoot;

		/// <summary>
		/// Absolute end time in seconds compared against Time.GetCurrentTimeStampSec; zero means no
		/// countdown is running.
		/// </summary>
		private int timeLeftTimeStamp;
		private DataContainer<PlayerAttackingArmySharedData> armyDataContainer;
		private DataContainer<BattleData> battleDataContainer;
		private DataContainer<PlayerData> playerDataContainer;
		/// <summary>
		/// Set to OnExitBattle when a battle opens and to OnExitReport when a report is read, so
		/// the one exit button leaves either flow.
		/// </summary>
		private System.Action closeAction;
		/// <summary>
		/// Static, so one effects object is shared by every BattleMenu; a newly loaded one replaces
		/// and destroys the previous one.
		/// </summary>
		private static BattleResutlsFX battleResultsFX = null;
		private List<DeployUnitItem> deployUnitList = new List<DeployUnitItem>();
		/// <summary>
		/// Results held back because the effects object had not loaded yet; Update plays them once
		/// it arrives.
		/// </summary>
		private ResultsData waitingResults;
		/// <summary>
		/// True between an "opened" and a "started" notification; a finish that arrives while this
		/// is true exits instead of showing results.
		/// </summary>
		private bool isPreparing;
		private bool isPVPBattle;
		private bool isExitingBattle;
		/// <summary>
		/// Gold shortfall set by OnNextEnemyButtonPress and read by the payment callback to decide
		/// whether to report gold spent.
		/// </summary>
		private int cashNeeded;
		#endregion
		#region Life Cycle
		private void Awake()
		{
			// Each listener added here has a matching RemoveListener in OnDestroy; add or remove
			// them in pairs.
			NotificationCenter.Instance.AddListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			//subscribe for the MissionBattle notifications
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", MissionOpenedNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", MissionStartedNotificationHandler);
			NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
			
			//subscribt for the pvp battle notifications
			NotificationCenter.Instance.AddListener<PVPBattleNotification.PvpBattleHasOpenedParams>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", PVPOpenedNotificationHandler);
			NotificationCenter.Instance.AddListener<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", PVPStartedNotificationHandler);
			NotificationCenter.Instance.AddListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_DESTROY_UI", OnDestroyUi);
			NotificationCenter.Instance.AddListener ("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnDestroyUi);

			//subscribe for the platform back key
			NotificationCenter.Instance.AddListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
			NotificationCenter.Instance.AddListener<MSG_RESP_READEMAIL>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", ReadEmailNotificationHandler);

			NotificationCenter.Instance.AddListener<BattleResutlsFX> ("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);
			NotificationCenter.Instance.AddListener<int, int, int> ("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_SKILL", HeroFiredSkillNotificationHandler);

			UIUtil.AdjustPanelClipToScreenWidth(DeployScrollPanel.gameObject.GetComponent<UIPanel>());
		}

		/// <summary>
		/// Zeroing the end time stops Update from refreshing the countdown, leaving the label at
		/// its last value.
		/// </summary>
		private void OnGameDisconnect(ZenriTiaNetworkConstants.ZenriTiaNetworkError pErrorInfo){
			timeLeftTimeStamp = 0;
		}
		private void HeroFiredSkillNotificationHandler(int pServerId, int pHeroId, int pUniqueId)
		{
			// Plays the effect on the first deploy item whose HeroServerId equals the notified
			// server id, and only when the hero under pUniqueId in the battle data is an attacker.
			foreach(DeployUnitItem item in deployUnitList)
			{
				var battleHero = battleDataContainer.Data.HeroData[pUniqueId];
				bool isHeroAttacker = battleHero.AttackUnit;
				bool serverUniqueIdIsAlreadyPlacedInNGUI = pServerId == item.HeroServerId;//inside item *server* id meanse server's asigned id to a hero on my side
				if(isHeroAttacker && serverUniqueIdIsAlreadyPlacedInNGUI)
				{
					item.PlaySkillFiredFx();
					break;
				}
			}
		}

		private void OnBattleResultsFXLoad(BattleResutlsFX pFX)
		{
			// Destroys the old effects instance before storing the new one so that only one stays
			// alive.
			if (battleResultsFX != null)
				battleResultsFX.Destroy();
			
			battleResultsFX = pFX;
		}
				
		//end the battle when the Android Back Key is pressed
		private void OnGameMenuEscapeNotificationHandler()
		{
			OnEndBattleButtonPress();
		}

		/// <summary>
		/// Rebuilds the deploy list with heroes first at indices 0..H-1 and soldiers after them.
		/// For example, 2 heroes and 3 soldiers give entries 0-1 for heroes and 2-4 for soldiers.
		/// </summary>
		private void ArmyDataChangeHandler(PlayerAttackingArmySharedData pData)
		{
			var soldierInfo = pData.GetSoldierData();
			var heroInfo = pData.GetHeroData();
			var currentSelection = pData.GetSelection();

			int index = 0;
			//Is the size of the list decreasing? do we need to reposition the scroll view
			bool resetPosition = (soldierInfo.Count + heroInfo.Count) < deployUnitList.Count; 
			UIUtil.TrimList(deployUnitList, (soldierInfo.Count + heroInfo.Count));

			var heroData = GameData.Instance.HeroData;
			var skillData = GameData.Instance.HeroSkillData;

			foreach(var hero in heroInfo)
			{
				var heroDataForSkill = heroData.GetHeroData(hero.Id);
				int skillId = skillData.GetSkillIDByMarkAndLevel(heroDataForSkill.Skill1, (int)hero.SkillLevel);
				bool isDead = hero.isDead();
					
				SetDeployHero(hero.Id, hero.Level, hero.ServerIndexId, skillId, hero.isUsed, isDead, index);
				++index;
			}
			
			foreach(var soldier in soldierInfo)
			{
				SetDeploySoldier(soldier.Id, soldier.Level, pData.GetSoldierQuantity(soldier.Id, soldier.Level), soldier.isDead(), index);
				++index;
			}
			
			index = 0;
			bool isMagicSelected = currentSelection.Type == PlayerAttackingArmySharedData.Selection.ArmyType.Magic;
			// Magic entries fill MagicArray by position, so the data must hold no more entries
			// than the array has slots.
			foreach(var magic in pData.GetMagicData())
			{
				MagicArray[index].SetData(magic.Id, isMagicSelected && (currentSelection.Id == magic.Id), magic.IsUsed);
				++index;
			}
			
			bool isSelectedHero = currentSelection.Type == PlayerAttackingArmySharedData.Selection.ArmyType.Hero;
			
			// Highlights the deploy item matching the selected id and hero flag; no item matches
			// while a magic is selected, because that selection is shown on MagicArray.
			var item = deployUnitList.Find(x => (x.GetID() == currentSelection.Id) && (x.GetIsHero() == isSelectedHero) && !isMagicSelected);
			if (item != null)
				item.SetSelected();
			
			DeployItemRoot.Reposition();
			
			if (resetPosition)
				DeployScrollPanel.ResetPosition();
		}

		/// <summary>
		/// Also called once by OnBattleOpened, so the labels show current values before the first
		/// change arrives.
		/// </summary>
		private void BattleDataChangeHandler(BattleData pData)
		{
			SetLoot(pData.AvailableGold, pData.AvailableCrystal, pData.HonorForWinning);
			SetPenalty(pData.HonorForLosing);
			SetProgress(pData.DestructionPercent, pData.WinFlags);
		}
		#endregion

		#region Notification Handlers
		/// <summary>
		/// Order matters: OnBattleOpened sets playerDataContainer, which CheckIfPlayerCanAttack
		/// reads next.
		/// </summary>
		private void PVPOpenedNotificationHandler(PVPBattleNotification.PvpBattleHasOpenedParams parameters)
		{
			SetSpectatorForPVP();
			SetEnemyName(parameters.opponentName);
			OnBattleOpened(parameters.battleStartTime);
			CheckIfPlayerCanAttack();
			isPVPBattle = true;
			isPreparing = true;
			// Overrides the visibility set by SetSpectatorForPVP, so the next-enemy control shows
			// only when the opponent was not chosen specifically.
			NGUITools.SetActive (NextEnemyRoot, !parameters.wasSpecificOpponentChosen);
		}

		private void PVPStartedNotificationHandler(int pActualStartTimestamp)
		{
			SetInBattleForPVP();
			isPreparing = false;
			OnBattleStarted(pActualStartTimestamp);
			WindowManager.Instance.PopAllDialogs();
			// The loaded scene reports its effects object through BATTLE_RESULTS_FX_LOADED,
			// handled by OnBattleResultsFXLoad.
			Application.LoadLevelAdditiveAsync("BattleResultsFX");
		}
		
		private void MissionOpenedNotificationHandler(int pBeforeStartTimestamp)
		{
			SetSpectatorForMission();
			OnBattleOpened(pBeforeStartTimestamp);
			isPVPBattle = false;
			isPreparing = true;
		}

		/// <summary>
		/// Shared by mission and PvP openings: sets the pre-battle end time, binds the army and
		/// battle containers, and renders them at once through their handlers.
		/// </summary>
		private void OnBattleOpened(int pBeforeStartTimestamp)
		{
			NGUITools.SetActive(BattleMainHUDRoot, true);
			NGUITools.SetActive(BattleFinishedHUDRoot, false);
			timeLeftTimeStamp = pBeforeStartTimestamp;
			
			armyDataContainer = DataCenter.Instance.GetData<PlayerAttackingArmySharedData>("JALVEDOR.SharedData.PlayerAttackingArmySharedData");
			armyDataContainer.OnDataChanged += ArmyDataChangeHandler;
			// Called directly because subscribing alone draws nothing until the data next changes.
			ArmyDataChangeHandler(armyDataContainer.Data);
			
			battleDataContainer = DataCenter.Instance.GetData<BattleData>("JALVEDOR.SharedData.BattleData");
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			battleDataContainer.OnDataChanged += BattleDataChangeHandler;
			// Because SetPenalty decides DefeatPenaltyRoot visibility from the data, this can
			// change the visibility the spectator setup just chose.
			BattleDataChangeHandler(battleDataContainer.Data);
			
			closeAction = OnExitBattle;
		}
		
		private void MissionStartedNotificationHandler(int pActualStartTimestamp)
		{
			
			
			SetInBattleForMission();
			isPreparing = false;
			OnBattleStarted(pActualStartTimestamp);
			Application.LoadLevelAdditiveAsync("BattleResultsFX");
			CheckCompleteBattleTutorials(TutorialManager.GameTutorial.MISSIONS);
		}
		
		/// <summary>
		/// Replaces the pre-battle end time with the battle's end time, so Update counts down the
		/// fight itself.
		/// </summary>
		private void OnBattleStarted(int pActualStartTimestamp)
		{


			this.timeLeftTimeStamp = pActualStartTimestamp;

		}
		
		//for when viewing battle reports
		private void ReadEmailNotificationHandler(MSG_RESP_READEMAIL pMailData)
		{
			// Loads the effects scene so the report's results can play; SetFinishedBattle queues
			// them until it arrives.
			Application.LoadLevelAdditiveAsync("BattleResultsFX");
			
			closeAction = OnExitReport;
			var data = new BattleResultData();
			
			DataContainer<BattleReportData> battleLogData = DataCenter.Instance.GetData<BattleReportData>("JALVEDOR.SharedData.BattleReportData");
			MSG_RESP_EMAILINFO_TEMP emailInfo = battleLogData.Data.GetEmailInfoByEmailId(pMailData.AutoId);

			// The email's money, crystal and honor figures are negated, so a report of 500 money
			// is shown as earnings of -500.
			data.EarnedMoney = -emailInfo.Money;
			data.EarnedCrystal = -emailInfo.Crystal;
			data.EarnedHonorPoints = -emailInfo.HonorPoint;
			data.EarnedShards = 0;
			data.EarnedHeroExperience = 0;
			data.FinishFlag = BattleResultData.Finishing.Defender;
			data.StarsEarned = emailInfo.WinFlag;

			// Copies the content element by element into an sbyte array, the form ParseContents
			// takes.
			sbyte[] arr = new sbyte[pMailData.Content.Length];
    		for (int i = 0; i < arr.Length; i++){
        		arr[i] = (sbyte)pMailData.Content[i];
    		}	
			data.ParseContents(arr);

			// Goes through the same path as a live finish; isPreparing decides whether results are
			// shown or the view exits.
			BattleFinishedNotificationHandler(data);
		}

		private void BattleFinishedNotificationHandler(BattleResultData pData)
		{
			if (isPreparing)
			{
				OnExitBattle();
			}
			else
				SetFinishedBattle(pData);
		}
		#endregion
		#region Updates
		/// <summary>
		/// Countdown example: an end time of 1000 at current time 970 shows 30 seconds; at or past
		/// 1000 it shows zero once and clears the end time so the check stops.
		/// </summary>
		void Update()
		{
			if (timeLeftTimeStamp > 0)
			{
				int pTimeLeft = timeLeftTimeStamp - Time.GetCurrentTimeStampSec();
				if (pTimeLeft > 0)
					BattleTimeLabel.text = UIUtil.GetTimeString(pTimeLeft);
				else
				{
					BattleTimeLabel.text = UIUtil.GetTimeString(0);
					timeLeftTimeStamp = 0;
				}
			}


			// Plays queued results once both the queue and the effects object exist, then clears
			// the queue so they play only once.
			if (waitingResults != null && battleResultsFX != null)
			{
				bool winner = false;
				battleResultsFX.SetData(waitingResults.flames, waitingResults.progress, winner, waitingResults.data, waitingResults.callback);
				battleResultsFX.Play();

				waitingResults = null;
            }
        }
		#endregion
		#region UI Actions
		/// <summary>
		/// Fetches or fills the deploy item at index through UIUtil.GetItem, under DeployItemRoot
		/// from DeployUnitPrefab.
		/// </summary>
		private void SetDeploySoldier(int pSoldierID, int pSoldierLevel, int pAmount, bool pIsDead, int index)
		{
			var item = UIUtil.GetItem<DeployUnitItem>(deployUnitList, index, DeployItemRoot.gameObject, DeployUnitPrefab);
			item.SetSoldier(pSoldierID, pSoldierLevel, pAmount, pIsDead);
		}
		
		private void SetDeployHero(int pHeroID, int pLevel, int pServerIndexId, int pSkillId, bool pIsUsed, bool pIsDead, int index)
		{

			var item = UIUtil.GetItem<DeployUnitItem>(deployUnitList, index, DeployItemRoot.gameObject, DeployUnitPrefab);
			item.SetHero(pHeroID, pLevel, pServerIndexId, pSkillId, pIsUsed, pIsDead);
		}

		/// <summary>
		/// Puts the HUD in a plain viewing state: it hides loot, penalty, next-enemy and progress,
		/// stops the countdown, blanks every magic slot with id -1 and empties the deploy list.
		/// </summary>
		private void SetViewingPlayer()
		{
			NGUITools.SetActive(BattleMainHUDRoot, true);
			NGUITools.SetActive(BattleFinishedHUDRoot, false);
			
			NGUITools.SetActive(DefeatPenaltyRoot, false);
			NGUITools.SetActive(NextEnemyRoot, false);
			NGUITools.SetActive(BattleProgressRoot, false);
			NGUITools.SetActive(LootRoot, false);
			
			timeLeftTimeStamp = 0;
			BattleButtonTitleLabel.text = TextHelper.GetText(1848);
			BattleTimeTitleLabel.text = string.Empty;
			BattleTimeLabel.text = string.Empty;

			for(int i = 0; i < MagicArray.Length; ++i)
				MagicArray[i].SetData(-1, false, false);

			UIUtil.TrimList(deployUnitList, 0);
		}

		/// <summary>
		/// The four mode setters differ only in the time title text and in which of the penalty,
		/// next-enemy, progress and enemy-name parts they set; loot stays visible in all four.
		/// </summary>
		private void SetSpectatorForPVP()
		{
			NGUITools.SetActive(BattleMainHUDRoot, true);
			NGUITools.SetActive(BattleFinishedHUDRoot, false);
			BattleButtonTitleLabel.text = TextHelper.GetText(1504);
			BattleTimeTitleLabel.text = TextHelper.GetText(1501);
			
			NGUITools.SetActive(DefeatPenaltyRoot, true);
			NGUITools.SetActive(NextEnemyRoot, true);
			NGUITools.SetActive(BattleProgressRoot, false);
			NGUITools.SetActive(LootRoot, true);
		}
		
		private void SetSpectatorForMission()
		{
			NGUITools.SetActive(BattleMainHUDRoot, true);
			NGUITools.SetActive(BattleFinishedHUDRoot, false);
			BattleButtonTitleLabel.text = TextHelper.GetText(1504);
			BattleTimeTitleLabel.text = TextHelper.GetText(1501);
			
			SetEnemyName(string.Empty);
			NGUITools.SetActive(DefeatPenaltyRoot, false);
			NGUITools.SetActive(NextEnemyRoot, false);
			NGUITools.SetActive(BattleProgressRoot, false);
			NGUITools.SetActive(LootRoot, true);
		}
		
		private void SetInBattleForPVP()
		{
			
			NGUITools.SetActive(BattleMainHUDRoot, true);
			NGUITools.SetActive(BattleFinishedHUDRoot, false);
			BattleButtonTitleLabel.text = TextHelper.GetText(1504);
			BattleTimeTitleLabel.text = TextHelper.GetText(1502);
			
			NGUITools.SetActive(DefeatPenaltyRoot, true);
			NGUITools.SetActive(NextEnemyRoot, false);
			NGUITools.SetActive(BattleProgressRoot, true);
			NGUITools.SetActive(LootRoot, true);

		}
		
		private void SetInBattleForMission()
		{
			NGUITools.SetActive(BattleMainHUDRoot, true);
			NGUITools.SetActive(BattleFinishedHUDRoot, false);
			BattleButtonTitleLabel.text = TextHelper.GetText(1504);
			BattleTimeTitleLabel.text = TextHelper.GetText(1502);
			
			SetEnemyName(string.Empty);
			NGUITools.SetActive(DefeatPenaltyRoot, false);
			NGUITools.SetActive(NextEnemyRoot, false);
			NGUITools.SetActive(BattleProgressRoot, true);
			NGUITools.SetActive(LootRoot, true);
		}
		
		/// <summary>
		/// Swaps to the finished HUD and blocks finger gestures until OnExitButtonPress restores
		/// them.
		/// </summary>
		private void SetFinishedBattle(BattleResultData pData)
		{
			NGUITools.SetActive(BattleMainHUDRoot, false);
			NGUITools.SetActive(BattleFinishedHUDRoot, true);
			FingerGesturesController.Instance.IgnoreGestures = true;

			int flameCount = UIUtil.GetFlameCount(pData.StarsEarned);
			// Keeps the value modulo 128; for example, a StarsEarned of 131 gives a progress of 3.
			int progress = pData.StarsEarned % 128;
			
			if (battleResultsFX != null)
			{
				bool winner = false;
				// Plays at once if the effects object is loaded, otherwise stores the same
				// arguments in waitingResults for Update.
				battleResultsFX.SetData(flameCount, progress, winner, pData, OnExitButtonPress);
				battleResultsFX.Play();
			}
			else
			{
				waitingResults = new ResultsData();
				waitingResults.Set(flameCount, progress, pData, OnExitButtonPress);
			}

			// A forced finish also opens an info popup on top of the results.
			if (pData.FinishFlag == BattleResultData.Finishing.Forced)
				InfoPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetText(76));

		}
		
		private void SetLoot(int pMoney, int pBooze, int pCred)
		{
			MoneyLootLabel.text = pMoney.ToString("N0");
			BoozeLootLabel.text = pBooze.ToString("N0");
			CredLootLabel.text = pCred.ToString("N0");
		}
		
		private void SetPenalty(int pPenalty)
		{
			DefeatPenaltyCredAmountLabel.text = pPenalty.ToString("N0");
			
			bool isActive = pPenalty != 0;
			// A penalty of zero hides the whole penalty root, whatever the current mode set.
			DefeatPenaltyRoot.SetActive(isActive);
		}
		
		private void SetEnemyName(string pName)
		{
			EnemyNameLabel.text = pName;
		}
		
		private void SetTimeLeft(int pTime)
		{
			BattleTimeLabel.text = UIUtil.GetTimeString(pTime);
		}

		private void SetNextCost(int pCost)
		{
			NextEnemyCostLabel.text = pCost.ToString("N0");
		}
		
		private void SetProgress(float pProgressPercent, int pFlameCount)
		{
			// A destruction value of 0.457 floors to 45 before the percent sign is added.
			BattleProgressPercentLabel.text = TextHelper.AddPercentSign(Mathf.FloorToInt(pProgressPercent * 100));
		
			// Shows the first pFlameCount flames; with 3 flames and a count of 2, indices 0 and 1
			// are active and index 2 is hidden.
			for(int i = 0; i < BattleProgressFlames.Length; ++i)
				NGUITools.SetActive(BattleProgressFlames[i], i < pFlameCount);
		}
		
		/// <summary>
		/// Sends the finish request for whichever kind of battle was last opened; the Android back
		/// key also ends up here.
		/// </summary>
		public void OnEndBattleButtonPress()
		{
			if (isPVPBattle)
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_FINISH");
			else
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_FINISH");
		}

		/// <summary>
		/// Allows the attack when gold covers PvpBattleCost, or when gems cover an estimated
		/// conversion cost; the result also enables or disables the next-opponent button.
		/// </summary>
		private bool CheckIfPlayerCanAttack(){
			bool bBattleAllowed = true;
			if( playerDataContainer.Data.Gold<playerDataContainer.Data.PvpBattleCost){
				
				// Integer division, so MaxGold must be nonzero; a cost of 12000 with MaxGold 5000
				// gives 2.
				int iMaxBattleCostReached = playerDataContainer.Data.PvpBattleCost / playerDataContainer.Data.MaxGold;
				
				int iCash = 0;
				if(iMaxBattleCostReached>1){
					// With a cost of 12000 and a ratio of 2: 12000/2000*0.6 = 3.6, times 1.5 =
					// 5.4, truncated to 5, then 5*2+1 = 11 gems needed.
					iCash = (int)(((float)playerDataContainer.Data.PvpBattleCost*1f/2000f*0.6f)*1.5);
					iCash = (iCash*iMaxBattleCostReached)+1;
				} else {
					// Covers ratios 0 and 1; a cost of 1000 with ratio 0 gives 0.5*1*1.5+1 = 1.75,
					// so 1 gem, and a cost of 6000 with ratio 1 gives 3*0.6*1.5+1 = 3.7, so 3
					// gems.
					iCash = (int)(((float)playerDataContainer.Data.PvpBattleCost*1f/2000f*(1f-((float)iMaxBattleCostReached*0.4f)))*1.5+1);
				}
				
				if(playerDataContainer.Data.Gems<iCash){
					bBattleAllowed = false;
				}
			}
			UIUtil.SetButtonEnabled(ButtonBattleNext, bBattleAllowed);
			return bBattleAllowed;
		}

		/// <summary>
		/// Ignored once an exit or opponent switch has begun; a shortfall opens a gem payment
		/// prompt, otherwise the callback runs at once with the full cost.
		/// </summary>
		public void OnNextEnemyButtonPress()
		{
			if (!isExitingBattle)
			{	
				if( playerDataContainer.Data.Gold < playerDataContainer.Data.PvpBattleCost ) {
					if(CheckIfPlayerCanAttack()) {
						cashNeeded = playerDataContainer.Data.PvpBattleCost - playerDataContainer.Data.Gold;
						CostPromptPopup.OpenPVPNextWithGemsWindow(cashNeeded, OnStillBattleWithPayGoldCallback);
					}
				} else { 
					cashNeeded = 0;
					OnStillBattleWithPayGoldCallback(true, playerDataContainer.Data.PvpBattleCost);
				}
			}


		}

		/// <summary>
		/// Runs from the payment prompt or directly; a reported success requests the next opponent,
		/// ends battle input and rebuilds the PvP context behind a loading window, while a failure
		/// shows an error message.
		/// </summary>
		private void OnStillBattleWithPayGoldCallback(bool pHasEnoughResources, int pResourceQuantity){
			if(pHasEnoughResources){
				// A gold-spent notification goes out only when gems covered a gold shortfall.
				if(cashNeeded>0){
					PlayerManagerNotification.GoldSpentData data = new PlayerManagerNotification.GoldSpentData();
					data.goldQuantity = pResourceQuantity;
					data.isSoftCurrencyAlternative = true;
					data.product = PlayerManagerNotification.ProductPurchasedWithGold.StartPvp;
					data.context =  "Player is already in a PvP pre-battle or viewing an opponent's base";
					
					NotificationCenter.Instance.Notify<PlayerManagerNotification.GoldSpentData>("JALVEDOR.NC.Manager.Player.GOLD_SPENT", data);
				}
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.PVPBattle.PVP_NEXT_OPPONENT_REQUESTED");
				// Set before the context swap so further next or exit presses are ignored.
				isExitingBattle = true;
				var context = GameContextManager.Instance.GetCurrentContext<PVPBattleContext>();
				if (context != null) {
					context.BattleManager.InputController.OnBattleOver();
				}
				// The HUD is destroyed and the context replaced only inside the loading window's
				// callback.
				LoadingSection.OpenWindow(() => {
					NGUITools.Destroy(HUDRoot);
					
					PVPBattleContext pvpBattleContext = new PVPBattleContext(-1);
					GameContextManager.Instance.ReplaceContext(pvpBattleContext);
					
					NotificationCenter.Instance.Notify<string>("JALVEDOR.NC.Context.GameScene.ENEMY_BASE_VIEWED", "Battle Menu Next random opponent");
				}, null);
			}else{
				OverScreenText.Push(TextHelper.GetText (1630), OverScreenText.Intention.Error);
			}
		}

		public void OnExitButtonPress()
		{
			// Re-enables the gestures that SetFinishedBattle disabled before leaving through
			// closeAction.
			FingerGesturesController.Instance.IgnoreGestures = false;
			
			if (closeAction != null)
				closeAction();
		}

		/// <summary>
		/// Guarded so the context is popped and the HUD destroyed only once, even when a finish and
		/// a button press both arrive.
		/// </summary>
		public void OnExitBattle()
		{
			if (!isExitingBattle)
			{
				isExitingBattle = true;
				GameContextManager.Instance.PopContext();
				NGUITools.Destroy(HUDRoot);
				CheckCompleteBattleTutorials(TutorialManager.GameTutorial.TROOPS);
				CheckCompleteBattleTutorials(TutorialManager.GameTutorial.MISSIONS);
			}
		}
		
		public void OnExitReport()
		{
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_FINISHED_VIEWING_RESULTS");
			NGUITools.Destroy(HUDRoot);
		}

		/// <summary>
		/// Completes the step only when a tutorial is running and that step is the one in progress.
		/// </summary>
		private void CheckCompleteBattleTutorials(TutorialManager.GameTutorial pTutorialStep)
		{
			if (TutorialManager.Instance.IsTutorialInProgress() && TutorialManager.Instance.IsTutorialInProgress(pTutorialStep))
				NotificationCenter.Instance.Notify<TutorialManager.GameTutorial>("JALVEDOR.NC.Manager.Tutorial.TUTORIAL_COMPLETE_STEP", pTutorialStep);
		}

		/// <summary>
		/// The null check covers a HUD that an earlier exit has already destroyed.
		/// </summary>
		private void OnDestroyUi()
		{
			if(HUDRoot != null)
				NGUITools.Destroy(HUDRoot);
		}
		
		#endregion
		#region Clean Up
		/// <summary>
		/// Unsubscribing the data containers here keeps them from calling back into a destroyed
		/// menu.
		/// </summary>
		private void OnDestroy()
		{
			NotificationCenter.Instance.RemoveListener<ZenriTiaNetworkConstants.ZenriTiaNetworkError>("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_GAME_DISCONNECT", OnGameDisconnect);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_OPENED", MissionOpenedNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_STARTED", MissionStartedNotificationHandler);
			NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.MissionBattle.MISSION_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);

			NotificationCenter.Instance.RemoveListener<PVPBattleNotification.PvpBattleHasOpenedParams>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_OPENED", PVPOpenedNotificationHandler);
			NotificationCenter.Instance.RemoveListener<int>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_STARTED", PVPStartedNotificationHandler);
			NotificationCenter.Instance.RemoveListener<BattleResultData>("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_HAS_FINISHED", BattleFinishedNotificationHandler);

			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.Player.ANDROID_DEVICE_ESCAPE", OnGameMenuEscapeNotificationHandler);
			
			NotificationCenter.Instance.RemoveListener("JALVEDOR.NC.Manager.PVPBattle.PVP_BATTLE_DESTROY_UI", OnDestroyUi);
			NotificationCenter.Instance.RemoveListener ("JALVEDOR.NC.Manager.GameConnectManagerNotification.MSG_REQUEST_RELOAD_GAME", OnDestroyUi);

			NotificationCenter.Instance.RemoveListener<MSG_RESP_READEMAIL>("JALVEDOR.NC.Manager.BattleReport.BATTLE_REPORT_RESPONSE_READEMAIL", ReadEmailNotificationHandler);

			NotificationCenter.Instance.RemoveListener<BattleResutlsFX> ("JALVEDOR.NC.Manager.UI.BATTLE_RESULTS_FX_LOADED", OnBattleResultsFXLoad);
			NotificationCenter.Instance.RemoveListener<int, int, int> ("JALVEDOR.NC.Manager.BattleSystem.HERO_FIRED_SKILL", HeroFiredSkillNotificationHandler);

			// Clears the static effects reference as well, so a later menu does not reuse a
			// destroyed object.
			if (battleResultsFX != null)
			{
				battleResultsFX.Destroy();
				battleResultsFX = null;
			}
			
			if (armyDataContainer != null)
				armyDataContainer.OnDataChanged -= ArmyDataChangeHandler;
			
			if (battleDataContainer != null)
				battleDataContainer.OnDataChanged -= BattleDataChangeHandler;

		}
		#endregion

		/// <summary>
		/// Holds the arguments for battleResultsFX.SetData, apart from the winner flag, while the
		/// effects scene is still loading.
		/// </summary>
		private class ResultsData
		{
			public ResultsData() { }
			
			public void Set(int pFlames, int pProgress, BattleResultData pData, System.Action pCallback)
			{
				flames = pFlames;
				progress = pProgress;
				data = pData;
				callback = pCallback;
			}
			
			public int flames;
			public int progress;
			public BattleResultData data;
			public System.Action callback;
		}
	}
}
