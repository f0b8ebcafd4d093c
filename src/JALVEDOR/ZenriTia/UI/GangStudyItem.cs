/*
 * Fills one row of the gang study list, either for the gang level or for a gang magic flag. Setup
 * caches the shared gang data container on first use, subscribes to its changes and reads it at
 * once, so the player's wealth and whether their job is leader or vice leader are known before
 * buttons are chosen. Both SetData methods call Setup first. Activation checks cached wealth
 * against the flag cost, asks for confirmation, then disables the button and sends a buy-flag
 * request with the item id and cost. The buy and upgrade buttons open other windows.
 */
using UnityEngine;
using JALVEDOR.UI;

namespace JALVEDOR.ZenriTia.UI {
	public class GangStudyItem : MonoBehaviour {
		private const string GANG_SHARED_DATA_NAME = "JALVEDOR.SharedData.GangSharedData";
		private const string GANG_REQUEST_BUY_FLAG = "JALVEDOR.NC.Manager.GangManager.GANG_REQUEST_BUY_FLAG";
		private const int USER_INDEX_MASTER = 0;

		private const int TID_YES = 1;
		private const int TID_GUILD_ERROR_NEEDMORE_WEALTH = 2572;
		private const int TID_GANG_UPGRADE_BODY = 36124;
		private const int TID_GANG_UPGRADE = 36125;
		private const int TID_GUILD_CHECK_UNLOCK_FLAG = 36130;

		[SerializeField]
		UISprite GangMagicIcon;
		[SerializeField]
		UISprite GangMagicCurrencyIcon;
		[SerializeField]
		UILabel GangMagicNameLabel;
		[SerializeField]
		UILabel GangMagicCostLabel;
		[SerializeField]
		UILabel RequirementLabel;
		[SerializeField]
		GameObject ActivateButton;
		[SerializeField]
		GameObject BuyButton;
		[SerializeField]
		GameObject UpgradeButton;

		/// <summary>
		/// Read by OnUpgrade to pick the flag window to open.
		/// </summary>
		private int magicID;
		private int itemID;
		/// <summary>
		/// The flag's cost, compared with wealth in OnActivateClicked and sent in the buy request.
		/// </summary>
		private int num;
		private int wealth;
		/// <summary>
		/// True only for Leader or ViceLeader, and refreshed on every data change.
		/// </summary>
		private bool hasResearchPower;

		private JALVEDOR.DC.DataContainer<SharedData.GangSharedData> GangDataContainer;

		/// <summary>
		/// The null check makes the subscription happen once per instance. The direct
		/// OnGangDataChange call fills wealth and hasResearchPower without waiting for a change
		/// event.
		/// </summary>
		private void Setup() {
			// Cache DataContainer
			if (GangDataContainer == null) {
				GangDataContainer = JALVEDOR.DC.DataCenter.Instance.GetData<SharedData.GangSharedData>(GANG_SHARED_DATA_NAME);
				GangDataContainer.OnDataChanged += OnGangDataChange;
				OnGangDataChange(GangDataContainer.Data);
			}
		}

		/// <summary>
		/// Gang level row. itemID is reset to 0, while magicID and num keep whatever an earlier
		/// SetDataGangMagic call left in them.
		/// </summary>
		public void SetDataGangLevel(int pLevel) {
			Setup();

			itemID = 0;

			// With 5 levels, for example, pLevel 5 counts as max, so the cost and currency icon
			// are hidden and the upgrade button is disabled.
			bool isAtMaxLevel = pLevel >= Data.GameData.Instance.GangData.LevelsData.GetLevelCount();
			Data.GangDataBag.GangLevelData xLevelData = Data.GameData.Instance.GangData.LevelsData.GetLevelDataByLevel(pLevel);

			GangMagicIcon.spriteName = xLevelData.ImageIcon;
			GangMagicNameLabel.text = TextHelper.GetText(xLevelData.NameID);
			UIUtil.SetActive(GangMagicCurrencyIcon.gameObject, !isAtMaxLevel);
			GangMagicCostLabel.text = isAtMaxLevel ? string.Empty : xLevelData.UpgradeMoney.ToString("N0");
			RequirementLabel.text = string.Empty;

			// Only the upgrade button is shown, and only to a leader or vice leader.
			SetButtonsVisible(false, false, hasResearchPower);
			SetButtonsActive(true, true, !isAtMaxLevel);
		}

