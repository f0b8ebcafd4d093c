/*
 * Runs the magic shop dialog. OpenWindow passes the building level through the parameter
 * dictionary, and SetupDialog reads it and subscribes to the magic shared data. MagicChangeHandler
 * fills the owned slot widgets and ten MagicItem entries, then sets each entry's buying flags and
 * any upgrade countdown. Clicking an entry's info swaps the main UI for the MagicInfo panel, and
 * the back button swaps it back. The scroll view stays hidden until the show animation finishes
 * and is hidden again when the hide animation finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.GameContext;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.SharedData;
using ExitGames.Client.Photon;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
	#region Class Declaration
	
	// Magic section
	public class MagicSection : Subsection
	{			
		#region Member Variables
		private const string WINDOW_SCENE_NAME = "Magic";
		private const string PARAM_BUILDING_LEVEL = "__building_level__";

		public GameObject MainUIRoot;
		public OwnedMagic[] OwnedMagicArray;
		public UIScrollView MagicScrollView;
		public UIGrid ItemRoot;
		public MagicInfo MagicInfoUI;
		public GameObject MagicItemPrefab;
		
		// Back button
		public SubsectionBackButton BackButton;
		public UIScrollView scrollView;

		int magicShopLevel = 0;
		int upgradingMagic = -1;
		int upgradingMagicTimeStamp = 0;
		List<MagicItem> itemList = new List<MagicItem>();
		DataContainer<MagicSharedData> magicDataContainer;
		#endregion Member Variables
		
		#region FrameworkHooks
		
		/// <summary>
		/// In this function, we setup the the window.
		/// </summary>
		public override void SetupDialog(Dictionary<string, object> parameters, System.Action onSetupDone)
		{
			// Get Building level for showing buy cost of magic icons.
			magicShopLevel = (int)parameters[PARAM_BUILDING_LEVEL];
			// The key must match the one OpenWindow writes; a missing key or a non-int value
			// throws here.
			MagicInfoUI.SetBuildingLevel(magicShopLevel);
			// Set callback when back button pressed.
			BackButton.SetCallback(new SubsectionBackButton.BackClickCallback(OnInfoBackButtonClick));
			
			// Update magic informaiton.
			magicDataContainer = DataCenter.Instance.GetData<MagicSharedData>("JALVEDOR.SharedData.MagicSharedData.Data");
			magicDataContainer.OnDataChanged += this.MagicChangeHandler;
			// Runs the handler once with the current data so the slots and items are filled now
			// rather than on the next change.
			MagicChangeHandler(magicDataContainer.Data);
			
			NGUITools.SetActive(this.MagicScrollView.gameObject, false);

			SetTitle();

			base.SetupDialog(parameters, onSetupDone);
		}
		
		public static void OpenWindow(int pLevel)
		{
			Dictionary<string, object> paramdic = new Dictionary<string, object>();
			paramdic[PARAM_BUILDING_LEVEL] = pLevel;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), paramdic, null);
		}
		
		protected override void ShowAnimationFinished()
		{
			NGUITools.SetActive(this.MagicScrollView.gameObject, true);
		}
		
		protected override void HideAnimationFinished()
		{
			NGUITools.SetActive(this.MagicScrollView.gameObject, false);
		}
		
		/// <summary>
		/// Update magic informaiton when magic data changed.
		/// </summary>
		/// <param name="pNewData">New data</param>
		private void MagicChangeHandler(MagicSharedData pNewData)
		{
			this.upgradingMagic = pNewData.MagicBeingUpgraded;
			this.upgradingMagicTimeStamp = pNewData.MagicUpgradedTimestamp;
			List<int> slotIDList = new List<int>();
			bool containsFreeSlots = false;
			// One pass both fills each slot widget and records its magic ID. It also notes whether
			// any slot reports itself free, which OwnedMagic does only for an unlocked, empty
			// slot.
			for (int x = 0; x < this.OwnedMagicArray.Length; x++)
			{
				this.OwnedMagicArray[x].SetData(pNewData.GetSlotMagic(x), magicShopLevel);
				slotIDList.Add(pNewData.GetSlotMagic(x));
				containsFreeSlots = containsFreeSlots || this.OwnedMagicArray[x].GetIsFree();
			}
			// The list is cut to ten entries and exactly ten are set, with x serving both as the
			// magic ID and as the list index.
			UIUtil.TrimList<MagicItem>(this.itemList, 10);
			for (int x = 0; x < 10; x++)
			{
				this.SetMagicItem(x, pNewData.GetMagicLevel(x), OnMagicInfoClick, this.itemList, x, this.ItemRoot.gameObject, this.MagicItemPrefab);
			}
			foreach (MagicItem item in itemList)
			{
				int itemID = item.GetID();
				// A magic counts as owned if its ID is in any slot. For slots {2, -1, 5}, items 2
				// and 5 are owned, and every item gets hasSpace true if the -1 slot is unlocked.
				item.SetBuyingFlags(slotIDList.Exists(x => x == itemID), containsFreeSlots);
				// Only an upgrade whose finish time is still ahead starts a countdown. Otherwise
				// the entry keeps the cost view that SetData just set.
				if (itemID == this.upgradingMagic && this.upgradingMagicTimeStamp > Time.GetCurrentTimeStampSec())
				{
					item.SetUpgradingData(this.upgradingMagicTimeStamp);
				}
			}
			// Reinit info when changed and also in upgrading.
			if (this.MagicInfoUI.gameObject.activeSelf)
			{
				// The open info panel is refreshed to match the new data, in upgrade mode whenever
				// any magic is recorded as upgrading.
				if (this.upgradingMagic >= 0)
				{
					this.MagicInfoUI.ResetInfoUpgradeInProgress(this.upgradingMagic, this.upgradingMagicTimeStamp);
				}
				else
				{
					this.MagicInfoUI.ResetInfo();
				}
			}
		}
		
		/// <summary>
		/// Show specific magic information when magic icon bottom part clicked.
		/// </summary>
		/// <param name="pMagicID">Magic ID</param>
		private void OnMagicInfoClick(int pMagicID, int pLevel)
		{
			// Unlike the refresh above, this path also checks that the upgrade finish time has not
			// passed yet.
			if (this.upgradingMagic >= 0 && this.upgradingMagicTimeStamp > Time.GetCurrentTimeStampSec())
			{
				MagicInfoUI.SetInfoUpgradeInProgress(pMagicID, pLevel, this.upgradingMagic, this.upgradingMagicTimeStamp);
			}
			else
			{
				MagicInfoUI.SetInfo(pMagicID, pLevel);
			}
			NGUITools.SetActive(MainUIRoot, false);
			NGUITools.SetActive(this.MagicInfoUI.gameObject, true);
		}
		
		/// <summary>
		/// Clear magic informaiton and show magic main UI.
		/// </summary>
		private void OnInfoBackButtonClick()
		{
			NGUITools.SetActive(MainUIRoot, true);
			NGUITools.SetActive(this.MagicInfoUI.gameObject, false);
		}
		
		/// <summary>
		/// Create and update magic icon.
		/// </summary>
		/// <param name="pMagicID">ID</param>
		/// <param name="pLevel">Level</param>
		/// <param name="pList">List</param>
		/// <param name="pIndex">Index</param>
		/// <param name="itemRoot">Item Root GameObject</param> 
		private void SetMagicItem(int pMagicID, int pLevel, MagicItem.InfoButtonCallback pCallback, List<MagicItem> pList, int pIndex, GameObject itemRoot, GameObject prefab)
		{
			// UIUtil.GetItem returns the entry at pIndex, creating it from the prefab under
			// itemRoot when needed, so refreshes reuse entries.
			MagicItem item = UIUtil.GetItem<MagicItem>(pList, pIndex, itemRoot, prefab);
			item.SetData(pMagicID, pLevel, pCallback);
		}

		private void OnDestroy()
		{
			// Removes the handler added in SetupDialog so the shared container stops calling into
			// a destroyed section.
			this.magicDataContainer.OnDataChanged -= this.MagicChangeHandler;
		}
		
		#endregion FrameworkHooks	
	}
	#endregion Class Declaration
}
