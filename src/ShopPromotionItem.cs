/*
 * Shows one promotional shop offer from a ShopPromotionEntity and requests its purchase by pc_id
 * when the button is clicked. InitData stores the entity and then fills the labels and image. The
 * discount and hot-sale objects are switched on only when the entity's flags call for them. The
 * image is picked from a six-step scale based on the point amount.
 */
using System;
using UnityEngine;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.UI;
using JALVEDOR.UI.JSONContent;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;

public class ShopPromotionItem : MonoBehaviour
{
    JALVEDOR.ZenriTia.SharedData.ShopPromotionEntity Data;
    public UILabel labelPrice;
    public UILabel labelName;
    public UILabel labelPoints;
    public UISprite spritePointImage;
    public UISprite spriteItemImage;
    public UILabel labelNewPrice;
    public UILabel labelDiscountRate;
    public UILabel labelProductTypeText;

    public GameObject ObjectDiscount;
    public GameObject ObjectHotsale;
    public GameObject ObjectNewPrice;

    void Awake()
    {
        // Gives Data a value before InitData is called, so ButtonGetClick has an entity to read
        // from.
        Data = new ShopPromotionEntity();
    }

    public void ButtonGetClick()
    {
        NotificationCenter.Instance.Notify("JALVEDOR.NC.Manager.Sop.MSG_REQUEST_BUY_POINTS", Data.pc_id);
    }

    public void InitData(ShopPromotionEntity pShopPromotionEntity)
    {
        Data = pShopPromotionEntity;
        UpdateUI();
    }

    private string GetDollarString()
    {
        return SopGameProperty.Instance.CurrencyString;
    }

    /// <summary>
    /// Picks the highest threshold reached among 600, 1200, 2400, 6000 and 12000, so 1500 gives
    /// "shop_stash_gold3". An empty or null input gives level 1, and text that is not a number
    /// makes Convert.ToInt32 throw.
    /// </summary>
    private string GetImageByPoints(string pPoints)
	{
		 
		string result = "shop_stash_gold";
		int level = 1;
		if (string.IsNullOrEmpty(pPoints))
		{
			return result + level;
		}
		
		int points = Convert.ToInt32(pPoints);
		if (points >= 600)
		{
		   level = 2;
		}
		if (points >= 1200)
		{
		   level = 3;
		}
		if (points >= 2400)
		{
		   level = 4;
		}
		if (points >= 6000)
		{
		   level = 5;
		}
		if (points >= 12000)
		{
		   level = 6;
		}

		return result + level;
 
    }

    /// <summary>
    /// Only turns the discount and hot-sale objects on and never off.
    /// </summary>
    private void UpdateUI()
    {
		labelName.text = JALVEDOR.ZenriTia.UI.TextHelper.GetText(1878);
        this.labelPoints.text = Data.pc_point;
        this.labelPrice.text = GetDollarString() + " " + Data.pcc_price_usd;
        this.spriteItemImage.spriteName = GetImageByPoints(Data.pc_point);
		this.spriteItemImage.MakePixelPerfect();
        //折扣
        if (Data.isDisccount)
        {
            ObjectNewPrice.SetActive(true);
            this.labelNewPrice.text = Data.new_points;


            ObjectDiscount.SetActive(true);
            this.labelDiscountRate.text = Data.discount_rate;

        }
        //hot sale
        if (Data.flagType == ShopFlagType.HotSale || Data.flagType == ShopFlagType.NewProduct)
        {
            ObjectHotsale.SetActive(true);
            this.labelProductTypeText.text = Data.promotionText;

        }
    }

}
