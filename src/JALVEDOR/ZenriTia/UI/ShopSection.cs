using System;
using System.Collections.Generic;
using UnityEngine;
using JALVEDOR.UI;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.NC.Manager;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;

namespace JALVEDOR.ZenriTia.UI
{
	/// <summary>
	/// The shop: one page per category. Building categories list the Shop data's buildings of that
	/// Type with how many more may be built (AvailableBuildingItem; pressing one sends
	/// DO_CREATE_GHOST_BUILDING and closes the shop, or first offers the missing gold or mana for
	/// gems, CostPromptPopup); Stash lists the gem and resource packs and
	/// Shield the shields (ShopPurchaseItem, whose button sends the purchase notices).
	/// </summary>
	public class ShopSection : Subsection
	{
		/// <summary>The values are the Shop data's list Types.</summary>
		public enum ShopCatagoryType
		{
			Defence = 1,
			Resource = 2,
			Offence = 3,
			Stash = 4,
			Shield = 5,
		}

		private const string WINDOW_SCENE_NAME = "Shop";
		private const string PARAM_CATAGORY = "Catagory";
		private const string DO_CREATE_GHOST_BUILDING = "JALVEDOR.NC.Manager.Building.DO_CREATE_GHOST_BUILDING";

		public GameObject ChoiceRoot;
		public ShopChoiceButton[] ChoiceButtons;
		public GameObject ItemRoot;
		public GameObject BuildingItemPrefab;
		public GameObject PurchaseItemPrefab;

		private List<AvailableBuildingItem> buildingItems = new List<AvailableBuildingItem>();
		private List<ShopPurchaseItem> purchaseItems = new List<ShopPurchaseItem>();
		private List<int> shownBuildingIDs = new List<int>();

		public static void OpenWindow()
		{
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), new Dictionary<string, object>(), null);
		}

		public static void OpenWindowToCatagory(ShopCatagoryType pCatagory)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			parameters[PARAM_CATAGORY] = pCatagory;
			WindowManager.Instance.PushDialog(WindowSceneLoader.Loader(WINDOW_SCENE_NAME), parameters, null);
		}

		public override void SetupDialog(Dictionary<string, object> parameters, Action onSetupDone)
		{
			if (ChoiceButtons != null)
			{
				foreach (ShopChoiceButton button in ChoiceButtons)
				{
					button.callback = ShowCatagory;
				}
			}
			object catagory;
			if (parameters != null && parameters.TryGetValue(PARAM_CATAGORY, out catagory))
			{
				ShowCatagory((ShopCatagoryType)catagory);
			}
			else
			{
				UIUtil.SetActive(ChoiceRoot, true);
				UIUtil.SetActive(ItemRoot, false);
			}
			base.SetupDialog(parameters, onSetupDone);
		}

		/// <summary>
		/// Fills the item list with the category's rows.
		/// </summary>
		public void ShowCatagory(ShopCatagoryType pCatagory)
		{
			UIUtil.SetActive(ChoiceRoot, false);
			UIUtil.SetActive(ItemRoot, true);
			ShopDataBag shop = GameData.Instance.ShopData;
			if (pCatagory == ShopCatagoryType.Stash || pCatagory == ShopCatagoryType.Shield)
			{
				UIUtil.TrimList(buildingItems, 0);
				shownBuildingIDs.Clear();
				PurchaseShopData data = (pCatagory == ShopCatagoryType.Stash) ? shop.getPurchaseGemAndResourcesShopData() : shop.getPurchaseShieldShopData();
				PurchaseShopDataItem[] rows = (data != null) ? data.ShopItems : new PurchaseShopDataItem[0];
				UIUtil.TrimList(purchaseItems, rows.Length);
				for (int i = 0; i < rows.Length; i++)
				{
					UIUtil.GetItem(purchaseItems, i, ItemRoot, PurchaseItemPrefab).SetData(rows[i]);
				}
			}
			else
			{
				UIUtil.TrimList(purchaseItems, 0);
				int[] buildingIDs = shop.getBuildingCategoryBuildingIDs((int)pCatagory);
				DataContainer<Dictionary<int, BuildingManagerData.ShopBuildingInfo>> available =
					DataCenter.Instance.GetData<Dictionary<int, BuildingManagerData.ShopBuildingInfo>>(BuildingManagerData.AVAILABLE_STORE_BUILDINGS);
				UIUtil.TrimList(buildingItems, buildingIDs.Length);
				shownBuildingIDs.Clear();
				for (int i = 0; i < buildingIDs.Length; i++)
				{
					int count = 0;
					BuildingManagerData.ShopBuildingInfo info;
					if (available != null && available.Data.TryGetValue(buildingIDs[i], out info))
					{
						count = info.buildingMax - info.builtCount;
					}
					AvailableBuildingItem item = UIUtil.GetItem(buildingItems, i, ItemRoot, BuildingItemPrefab);
					item.SetData(buildingIDs[i], count);
					int index = i;
					UIEventListener.Get(item.gameObject).onClick = pObject => OnBuildingItemPress(index);
					shownBuildingIDs.Add(buildingIDs[i]);
				}
			}
			UIGrid grid = ItemRoot.GetComponent<UIGrid>();
			if (grid != null)
			{
				grid.Reposition();
			}
		}

		/// <summary>
		/// Chooses the building at pIndex of the list: its ghost is placed and the shop closes. When
		/// the player has too little of the building's gold or mana, the cost prompt offers the rest
		/// for gems first, and the ghost placed then is confirmed with gems.
		/// </summary>
		public void OnBuildingItemPress(int pIndex)
		{
			if (pIndex < 0 || pIndex >= shownBuildingIDs.Count)
			{
				return;
			}
			int buildingID = shownBuildingIDs[pIndex];
			BuildingUpgradeCost cost = GameData.Instance.BuildingData.GetBuildingLevelData(buildingID, 0).UpgradeCost;
			int missing = (int)cost.Amount - (cost.Currency == BuildingUpgradeCost.CurrencyType.Gold ? UIUtil.getPlayerGold() : UIUtil.getPlayerMana());
			if ((cost.Currency == BuildingUpgradeCost.CurrencyType.Gold || cost.Currency == BuildingUpgradeCost.CurrencyType.Crystal) && missing > 0)
			{
				CostPromptPopup.OpenBuildNeedResourcesWindow(buildingID, missing, cost.Currency, OnBuildWithGems, true,
					PlayerManagerNotification.ProductPurchasedWithGold.BuildingUpgradeCost, UIUtil.GetBuildingUpgradeContextString(buildingID, 0));
				return;
			}
			WindowManager.Instance.PopAllDialogs();
			CreateGhost(buildingID, false);
		}

		private static void OnBuildWithGems(int pBuildingID)
		{
			CreateGhost(pBuildingID, true);
		}

		/// <summary>The ghost's build buttons confirm with TargetFollowingBuildButtons.useGems, set before the ghost comes.</summary>
		private static void CreateGhost(int pBuildingID, bool pUseGems)
		{
			TargetFollowingBuildButtons.useGems = pUseGems;
			NotificationCenter.Instance.Notify<int>(DO_CREATE_GHOST_BUILDING, pBuildingID);
		}

		public void OnBackButtonPress()
		{
			UIUtil.SetActive(ChoiceRoot, true);
			UIUtil.SetActive(ItemRoot, false);
		}
	}
}
