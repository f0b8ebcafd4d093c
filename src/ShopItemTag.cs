/*
 * Sets a shop tag's label text, label color and background sprite from one of three tag types.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.UI;
using JALVEDOR.UI.JSONContent;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;


public class ShopItemTag:MonoBehaviour
{
	
	public UILabel labelName;
	public UISprite spriteBackground;

	public enum TagType
	{
		Sale=0,
		Seasonal=1,
		Animated=2,
	}

	public ShopItemTag()
	{
	}
	
	public void SetData(ShopItemTag.TagType pType)
	{
		string labelText = string.Empty;
		string backgroundSpriteName = string.Empty;
		Color tagColor = Color.white;
		// A value outside the three named types keeps an empty label, white color and an empty
		// sprite name.
		if (pType == ShopItemTag.TagType.Animated)
		{
			tagColor = new Color(52f / 255f, 254f / 255f, 1f);
			labelText = TextHelper.GetText(34189);
			backgroundSpriteName = "label_animated";
		}
		else if (pType == ShopItemTag.TagType.Seasonal)
		{
			tagColor = new Color(55f / 255f, 252f / 255f, 164f / 255f);
			labelText = TextHelper.GetText(34190);
			backgroundSpriteName = "label_seasonal";
			
		}
		else if (pType == ShopItemTag.TagType.Sale)
		{
			labelText = TextHelper.GetText(34188);
			tagColor = new Color(250f / 255f, 184f / 255f, 0f);
			backgroundSpriteName = "label_sale";
		}
		
		this.labelName.text = labelText;
		this.labelName.color = tagColor;
		this.spriteBackground.spriteName = backgroundSpriteName;
	}
}
