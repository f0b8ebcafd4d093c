/*
 * Main fight club window: it shows battle chances, honor, rank, countdowns, opponent tiles and
 * battle reports. Every change to FightClubData redraws all three areas. Selecting one opponent
 * enables the challenge button, and challenging or buying chances is requested through
 * notifications. Update counts the refresh and reward timers down once per second between data
 * updates. Replay notifications disable the report buttons while a replay is loading. A started
 * replay registers a callback that reopens this window.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using DataTable;

using JALVEDOR.Core;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.Audio;
using JALVEDOR.ZenriTia.Party;
using JALVEDOR.ZenriTia.Replay;
using JALVEDOR.ZenriTia.JoinWar;
using JALVEDOR.ZenriTia.GuildWar;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Net;

namespace JALVEDOR.ZenriTia.UI
{
	/**
	 * The Fight Club section.
	 **/
	public class FightClubSection : ReplaySubsection
	{

		const string WINDOW_SCENE_NAME = "FightClub"; 

		const int MAXIMUM_BATTLE_CHANCES_REACHED_TEXT_ID = 60320;
		const int NO_BATTLE_CHANCES_LEFT_ID = 60321;

		DataContainer<FightClubData> fightClubDataContainer;

		public FightClubReport[] ReportItemList;

		/// <summary>
		/// Stays false until the first data arrives, so the per-second countdown does not run on
		/// unset values.
		/// </summary>
		private bool NeedToUpdateUI;

		public UILabel labelBattleChances;
		public UILabel labelRacingRewardTime;
		public UILabel labelHonorPoint;
		public UILabel labelRankingId;
		public UILabel labelRacingRefreshTime;
		public UILabel labelRewardValue;

		/// <summary>
		/// Local countdown copies in seconds, reset from the data on each change and decremented by
		/// Update.
		/// </summary>
		int RacingRefreshTime;
		int RacingRewardTime;
		
		public GameObject pObjectPrefab;
		public GameObject NoReportsLabel;
		public GameObject ReportsGroup;
		public GameObject FirstRankDecos;

		public GameObject BuyMoreBattleChance;
		public UILabel labelBuyMoreBattleChance;
		public UISprite RankIcon;

		public UIGrid gridPanel;

		float SecondUpdate;
		
		/// <summary>
		/// Holds the UserId of the chosen opponent; SetItemSelected keeps at most one entry.
		/// </summary>
		List<long> pSelectedList = new List<long>();

		public UIButton ChallengeButton;
		public UISprite ChallengeButtonSprite;
		
		/// <summary>
		/// Maps a tile's list index (int) to its FightClubItem, so tiles are reused by position.
		/// </summary>
		private Hashtable hashtableObject;
		
		public static void OpenWindow()
		{
			// Data is requested before the window opens; the reply reaches the window through
			// OnDataChanged.
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.REQUEST_RACING_INFO");

			Dictionary<string, object> parameters = new Dictionary<string, object>();
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		public override void SetupDialog(Dictionary<string, object> pParameters, System.Action pOnSetupDone)
		{
			hashtableObject = new Hashtable();

			// Challenge starts disabled until an opponent is selected.
			ChallengeButton.isEnabled = false;
            ChallengeButtonSprite.IsGrayscaled = true;

			fightClubDataContainer = DataCenter.Instance.GetData<FightClubData>("JALVEDOR.SharedData.FightClubData");
			fightClubDataContainer.OnDataChanged += OnFightClubDataGetChanged;
			// If data was already received, the window is drawn now instead of waiting for the
			// next change.
			if (fightClubDataContainer.Data != null && fightClubDataContainer.Data.hasBeenSet)
			{
				OnFightClubDataGetChanged(fightClubDataContainer.Data);
			}
			
			NotificationCenter.Instance.AddListener<uint>("JALVEDOR.NC.Context.BattleReplayContext.TRY_ENTER_REPLAY", OnTryEnterReplay);
			NotificationCenter.Instance.AddListener<bool, ReplayConstants.BattleType>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_ENTER_COMPLETE", OnReplayEntered);
			NotificationCenter.Instance.AddListener<ReplayConstants.BattleType>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_ENTER_START", OnReplayStart);
			
			// If a replay download is already running, the report buttons are disabled at once.
			if(ReplayUtils.IsDownloading) {
				OnTryEnterReplay(0);
			}
			
			SetTitle();
			
			base.SetupDialog(pParameters, pOnSetupDone);
		}

		private void OnFightClubDataGetChanged(FightClubData pData)
		{
			UpdateUI(pData);
			UpdateHeroData(pData);
			UpdateReportData(pData);
		}

		private void UpdateReportData(FightClubData pData)
		{
			List<RacingReportEntity> reportList = pData.GetRacingReportList();
			
			// The report rows are a fixed pool, so reports beyond its length are not shown and
			// unused rows are hidden. With 3 rows and 1 report, row 0 is shown and rows 1 and 2
			// are hidden.
			for(int i = 0; i < ReportItemList.Length; i++)
			{
				if(i < reportList.Count)
				{
					NGUITools.SetActive(ReportItemList[i].gameObject, true);
					ReportItemList[i].InitData(reportList[i]);
					ReportItemList[i].ButtonClickCallback = ReportButtonGetClick;
				}
				else
				{
					NGUITools.SetActive(ReportItemList[i].gameObject, false);
					ReportItemList[i].ButtonClickCallback = null;
				}
			}
			
			NGUITools.SetActive(ReportsGroup, (reportList.Count>0));
			NGUITools.SetActive(NoReportsLabel, reportList.Count==0);
		}
		
		private void ReportButtonGetClick(uint pId)
		{
			// Starts the replay for the chosen report id.
			UIUtil.EnterFightClubReplay(pId, true);
		}

		private void UpdateHeroData(FightClubData pData)
		{
			List<RacingEnemyEntity> list = pData.GetRacingEnemyList();
			
			for(int i = 0; i < list.Count; i++)
			{
				InstantiateObject(list[i], i);
			}

			// Tiles beyond the current opponent count are hidden and deselected.
			for(int i = list.Count; i < hashtableObject.Count; i++)
			{
				FightClubItem staleItem = hashtableObject[i] as FightClubItem;
				if(staleItem == null)
					continue;
				// A hidden tile's opponent is dropped from the selection, so the challenge button
				// cannot target an opponent that is no longer listed.
				pSelectedList.Remove(staleItem.Data.UserId);
				staleItem.SetSelected(false);
				NGUITools.SetActive(staleItem.gameObject, false);
			}
			ChallengeButton.isEnabled = pSelectedList.Count > 0;
			ChallengeButtonSprite.IsGrayscaled = pSelectedList.Count == 0;
			
			// With no opponents the grid is hidden and FirstRankDecos is shown in its place.
			bool isNoRecord = list.Count==0;
			NGUITools.SetActive(gridPanel.gameObject, !isNoRecord);
			NGUITools.SetActive(FirstRankDecos, isNoRecord);

			gridPanel.Reposition();
		}
		
		private void SetItemSelected(int pId, bool pSelected)
		{
			// Enforces single selection by rebuilding the list from scratch. If tile 0 is selected
			// and tile 2 is tapped, tile 0 is deselected and the list becomes tile 2's user.
			// Tapping tile 2 again turns its marker off, so pSelected is false, the list stays
			// empty and the challenge button is disabled.
			pSelectedList.Clear();
			for(int i = 0; i < hashtableObject.Count; i++)
			{
				FightClubItem fightClubItem = hashtableObject[i] as FightClubItem;
				if(fightClubItem == null)
					continue;
				
				if(i != pId)
				{
					fightClubItem.SetSelected(false);
				}
				else if(pSelected)
				{
					pSelectedList.Add(fightClubItem.Data.UserId);
				}
			}

			bool isSelected = pSelectedList.Count == 0 ? false : true;
			ChallengeButton.isEnabled = isSelected;
			ChallengeButtonSprite.IsGrayscaled = !isSelected;
		}

		private void InstantiateObject(RacingEnemyEntity pEntity, int pIndex)
		{
			if(pObjectPrefab == null)
			{
				return;
			}

			// An existing tile at this index is shown again and refilled, since UpdateHeroData may
			// have hidden it.
			if(hashtableObject.Contains(pIndex))
			{
				FightClubItem fightClubItem = hashtableObject[pIndex] as FightClubItem;
				NGUITools.SetActive(fightClubItem.gameObject, true);
				fightClubItem.InitData(pEntity, pIndex);
			}
			else
			{
				GameObject objectItem = GameObject.Instantiate(pObjectPrefab) as GameObject;
				objectItem.transform.parent = gridPanel.transform;
				objectItem.transform.localPosition = Vector3.zero;
				objectItem.transform.localScale = Vector3.one;
				objectItem.name = "item" + pIndex.ToString();
				
				FightClubItem fightClubItem = objectItem.GetComponent<FightClubItem>();
				if(fightClubItem != null)
				{
					fightClubItem.InitData(pEntity, pIndex);
					// The click callback is wired only once, when the tile is created.
					fightClubItem.ItemGetClick = SetItemSelected;
					hashtableObject[pIndex] = fightClubItem;
				}
			}
		}
		
		void Update() 
		{
			if (!NeedToUpdateUI)
				return;
			
			// Accumulates frame time and ticks once each second is reached; the leftover fraction
			// is dropped when the timer is reset to 0.
			SecondUpdate += Time.deltaTime;
			if (SecondUpdate >= 1.0f)
			{	
				SecondUpdate = 0.0f;
				UpdateUIPerSecond();
			}
		}

		private void UpdateUIPerSecond() 
		{
			UpdateUIRefreshTime();
			UpdateUIRewardTime();
		}
		
		private void UpdateUIRefreshTime() 
		{
			// The check reads the stored value, not the local countdown, so ticking stops only
			// when new data reports zero.
			if (fightClubDataContainer.Data.RacingRefreshTime <= 0)
				return;
			RacingRefreshTime --;
			labelRacingRefreshTime.text = GetFormatTimeString(RacingRefreshTime);
		}

		private string GetFormatTimeString(int pTime)
		{
			// Formats seconds through TextHelper.FormateTimeTrim with 3 as its second argument.
			return TextHelper.FormateTimeTrim(pTime, 3);
		}
		
		private void UpdateUIRewardTime() 
		{
			if (fightClubDataContainer.Data.RacingRewardTime <= 0)
				return;
			RacingRewardTime --;
			labelRacingRewardTime.text = GetFormatTimeString(RacingRewardTime);
		}
		
		string FormateDateTime(int time) 
		{
			return time.ToString();
		}
		
		private void UpdateUI(FightClubData pData)
		{	
			labelBattleChances.text = pData.BattleChances.ToString();
			labelBuyMoreBattleChance.text = pData.BuyBattleChancesFee.ToString();

			labelHonorPoint.text = pData.HonorPoint.ToString("N0");
			labelRankingId.text = pData.RankingId.ToString("N0");
			RankIcon.spriteName = GameData.Instance.RacingRewardData.GetRankProperties((int)pData.RankingId).Icon;
			
			// The countdowns are taken again from the data, so each update restarts them from the
			// stored values.
			RacingRefreshTime = (int)fightClubDataContainer.Data.RacingRefreshTime;
			RacingRewardTime = (int)fightClubDataContainer.Data.RacingRewardTime;

			labelRacingRewardTime.text = string.Empty;
			labelRacingRefreshTime.text = string.Empty;

			labelRacingRewardTime.text = GetFormatTimeString(RacingRewardTime);
			labelRacingRefreshTime.text = GetFormatTimeString(RacingRefreshTime);
			// A refresh time of 0 shows the maximum-chances text instead of a time.
			if (RacingRefreshTime == 0){
				labelRacingRefreshTime.text = TextHelper.GetText(MAXIMUM_BATTLE_CHANCES_REACHED_TEXT_ID);
			}
			// Buying is offered only with fewer than 5 chances and a refresh still running.
			UIUtil.SetActive(BuyMoreBattleChance, (pData.BattleChances<5 && RacingRefreshTime != 0));
			labelRewardValue.text = TextHelper.GetFormattedText(1857, pData.RewardValue.ToString("N0"));

			NeedToUpdateUI = true;
		}

		public void OnChallenge()
		{
			if (pSelectedList.Count == 0)
				return;
			// The first selected opponent is challenged only if chances remain; otherwise an error
			// message is shown.
			if (fightClubDataContainer.Data.BattleChances > 0)
			{
				long userId = pSelectedList[0];
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.REQUEST_RACING_BATTLE", userId);
			}
			else
			{
				string noChancesLeftMsg = TextHelper.GetText(NO_BATTLE_CHANCES_LEFT_ID);
				OverScreenText.Push(noChancesLeftMsg, OverScreenText.Intention.Error);
			}
		}

		public void OnBuyBattleChances()
		{
			// Opens a cost prompt with the purchasable count and the fee; BuyBattleChancesConfirm
			// receives the answer.
			CostPromptPopup.OpenWindow(
				TextHelper.GetText(2536), 
				TextHelper.GetFormattedText(1641, 
				                            fightClubDataContainer.Data.CanBuyBattleChances.ToString(), 
				                            TextHelper.GetText(60313)
				                            ),
				fightClubDataContainer.Data.BuyBattleChancesFee,
				2,
				BuyBattleChancesConfirm);
		}

		private void BuyBattleChancesConfirm(bool pHasEnoughResources, int pResourceQuantity)
		{
			// Enough resources sends the purchase request; otherwise the prompt to get more gems
			// opens.
			if (pHasEnoughResources)
			{
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Context.FightClubContext.REQUEST_RACING_ADD_BATTLE_NUM");
			}
			else
			{
				PromptPopup.OpenYouNeedMoreGemsWindow();
			}
		}

		/** Replay Callbacks **/

		private void OnTryEnterReplay(uint replayId) {
			for(int i = 0; i < ReportItemList.Length; i++) {
				ReportItemList[i].SetButton(false);
			}
		}

		private void OnReplayEntered(bool isSuccessful, ReplayConstants.BattleType battleType) {
			// Buttons are re-enabled whether or not the replay entry succeeded.
			for(int i = 0; i < ReportItemList.Length; i++) {
				ReportItemList[i].SetButton(true);
			}
		}

		private void OnReplayStart(ReplayConstants.BattleType type) {
			// Passes OnWindowRestored with the saved menu state so the section can be opened again
			// later.
			NotificationCenter.Instance.Notify<System.Action>("JALVEDOR.NC.Context.GameScene.SAVED_MENU_STATE", OnWindowRestored);
		}

		/// <summary>
		/// Static, so the stored callback holds no reference to this destroyed window and simply
		/// opens a new one.
		/// </summary>
		private static void OnWindowRestored() {
			OpenWindow();
		}

		private void OnDestroy()
		{
			// Unsubscribes from the data and all three replay notifications registered in
			// SetupDialog.
			hashtableObject.Clear();
			fightClubDataContainer.OnDataChanged -= OnFightClubDataGetChanged;

			NotificationCenter.Instance.RemoveListener<uint>("JALVEDOR.NC.Context.BattleReplayContext.TRY_ENTER_REPLAY", OnTryEnterReplay);
			NotificationCenter.Instance.RemoveListener<bool, ReplayConstants.BattleType>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_ENTER_COMPLETE", OnReplayEntered);
			NotificationCenter.Instance.RemoveListener<ReplayConstants.BattleType>("JALVEDOR.NC.Context.BattleReplayContext.REPLAY_ENTER_START", OnReplayStart);
		}

	}
}
