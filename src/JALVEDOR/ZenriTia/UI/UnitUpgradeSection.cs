/*
 * Builds a dialog listing twelve soldier types, with soldier ids 1 to 12, each shown by an
 * UpgradeUnitItem created from a prefab. Whenever the training center shared data changes, every
 * item refreshes its level, availability, grayscale state and any running upgrade countdown.
 * Tapping an item opens UnitInfoSection in upgrade or info mode, depending on whether that soldier
 * can be upgraded now. The scroll panel is shown only between the end of the show animation and
 * the end of the hide animation.
 */
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;
using JALVEDOR.UI;

using System.Collections.Generic;
 
using UnityEngine;


namespace JALVEDOR.ZenriTia.UI
{
	public class UnitUpgradeSection : Subsection
	{
		private const string WINDOW_SCENE_NAME = "UnitUpgrade";
		
		public UIScrollView ItemPanel;
		public UITable itemTable;
		public GameObject upgradePrefab;
		
		private UpgradeUnitItem[] unitItems;
		
		DataContainer<TrainingCenterSharedData> upgradeDataContainer;
		
		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			// The count of 12 is fixed, and soldier ids run from 1 to 12 in table order.
			unitItems = new UpgradeUnitItem[12];
			for(int i =0; i < 12; i++)
			{
				GameObject child = NGUITools.AddChild(itemTable.gameObject, upgradePrefab);
				
				child.name = "upgradeItem_" + (i + 1).ToString("D2");
				
				UpgradeUnitItem item = child.GetComponent<UpgradeUnitItem>();
				item.soldierID = i + 1;
				unitItems[i] = item;
			}
			
			// show right arrow
			unitItems[0].ArrowSprite2.enabled = true;
			unitItems[1].ArrowSprite2.enabled = true;
			unitItems[2].ArrowSprite2.enabled = true;
			
			// hide down arrow
			unitItems[8].ArrowSprite.enabled = false;
			unitItems[9].ArrowSprite.enabled = false;
			unitItems[10].ArrowSprite.enabled = false;
			unitItems[11].ArrowSprite.enabled = false;
			
			
			upgradeDataContainer = DataCenter.Instance.GetData<TrainingCenterSharedData>("JALVEDOR.SharedData.TrainingCenterSharedData.Data");
			// Calling the handler once with the current data fills every item before changes start
			// arriving through the subscription.
			UpgradeDataChangeHandler(upgradeDataContainer.Data);
			upgradeDataContainer.OnDataChanged += UpgradeDataChangeHandler;

			// The panel stays hidden until ShowAnimationFinished turns it on.
			NGUITools.SetActive(ItemPanel.gameObject, false);
			
			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}
		
