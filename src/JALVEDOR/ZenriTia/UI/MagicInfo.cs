/*
 * Fills an NGUI panel for one magic with its name, level, description and attribute values, plus
 * either an upgrade offer or a running-upgrade countdown. SetInfo chooses between a plain view and
 * an upgrade view by checking whether a next level exists in the magic's data. The Reset methods
 * reread the current level from MagicManager and redraw. While an upgrade runs, Update counts down
 * to a stored end timestamp each frame and refreshes the remaining time and gem finish cost. The
 * button handlers either post an upgrade notification or open a cost prompt.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.Magic;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using System;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class MagicInfo : MonoBehaviour
	{
		public UILabel NameLabel;
		public UILabel LevelLabel;
		public UILabel DescriptionLabel;

		public UILabel AttributesTitleLabel;
		public UILabel AttributesLabel;

		public UILabel UpgradeTitleLabel;
		public UILabel UpgradeTimeLabel;
		public GameObject UpgradeButtonRoot;
		public UISprite UpgradeButtonSprite;
		public Collider UpgradeButtonCollider;
		public UILabel UpgradeCostLabel;
		public UILabel NeedLabel;

		public GameObject FinishButtonRoot;
		public UILabel FinishCostLabel;

		[SerializeField]
		private UITexture MagicProfileImage;

		/// <summary>
		/// End time, in seconds, of the upgrade shown on this panel; 0 means no countdown, and
		/// Update does nothing until a value is set.
		/// </summary>
		private int upgradingTimeStamp = 0;
		private int magicID;
		private int magicLevel;
		/// <summary>
		/// Gold cost written by SetUpgradeInfo(data) and read back when the upgrade button is
		/// pressed.
		/// </summary>
		private int upgradeCost;
		/// <summary>
		/// Compared against the item's required building level, so SetBuildingLevel has to run
		/// before SetInfo for the check to use the right value.
		/// </summary>
		private int buildingLevel;

		/// <summary>
		/// Subscribed the first time an upgrade view is drawn; the handler keeps playerData current
		/// for later gold checks.
		/// </summary>
		private DataContainer<PlayerData> playerDataContainer;
		private PlayerData playerData;

		private void Update ()
		{
			if (upgradingTimeStamp != 0)
			{
				// Remaining seconds; for example, an end of 1000 and a current time of 940 show
				// 60.
				int time = upgradingTimeStamp - Time.GetCurrentTimeStampSec();
				if (time > 0)
				{
					SetUpgradeProgressInfo(time);
				}
				else
				{
					// Once time runs out, the label shows zero and the stamp is cleared, so later
					// frames stop recomputing.
					SetUpgradeProgressInfo(0);
					upgradingTimeStamp = 0;
				}
			}
		}

		public void SetBuildingLevel (int pLevel)
		{
			buildingLevel = pLevel;
		}

		public void SetInfo (int pMagicID, int pLevel)
		{
			magicID = pMagicID;
			magicLevel = pLevel;

			MagicData magicData = JALVEDOR.ZenriTia.Data.GameData.Instance.MagicData.GetMagicData(pMagicID);

			// Any level below 1, or at or above Items.Length, gets the plain view with no upgrade.
			// The level is clamped into 1..Items.Length first; with 5 items, level 7 becomes 5 and
			// level 0 becomes 1.
			if (pLevel < 1 || pLevel >= magicData.Items.Length)
			{
				// current level
				pLevel = Mathf.Max(1, Mathf.Min(pLevel, magicData.Items.Length));
				JALVEDOR.ZenriTia.Data.MagicDataItem data = magicData.GetItemByLevel(pLevel);

				SetBasicInfo(data, pLevel, false);
				SetAttributesInfo(data, null);
				SetUpgradeInfo();
			}
			else 
			{
				// upgrade for next level

				JALVEDOR.ZenriTia.Data.MagicDataItem data = magicData.GetItemByLevel(pLevel);
				// The next level's item is used only to show the gain for each attribute.
				JALVEDOR.ZenriTia.Data.MagicDataItem nextData = magicData.GetItemByLevel(pLevel + 1);

				SetBasicInfo(data, pLevel, true);
				SetAttributesInfo(data, nextData);
				SetUpgradeInfo(data);
			}

			SetProfileImage(ref MagicProfileImage, magicData.FullImage);

			// Every SetInfo call clears the countdown, so callers that need one must set the
			// timestamp after calling it.
			upgradingTimeStamp = 0;
		}

		private void SetProfileImage(ref UITexture rTexture, string pImageName)
		{            
			rTexture.mainTexture = Resources.Load<Texture>(pImageName);
		}

		public void ResetInfo ()
		{
			// Rereading the level lets the panel pick up a level that changed, for example after
			// an upgrade finishes.
			magicLevel = MagicManager.Instance.GetMagicLevel(magicID);
			SetInfo(magicID, magicLevel);
		}

		public void SetInfoUpgradeInProgress (int pMagicID, int pLevel, int pUpgradingID, int pTimeStamp)
		{
			SetInfo(pMagicID, pLevel);

			// Only the magic whose id matches pUpgradingID gets the finish button and countdown;
			// every other magic keeps its upgrade button, but the button is disabled.
			if (pMagicID == pUpgradingID)
			{
				// this obj is upgrading
				NGUITools.SetActive(FinishButtonRoot, true);
				NGUITools.SetActive(UpgradeButtonRoot, false);
				
				upgradingTimeStamp = pTimeStamp;
				
				// Clamped to 0 when the end time has already passed; Update then clears the stamp
				// on the next frame.
				int time = Mathf.Max(0, upgradingTimeStamp - Time.GetCurrentTimeStampSec());
				SetUpgradeProgressInfo(time);
			}
			else
			{
				// another magic upgrading, disable this button
				UpgradeButtonSprite.IsGrayscaled = true;
				// Turning off the collider is what blocks presses; the grayscale only changes the
				// look.
				UpgradeButtonCollider.enabled = false;
			}
		}

		public void ResetInfoUpgradeInProgress(int pUpgradingID, int pTimeStamp)
		{
			magicLevel = MagicManager.Instance.GetMagicLevel(magicID);
			SetInfoUpgradeInProgress(magicID, magicLevel, pUpgradingID, pTimeStamp);
		}

		private void SetBasicInfo (JALVEDOR.ZenriTia.Data.MagicDataItem pData, int pLevel, bool pIsUpgrade)
		{
			NameLabel.text = GameData.Instance.Textdata.GetTextEntry(pData.GetAttribute<int>(JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.NameId)).Text;
			if (pIsUpgrade)
			{
				// Shows the current and next levels joined by an arrow from TextHelper.
				LevelLabel.text = TextHelper.GetText(1804) + " " + TextHelper.GetNextTextArrow(pLevel, pLevel + 1);
			}
			else
			{
				LevelLabel.text = TextHelper.GetText(1804) + " " + pLevel;
			}
			DescriptionLabel.text = GameData.Instance.Textdata.GetTextEntry(pData.GetAttribute<int>(JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.TextId)).Text;
		}

		private void SetAttributesInfo (JALVEDOR.ZenriTia.Data.MagicDataItem pData, JALVEDOR.ZenriTia.Data.MagicDataItem pNextData)
		{
			// The title and value labels are built in parallel, in the same attribute order. Each
			// helper adds one newline-terminated line only when the attribute exists and is
			// visible, so row n of the titles lines up with row n of the values.
			AttributesTitleLabel.text = GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.FixedAssault);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.Assault);

			AttributesLabel.text = GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.FixedAssault, GetIntAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.Assault, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.Freeze);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.Freeze, GetIntAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.FixedBlood);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.RestorationBlood);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.FixedBlood, GetIntAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.RestorationBlood, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.FixedBuildAssault);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.BuildAssault);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.FixedBuildAssault, GetIntAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.BuildAssault, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.InvincibleUnit);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.InvincibleUnit, GetIntAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.DOT);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.DOT, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.ReduceAttack);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.ReduceAttack, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.AddSpeed);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.AddMove);
			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.AddAttack);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.AddSpeed, GetFloatAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.AddMove, GetFloatAttributeString);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.AddAttack, GetFloatAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.MagicTime);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.MagicTime, GetIntAttributeString);

			AttributesTitleLabel.text += GetIndividualAttributeTitleString(pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.InvincibleTime);
			AttributesLabel.text += GetIndividualAttributeString(pData, pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.InvincibleTime, GetIntAttributeString);
		}

		/// <summary>
		/// Used for the plain view: hides both buttons and the upgrade title, and clears the time
		/// and requirement text.
		/// </summary>
		private void SetUpgradeInfo()
		{
			NGUITools.SetActive(FinishButtonRoot, false);
			NGUITools.SetActive(UpgradeButtonRoot, false);
			NGUITools.SetActive(UpgradeTitleLabel.gameObject, false);
			UpgradeTimeLabel.text = string.Empty;
			NeedLabel.text = string.Empty;
		}

		private void SetUpgradeInfo(JALVEDOR.ZenriTia.Data.MagicDataItem pData)
		{
			bool isMeetRequirements = true;
			int requiredBuildingLevel = 0;
			if (pData.HasAttribute(JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.UpgradeBuildLevel))
			{
				requiredBuildingLevel = pData.GetAttribute<int>(JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.UpgradeBuildLevel);
				// The requirement counts as met when the building is at most one level short. With
				// building level 3, a required level of 4 passes, while 5 fails, grays the button
				// and fills NeedLabel.
				isMeetRequirements = requiredBuildingLevel <= this.buildingLevel + 1;
			}

			NGUITools.SetActive(FinishButtonRoot, false);
			NGUITools.SetActive(UpgradeButtonRoot, true);

			UpgradeButtonSprite.IsGrayscaled = !isMeetRequirements;
			UpgradeButtonCollider.enabled = isMeetRequirements;
			
			upgradeCost = pData.GetAttribute<int>(JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.UpgradeGold);
			// "N0" gives thousands separators and no decimals.
			UpgradeCostLabel.text = upgradeCost.ToString("N0");

			if (playerDataContainer == null)
			{
				playerDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
				playerDataContainer.OnDataChanged += PlayerDataChangedHandler;
				playerData = playerDataContainer.Data;
			}

			// Uses the cached playerData. The handler only replaces the cache, so the cost color
			// is not updated until SetInfo runs again.
			bool isGoldEnough = (playerData.Gold >= upgradeCost);
			if (!isGoldEnough)
			{
				// Wraps the cost text in an NGUI color tag, closed by [-], when the player has too
				// little gold.
				UpgradeCostLabel.text = "[FF6666]" + UpgradeCostLabel.text + "[-]";
			}

			NGUITools.SetActive(UpgradeTitleLabel.gameObject, true);
			UpgradeTimeLabel.text = UIUtil.GetTimeString(pData.GetAttribute<int>(JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.UpgradeTime));
			NeedLabel.text = (!isMeetRequirements) ? TextHelper.GetFormattedText(34016, requiredBuildingLevel) : string.Empty;
		}

		private void SetUpgradeProgressInfo(int pTime)
		{
			UpgradeTimeLabel.text = "[00FF00]" + UIUtil.GetTimeString(pTime) + "[-]";
			// The finish price in gems is derived from the remaining seconds through
			// UIUtil.ConvertSoldierTimeToGems and refreshed with every countdown update.
			FinishCostLabel.text = UIUtil.ConvertSoldierTimeToGems(pTime).ToString("N0");
		}

		/// <summary>
		/// Lets a single visibility filter hand off to either the integer or the percentage
		/// formatter.
		/// </summary>
		private delegate string GetValueAction (JALVEDOR.ZenriTia.Data.MagicDataItem pData, JALVEDOR.ZenriTia.Data.MagicDataItem pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute pAttribute);

		private string GetIndividualAttributeString (JALVEDOR.ZenriTia.Data.MagicDataItem pData, JALVEDOR.ZenriTia.Data.MagicDataItem pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute pAttribute, GetValueAction pGetFunction)
		{
			// An attribute is shown only when the item has it and flags it visible; otherwise the
			// result is an empty string, which adds no row.
			if (pData.HasAttribute(pAttribute) && pData.GetVisible(pAttribute))
			{
				return pGetFunction(pData, pNextData, pAttribute);
			}
			return string.Empty;
		}

		private string GetIntAttributeString (JALVEDOR.ZenriTia.Data.MagicDataItem pData, JALVEDOR.ZenriTia.Data.MagicDataItem pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute pAttribute)
		{
			string valueString = pData.GetAttribute<int>(pAttribute).ToString("N0");
			if (pNextData != null)
			{
				// A gain is appended only when it is positive; current 120 and next 150 give
				// GetNextTextAdd("120", "30"). A zero or negative change shows just the current
				// value.
				int addValue = pNextData.GetAttribute<int>(pAttribute) - pData.GetAttribute<int>(pAttribute);
				if (addValue > 0)
				{
					valueString = TextHelper.GetNextTextAdd(valueString, addValue.ToString("N0"));
				}
			}
			// The trailing newline keeps this value on the same row as its title.
			valueString += '\n';

			return valueString;
		}

		private string GetFloatAttributeString (JALVEDOR.ZenriTia.Data.MagicDataItem pData, JALVEDOR.ZenriTia.Data.MagicDataItem pNextData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute pAttribute)
		{
			// Float attributes are stored as fractions and shown as percentages with one decimal;
			// 0.125 becomes "12.5" plus a percent sign.
			string valueString = TextHelper.AddPercentSign((pData.GetAttribute<float>(pAttribute) * 100f).ToString("N1"));
			if (pNextData != null)
			{
				// The gain is also in percentage points; 0.10 to 0.15 gives 5.0.
				float addValue = (pNextData.GetAttribute<float>(pAttribute) - pData.GetAttribute<float>(pAttribute)) * 100f;
				if (addValue > 0)
				{
					valueString = TextHelper.GetNextTextAdd(valueString, TextHelper.AddPercentSign(addValue.ToString("N1")));
				}
			}
			valueString += '\n';

			return valueString;
		}

		private string GetIndividualAttributeTitleString (JALVEDOR.ZenriTia.Data.MagicDataItem pData, JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute pAttribute)
		{
			if (pData.HasAttribute(pAttribute) && pData.GetVisible(pAttribute))
			{
				// The attribute's enum value, cast to int, doubles as the text id of its title.
				return GameData.Instance.Textdata.GetTextEntry((int)pAttribute).Text + '\n';
			}
			return string.Empty;
		}

		public void OnUpgradeButtonPress ()
		{
			// Reads gold through UIUtil.getPlayerGold instead of the cached playerData.
			if (upgradeCost <= UIUtil.getPlayerGold())
			{
				(NotificationCenter.Instance)		
					.Notify<int>(
						"JALVEDOR.NC.Manager.Magic.MAGIC_UPGRADE_MAGIC",
						magicID);
			}
			else
			{
				// The gold shortfall; with a cost of 5000 and 3200 gold, 1800 goes to the prompt
				// along with the Gold currency type.
				int requiredGems = this.upgradeCost - UIUtil.getPlayerGold();
				String backUpString = MagicInfo.GetBackUpContextString(magicID);
				// Confirming in the prompt calls OnUpgradeWithGemsConfirm, which posts the same
				// upgrade notification as the direct path.
				CostPromptPopup.OpenBuildNeedResourcesWindow(magicID, requiredGems, BuildingUpgradeCost.CurrencyType.Gold, 
					OnUpgradeWithGemsConfirm, false, NC.Manager.PlayerManagerNotification.ProductPurchasedWithGold.BackUpUpgradeCost, backUpString);
			}
		}

		public static String GetBackUpContextString (int pMagicId)
		{                        
			// The level here comes from the shared magic data rather than from MagicManager.
			MagicSharedData magicData = DataCenter.Instance.GetData<MagicSharedData>("JALVEDOR.SharedData.MagicSharedData.Data").Data;
            int magicLevel = magicData.GetMagicLevel(pMagicId);

			MagicData theMagicData = GameData.Instance.MagicData.GetMagicData(pMagicId);
            // Max(1, level) lets a magic at level 0 still read its name from the level 1 item.
            JALVEDOR.ZenriTia.Data.MagicDataItem nextData = theMagicData.GetItemByLevel(Mathf.Max(1, magicLevel));

            int nameKey = nextData.GetAttribute<int>(JALVEDOR.ZenriTia.Data.MagicDataItem.MagicAttribute.NameId);            
			string name = TextHelper.GetText(nameKey);
			// The text names the level being bought; a magic at level 2 gives "Level 3 " followed
			// by its name.
			int nextLevel = magicLevel + 1;		
			string context = "Level " + nextLevel + " " + name;	

            return context;
		}
		
		/// <summary>
		/// Receives the id back from the prompt and sends the same notification as an upgrade paid
		/// for with gold.
		/// </summary>
		private void OnUpgradeWithGemsConfirm (int pMagicID)
		{			
			(NotificationCenter.Instance)		
				.Notify<int>(
					"JALVEDOR.NC.Manager.Magic.MAGIC_UPGRADE_MAGIC",
					pMagicID);
		}

		public void OnFinishButtonPress ()
		{
			// Remaining seconds, converted to gems the same way as in the countdown display.
			int time = upgradingTimeStamp - Time.GetCurrentTimeStampSec();
			CostPromptPopup.OpenFinishMagicUpgradeWindow(UIUtil.ConvertSoldierTimeToGems(time));
		}

		private void PlayerDataChangedHandler (PlayerData pPlayerData)
		{
			// Only replaces the cached data; the labels are not redrawn here.
			playerData = pPlayerData;
		}
	}
}
