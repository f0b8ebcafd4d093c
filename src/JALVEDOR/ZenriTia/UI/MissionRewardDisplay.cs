/*
 * Shows the rewards of the selected mission battle and launches it. Awake stores the instance in a
 * static field that GetDisplay returns, so the most recently awakened panel is the reachable one.
 * SetData looks the battle up in dungeon data, fills the reward labels, shows the panel and
 * replays the particle effect at the given position. The attack button starts the battle if tries
 * remain, or else opens the buy-tries prompt.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.SharedData;
using JALVEDOR.DC;
using JALVEDOR.UI;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Context;

namespace JALVEDOR.ZenriTia.UI
{
	public class MissionRewardDisplay : MonoBehaviour
	{
		public UILabel MoneyLabel;
		public UILabel BoozeLabel;
		public UILabel HonorLabel;
		public UILabel ShardLabel;
		[SerializeField]
		private ParticleSystem UIFX;
		private int selectedMissionID = 0;
		private static MissionRewardDisplay currentDisplay = null;

		void Awake()
		{
			currentDisplay = this;
		}

		public static MissionRewardDisplay GetDisplay()
		{
			return currentDisplay;
		}
		
		public void Clear()
		{
			// Passing -1 hides the panel through SetData's ID check.
			this.SetData(-1, Vector3.zero);
			MissionSelectBattleItem.Deselect();
		}

		public void SetData(int pMissionID, Vector3 pUIFXPosition)
		{
			this.selectedMissionID = pMissionID;
			// IDs that are negative or absent from the battle ID list hide the panel and return,
			// leaving the old label text in place.
			if (this.selectedMissionID < 0 ||!GameData.Instance.DungenData.GetDungeonBattleIds().Contains(this.selectedMissionID))
			{
				NGUITools.SetActive(this.gameObject, false);
				return;
			}
			EctypeItemData missionItem = GameData.Instance.DungenData.GetDungeonBattle(this.selectedMissionID);
			MoneyLabel.text = missionItem.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Gold).ToString("N0");
			BoozeLabel.text = missionItem.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Crystal).ToString("N0");
			HonorLabel.text = missionItem.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.Honor).ToString();
			ShardLabel.text = TextHelper.GetFormattedText(1839, 0, missionItem.GetAttribute<int>(EctypeItemData.EctypeItemAttribute.HeroChip));
			NGUITools.SetActive(this.gameObject, true);
			// The effect is stopped and cleared before it moves, so it restarts from the beginning
			// at the new position.
			if (UIFX.isPlaying)
			{
				UIFX.Stop();
				UIFX.Clear();
			}
			UIFX.gameObject.transform.position = pUIFXPosition;
			UIFX.Play();
		}

		#region Button Callbacks
		public void OnAttackButtonPress()
		{
			// Rejects 0 as well as the -1 that Clear sets.
			if (this.selectedMissionID <= 0)
			{
				return;
			}
			DataContainer<MissionSharedData> container = DataCenter.Instance.GetData<MissionSharedData>("JALVEDOR.SharedData.MissionSharedData.Data");
			if(container.Data.MissionCount > 0)
			{
				WindowManager.Instance.PopAllDialogs();
				// All dialogs are closed, and the battle context is pushed from the loading
				// section's callback using the selected mission ID.
				LoadingSection.OpenWindow(() => {
					MissionBattleGameContext battleContext = new MissionBattleGameContext(this.selectedMissionID);
					GameContextManager.Instance.PushContext(battleContext);
				}, null);
			}
			else
			{
				CostPromptPopup.OpenBuyMissionTryWindow();
			}
			
		}
		#endregion Button Callbacks
	}
}
