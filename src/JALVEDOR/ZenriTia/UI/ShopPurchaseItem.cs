/*
 * Drives one purchasable shop entry: SetData fills the labels, icons and stored amounts from a
 * PurchaseShopDataItem, and OnButtonClick later uses those stored values to open the matching
 * purchase popup for the entry's buy type. The component subscribes to the player data container
 * in Awake and unsubscribes in OnDestroy. Each player data change re-runs SetData with the last
 * item, so resource amounts and the enabled state follow the player's current gold and mana. Label
 * colors are cached on first use so the disabled look can be undone.
 */
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.DC;
using JALVEDOR.NC;
using JALVEDOR.UI;
using JALVEDOR.UI.JSONContent;
using System.Collections.Generic;
using UnityEngine;

namespace JALVEDOR.ZenriTia.UI
{
	public class ShopPurchaseItem : MonoBehaviour
	{
		
		public UILabel TitleLabel;
		
		
		public UISprite Image;
		
		
		public UILabel ValueLabel;
		
		
		public UILabel CostLabel;
		
		
		public GameObject ClockIcon;
		
		
		public UISprite ValueIcon;
		
		
		public UISprite CurrencyIcon;
        

		[SerializeField]
		private UISprite ButtonSprite;
		
		
		private PurchaseShopDataItem.BuyType buyType;
		
		
		private int id;
		
		
		private int value;
		
		
		private int cost;
		
		
		private int pc_id;
		
		
		private float price;
		
		
		private DataContainer<PlayerData> playerResourceDataContainer;
		
		
		private PurchaseShopDataItem itemData;
		
		
		/// <summary>
		/// Each child label mapped to its color as first seen, so SetUIDisabled can restore it
		/// after switching labels to white.
		/// </summary>
		private Dictionary<UILabel, Color> labels;
		
		
		/// <summary>
		/// Set once the Gems cost label has been moved, because SetData runs again on every player
		/// data change.
		/// </summary>
		private bool costLabelShifted;
		
		private void Awake()
		{
			this.playerResourceDataContainer = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData");
			this.playerResourceDataContainer.OnDataChanged += this.OnResourceDataChangeHandler;
		}
		
		/// <summary>
		/// Re-runs SetData with the last shown item, so amounts computed from current resources
		/// stay up to date; nothing happens before the first SetData.
		/// </summary>
		private void OnResourceDataChangeHandler(PlayerData pData)
		{
			if (this.itemData != null) {
				this.SetData(this.itemData);
			}
		}
		
		private void InitItem()
		{
			// Runs only once: the first call stores the starting colors, including those of
			// inactive child labels.
			if (this.labels == null)
			{
				this.labels = new Dictionary<UILabel, Color>();
				UILabel[] componentsInChildren = base.gameObject.GetComponentsInChildren<UILabel>(true);
				for (int i = 0; i < componentsInChildren.Length; i++)
				{
					UILabel item = componentsInChildren[i];
					this.labels.Add(item, item.color);
				}
			}
		}
		
		public void SetData(PurchaseShopDataItem pItem)
		{
			this.InitItem();
			this.itemData = pItem;
			this.TitleLabel.text = GameData.Instance.Textdata.GetTextEntry(pItem.NameId2).Text;
			this.Image.spriteName = pItem.Icon;
			this.Image.MakePixelPerfect();
			this.id = pItem.Id;
			this.pc_id = pItem.PC_ID;
			this.buyType = pItem.buyType;
			// Renames the GameObject with the id padded to two digits, so id 7 gives "07_"
			// followed by the description.
			base.name = this.id.ToString("D2") + "_" + TextHelper.GetDescription(pItem.NameId2);
			bool pCanBuy = false;
			switch (this.buyType)
			{
			case PurchaseShopDataItem.BuyType.Gold:
				// Amount comes from the player's current gold and storage; the gem cost is derived
				// from that amount.
				this.value = this.GetResourceToBuyAmount(true, pItem.Amount, ref pCanBuy);
				this.cost = UIUtil.ConvertResourceToGems(this.value, BuildingUpgradeCost.CurrencyType.Gold);
				this.SetUIDisabled(!pCanBuy);
				this.ValueIcon.spriteName = "icon_cash";
				this.ValueLabel.text = this.value.ToString("N0");
				this.CostLabel.text = this.cost.ToString("N0");
				this.SetClock(false);
                    break;
			case PurchaseShopDataItem.BuyType.Mana:
				this.value = this.GetResourceToBuyAmount(false, pItem.Amount, ref pCanBuy);
				this.cost = UIUtil.ConvertResourceToGems(this.value, BuildingUpgradeCost.CurrencyType.Crystal);
				this.SetUIDisabled(!pCanBuy);
				this.ValueIcon.spriteName = "icon_booze";
				this.ValueLabel.text = this.value.ToString("N0");
				this.CostLabel.text = this.cost.ToString("N0");
				this.SetClock(false);
				break;
			case PurchaseShopDataItem.BuyType.Gems:
				this.value = (int)pItem.Amount;
				this.price = pItem.Cost;
				this.ValueIcon.spriteName = "icon_gold";
				this.ValueLabel.text = pItem.Amount.ToString("N0");                  
				NGUITools.SetActive(CurrencyIcon.gameObject, false);
				this.CostLabel.text = pItem.Cost.ToString("N2");
				// The shift is applied only once; repeated SetData calls would otherwise keep
				// moving the label 20 units left.
				if (!this.costLabelShifted)
				{
					this.CostLabel.transform.localPosition += new Vector3(-20f, 0f, 0f);
					this.costLabelShifted = true;
				}
                    this.SetClock(false);
                    break;
			case PurchaseShopDataItem.BuyType.Shield:
				this.ValueLabel.text = TextHelper.GetFormattedText(pItem.TextId, new object[]
				{
					pItem.Amount.ToString("N0")
				});
				this.CostLabel.text = pItem.Cost.ToString("N0");
				this.value = (int)pItem.Amount;
				this.cost = (int)pItem.Cost;
				this.SetClock(true);
				break;
			// The displayed count and the price both come from the current maximum worker count;
			// above 4 the entry is shown disabled.
			case PurchaseShopDataItem.BuyType.Builder:
			{
				int workersMax = DataCenter.Instance.GetData<PlayerData>("JALVEDOR.SharedData.PlayerData").Data.WorkersMax;
				if (workersMax > 4)
				{
					this.SetUIDisabled(true);
				}
				this.ValueLabel.text = workersMax.ToString() + "/5";
				// Doubles per worker: 2 workers gives 500, 3 gives 1000, 4 gives 2000.
				this.value = (int)(500f * Mathf.Pow(2f, (float)(workersMax - 2)));
				this.cost = (int)(500f * Mathf.Pow(2f, (float)(workersMax - 2)));
				this.CostLabel.text = this.cost.ToString("N0");
                    this.SetClock(false);
                    NGUITools.SetActive(this.ValueIcon.gameObject, false);
				this.Image.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
                       break;
			}
			}
			this.ValueIcon.MakePixelPerfect();
		}
		
