/*
 * Runs a two-level mission dialog: a list of missions and, after one is picked, that mission's
 * battle set loaded from Resources. SetupDialog subscribes to mission shared data, and
 * MissionDataChangeHandler fills per-mission progress, the try count, the refresh countdown and
 * the total flames. Update keeps the countdown label current. When the show animation finishes,
 * the mission list opens and the last entered mission is selected again. Choosing a mission
 * through a MissionSelectItem callback switches to its battle set, and the back button returns to
 * the list.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.SharedData;
using ExitGames.Client.Photon;
using JALVEDOR.ZenriTia.Context;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
	#region Class Declaration
	
	public class MissionSection : Subsection
	{
		
		#region Member Variables
		private const string WINDOW_SCENE_NAME = "Mission";
		private const string BATTLE_SET_PREFAB_PATH = "Prefabs/UIPrefabs/SubSections/Mission/";
		private const string BASE_BATTLE_SET_PREFAB_NAME = "mission_battle_set_";
		
		public SubsectionBackButton BackButton;
		
		public UIScrollView MissionScrollView;
		public UIScrollView MissionBattleScrollView;
		
		public GameObject MissionSelectRoot;
		public GameObject MissionBattleSelectRoot;
		
		public UILabel TriesCountLabel;
		public UILabel TriesInfoLabel;
		public UILabel FlameCountLabel;

		public UILabel CompletedLabel;
		public UILabel CompletedBattlesLabel;

		int lastEnteredMission = -1;
		int nextTryTimeStamp = 0;
		int completedMissionsCount = 0;

		public MissionSelectItem[] MissionSelectArray;
		public MissionRewardDisplay RewardDisplay;
		private GameObject[] MissionBattleSetArray;
		public GameObject MissionBattleItemRoot;

		[SerializeField]
		private GameObject TryUIFX;
		
		private DataContainer<MissionSharedData> missionDataContainer;
		#endregion Member Variables	
		
		#region FrameworkHooks
		
		void Update()
		{
			// nextTryTimeStamp is an absolute time in seconds; once it passes, it is zeroed and
			// the label is cleared, so the countdown stops.
			if(nextTryTimeStamp > 0)
			{
				int timeRemaining = nextTryTimeStamp - Time.GetCurrentTimeStampSec();
				if( timeRemaining > 0)
				{
					TriesInfoLabel.text = UIUtil.GetTimeString(timeRemaining);
				}
				else
				{
					nextTryTimeStamp = 0;
					TriesInfoLabel.text = string.Empty; 
				}
			}
		}
				
		/// <summary>
		/// In this function, we setup the the window.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			// Create mission battle UI for the first time.
			BackButton.SetCallback(new SubsectionBackButton.BackClickCallback(OnBack));
			// Holds one battle set per mission entry, each created only when that mission is first
			// entered.
			this.MissionBattleSetArray = new GameObject[this.MissionSelectArray.Length];
			missionDataContainer = DataCenter.Instance.GetData<MissionSharedData>("JALVEDOR.SharedData.MissionSharedData.Data");
			missionDataContainer.OnDataChanged += this.MissionDataChangeHandler;
			MissionDataChangeHandler(missionDataContainer.Data);
			NGUITools.SetActive(this.BackButton.gameObject, false);
			NGUITools.SetActive(this.MissionSelectRoot, false);
			NGUITools.SetActive(this.MissionBattleSelectRoot, false);
			SetTitle();
			base.SetupDialog(parameters, onSetupDone);
		}

		private void MissionDataChangeHandler(MissionSharedData pNewData)
		{
			// Initialize mission select.
			this.completedMissionsCount = pNewData.GetPassedMissions().Count;

			// Each dungeon index is also the index of its MissionSelectArray entry and the ID
			// passed back on selection.
			for (int listOrderIndex = 0; listOrderIndex < GameData.Instance.DungenData.GetDungeonIds().Count; listOrderIndex++)
			{
				int missionBattleCount = 0;
				int missionBattleCompletedCount = 0;
				int missionBattleUnlockedCount = 0;

				EctypeData eData = GameData.Instance.DungenData.GetDungeon(listOrderIndex);

				foreach (EctypeItemData missionBattleData in eData.GetDungeonBattles())
				{
					// Battles with ID 0 or below are left out of every count.
					if (missionBattleData.ID > 0)
					{
						missionBattleCount++;
						// Only unlocked battles can count as completed. With 5 battles, 3 of them
						// unlocked and 2 with stars, the entry shows 2 of 5 and is unlocked.
						if (UIUtil.isMissionBattleUnlocked(pNewData, missionBattleData.ID))
						{
							missionBattleUnlockedCount++;
							if (pNewData.GetStarCount(missionBattleData.ID) > 0)
							{
								missionBattleCompletedCount++;
							}
						}
					}
				}
				MissionSelectArray[listOrderIndex].SetData(listOrderIndex, eData.NameID, missionBattleCompletedCount, missionBattleCount, (missionBattleUnlockedCount > 0), new MissionSelectItem.SelectMission(this.SetToMissionBattleSelect));
			}
			TriesCountLabel.text = pNewData.MissionCount.ToString();
			nextTryTimeStamp = pNewData.NextRefreshUpdate;
			// Below DungenNum tries, a countdown to the next refresh is shown. At or above it, the
			// timestamp is zeroed so Update leaves the label alone, a full-tries text is shown and
			// the effect is turned on.
			if (pNewData.MissionCount < GameData.Instance.DungenData.DungenNum)
			{
				TriesInfoLabel.text = UIUtil.GetTimeString(nextTryTimeStamp - Time.GetCurrentTimeStampSec());
				NGUITools.SetActive(TryUIFX, false);
			}
			else
			{
				nextTryTimeStamp = 0;
				TriesInfoLabel.text = TextHelper.GetText(60022);
				NGUITools.SetActive(TryUIFX, true);
			}
			int totalFlamesCount = 0;
			// Total flames is the sum of star counts over passed missions with an ID above 0.
			foreach (int id in pNewData.GetPassedMissions())
			{
				if (id > 0)
				{
					totalFlamesCount += pNewData.GetStarCount(id);
				}
			}
			FlameCountLabel.text = totalFlamesCount.ToString();
		}
		
		public static void OpenWindow()
		{
			Dictionary<string, object> paramdic = new Dictionary<string, object>();
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), paramdic, null);
		}
		
		protected override void ShowAnimationFinished()
		{
			SetToMissionSelect();
		}
		
		protected override void HideAnimationFinished()
		{
			NGUITools.SetActive(this.MissionSelectRoot, false);
			NGUITools.SetActive(this.MissionBattleSelectRoot, false);
		}
		
		protected override void SetTitle()
		{
			// One entry is taken off the battle ID count; with 31 IDs, the label reads completed
			// of 30.
			int totalBattles = GameData.Instance.DungenData.GetDungeonBattleIds().Count - 1;
			this.mSectionWindow.SetTitle(TextHelper.GetText(34013));
			this.CompletedLabel.text = "[FFA50F]" + TextHelper.GetText(34010) + "[-] " + TextHelper.GetFormattedText(1829, this.completedMissionsCount, totalBattles);
		}
		
		/// <summary>
		/// Set mission select to active and mission battle select unactive.
		/// </summary>
		private void SetToMissionSelect()
		{
			NGUITools.SetActive(this.MissionSelectRoot, true);
			NGUITools.SetActive(this.MissionBattleSelectRoot, false);
			NGUITools.SetActive(this.BackButton.gameObject, false);
			SetTitle();
			// Reselects the mission last entered, if any. OnBack sets it to -1, so leaving with
			// the back button skips this step.
			if (lastEnteredMission >= 0 && lastEnteredMission < MissionSelectArray.Length)
			{
				MissionSelectArray[lastEnteredMission].Select();
			}
		}
		
		private void SetToMissionBattleSelect(int pMissionID, string pName, string pCompletedString)
		{
			MissionScrollView.ResetPosition();
			NGUITools.SetActive(this.MissionSelectRoot, false);
			NGUITools.SetActive(this.MissionBattleSelectRoot, true);
			// The battle scroll view keeps its position only when the same mission is entered
			// again.
			if (lastEnteredMission != pMissionID)
			{
				MissionBattleScrollView.ResetPosition();
			}
			lastEnteredMission = pMissionID;
			// A missing set is created only for the chosen mission; for index 2 it loads
			// "mission_battle_set_2" from the battle set path. Existing sets are turned on only
			// when they match the chosen mission.
			for (int x = 0; x < this.MissionBattleSetArray.Length && x < this.MissionSelectArray.Length; x++)
			{
				if (MissionBattleSetArray[x] == null)
				{
					if (x == pMissionID)
					{
						this.MissionBattleSetArray[x] = NGUITools.AddChild(this.MissionBattleItemRoot, (GameObject)Resources.Load(BATTLE_SET_PREFAB_PATH + BASE_BATTLE_SET_PREFAB_NAME + x));
					}
				}
				else
				{
					NGUITools.SetActive(MissionBattleSetArray[x], (x == pMissionID));
				}
			}
			NGUITools.SetActive(this.BackButton.gameObject, true);
			// Hides the reward panel and deselects any battle item, since no battle is chosen yet
			// in the new view.
			this.RewardDisplay.Clear();
			this.mSectionWindow.SetTitle(pName);
			this.CompletedBattlesLabel.text = pCompletedString;
		}

		private void OnBack()
		{
			// Clearing the last mission means returning to the list selects nothing, and the next
			// entry resets the battle scroll view.
			lastEnteredMission = -1;
			SetToMissionSelect();
		}

		private void OnDestroy()
		{
			// Removes the handler added in SetupDialog so the shared container stops calling into
			// a destroyed section.
			this.missionDataContainer.OnDataChanged -= this.MissionDataChangeHandler;
		}
		#endregion FrameworkHooks
	}
	#endregion // End Class Declaration
}
