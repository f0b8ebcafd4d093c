/*
 * Shows the player's claimed reputation title, the next title and the progress toward it, plus a
 * list of every reputation rank. SetupDialog reads RepRankingTitleData and the player's Might
 * once. It hands both to a ReputationRankingLevelUpProcessor that drives the progress bar, then
 * fills the Title and Status tabs. Claim and level-up presses go through LevelUpIfNeeded, which
 * advances the processor's claimed rank before notifying. The processor's refill callback then
 * redraws the titles, while ranking-data changes only refresh the buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI
{
	//==============================================================================
	// Class
	//==============================================================================

	public class ReputationRankingSection : Subsection
	{
		/// <summary>
		/// The values are the tab indices passed through PARAM_TAB; only Title and Status have
		/// content filled by UpdateTabInfos.
		/// </summary>
		public enum CustomTab
		{
			None = -1,
			Title = 0,
			Status = 1,
			Explanation = 2,
		};

		private const string WINDOW_SCENE_NAME = "ReputationRanking";
		private const string PARAM_TAB = "__param_tab__";

//==============================================================================
// Public Variables
//==============================================================================
		public UITabController MainTabController;

		public GameObject TwoTitlesGroup;
		public GameObject OneTitleGroup;
		public ReputationRankingItem CurrentTitle;
		public ReputationRankingItem NextTitle;
		public ReputationRankingItem FinalTitle;
		public ReputationRankingProgress Progress;

		public UIButtonEnable ClaimButton;
		public UIButtonEnable LevelUpButton;
		public UIWidgetsEnable RewardGroup;
		public UIGrid ReputationItemGridPanel;
		public ReputationRankingItem ReputationItemPrefab;

		/// <summary>
		/// Pooled list entries for the Status tab, cleared in OnDestroy.
		/// </summary>
		private UIObjectCache<ReputationRankingItem> reputationItemCache;
		private ReputationRankingLevelUpProcessor levelUpProcessor;

		private DataContainer<PlayerData> playerDataContainer;
		private DataContainer<RepRankingTitleData> repRankingDataContainer;

		public static void OpenWindow()
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_TAB] = (int)CustomTab.Title;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters);
		}

		public override void SetupDialog(Dictionary<string, object> pParameters, Action pOnSetupDone)
		{
			reputationItemCache = new UIObjectCache<ReputationRankingItem>();

			// Might is read from this container only here, because only the ranking container is
			// subscribed to changes.
			playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");

			repRankingDataContainer = DataCenter.Instance.GetData<RepRankingTitleData>("JALVEDOR.SharedData.RepRankingTitleData");
			repRankingDataContainer.OnDataChanged += OnRepRankingDataGetChanged;

			// CurrentLevel is handed to the processor as the claimed might value, which it maps to
			// a rank index by threshold.
			uint claimedMight = repRankingDataContainer.Data.CurrentLevel;

			levelUpProcessor = new ReputationRankingLevelUpProcessor(Progress);
			levelUpProcessor.Initialize(Convert.ToInt32(claimedMight), Convert.ToInt32(playerDataContainer.Data.Might));
			// Subscribed after Initialize, whose first progress animation does not invoke this
			// callback.
			levelUpProcessor.FireRefillProgressAnimationCallback += OnFireRefillProgressAnimation;

			// The cast needs PARAM_TAB present as an int; OpenWindow always sets it to Title, and
			// a missing key throws KeyNotFoundException.
			int tab = (int)pParameters[PARAM_TAB];
			MainTabController.SetTab(tab);
			// Both tabs are filled up front, whichever tab was selected.
			UpdateTabInfos(CustomTab.Title);
			UpdateTabInfos(CustomTab.Status);

			SetTitle();
			base.SetupDialog(pParameters, pOnSetupDone);
		}

		private void OnDestroy()
		{
			repRankingDataContainer.OnDataChanged -= OnRepRankingDataGetChanged;
			levelUpProcessor.FireRefillProgressAnimationCallback -= OnFireRefillProgressAnimation;

			reputationItemCache.Clear();
		}

		private void UpdateTabInfos(CustomTab pTab)
		{
			switch (pTab)
			{
				case CustomTab.Title:
					UpdateClaimedReputationTitle();
					UpdateButtons(repRankingDataContainer.Data);
					break;
				case CustomTab.Status:
					UpdateReputationInfos();
					break;
				default:
					break;
			}
		}
//==============================================================================
// Event Handler
//==============================================================================
		private void OnFireRefillProgressAnimation()
		{
			UpdateClaimedReputationTitle();
		}

//==============================================================================
// Title
//==============================================================================
		private void UpdateClaimedReputationTitle()
		{
			// Uses the processor's claimed might rather than CurrentLevel, so the titles follow
			// each local level-up once its refill callback fires.
			UpdateReputationTitle(Convert.ToUInt32(levelUpProcessor.GetClaimedMight()));
		}

		private void UpdateReputationTitle(uint pReputationValue)
		{
			ReputationRankData currentRep = GameData.Instance.ReputationRankData.GetReputationRankDataByValue(pReputationValue);
			ReputationRankData nextRep = GameData.Instance.ReputationRankData.GetNextReputation(pReputationValue);
			// With no next rank, the top title has been reached: only FinalTitle is shown and the
			// progress bar is hidden. Otherwise the current and next titles are shown together
			// with the bar.
			if(nextRep == null)
			{
				UpdateReputation(FinalTitle, currentRep);

				levelUpProcessor.SetProgressActive(false);

				TwoTitlesGroup.SetActive(false);
				OneTitleGroup.SetActive(true);
			}
			else
			{
				UpdateReputation(CurrentTitle, currentRep);
				UpdateReputation(NextTitle, nextRep);

				levelUpProcessor.SetProgressActive(true);

				TwoTitlesGroup.SetActive(true);
				OneTitleGroup.SetActive(false);
			}
		}
//==============================================================================
// Buttons
//==============================================================================
		private void OnRepRankingDataGetChanged(RepRankingTitleData pData)
		{
			UpdateButtons(pData);
		}

		private void UpdateButtons(RepRankingTitleData pData)
		{
			UpdateClaimButton(pData);
		}

		/// <summary>
		/// Exactly one of the two buttons is visible: LevelUp when OnlyCanLevelUp holds, Claim
		/// otherwise. Claim is enabled only when HasNewReward is true.
		/// </summary>
		private void UpdateClaimButton(RepRankingTitleData pData)
		{
			bool isLevleUpEnabled = IsLevelUpButtonActivated(pData);
			ClaimButton.gameObject.SetActive(!isLevleUpEnabled);
			ClaimButton.SetEnable(IsClaimButtonEnabled(pData));

			LevelUpButton.gameObject.SetActive(isLevleUpEnabled);

			RewardGroup.SetEnable(IsRewardGroupEnabled(pData));
		}

		/// <summary>
		/// Enabled only when the Claim button is both visible and enabled. For example,
		/// OnlyCanLevelUp false with HasNewReward true gives true, and OnlyCanLevelUp true always
		/// gives false.
		/// </summary>
		private bool IsRewardGroupEnabled(RepRankingTitleData pData)
		{
			bool isLevleUpEnabled = IsLevelUpButtonActivated(pData);
			if(isLevleUpEnabled) return false;

			bool isClaimButtonEnabled = IsClaimButtonEnabled(pData);
			return isClaimButtonEnabled;
		}

		private bool IsClaimButtonEnabled(RepRankingTitleData pData)
		{
			bool isEnabled = true;
			if(pData.HasNewReward() == false)
			{
				isEnabled = false;
			}

			return isEnabled;
		}

		private bool IsLevelUpButtonActivated(RepRankingTitleData pData)
		{
			return pData.OnlyCanLevelUp();
		}

//==============================================================================
// Status
//==============================================================================
		private void UpdateReputationInfos()
		{
			GameObject prefab = ReputationItemPrefab.gameObject;
			int maxItemCount = GameData.Instance.ReputationRankData.GetCount();
			// One pooled entry is reserved per rank; indices with no rank data are skipped without
			// spawning an item.
			reputationItemCache.Initialize(ReputationItemGridPanel.gameObject, prefab, maxItemCount);
			for(int i = 0; i< maxItemCount; ++i)
			{
				ReputationRankData reputationData = GameData.Instance.ReputationRankData.GetReputationRankData(i);
				if(reputationData != null)
				{
					// Names are padded to two digits; for example, index 7 becomes item07.
					ReputationRankingItem item = reputationItemCache.SpawnObject(prefab, "item" + i.ToString("D2"), i);
					UpdateReputation(item, reputationData);
				}
			}

			ReputationItemGridPanel.Reposition();
		}

		/// <summary>
		/// A null item is ignored; a null rank hides the item, and otherwise every field is filled
		/// from the rank data.
		/// </summary>
		private void UpdateReputation(ReputationRankingItem pReputationItem, ReputationRankData pReputationData)
		{
			if(pReputationItem != null)
			{
				if(pReputationData == null)
				{
					pReputationItem.gameObject.SetActive(false);
				}
				else
				{
					pReputationItem.gameObject.SetActive(true);
					pReputationItem.SetTitleImage(pReputationData.Icon);
					pReputationItem.SetTitleName(TextHelper.GetText(pReputationData.RankId));
					pReputationItem.SetRequirement(pReputationData.Might);
					pReputationItem.SetBuffEffect(pReputationData.Num);
					pReputationItem.SetReward(pReputationData.Cash, pReputationData.Honor, pReputationData.Shard);

				}
			}
		}

		public void OnClaim()
		{
			// Sends the reward request and the claimed notification, then tries a local level-up
			// in the same press.
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Reputation.REQUEST_GET_REWARD");
			NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Reputation.REPUTATION_REWARD_CLAIMED");
			LevelUpIfNeeded();
		}

		public void OnLevelUp()
		{
			LevelUpIfNeeded();
		}

		/// <summary>
		/// Advances the processor's claimed rank and starts its animation before the level-up
		/// request is sent. Nothing happens once the claimed rank has caught up with the rank that
		/// the current Might reaches.
		/// </summary>
		private void LevelUpIfNeeded()
		{
			if(levelUpProcessor.CanLevelUp())
			{
				levelUpProcessor.SetLevelUp();
				NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Reputation.REQUEST_LEVLE_UP");
			}
		} 
	}
}