		private void SetClock(bool pIsClock)
		{
			NGUITools.SetActive(this.ClockIcon, pIsClock);
			NGUITools.SetActive(this.ValueIcon.gameObject, !pIsClock);
		}
		
		/// <summary>
		/// With pPercent exactly 1 the amount fills storage to the top, otherwise it is that
		/// fraction of max storage. With max 10000 and current 7000, 1 gives 3000 (buyable because
		/// above 0), while 0.1 gives 1000, buyable because 7000 + 1000 stays within 10000.
		/// </summary>
		private int GetResourceToBuyAmount(bool pIsCash, float pPercent, ref bool pCanBuy)
		{
			int num = (!pIsCash) ? UIUtil.getPlayerMana() : UIUtil.getPlayerGold();
			int num2 = (!pIsCash) ? UIUtil.getPlayerManaMaxStorage() : UIUtil.getPlayerGoldMaxStorage();
			int num3 = 0;
			if (pPercent == 1f)
			{
				num3 = num2 - num;
				pCanBuy = (num3 > 0);
			}
			else
			{
				num3 = (int)((float)num2 * pPercent);
				pCanBuy = (num3 + num <= num2);
			}
			return num3;
		}
		
		/// <summary>
		/// Grays the images, toggles the button, and sets every cached label to white when disabled
		/// or back to its stored color when enabled; InitItem must have run first.
		/// </summary>
		private void SetUIDisabled(bool pIsDisabled)
		{
			this.Image.IsGrayscaled = pIsDisabled;
			this.ValueIcon.IsGrayscaled = pIsDisabled;
			this.CurrencyIcon.IsGrayscaled = pIsDisabled;
			UIUtil.SetButtonEnabled(this.ButtonSprite, !pIsDisabled);
			using (Dictionary<UILabel, Color>.Enumerator enumerator = this.labels.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<UILabel, Color> keyValuePair = enumerator.Current;
					keyValuePair.Key.color = ((!pIsDisabled) ? keyValuePair.Value : Color.white);
				}
			}
		}
		
        private void OnCallbackForBuyingGold()
        {
            NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", pc_id.ToString());
        }
    
		/// <summary>
		/// Relies on buyType, value, cost, id and price stored by the last SetData call.
		/// </summary>
		public void OnButtonClick()
		{
			switch (this.buyType)
			{
			case PurchaseShopDataItem.BuyType.Gold:
				CostPromptPopup.OpenBuyCashWindow(this.value, this.cost);
				break;
			case PurchaseShopDataItem.BuyType.Mana:
				CostPromptPopup.OpenBuyBoozeWindow(this.value, this.cost);
				break;
			case PurchaseShopDataItem.BuyType.Gems:
                // Gems go through a confirmation prompt, and confirming sends the item's pc_id as
                // a buy request.
                PromptPopup.OpenWindow(TextHelper.GetText(68), TextHelper.GetFormattedText(1641, value, TextHelper.GetText(34091)) + TextHelper.GetFormattedText(1851, this.price), TextHelper.GetText(1), new PromptPopup.ClickCallback(this.OnCallbackForBuyingGold), null);
				break;
			case PurchaseShopDataItem.BuyType.Shield:
				CostPromptPopup.OpenBuyProtectionWindow(this.id, this.value, this.cost);
				break;
			case PurchaseShopDataItem.BuyType.Builder:
				CostPromptPopup.OpenAddBuildersWindow();
				break;
			}
		}

		private void OnDestroy()
		{
			this.playerResourceDataContainer.OnDataChanged -= this.OnResourceDataChangeHandler;
		}
	}
}
