/*
 * Renders one day slot of the daily-login grid from a DailyLoginItemInfo and, when clicked,
 * broadcasts a select request carrying that slot's ID.
 */
using UnityEngine;
using JALVEDOR.ZenriTia.SharedData;
using JALVEDOR.ZenriTia.Network.NetworkC2SManager;
using JALVEDOR.ZenriTia.UI;
using JALVEDOR.ZenriTia.ViewModel;
using JALVEDOR.UI;
using JALVEDOR.NC;
using JALVEDOR.DC;
using JALVEDOR.Core;
using JALVEDOR.ZenriTia;

public class DailyLoginItem : MonoBehaviour
{
	[SerializeField]
	UILabel labelNumber;
	
	[SerializeField]
	UISprite spriteIcon;

	[SerializeField]
	UISprite spriteBackground;

	int ID;
	
	[SerializeField]
	GameObject ItemChecked;
	[SerializeField]
	GameObject ItemSelected;
	[SerializeField]
	GameObject ItemCurrent;
	[SerializeField]
	GameObject ItemQuestionMark;
	
	[SerializeField]
	UIAtlas[] uiAtlas;
	
	public void InitData(DailyLoginItemInfo pData)
	{
        ID = pData.ID;
		// Two-digit padding gives, for example, ID 7 the name DailyLoginItem_07.
		name = "DailyLoginItem_" + pData.ID.ToString("00");
		labelNumber.text = pData.IDString;
		// IndexAtlas must be a valid index into uiAtlas.
		spriteIcon.atlas = uiAtlas[pData.IndexAtlas];
		spriteIcon.spriteName = pData.Icon;
	    // Redeemed days show both the icon and the background in grayscale.
	    spriteIcon.IsGrayscaled = pData.State == DailyLoginItemState.Redeemed;
		spriteBackground.spriteName = pData.BackgroundImage;
		spriteBackground.IsGrayscaled = pData.State == DailyLoginItemState.Redeemed;
		spriteIcon.MakePixelPerfect();
		
		UIUtil.SetActive(ItemChecked, pData.IsChecked);
		UIUtil.SetActive(ItemSelected, pData.IsSelected);
		UIUtil.SetActive(ItemCurrent, pData.State == DailyLoginItemState.Current);
		UIUtil.SetActive(ItemQuestionMark, pData.IsQuestionMark);
	}
	
	/// <summary>
	/// NGUI calls this on click; the stored ID is what listeners receive to change the selected
	/// day.
	/// </summary>
	void OnClick()
	{
		NotificationCenter.Instance.Notify<int>("JALVEDOR.NC.Manager.DailyLoginManagerNotification.DAILYLOGIN_REQUEST_SELECT", ID);
	}
}
