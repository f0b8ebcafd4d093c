using UnityEngine;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.UI;
using JALVEDOR.UI.JSONContent;
using JALVEDOR.ZenriTia.Data;
using JALVEDOR.DC;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.NC;


/// <summary>
/// Shop tag whose label text, label color and background sprite are all picked by TagType in
/// SetData.
/// </summary>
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
		string text = string.Empty;
		string text2 = string.Empty;
		// White is kept only if pType matches no case; the label text and sprite name then stay
		// empty.
		Color red = Color.white;
		if (pType == ShopItemTag.TagType.Animated)
		{
			red = new Color(52f / 255f, 254f / 255f, 1f);
			text = TextHelper.GetText(34189);
			text2 = "label_animated";
		}
		else if (pType == ShopItemTag.TagType.Seasonal)
		{
			red = new Color(55f / 255f, 252f / 255f, 164f / 255f);
			text = TextHelper.GetText(34190);
			text2 = "label_seasonal";
			
		}
		else if (pType == ShopItemTag.TagType.Sale)
		{
			text = TextHelper.GetText(34188);
			red = new Color(250f / 255f, 184f / 255f, 0f);
			text2 = "label_sale";
		}
		
		this.labelName.text = text;
		this.labelName.color = red;
		this.spriteBackground.spriteName = text2;
	}
}