		public static void OpenWindow()
		{
			Dictionary<string, object> openParameters = new Dictionary<string, object>();
			
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), openParameters, null);
		}

		protected override void ShowAnimationFinished()
		{
			NGUITools.SetActive(ItemPanel.gameObject, true);
		}

		protected override void HideAnimationFinished()
		{
			NGUITools.SetActive(ItemPanel.gameObject, false);
		}
		
		private void UpgradeDataChangeHandler(TrainingCenterSharedData pData)
		{
			foreach(UpgradeUnitItem item in unitItems)
			{
				item.SetData(pData);
			}
		}
		
		void OnDestroy()
		{
			upgradeDataContainer.OnDataChanged -= UpgradeDataChangeHandler;
		}
	}
	
	/// <summary>
	/// One cell in the upgrade table. The owning section sets soldierID before SetData is called.
	/// An upgrade in progress is counted down by a timer ticking every 0.1 seconds.
	/// </summary>
	public class UpgradeUnitItem : MonoBehaviour
	{
		private const float ACTIVE_COLOR = 1f;
		private const float UNACTIVE_COLOR = 0.29411766f;
			
		public UISprite BackingSprite;
		public UISprite UnitIcon;
		public UISprite NameSlotSprite;
		public UISprite BrickSprite;
		
		public UISprite StarSprite;
		public UISprite ArrowSprite;
		public UISprite ArrowSprite2;
		
		public UISprite UpgradeIcon;
		
		public UILabel NameLabel;
		public UILabel StarLabel;
		public UILabel DependLabel;
		
		[SerializeField]
		private GameObject UIFXStarGlow;
		
		[SerializeField]
		private UISprite UIFXStarGlowSprite;
		
		public GameObject UpgradeProgressRoot;
		public UILabel UpgradeTimeLabel;
		public UILabel SpeedUpgradeGemCostLabel;
		public UIProgressBar UpgradeProgressBar;
		
		public int soldierID;
		
		private int level;
		
		private bool isAvailable;
		private bool isAtMax;
		
		private int upgradeFinishTime;
		/// <summary>
		/// The default of 1 keeps the progress division from dividing by zero when no upgrade is
		/// running.
		/// </summary>
		private int upgradeTimeNeeded = 1;
		
		private JALVEDOR.Timers.Timer upgradeTimer;
		
		public void SetData(TrainingCenterSharedData pNewData)
		{
			SetAvailable(pNewData.IsSoldierAvailable(soldierID));
			SoldierData data = GameData.Instance.SoldierData.GetSoldierData(soldierID);
			
			NameLabel.text = GameData.Instance.Textdata.GetTextEntry(data.NameId).Text;

			if(pNewData.IsSoldierAvailable(soldierID))
			{
				// The stored level is zero-based; level here is one-based, and 0 means the soldier
				// is unavailable.
				level = pNewData.GetLevelForSoldier(soldierID) + 1;
				
				StarLabel.text = level.ToString();
				NGUITools.SetActive(StarSprite.gameObject, true);
				
				DependLabel.text = string.Empty;
				
				isAtMax = level == data.LevelData.Length;
				
				// This overrides the first SetAvailable call: an available soldier counts as
				// upgradable only while no soldier at all is being upgraded.
				SetAvailable(pNewData.SoldierBeingUpgraded < 0);
			}
			else
			{
				level = 0;
				
				StarLabel.text = string.Empty;
				NGUITools.SetActive(StarSprite.gameObject, false);
				
				DependLabel.text = TextHelper.GetFormattedText(1609, TextHelper.GetText(GameData.Instance.SoldierData.GetSoldierData(data.SoldierDependency.SoldierId).NameId), data.SoldierDependency.SoldierLevel);

				isAtMax = false;
				
				SetAvailable(false);
			}
			
			// The clamp makes level 0 use the first entry's icon rather than index -1.
			int levelIndex = Mathf.Clamp(level - 1, 0, data.LevelData.Length - 1);
			
			SoldierLevelData levelData = GameData.Instance.SoldierData.GetSoldierLevelData(soldierID, levelIndex);
			
			UnitIcon.spriteName = levelData.Icon_s;
			UnitIcon.MakePixelPerfect();
			
			if(pNewData.SoldierBeingUpgraded == soldierID)
			{
				NGUITools.SetActive(UpgradeProgressRoot, true);
				NameLabel.text = string.Empty;
				
				upgradeFinishTime = pNewData.SoldierUpgradedTimestamp;

				upgradeTimeNeeded = (int) data.LevelData[level - 1].UpgradeTime;
				
				// For example, with 600 seconds needed and 150 left, the bar reads 1 - 150/600 =
				// 0.75.
				UpgradeProgressBar.value = 1f - ((float) (upgradeFinishTime - Time.GetCurrentTimeStampSec()) / upgradeTimeNeeded);
				
				UpgradeTimeLabel.text = UIUtil.GetTimeString(upgradeFinishTime - Time.GetCurrentTimeStampSec());
				SpeedUpgradeGemCostLabel.text = UIUtil.ConvertBuildingTimeToGems(upgradeFinishTime - Time.GetCurrentTimeStampSec()).ToString("N0");
					
				// Only one timer is created, even across repeated SetData calls. OnTimeInterval
				// clears it when the countdown ends.
				if(upgradeTimer == null)
				{
					upgradeTimer = new JALVEDOR.Timers.Timer(0.1f);
					upgradeTimer.Elapsed += new JALVEDOR.Timers.Timer.TimerElapsed(OnTimeInterval);
				}
			}
			else
			{
				NGUITools.SetActive(UpgradeProgressRoot, false);
				
				UpgradeProgressBar.value = 1f;
				upgradeFinishTime = 0;
				
				upgradeTimeNeeded = 1;
				
				UpgradeTimeLabel.text = string.Empty;
				SpeedUpgradeGemCostLabel.text = string.Empty;
			}
			
			NGUITools.SetActive(UpgradeIcon.gameObject, isAvailable && !isAtMax);

			// The soldier currently being upgraded is never grayed, even though isAvailable is
			// false for it.
			SetGray(!isAvailable && !isAtMax && !(pNewData.SoldierBeingUpgraded == soldierID));
			
			NGUITools.SetActive(UIFXStarGlow, isAtMax);
		}
		
		public void OnBodyClick()
		{
			// Tapping opens the upgrade comparison only when an upgrade can start now. Otherwise
			// it opens plain info.
			if(isAvailable && !isAtMax)
			{
				UnitInfoSection.OpenUpgradeWindow(soldierID, level);
			}
			else
			{
				UnitInfoSection.OpenInfoWindow(soldierID, level);
			}
		}
		
		public void OnSpeedUpUpgrade()
		{
			int remainTime = upgradeFinishTime - Time.GetCurrentTimeStampSec();
			int gems = UIUtil.ConvertBuildingTimeToGems(remainTime);
			
			CostPromptPopup.OpenSpeedUnitUpgradeWindow(gems);
		}
		
		/// <summary>
		/// Once the time has run out, the handler unsubscribes, disposes the timer and clears the
		/// field, so a later upgrade can create a new timer.
		/// </summary>
		public void OnTimeInterval(JALVEDOR.Timers.Timer pTimer)
		{	
			int remainTime = upgradeFinishTime - Time.GetCurrentTimeStampSec();
			
			if(remainTime > 0)
			{
				UpgradeProgressBar.value = 1f - ((float)remainTime / upgradeTimeNeeded);
				
				UpgradeTimeLabel.text = UIUtil.GetTimeString(remainTime);
				
				SpeedUpgradeGemCostLabel.text = UIUtil.ConvertBuildingTimeToGems(remainTime).ToString("N0");
			}
			else
			{
				NGUITools.SetActive(UpgradeProgressRoot, false);
				
				upgradeTimer.Elapsed -= new JALVEDOR.Timers.Timer.TimerElapsed(OnTimeInterval);
				upgradeTimer.Dispose();
				upgradeTimer = null;
			}
		}
		
		private void SetAvailable(bool pIsAvailable)
		{
			isAvailable = pIsAvailable;
		}
		
		private void SetGray(bool pIsGray)
		{
			BackingSprite.IsGrayscaled = pIsGray;
			UnitIcon.IsGrayscaled = pIsGray;
			NameSlotSprite.IsGrayscaled = pIsGray;
			BrickSprite.IsGrayscaled = pIsGray;
			
			StarSprite.IsGrayscaled = pIsGray;
			ArrowSprite.IsGrayscaled = pIsGray;
			ArrowSprite2.IsGrayscaled = pIsGray;
			
			UIFXStarGlowSprite.IsGrayscaled = pIsGray;
		}
		
		void OnDestroy()
		{
			if(upgradeTimer != null)
			{
				upgradeTimer.Dispose();
			}
		}
	}
}
