/*
 * One card in the tower swap dialog, showing the tower type set on it in the Inspector. SetData
 * looks up that type's building data at the given level and fills the name, level, three stat
 * rows, comment and swap cost. It marks the card selected when its type matches the current one,
 * and loads a 3D model. A click compares the cost with the player's gold and either swaps at once
 * or opens a prompt for the shortfall. Both paths send a tower swap notification and close all
 * dialogs.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.UI;

using TowerType = JALVEDOR.ZenriTia.UI.TowerTypeSwapSection.TowerType;

namespace JALVEDOR.ZenriTia.UI
{
	public class TowerTypeSwapItem : MonoBehaviour
	{
		#region SerializeFields
		[SerializeField]
		private TowerTypeSwapSection.TowerType ItemTowerType;
		[SerializeField]
		private GameObject Item3DRoot;
		/// <summary>
		/// Model currently shown under Item3DRoot; it is destroyed when a newer model arrives.
		/// </summary>
		private GameObject Item3D;
		[SerializeField]
		private UILabel TitleLabel;
		[SerializeField]
		private UILabel LevelLabel;
		[SerializeField]
		private UILabel StatTitleLabel;
		[SerializeField]
		private UILabel StatLabel;
		[SerializeField]
		private UILabel StatBonusLabel;
		[SerializeField]
		private UILabel CommentLabel;
		[SerializeField]
		private UILabel SwapCostLabel;
		[SerializeField]
		private UISprite SwapButton;
		[SerializeField]
		private UISprite CurrencyIcon;
		[SerializeField]
		private GameObject SelectedLabel;
		#endregion
	
		/// <summary>
		/// Building instance id and swap cost saved by SetData for OnButtonClick, so SetData must
		/// run before a click.
		/// </summary>
		private int towerID;
		private int swapCost;
	
		#region public Method
		public void SetData(int pID,int pLevel,TowerType pCurrentTowerType)
		{
			towerID = pID;
			TitleLabel.text = GetName(ItemTowerType);
			// The label shows pLevel + 1, while the data below is indexed by pLevel.
			LevelLabel.text = TextHelper.GetFormattedText(60015,pLevel + 1);
			TowerBuildingLevelData data = GetLevelData(ItemTowerType,pLevel);
		
			// SetStat appends lines, so the labels are cleared first; without this, a repeated
			// SetData would stack rows, for example six lines after two calls.
			ClearStatLabels();
			SetStat(TextHelper.GetText(1854),data.Defense.HP.ToString(),string.Empty);
			SetStat(TextHelper.GetText(1853),data.DefenseAttack.ToString(),string.Empty);
			SetStat(TextHelper.GetText(20020),data.Defense.Range.ToString(),string.Empty);
	
			CommentLabel.text = GetComment(ItemTowerType);
		
			// The swap cost is the upgrade cost of the chosen level. "N0" prints it with group
			// separators and no decimals, for example 12500 as 12,500 in an English culture.
			swapCost = ((int)data.UpgradeCost.Amount);
			SwapCostLabel.text = swapCost.ToString("N0");
			
			if(ItemTowerType == pCurrentTowerType)
			{
				UIUtil.SetButtonEnabled(SwapButton,false);
				NGUITools.SetActive(CurrencyIcon.gameObject,false);
				NGUITools.SetActive(SwapCostLabel.gameObject,false);
				NGUITools.SetActive(SelectedLabel,true);
			}
			else
			{
				UIUtil.SetButtonEnabled(SwapButton,true);
				NGUITools.SetActive(CurrencyIcon.gameObject,true);
				NGUITools.SetActive(SwapCostLabel.gameObject,true);
				NGUITools.SetActive(SelectedLabel,false);
			}
			
			// The callback destroys any earlier model before keeping the new one, so only one
			// model stays under the root.
			UIUtil.Add3dBuildingToRootInUI((int)ItemTowerType,pLevel,3032,Item3DRoot,obj=>
			{
				if(Item3D != null)
				{
					UnityEngine.Object.Destroy(Item3D);
				}
				Item3D = obj;
			},0.9f);
		}
		
		public void OnButtonClick()
		{
			DataContainer<JALVEDOR.ZenriTia.SharedData.PlayerData> playerData = DataCenter.Instance.GetData<JALVEDOR.ZenriTia.SharedData.PlayerData>("JALVEDOR.SharedData.PlayerData");
			// The shortfall is clamped at zero. A cost of 5000 with 3200 gold gives 1800 and opens
			// the prompt; with 6000 gold it gives 0 and swaps directly without gems.
			int resourcesNeeded = Mathf.Max(0,swapCost - playerData.Data.Gold);
			if(resourcesNeeded > 0)
			{
				var typeStr = ItemTowerType.ToString();
				CostPromptPopup.OpenBuildNeedResourcesWindow(towerID, resourcesNeeded, BuildingUpgradeCost.CurrencyType.Gold, 
					(id)=>
					{
						// Confirming the prompt swaps with useGems set to true.
						OnTowerSwapConfirm(true);
					},true,PlayerManagerNotification.ProductPurchasedWithGold.TowerEvolution,typeStr);
			}
			else
			{
				OnTowerSwapConfirm(false);
			}
		}
		#endregion
	
		#region private Method
		private void ClearStatLabels()
		{
			StatTitleLabel.text = string.Empty;
			StatLabel.text = string.Empty;
			StatBonusLabel.text = string.Empty;
		}
	
		private void SetStat(string pTitle,string pValue,string pBonus)
		{
			StatTitleLabel.text += pTitle + '\n';
			StatLabel.text += pValue + '\n';
			StatBonusLabel.text += pBonus + '\n';
		}
	
		private void OnTowerSwapConfirm(bool useGems = false)
		{
			// The struct is filled field by field and sent as the swap request. Then every dialog
			// is popped, so the swap window closes.
			BuildingManagerNotification.TowerSwapInfo info;
			info.BuildingInstanceId = towerID;
			info.DesiredTowerType = ItemTowerType;
			info.UseGems = useGems;
			NotificationCenter.Instance.Notify<BuildingManagerNotification.TowerSwapInfo>("JALVEDOR.NC.Manager.Building.DO_TOWER_SWAP",info);
            WindowManager.Instance.PopAllDialogs();
		}
		#endregion
		#region helper
		private string GetName(TowerType pType)
		{
			BuildingData<TowerBuildingLevelData> data = GetData(pType);
			return TextHelper.GetText(data.NameId);
		}
	
		private string GetComment(TowerType pType)
		{
			BuildingData<TowerBuildingLevelData> data = GetData(pType);
			return TextHelper.GetText(data.TextId);
		}
	
		private TowerBuildingLevelData GetLevelData(TowerType pType,int pLevel)
		{
			BuildingData<TowerBuildingLevelData> data = GetData(pType);
			return data.Levels[pLevel];
		}
	
		/// <summary>
		/// Maps each of the four types to its building data; any other value returns null.
		/// </summary>
		private BuildingData<TowerBuildingLevelData> GetData(TowerType pType)
		{
			switch (pType)
			{
				case TowerType.WaterTower:
					return GameData.Instance.BuildingData.GetWatchTowerData();
				case TowerType.GuardTower:
					return GameData.Instance.BuildingData.GetArcherTowerData();
				case TowerType.BunkerTower:
					return GameData.Instance.BuildingData.GetMagicTowerData();
				case TowerType.TankTower:
					return GameData.Instance.BuildingData.GetCannonTowerData();
			}
			return null;
		}
		#endregion
	}
}