		public void SetDataGangMagic(int pGangMagicID, Data.GangDataBag.GangFlagLevelData pCurrentLevel, int pGuildLevel, int pActiveGangMagicID) {
			Setup();

			Data.GangDataBag.GangFlagLevelData xLevel1Data = Data.GameData.Instance.GangData.FlagsData.GetFlagDataByMagicIDandLevel(pGangMagicID, 1);
			Data.GangDataBag.GangFlagLevelData xLevelData = pCurrentLevel;

			magicID = pGangMagicID;
			itemID = xLevelData.ID;
			num = xLevelData.CostMoney;

			bool isActivated = pGangMagicID == pActiveGangMagicID;
			// Any active id above 0 means some flag is already active, and that blocks activating
			// another one.
			bool hasActivatedFlag = pActiveGangMagicID > 0;
			bool isAtMaxLevel = xLevelData.Level >= Data.GameData.Instance.GangData.FlagsData.GetFlagLevelCount(pGangMagicID);
			// A flag unlocks once the guild level reaches the level-1 entry's FrontID. For
			// example, FrontID 3 with guild level 2 stays locked and shows the requirement text.
			bool isUnlocked = xLevel1Data.FrontID <= pGuildLevel;

			GangMagicIcon.spriteName = xLevelData.ImageIcon;
			GangMagicNameLabel.text = TextHelper.GetText(xLevelData.NameID);
			UIUtil.SetActive(GangMagicCurrencyIcon.gameObject, isUnlocked);
			GangMagicCostLabel.text = isUnlocked ? xLevelData.CostMoney.ToString("N0") : string.Empty;

			// FrontID is looked up as a gang level, and the NameID of that level is the text
			// inserted into the requirement message.
			int neededGuildLevel = Data.GameData.Instance.GangData.LevelsData.GetLevelDataByLevel(xLevel1Data.FrontID).NameID;
			RequirementLabel.text = isUnlocked ? string.Empty : TextHelper.GetFormattedText(TID_GUILD_CHECK_UNLOCK_FLAG, new object[] {
				TextHelper.GetText(neededGuildLevel)
			});
			// With research power, activate shows for a flag that is not active, buy shows for the
			// active one, and upgrade always shows. Without research power, none of the three
			// show.
			SetButtonsVisible(!isActivated && hasResearchPower, isActivated && hasResearchPower, hasResearchPower);
			// Activate needs no active flag and an unlocked one. Buy needs only the unlock.
			// Upgrade also needs the flag to be below its max level.
			SetButtonsActive(!hasActivatedFlag && isUnlocked, isUnlocked, !isAtMaxLevel && isUnlocked);
		}

		public void OnActivateClicked() {
			// Compares against wealth cached at the last data change, not a fresh read. Equal
			// wealth is enough.
			if (wealth >= num) {
				PromptPopup.OpenWindow(
					TextHelper.GetText(TID_GANG_UPGRADE),
					TextHelper.GetFormattedText(TID_GANG_UPGRADE_BODY, num),
					TextHelper.GetText(TID_YES),
					OnActivateConfirmed
				);
			} else {
				OverScreenText.Push(TextHelper.GetText(TID_GUILD_ERROR_NEEDMORE_WEALTH), OverScreenText.Intention.Error);
			}
		}

		public void OnActivateConfirmed() {
			// The button is disabled before sending, so a second confirm cannot send the request
			// again. It is only re-enabled by a later SetDataGangMagic call.
			UIUtil.SetButtonEnabled(ActivateButton, false);
			NC.NotificationCenter.Instance.Notify<int, int, int>(GANG_REQUEST_BUY_FLAG, USER_INDEX_MASTER, itemID, num);
		}

		public void OnBuyClicked() {
			GangFlagsSection.OpenWindow();
		}

		public void OnUpgrade() {
			GangFlagInfoSection.OpenWindowUpgrade(magicID);
		}

		private void SetButtonsVisible(bool isActivateButton, bool isBuyButton, bool isLevelupButton) {
			UIUtil.SetActive(ActivateButton, isActivateButton);
			UIUtil.SetActive(BuyButton, isBuyButton);
			UIUtil.SetActive(UpgradeButton, isLevelupButton);
		}

		private void SetButtonsActive(bool isActivateButton, bool isBuyButton, bool isLevelupButton) {
			UIUtil.SetButtonEnabled(ActivateButton, isActivateButton);
			UIUtil.SetButtonEnabled(BuyButton, isBuyButton);
			UIUtil.SetButtonEnabled(UpgradeButton, isLevelupButton);
		}

		private void OnGangDataChange(SharedData.GangSharedData pData) {
			SharedData.GangSharedData.GangJob xJob = (SharedData.GangSharedData.GangJob)pData.PlayerGangMemberInfo.Job;
			// Wealth is cast to int for the comparison with num.
			wealth = (int)pData.PlayerGangInfo.Wealth;
			hasResearchPower = xJob == SharedData.GangSharedData.GangJob.Leader || xJob == SharedData.GangSharedData.GangJob.ViceLeader;
		}

		/// <summary>
		/// Only unsubscribes if Setup ever ran. A row that was never filled has no container.
		/// </summary>
		void OnDestroy() {
			if (GangDataContainer != null) {
				GangDataContainer.OnDataChanged -= OnGangDataChange;
			}
		}
	}
}
